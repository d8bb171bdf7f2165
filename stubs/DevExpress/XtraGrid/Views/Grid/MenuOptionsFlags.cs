// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// Which built-in menus a grid view offers.
	/// </summary>
	[Flags]
	public enum MenuOptionsFlags
	{
		None = 0,
		ColumnMenu = 1,
		GroupPanelMenu = 2,
		FooterMenu = 4,
		Undefined = 8
	}
}
