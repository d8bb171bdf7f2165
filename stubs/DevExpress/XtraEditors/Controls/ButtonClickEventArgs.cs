// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraEditors.Controls
{
	public delegate void ButtonClickEventHandler( object sender, ButtonClickEventArgs e );

	/// <summary>
	/// Tells which editor button was clicked.
	/// </summary>
	public class ButtonClickEventArgs : EventArgs
	{
		private EditorButton m_Button;

		public ButtonClickEventArgs( EditorButton button )
		{
			m_Button = button;
		}

		public EditorButton Button
		{
			get { return m_Button; }
		}
	}
}
