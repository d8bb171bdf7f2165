// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// The summaries of a view.
	/// </summary>
	public class GridSummaryItems : CollectionBase
	{
		public GridSummaryItem this[int index]
		{
			get { return (GridSummaryItem)List[index]; }
		}

		public GridSummaryItem Add( SummaryItemType summaryType, string fieldName, GridColumn showInColumn )
		{
			GridSummaryItem item = new GridSummaryItem( summaryType, fieldName, showInColumn );
			List.Add( item );
			return item;
		}
	}
}
