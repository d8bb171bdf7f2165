// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Editor of one value, shown as text: the base of the suite's editors.
	/// </summary>
	public class BaseEdit : TextBox, ISupportInitialize
	{
		private PersistentBaseEdit m_Properties;
		private object m_EditValue;
		private object m_OldEditValue;
		private bool m_ShowingValue;

		/// <summary>
		/// Raised whenever the value changes, by typing or by code.
		/// </summary>
		internal event EventHandler EditValueChanged;

		internal BaseEdit( PersistentBaseEdit properties )
		{
			m_Properties = properties;
			properties.Attach( this );
		}

		internal PersistentBaseEdit BaseProperties
		{
			get { return m_Properties; }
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

		/// <summary>
		/// Set while the editor edits a grid cell: Enter and Escape then go to the grid.
		/// </summary>
		internal bool InGrid;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override bool IsInputKey( Keys keyData )
		{
			return (InGrid && (keyData == Keys.Enter || keyData == Keys.Escape)) || base.IsInputKey( keyData );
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

		/// <summary>
		/// Makes the value the old value, once it is stored.
		/// </summary>
		internal void AcceptValue()
		{
			m_OldEditValue = m_EditValue;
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

		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged( e );
			if ( ! m_ShowingValue )
			{
				m_EditValue = ParseText( Text );
				OnEditValueChanged();
			}
		}
	}
}
