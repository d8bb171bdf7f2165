// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// A column of a grid view, showing the field FieldName of each row; it is one column of
	/// the grid's DataGridView.
	/// </summary>
	public class GridColumn : Component
	{
		private DataGridViewTextBoxColumn m_Column = new DataGridViewTextBoxColumn();
		private ColumnView m_View;
		private string m_Name = "";
		private RepositoryItem m_ColumnEdit;
		private ColumnFilterInfo m_FilterInfo = new ColumnFilterInfo( ColumnFilterType.None, null, null );
		private ColumnOptions m_Options = ColumnOptions.CanFocused | ColumnOptions.CanGrouped | ColumnOptions.CanMoved
			| ColumnOptions.CanResized | ColumnOptions.CanSorted | ColumnOptions.CanFiltered | ColumnOptions.CanShrunk
			| ColumnOptions.ShowCaption | ColumnOptions.ShowInCustomizationForm;
		private int m_VisibleIndex = -1;
		private int m_GroupIndex = -1;
		private int m_SortIndex = -1;
		private ColumnSortOrder m_SortOrder = ColumnSortOrder.None;
		private GridSummaryItem m_SummaryItem;

		public GridColumn()
		{
			m_Column.Tag = this;
			m_Column.Visible = false;
			Options = m_Options;
		}

		/// <summary>
		/// The DataGridView column that shows this column.
		/// </summary>
		internal DataGridViewColumn Column
		{
			get { return m_Column; }
		}

		internal void SetView( ColumnView view )
		{
			m_View = view;
		}

		public ColumnView ColumnView
		{
			get { return m_View; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; m_Column.Name = value; }
		}

		public string Caption
		{
			get { return m_Column.HeaderText; }
			set { m_Column.HeaderText = value; }
		}

		/// <summary>
		/// The field shown; a column already shown with the data shows its new field.
		/// </summary>
		public string FieldName
		{
			get { return m_Column.DataPropertyName; }
			set
			{
				m_Column.DataPropertyName = value;
				if ( m_View != null && m_Column.DataGridView != null )
					m_View.Bind();
			}
		}

		/// <summary>
		/// The editor of the column's cells; null for the view's default editor.
		/// </summary>
		public RepositoryItem ColumnEdit
		{
			get { return m_ColumnEdit; }
			set { m_ColumnEdit = value; m_Column.DataGridView?.InvalidateColumn( m_Column.Index ); }
		}

		public ColumnOptions Options
		{
			get { return m_Options; }
			set
			{
				m_Options = value;
				m_Column.Resizable = IsOption( ColumnOptions.CanResized ) ? DataGridViewTriState.True : DataGridViewTriState.False;
				m_Column.SortMode = IsOption( ColumnOptions.CanSorted ) ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
			}
		}

		public bool IsOption( ColumnOptions option )
		{
			return (m_Options & option) != 0;
		}

		/// <summary>
		/// Position among the shown columns, or -1 for a hidden column.
		/// </summary>
		public int VisibleIndex
		{
			get
			{
				if ( m_Column.DataGridView == null || ! m_Column.Visible )
					return m_Column.DataGridView == null ? m_VisibleIndex : -1;
				int index = 0;
				foreach ( DataGridViewColumn c in m_Column.DataGridView.Columns )
					if ( c.Visible && c.DisplayIndex < m_Column.DisplayIndex )
						index++;
				return index;
			}
			set
			{
				if ( m_View is GridView )
					((GridView)m_View).SaveVisibleIndexes();
				m_VisibleIndex = value;
				if ( m_View is GridView )
					((GridView)m_View).LayoutColumns( this );
			}
		}

		internal int StoredVisibleIndex
		{
			get { return m_VisibleIndex; }
			set { m_VisibleIndex = value; }
		}

		public int Width
		{
			get { return m_Column.Width; }
			set { m_Column.Width = Math.Max( value, m_Column.MinimumWidth ); m_Column.FillWeight = Math.Max( 1, value ); }
		}

		public int MinWidth
		{
			get { return m_Column.MinimumWidth; }
			set { m_Column.MinimumWidth = Math.Max( 2, value ); }
		}

		/// <summary>
		/// Width the column is shown with; 0 when hidden.
		/// </summary>
		public int VisibleWidth
		{
			get { return m_Column.Visible ? m_Column.Width : 0; }
		}

		/// <summary>
		/// Makes the column as wide as its widest cell.
		/// </summary>
		public void BestFit()
		{
			DataGridView grid = m_Column.DataGridView;
			if ( grid == null )
				return;
			// Measured here, as the DataGridView of Mono gives no preferred width.
			int width = TextRenderer.MeasureText( Caption, grid.ColumnHeadersDefaultCellStyle.Font ?? grid.Font ).Width;
			foreach ( DataGridViewRow row in grid.Rows )
				width = Math.Max( width, TextRenderer.MeasureText( Convert.ToString(row.Cells[m_Column.Index].FormattedValue), grid.Font ).Width );
			Width = width + 8;
		}

		public ColumnSortOrder SortOrder
		{
			get { return m_SortOrder; }
			set { m_SortOrder = value; if ( m_View is GridView ) ((GridView)m_View).ApplySortAndFilter(); }
		}

		public int SortIndex
		{
			get { return m_SortIndex; }
			set { m_SortIndex = value; if ( m_View is GridView ) ((GridView)m_View).ApplySortAndFilter(); }
		}

		/// <summary>
		/// Level of grouping by this column, or -1; grouped rows are sorted by it first.
		/// </summary>
		public int GroupIndex
		{
			get { return m_GroupIndex; }
			set { m_GroupIndex = value; if ( m_View is GridView ) { ((GridView)m_View).ApplySortAndFilter(); ((GridView)m_View).LayoutColumns( null ); } }
		}

		public ColumnFilterInfo FilterInfo
		{
			get { return m_FilterInfo; }
			set { m_FilterInfo = value; if ( m_View is GridView ) ((GridView)m_View).OnFilterChanged(); }
		}

		public void ClearFilter()
		{
			FilterInfo = new ColumnFilterInfo( ColumnFilterType.None, null, null );
		}

		/// <summary>
		/// Position of the column in its view's columns.
		/// </summary>
		public int ColumnHandle
		{
			get { return m_View != null ? m_View.Columns.IndexOf( this ) : -1; }
		}

		/// <summary>
		/// Type of the field's values.
		/// </summary>
		public Type ColumnType
		{
			get { return m_Column.ValueType ?? typeof(object); }
		}

		/// <summary>
		/// The summary shown under the column.
		/// </summary>
		public GridSummaryItem SummaryItem
		{
			get { return m_SummaryItem ?? (m_SummaryItem = new GridSummaryItem( SummaryItemType.None, FieldName, this )); }
		}
	}
}
