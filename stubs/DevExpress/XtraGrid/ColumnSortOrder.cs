// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// Direction a column sorts the rows in.
	/// </summary>
	public enum ColumnSortOrder
	{
		None,
		Ascending,
		Descending
	}
}
