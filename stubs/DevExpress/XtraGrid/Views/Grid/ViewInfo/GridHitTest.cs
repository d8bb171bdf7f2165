// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	/// <summary>
	/// The part of a grid a point is on.
	/// </summary>
	public enum GridHitTest
	{
		None,
		EmptyRow,
		RowCell,
		Column,
		ColumnPanel,
		Footer,
		GroupFooter,
		GroupPanel,
		GroupPanelColumn
	}
}
