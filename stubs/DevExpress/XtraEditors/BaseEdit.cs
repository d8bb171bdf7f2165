// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Editor of one value, shown as text in a text box it holds, beside any buttons of the
	/// editor: the base of the suite's editors.
	/// </summary>
	public class BaseEdit : UserControl, ISupportInitialize
	{
		private EditBox m_TextBox = new EditBox();
		private PersistentBaseEdit m_Properties;
		private object m_EditValue;
		private object m_OldEditValue;
		private bool m_ShowingValue;

		/// <summary>
		/// Raised whenever the value changes, by typing or by code.
		/// </summary>
		internal event EventHandler EditValueChanged;

		/// <summary>
		/// Set while the editor edits a grid cell: Enter and Escape then go to the grid.
		/// </summary>
		internal bool InGrid;

		internal BaseEdit( PersistentBaseEdit properties )
		{
			m_TextBox.Owner = this;
			m_TextBox.Dock = DockStyle.Fill;
			m_TextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			m_TextBox.TextChanged += OnTextBoxTextChanged;
			m_TextBox.KeyDown += delegate( object sender, KeyEventArgs e ) { OnKeyDown( e ); };
			m_TextBox.KeyUp += delegate( object sender, KeyEventArgs e ) { OnKeyUp( e ); };
			m_TextBox.KeyPress += delegate( object sender, KeyPressEventArgs e ) { OnKeyPress( e ); };
			m_TextBox.MouseDown += delegate( object sender, MouseEventArgs e ) { OnMouseDown( e ); };
			m_TextBox.Click += delegate( object sender, EventArgs e ) { OnClick( e ); };
			m_TextBox.DoubleClick += delegate( object sender, EventArgs e ) { OnDoubleClick( e ); };
			m_TextBox.DragEnter += delegate( object sender, DragEventArgs e ) { OnDragEnter( e ); };
			m_TextBox.DragDrop += delegate( object sender, DragEventArgs e ) { OnDragDrop( e ); };
			Controls.Add( m_TextBox );
			Size = new System.Drawing.Size( 100, 21 );
			m_Properties = properties;
			properties.Attach( this );
		}

		internal PersistentBaseEdit BaseProperties
		{
			get { return m_Properties; }
		}

		/// <summary>
		/// The text box showing the value.
		/// </summary>
		internal TextBox TextBox
		{
			get { return m_TextBox; }
		}

		public override string Text
		{
			get { return m_TextBox.Text; }
			set { m_TextBox.Text = value; }
		}

		public bool ReadOnly
		{
			get { return m_TextBox.ReadOnly; }
			set { m_TextBox.ReadOnly = value; }
		}

		public override bool AllowDrop
		{
			get { return base.AllowDrop; }
			set { base.AllowDrop = value; m_TextBox.AllowDrop = value; }
		}

		public int SelectionStart { get { return m_TextBox.SelectionStart; } set { m_TextBox.SelectionStart = value; } }
		public int SelectionLength { get { return m_TextBox.SelectionLength; } set { m_TextBox.SelectionLength = value; } }
		public string SelectedText { get { return m_TextBox.SelectedText; } set { m_TextBox.SelectedText = value; } }
		public int TextLength { get { return m_TextBox.TextLength; } }

		public void SelectAll()
		{
			m_TextBox.SelectAll();
		}

		public void Copy()
		{
			m_TextBox.Copy();
		}

		public void Cut()
		{
			m_TextBox.Cut();
		}

		public void Paste()
		{
			m_TextBox.Paste();
		}

		/// <summary>
		/// Puts the focus in the text box.
		/// </summary>
		internal void FocusText()
		{
			m_TextBox.Focus();
		}

		/// <summary>
		/// The value edited. Setting it shows its text and makes it the old value too.
		/// </summary>
		public object EditValue
		{
			get { return m_EditValue; }
			set
			{
				m_OldEditValue = value;
				SetEditValue( value );
			}
		}

		/// <summary>
		/// The value last set by code, before the user changed it.
		/// </summary>
		public object OldEditValue
		{
			get { return m_OldEditValue; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Handles a key released as if the user released it in the editor.
		/// </summary>
		public void SendKeyUp( KeyEventArgs e )
		{
			OnKeyUp( e );
		}

		/// <summary>
		/// Runs the editor's Validating and Validated handlers; false when a handler cancels.
		/// </summary>
		internal bool ValidateValue()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnValidating( e );
			if ( e.Cancel )
				return false;
			OnValidated( EventArgs.Empty );
			return true;
		}

		internal void SetEditValue( object value )
		{
			m_EditValue = value;
			m_ShowingValue = true;
			try
			{
				Text = GetDisplayText( value );
			}
			finally
			{
				m_ShowingValue = false;
			}
			OnEditValueChanged();
		}

		internal virtual string GetDisplayText( object value )
		{
			return value == null || value is DBNull ? "" : value.ToString();
		}

		/// <summary>
		/// The value for a typed text.
		/// </summary>
		internal virtual object ParseText( string text )
		{
			return text;
		}

		internal virtual void OnEditValueChanged()
		{
			if ( EditValueChanged != null )
				EditValueChanged( this, EventArgs.Empty );
		}

		private void OnTextBoxTextChanged( object sender, EventArgs e )
		{
			if ( ! m_ShowingValue )
			{
				m_EditValue = ParseText( Text );
				OnEditValueChanged();
			}
			OnTextChanged( e );
		}

		/// <summary>
		/// The text box; in a grid cell it keeps Enter and Escape for the grid.
		/// </summary>
		private class EditBox : TextBox
		{
			internal BaseEdit Owner;

			protected override bool IsInputKey( Keys keyData )
			{
				return (Owner.InGrid && (keyData == Keys.Enter || keyData == Keys.Escape)) || base.IsInputKey( keyData );
			}
		}
	}
}
