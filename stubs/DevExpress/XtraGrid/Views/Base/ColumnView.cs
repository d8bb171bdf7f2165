// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// A view showing the data in columns.
	/// </summary>
	public abstract class ColumnView : BaseView
	{
		private GridColumnCollection m_Columns;

		protected ColumnView()
		{
			m_Columns = new GridColumnCollection( this );
		}

		public GridColumnCollection Columns
		{
			get { return m_Columns; }
		}

		/// <summary>
		/// The editor open in a cell, or null.
		/// </summary>
		public abstract BaseEdit ActiveEditor { get; }

		public abstract GridColumn FocusedColumn { get; }

		/// <summary>
		/// The data row shown by a row handle, or null.
		/// </summary>
		public abstract DataRow GetDataRow( int rowHandle );

		/// <summary>
		/// Ends the edit of the focused row, so its changes reach the data source.
		/// </summary>
		public abstract void UpdateCurrentRow();

		/// <summary>
		/// No column (the column menu opened on the headers' corner) can be sorted.
		/// </summary>
		public bool CanSortColumn( GridColumn column )
		{
			return column != null && column.IsOption( ColumnOptions.CanSorted );
		}

		public bool CanGroupColumn( GridColumn column )
		{
			return column != null && column.IsOption( ColumnOptions.CanGrouped );
		}

		internal abstract void OnColumnAdded( GridColumn column );

		internal abstract void OnColumnRemoved( GridColumn column );
	}
}
