// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// Kind of a column's filter: none, or rows holding one value.
	/// </summary>
	public enum ColumnFilterType
	{
		None,
		Value
	}
}
