// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// Which cells show their editor buttons.
	/// </summary>
	public enum ShowButtonModeEnum
	{
		Default,
		ShowForFocusedRow
	}
}
