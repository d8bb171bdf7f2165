// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// What a summary computes.
	/// </summary>
	public enum SummaryItemType
	{
		None,
		Sum,
		Min,
		Max,
		Count,
		Average,
		Custom
	}
}
