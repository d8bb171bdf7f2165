// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// A summary of a field, shown under a column.
	/// </summary>
	public class GridSummaryItem : SummaryItem
	{
		private SummaryItemType m_SummaryType;
		private string m_FieldName;
		private GridColumn m_ShowInColumn;

		internal GridSummaryItem( SummaryItemType summaryType, string fieldName, GridColumn showInColumn )
		{
			m_SummaryType = summaryType;
			m_FieldName = fieldName;
			m_ShowInColumn = showInColumn;
		}

		/// <summary>
		/// The field summed up.
		/// </summary>
		internal string FieldName { get { return m_FieldName; } }

		public SummaryItemType SummaryType { get { return m_SummaryType; } set { m_SummaryType = value; } }
		public GridColumn ShowInColumn { get { return m_ShowInColumn; } }
	}
}
