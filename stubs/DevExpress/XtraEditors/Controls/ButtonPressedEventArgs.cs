// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	public delegate void ButtonPressedEventHandler( object sender, ButtonPressedEventArgs e );

	/// <summary>
	/// Tells which editor button was pressed down.
	/// </summary>
	public class ButtonPressedEventArgs : ButtonClickEventArgs
	{
		public ButtonPressedEventArgs( EditorButton button ) : base( button )
		{
		}
	}
}
