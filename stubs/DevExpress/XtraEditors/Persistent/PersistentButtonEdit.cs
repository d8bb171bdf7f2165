// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a text editor with buttons, and the events its buttons raise.
	/// </summary>
	public class PersistentButtonEdit : PersistentTextEdit
	{
		private EditorButtonCollection m_Buttons = new EditorButtonCollection();
		private BorderStyles m_ButtonsBorderStyle = BorderStyles.Default;

		/// <summary>
		/// Raised when a button is pressed down, then when it is clicked; the sender is the editor.
		/// </summary>
		public event ButtonPressedEventHandler ButtonPressed;
		public event ButtonClickEventHandler ButtonClick;

		public PersistentButtonEdit()
		{
			m_Buttons.Changed += delegate { if ( Owner is ButtonEdit ) ((ButtonEdit)Owner).UpdateButtons(); };
		}

		public EditorButtonCollection Buttons
		{
			get { return m_Buttons; }
		}

		public BorderStyles ButtonsBorderStyle
		{
			get { return m_ButtonsBorderStyle; }
			set { m_ButtonsBorderStyle = value; m_Buttons.OnChanged(); }
		}

		internal void RaiseButtonClick( object editor, EditorButton button )
		{
			if ( ButtonPressed != null )
				ButtonPressed( editor, new ButtonPressedEventArgs(button) );
			if ( ButtonClick != null )
				ButtonClick( editor, new ButtonClickEventArgs(button) );
		}
	}
}
