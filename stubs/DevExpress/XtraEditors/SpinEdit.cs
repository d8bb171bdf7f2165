// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Editor of a number between Properties.MinValue and MaxValue, stepped by its arrow buttons
	/// or the arrow keys; holding a button down repeats the step.
	/// </summary>
	public class SpinEdit : TextEdit
	{
		/// <summary>
		/// Repeats the step while a button is held; callers reach it by this name to slow it down.
		/// </summary>
		private Timer timer = new Timer();
		private int m_Direction;

		/// <summary>
		/// Raised when the value changes.
		/// </summary>
		public event EventHandler ValueChanged;

		public SpinEdit() : base( new PersistentSpinEdit() )
		{
			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Right;
			buttons.Width = 16;
			buttons.Controls.Add( CreateButton(ScrollButton.Down, -1, DockStyle.Fill) );
			buttons.Controls.Add( CreateButton(ScrollButton.Up, 1, DockStyle.Top) );
			Controls.Add( buttons );
			TextBox.BringToFront();
			timer.Tick += delegate { timer.Interval = 50; Spin( m_Direction ); };
			EditValue = 0m;
		}

		public new PersistentSpinEdit Properties
		{
			get { return (PersistentSpinEdit)BaseProperties; }
		}

		private Button CreateButton( ScrollButton arrow, int direction, DockStyle dock )
		{
			Button b = new Button();
			b.Paint += delegate( object sender, PaintEventArgs e ) { ControlPaint.DrawScrollButton( e.Graphics, b.ClientRectangle, arrow, ButtonState.Normal ); };
			b.Height = 9;
			b.Dock = dock;
			b.TabStop = false;
			b.MouseDown += delegate { m_Direction = direction; Spin( direction ); timer.Interval = 400; timer.Start(); };
			b.MouseUp += delegate { timer.Stop(); };
			return b;
		}

		private void Spin( int direction )
		{
			if ( Properties.ReadOnly )
				return;
			decimal value = Convert.ToDecimal( EditValue ?? 0m ) + direction;
			SetEditValue( Math.Min( Math.Max(value, Properties.MinValue), Properties.MaxValue ) );
		}

		internal override object ParseText( string text )
		{
			decimal value;
			return decimal.TryParse( text, out value ) ? value : EditValue;
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );
			if ( e.KeyCode == Keys.Up || e.KeyCode == Keys.Down )
			{
				Spin( e.KeyCode == Keys.Up ? 1 : -1 );
				e.Handled = true;
			}
		}

		internal override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			if ( ValueChanged != null )
				ValueChanged( this, EventArgs.Empty );
		}
	}
}
