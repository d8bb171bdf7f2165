// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// The part of a grid a menu is for.
	/// </summary>
	public enum GridMenuType
	{
		Column,
		Footer,
		GroupPanel
	}
}
