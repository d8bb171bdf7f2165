/*
 * Suspends painting of a grid view and its control for the life of a using block, then ends the
 * updates in reverse order on Dispose.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace DalvoTra.WinUtils
{
	public class CxGridViewUpdater : IDisposable
	{
		protected GridView m_View = null;

		public CxGridViewUpdater( GridView view )
		{
			m_View = view;
			if( m_View != null )
			{
				if( m_View.GridControl != null )
					m_View.GridControl.BeginUpdate();
				m_View.BeginUpdate();
			}
		}

		public void Dispose()
		{
			if( m_View != null )
			{
				m_View.EndUpdate();
				if( m_View.GridControl != null )
					m_View.GridControl.EndUpdate();
			}
		}
	}
}
