// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
	public delegate void CellValueChangedEventHandler( object sender, CellValueChangedEventArgs e );

	/// <summary>
	/// The row of a cell and its new value.
	/// </summary>
	public class CellValueChangedEventArgs : EventArgs
	{
		private int m_RowHandle;
		private object m_Value;

		public CellValueChangedEventArgs( int rowHandle, object value )
		{
			m_RowHandle = rowHandle;
			m_Value = value;
		}

		public int RowHandle { get { return m_RowHandle; } }
		public object Value { get { return m_Value; } }
	}
}
