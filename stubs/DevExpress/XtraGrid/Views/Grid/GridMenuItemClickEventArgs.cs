// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// A click on an entry of a grid menu, with the summary it sets; a handler marks it handled.
	/// </summary>
	public class GridMenuItemClickEventArgs : EventArgs
	{
		private GridSummaryItem m_SummaryItem;
		private SummaryItemType m_SummaryType;
		private string m_SummaryFormat;
		private bool m_Handled;

		public GridMenuItemClickEventArgs( GridColumn column, GridSummaryItems summaryItems, GridSummaryItem summaryItem,
			SummaryItemType summaryType, string summaryFormat, GridMenuType menuType, MenuItem menuItem )
		{
			m_SummaryItem = summaryItem;
			m_SummaryType = summaryType;
			m_SummaryFormat = summaryFormat;
		}

		public GridSummaryItem SummaryItem { get { return m_SummaryItem; } }
		public SummaryItemType SummaryType { get { return m_SummaryType; } }
		public string SummaryFormat { get { return m_SummaryFormat; } }
		public bool Handled { get { return m_Handled; } set { m_Handled = value; } }
	}
}
