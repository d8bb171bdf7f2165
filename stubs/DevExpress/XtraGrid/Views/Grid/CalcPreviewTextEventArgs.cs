// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Grid
{
	public delegate void CalcPreviewTextEventHandler( object sender, CalcPreviewTextEventArgs e );

	/// <summary>
	/// The preview text of a row.
	/// </summary>
	public class CalcPreviewTextEventArgs : EventArgs
	{
		private int m_RowHandle;
		private string m_PreviewText;

		public CalcPreviewTextEventArgs( int rowHandle, string previewText )
		{
			m_RowHandle = rowHandle;
			m_PreviewText = previewText;
		}

		public int RowHandle { get { return m_RowHandle; } }
		public string PreviewText { get { return m_PreviewText; } set { m_PreviewText = value; } }
	}
}
