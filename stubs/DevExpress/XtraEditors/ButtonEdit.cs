// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Text editor with buttons at its right; a click raises ButtonPressed and ButtonClick.
	/// </summary>
	public class ButtonEdit : TextEdit
	{
		private ArrayList m_ButtonControls = new ArrayList();

		public ButtonEdit() : this( new PersistentButtonEdit() )
		{
		}

		internal ButtonEdit( PersistentButtonEdit properties ) : base( properties )
		{
			UpdateButtons();
		}

		public new PersistentButtonEdit Properties
		{
			get { return (PersistentButtonEdit)BaseProperties; }
		}

		/// <summary>
		/// Raised when a button is clicked; the sender is the editor.
		/// </summary>
		public event ButtonClickEventHandler ButtonClick
		{
			add { Properties.ButtonClick += value; }
			remove { Properties.ButtonClick -= value; }
		}

		/// <summary>
		/// Makes one Button control for each editor button, left to right.
		/// </summary>
		internal void UpdateButtons()
		{
			foreach ( Control c in m_ButtonControls )
			{
				Controls.Remove( c );
				c.Dispose();
			}
			m_ButtonControls.Clear();
			foreach ( EditorButton button in Properties.Buttons )
			{
				Button b = new Button();
				EditorButton shown = button;
				b.Paint += delegate( object sender, PaintEventArgs e ) { PaintButton( e.Graphics, (Button)sender, shown ); };
				b.Width = button.Width >= 0 ? button.Width
					: button.Caption != "" ? TextRenderer.MeasureText( button.Caption, Font ).Width + 10 : 18;
				b.Visible = b.Width > 0;
				b.Enabled = button.Enabled;
				b.Dock = DockStyle.Right;
				b.TabStop = false;
				b.Cursor = Cursors.Default;
				b.FlatStyle = Properties.ButtonsBorderStyle == BorderStyles.Default || Properties.ButtonsBorderStyle == BorderStyles.Style3D ? FlatStyle.Standard : FlatStyle.Flat;
				EditorButton clicked = button;
				b.Click += delegate { PerformButtonClick( clicked ); };
				m_ButtonControls.Add( b );
				Controls.Add( b );
			}
			TextBox.BringToFront();
		}

		/// <summary>
		/// Draws a button with its arrow, image or caption, small enough for the editor's height.
		/// </summary>
		private static void PaintButton( Graphics g, Button b, EditorButton button )
		{
			Rectangle r = b.ClientRectangle;
			ButtonState state = b.Enabled ? ButtonState.Normal : ButtonState.Inactive;
			if ( button.Kind == ButtonPredefines.Combo )
				ControlPaint.DrawScrollButton( g, r, ScrollButton.Down, state );
			else
			{
				ControlPaint.DrawButton( g, r, state );
				if ( button.Image != null )
					g.DrawImage( button.Image, r.X + (r.Width - button.Image.Width) / 2, r.Y + (r.Height - button.Image.Height) / 2, button.Image.Width, button.Image.Height );
				else
					TextRenderer.DrawText( g, button.Caption != "" ? button.Caption : "...", b.Font, r, b.Enabled ? SystemColors.ControlText : SystemColors.GrayText,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
			}
		}

		/// <summary>
		/// Clicks an enabled button as the user would.
		/// </summary>
		internal virtual void PerformButtonClick( EditorButton button )
		{
			if ( button.Enabled && button.Width != 0 )
				Properties.RaiseButtonClick( this, button );
		}

		/// <summary>
		/// A button's shortcut clicks it; F4 clicks the drop-down button.
		/// </summary>
		protected override void OnKeyUp( KeyEventArgs e )
		{
			base.OnKeyUp( e );
			foreach ( EditorButton button in Properties.Buttons )
			{
				if ( (button.Shortcut != null && button.Shortcut.Key == e.KeyData)
					|| (button.Kind == ButtonPredefines.Combo && e.KeyData == Keys.F4) )
				{
					PerformButtonClick( button );
					e.Handled = true;
					return;
				}
			}
		}

		/// <summary>
		/// Shows a list under the editor; choosing an entry passes its position on.
		/// </summary>
		internal void ShowList( IList entries, Action<int> chosen )
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			for ( int i = 0; i < entries.Count; i++ )
			{
				int index = i;
				menu.Items.Add( "" + entries[i], null, delegate { chosen( index ); } );
			}
			if ( Width > menu.Width )
				menu.MinimumSize = new Size( Width, 0 );
			menu.Show( this, new Point(0, Height) );
		}
	}
}
