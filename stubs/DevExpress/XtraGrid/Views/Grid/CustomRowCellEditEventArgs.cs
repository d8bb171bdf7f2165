// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
	public delegate void CustomRowCellEditEventHandler( object sender, CustomRowCellEditEventArgs e );

	/// <summary>
	/// Lets a handler choose the editor of one cell; it starts as the column's.
	/// </summary>
	public class CustomRowCellEditEventArgs : EventArgs
	{
		private int m_RowHandle;
		private GridColumn m_Column;
		private RepositoryItem m_RepositoryItem;

		public CustomRowCellEditEventArgs( int rowHandle, GridColumn column, RepositoryItem repositoryItem )
		{
			m_RowHandle = rowHandle;
			m_Column = column;
			m_RepositoryItem = repositoryItem;
		}

		public int RowHandle { get { return m_RowHandle; } }
		public GridColumn Column { get { return m_Column; } }
		public RepositoryItem RepositoryItem { get { return m_RepositoryItem; } set { m_RepositoryItem = value; } }
	}
}
