// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// What the focus frame surrounds.
	/// </summary>
	public enum DrawFocusRectStyle
	{
		CellFocus,
		RowFocus
	}
}
