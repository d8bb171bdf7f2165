// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
	public delegate void RowCellStyleEventHandler( object sender, RowCellStyleEventArgs e );

	/// <summary>
	/// Lets a handler change the style one cell is drawn with.
	/// </summary>
	public class RowCellStyleEventArgs : EventArgs
	{
		private int m_RowHandle;
		private GridColumn m_Column;
		private ViewStyle m_CellStyle;

		public RowCellStyleEventArgs( int rowHandle, GridColumn column, ViewStyle cellStyle )
		{
			m_RowHandle = rowHandle;
			m_Column = column;
			m_CellStyle = cellStyle;
		}

		public int RowHandle { get { return m_RowHandle; } }
		public GridColumn Column { get { return m_Column; } }
		public ViewStyle CellStyle { get { return m_CellStyle; } set { m_CellStyle = value; } }
	}
}
