// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	/// <summary>
	/// The part of a grid view under a point, and its column.
	/// </summary>
	public class GridHitInfo
	{
		private GridHitTest m_HitTest;
		private GridColumn m_Column;

		internal GridHitInfo( GridHitTest hitTest, GridColumn column )
		{
			m_HitTest = hitTest;
			m_Column = column;
		}

		public GridHitTest HitTest { get { return m_HitTest; } }
		public GridColumn Column { get { return m_Column; } }
		public bool InColumn { get { return m_HitTest == GridHitTest.Column; } }
		public bool InColumnPanel { get { return m_HitTest == GridHitTest.ColumnPanel; } }

		/// <summary>
		/// On a grouped column's caption in the group panel.
		/// </summary>
		public bool InGroupColumn { get { return m_HitTest == GridHitTest.GroupPanelColumn; } }
	}
}
