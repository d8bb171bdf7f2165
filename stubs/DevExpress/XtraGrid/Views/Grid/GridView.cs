// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// Shows the rows of its grid control in columns, in the rows of a DataGridView that asks the
	/// view for each value: a data row's handle is its position in the source, and where columns
	/// are grouped, a group row (of a negative handle) heads the rows of each group. A cell is
	/// edited by the editor its repository item creates, laid over the cell, and the value is
	/// written back to the data source.
	/// </summary>
	public class GridView : ColumnView, ISupportInitialize
	{
		private DataGridView m_Grid;
		private Panel m_GroupPanel;
		private ListBox m_CustomizationList;
		private IList m_List;
		private PropertyDescriptorCollection m_Fields;
		private DataView m_BoundView;
		/// <summary>
		/// The handle of each row of the DataGridView, in its order: the rows shown.
		/// </summary>
		private List<int> m_Rows = new List<int>();
		/// <summary>
		/// The handle of each row of the layout, the rows of collapsed groups included.
		/// </summary>
		private List<int> m_Layout = new List<int>();
		/// <summary>
		/// The group rows; the handle of the first is -1, of the second -2 ...
		/// </summary>
		private List<GroupRow> m_Groups = new List<GroupRow>();
		/// <summary>
		/// The keys of the collapsed groups.
		/// </summary>
		private List<string> m_Collapsed = new List<string>();
		private bool m_Filling;
		private GridColumn m_DraggedColumn;
		/// <summary>
		/// The bound view's own row filter, set by its owner, which the column filters narrow.
		/// </summary>
		private string m_SourceFilter = "";
		/// <summary>
		/// The row filter last written to the bound view.
		/// </summary>
		private string m_AppliedFilter;
		private ViewOptionsFlags m_ViewOptions = ViewOptionsFlags.ShowColumnHeaders | ViewOptionsFlags.ShowHorzLines
			| ViewOptionsFlags.ShowVertLines | ViewOptionsFlags.ShowIndicator | ViewOptionsFlags.ShowGroupPanel;
		private BehaviorOptionsFlags m_BehaviorOptions = BehaviorOptionsFlags.Default;
		private MenuOptionsFlags m_MenuOptions;
		private ShowButtonModeEnum m_ShowButtonMode;
		private DrawFocusRectStyle m_FocusRectStyle;
		private string m_GroupFormat = "";
		private string m_PreviewFieldName = "";
		private string m_VertScrollTipFieldName = "";
		private GridSummaryItems m_GroupSummary = new GridSummaryItems();
		private RepositoryItemTextEdit m_DefaultEdit = new RepositoryItemTextEdit();
		private BaseEdit m_ActiveEditor;
		private RepositoryItem m_EditorItem;
		private int m_EditorRow;
		/// <summary>
		/// The item of the editor's row, as GetRecord gives it, which the editor's value is for.
		/// </summary>
		private object m_EditorRecord;
		private GridColumn m_EditorColumn;
		private object m_EditorStoredValue;
		private bool m_EditorClosing;
		/// <summary>
		/// Whether the editor's value is being stored, its error reported where it can't be.
		/// </summary>
		private bool m_Posting;
		private int m_FocusedRow = GridControl.InvalidRowHandle;
		/// <summary>
		/// The focused row's item (a DataRowView's row), which keeps the focus as the rows move.
		/// </summary>
		private object m_FocusedRecord;
		/// <summary>
		/// The items of the data rows selected, which keep the selection as the rows move.
		/// </summary>
		private List<object> m_SelectedRecords = new List<object>();
		/// <summary>
		/// The item focused last other than by a Shift press, where a Shift press's range starts.
		/// </summary>
		private object m_AnchorRecord;
		/// <summary>
		/// The editor that CloseMovedEditor is closing.
		/// </summary>
		private BaseEdit m_MovedEditor;
		/// <summary>
		/// The cell (column, row) the last press was on, and whether it was the current cell then.
		/// </summary>
		private Point? m_PressedCell;
		private bool m_ClickOnCurrent;
		private int m_UpdateCount;
		private ArrayList m_PendingDeletes = new ArrayList();
		private ArrayList m_PopulatedColumns = new ArrayList();

		public event CalcPreviewTextEventHandler CalcPreviewText;
		public event CellValueChangedEventHandler CellValueChanging;
		public event CellValueChangedEventHandler CellValueChanged;
		public event EventHandler ColumnFilterChanged;
		public event CustomRowCellEditEventHandler CustomRowCellEdit;
		public event EventHandler EndSorting;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event InvalidValueExceptionEventHandler InvalidValueException;
		public event EventHandler LostFocus;
		public event RowCellStyleEventHandler RowCellStyle;
		public event SelectionChangedEventHandler SelectionChanged;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;

		public ViewOptionsFlags ViewOptions
		{
			get { return m_ViewOptions; }
			set { m_ViewOptions = value; ApplyOptions(); }
		}

		public BehaviorOptionsFlags BehaviorOptions
		{
			get { return m_BehaviorOptions; }
			set { m_BehaviorOptions = value; ApplyOptions(); }
		}

		public bool IsBehaviorOption( BehaviorOptionsFlags option )
		{
			return (m_BehaviorOptions & option) != 0;
		}

		public MenuOptionsFlags MenuOptions { get { return m_MenuOptions; } set { m_MenuOptions = value; } }
		public ShowButtonModeEnum ShowButtonMode { get { return m_ShowButtonMode; } set { m_ShowButtonMode = value; } }
		public DrawFocusRectStyle FocusRectStyle { get { return m_FocusRectStyle; } set { m_FocusRectStyle = value; } }
		public string GroupFormat { get { return m_GroupFormat; } set { m_GroupFormat = value; } }
		public string PreviewFieldName { get { return m_PreviewFieldName; } set { m_PreviewFieldName = value; } }
		public string VertScrollTipFieldName { get { return m_VertScrollTipFieldName; } set { m_VertScrollTipFieldName = value; } }

		/// <summary>
		/// Summaries of the groups' rows, which GroupFormat can show in the group rows.
		/// </summary>
		public GridSummaryItems GroupSummary
		{
			get { return m_GroupSummary; }
		}

		/// <summary>
		/// Editor of the cells whose column names none.
		/// </summary>
		public RepositoryItemTextEdit DefaultEdit
		{
			get { return m_DefaultEdit; }
			set { m_DefaultEdit = value; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal override void Attach( GridControl gridControl )
		{
			base.Attach( gridControl );
			m_Grid = gridControl.Grid;
			m_GroupPanel = gridControl.GroupPanel;
			m_GroupPanel.Paint += OnGroupPanelPaint;
			m_Grid.Columns.Clear();
			foreach ( GridColumn column in Columns )
				m_Grid.Columns.Add( column.Column );
			m_Grid.CellValueNeeded += delegate( object sender, DataGridViewCellValueEventArgs e )
			{
				e.Value = GetRowCellValue( RowHandle(e.RowIndex), m_Grid.Columns[e.ColumnIndex].Tag as GridColumn );
			};
			m_Grid.CellFormatting += OnCellFormatting;
			m_Grid.CellPainting += OnCellPainting;
			m_Grid.RowPostPaint += OnRowPostPaint;
			m_Grid.CurrentCellChanged += OnCurrentCellChanged;
			m_Grid.SelectionChanged += delegate
			{
				if ( ! m_Filling )
					KeepSelectedRecords();
				if ( SelectionChanged != null )
					SelectionChanged( this, new SelectionChangedEventArgs() );
			};
			// A press on a column header may drag it onto the customization window; one of either
			// button on a row's cell or indicator focuses the row, before the grid control raises
			// its MouseDown (Mono moves the current cell after that), unless Ctrl or Shift leave
			// it to Mono's multi-select, and open no editor; one on a group row's button expands
			// or collapses the group. A press on a row without Shift makes its item the start of a
			// Shift range. Once Mono is done, a Shift press selects the data rows from the row of
			// that item, or the focused row, to its own, and one on a group's button leaves the
			// selection as it was.
			m_Grid.MouseDown += delegate( object sender, MouseEventArgs e )
			{
				DataGridView.HitTestInfo hit = m_Grid.HitTest( e.X, e.Y );
				DataGridViewCell current = m_Grid.CurrentCell;
				List<object> selected = m_SelectedRecords, after = null;
				bool plain = (Control.ModifierKeys & (Keys.Control | Keys.Shift)) == 0;
				bool onRow = hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader;
				m_DraggedColumn = e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.ColumnHeader ? m_Grid.Columns[hit.ColumnIndex].Tag as GridColumn : null;
				m_PressedCell = hit.Type == DataGridViewHitTestType.Cell && plain ? new Point( hit.ColumnIndex, hit.RowIndex ) : (Point?)null;
				m_ClickOnCurrent = m_PressedCell != null && current != null && current.RowIndex == hit.RowIndex && current.ColumnIndex == hit.ColumnIndex;
				if ( onRow && (Control.ModifierKeys & Keys.Shift) == 0 )
					m_AnchorRecord = GetRecord( RowHandle(hit.RowIndex) );
				if ( onRow && plain )
					FocusedRowHandle = RowHandle( hit.RowIndex );
				else if ( onRow && Control.ModifierKeys == Keys.Shift && current != null )
				{
					int anchor = current.RowIndex;
					for ( int i = 0; m_AnchorRecord != null && i < m_Rows.Count; i++ )
						if ( GetRecord(RowHandle(i)) == m_AnchorRecord )
							anchor = i;
					after = new List<object>();
					for ( int i = Math.Min(anchor, hit.RowIndex); i <= Math.Max(anchor, hit.RowIndex); i++ )
						if ( IsDataRow(RowHandle(i)) )
							after.Add( GetRecord(RowHandle(i)) );
				}
				for ( int i = 0; e.Button == MouseButtons.Left && i < m_Rows.Count; i++ )
					if ( GetGroupRow(i) != null && m_Grid.GetRowDisplayRectangle(i, false).Contains(e.Location) && GetGroupButton(i).Contains(e.Location) )
					{
						if ( ! m_Collapsed.Remove(GetGroupRow(i).Key) )
							m_Collapsed.Add( GetGroupRow(i).Key );
						m_SelectedRecords = after = selected;
						ShowExpandedRows( FocusedRowHandle );
						break;
					}
				if ( after != null )
					m_Grid.BeginInvoke( new MethodInvoker(delegate { SelectRecords( after ); }) );
			};
			// A click opens the cell's editor where it was pressed on the current cell, or on any
			// cell with ImmediateEditor.
			m_Grid.CellMouseClick += delegate( object sender, DataGridViewCellMouseEventArgs e )
			{
				if ( e.Button == MouseButtons.Left && m_PressedCell == new Point(e.ColumnIndex, e.RowIndex)
					&& (m_ClickOnCurrent || IsBehaviorOption(BehaviorOptionsFlags.ImmediateEditor)) )
					ShowCellEditor();
			};
			m_Grid.MouseUp += OnGridMouseUp;
			m_Grid.KeyDown += delegate( object sender, KeyEventArgs e )
			{
				if ( ! e.Handled && (e.KeyData == Keys.F2 || e.KeyData == Keys.Enter) )
				{
					ShowCellEditor();
					e.Handled = true;
				}
			};
			m_Grid.KeyPress += OnGridKeyPress;
			m_Grid.Scroll += delegate { CloseEditor(); };
			// A left click on a header sorts by its column alone, the other way when it was sorted
			// ascending; the other buttons are left to the menus.
			m_Grid.ColumnHeaderMouseClick += delegate( object sender, DataGridViewCellMouseEventArgs e )
			{
				GridColumn clicked = m_Grid.Columns[e.ColumnIndex].Tag as GridColumn;
				if ( e.Button != MouseButtons.Left || clicked == null || ! clicked.IsOption(ColumnOptions.CanSorted) )
					return;
				ColumnSortOrder order = clicked.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
				foreach ( GridColumn column in Columns )
				{
					column.SortIndex = column == clicked ? 0 : -1;
					column.SortOrder = column == clicked ? order : ColumnSortOrder.None;
				}
				if ( EndSorting != null )
					EndSorting( this, EventArgs.Empty );
			};
			// Mono's DataGridView focuses its first row once its window is made, a group row where
			// columns are grouped; unless the focus moved since, the view's focused row, or its
			// first data row, is given back.
			m_Grid.HandleCreated += delegate
			{
				int focused = m_FocusedRow;
				m_Grid.BeginInvoke( new MethodInvoker(delegate
				{
					if ( ! m_Grid.IsDisposed && FocusedRowHandle == RowHandle(0) )
						ShowExpandedRows( focused );
				}) );
			};
			gridControl.Leave += delegate { if ( LostFocus != null ) LostFocus( this, EventArgs.Empty ); };
			LayoutColumns( null );
			ApplyOptions();
		}

		/// <summary>
		/// Maps the option flags to the settings of the DataGridView.
		/// </summary>
		private void ApplyOptions()
		{
			if ( m_Grid == null )
				return;
			bool horz = (m_ViewOptions & ViewOptionsFlags.ShowHorzLines) != 0;
			bool vert = (m_ViewOptions & ViewOptionsFlags.ShowVertLines) != 0;
			m_Grid.ColumnHeadersVisible = (m_ViewOptions & ViewOptionsFlags.ShowColumnHeaders) != 0;
			m_GroupPanel.Visible = (m_ViewOptions & ViewOptionsFlags.ShowGroupPanel) != 0;
			m_Grid.RowHeadersVisible = (m_ViewOptions & ViewOptionsFlags.ShowIndicator) != 0;
			m_Grid.CellBorderStyle = horz && vert ? DataGridViewCellBorderStyle.Single
				: horz ? DataGridViewCellBorderStyle.SingleHorizontal
				: vert ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
			m_Grid.AutoSizeColumnsMode = (m_ViewOptions & ViewOptionsFlags.ColumnAutoWidth) != 0
				? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
			m_Grid.AllowUserToOrderColumns = IsBehaviorOption( BehaviorOptionsFlags.AllowColumnMoving );
			m_Grid.AllowUserToResizeColumns = IsBehaviorOption( BehaviorOptionsFlags.ResizeColumns );
		}

		internal override void Bind()
		{
			if ( m_Grid == null )
				return;
			CancelEditor();
			object source = GridControl.DataSource;
			if ( m_List is IBindingList )
				((IBindingList)m_List).ListChanged -= OnListChanged;
			m_List = source is DataTable ? new DataView( (DataTable)source ) : source as IList;
			m_BoundView = m_List as DataView;
			m_Fields = m_List != null ? ListBindingHelper.GetListItemProperties( m_List ) : null;
			if ( Columns.Count == 0 && m_List != null )
				PopulateColumns( m_List );
			foreach ( GridColumn column in Columns )
			{
				PropertyDescriptor field = GetField( column.FieldName );
				column.Column.ValueType = field != null ? field.PropertyType : null;
			}
			if ( m_List is IBindingList )
				((IBindingList)m_List).ListChanged += OnListChanged;
			ApplySortAndFilter();
			FillRows( FocusedRowHandle );
		}

		private PropertyDescriptor GetField( string fieldName )
		{
			return m_Fields != null ? m_Fields.Find( fieldName, false ) : null;
		}

		private void OnListChanged( object sender, ListChangedEventArgs e )
		{
			FillRows( FocusedRowHandle );
		}

		/// <summary>
		/// Makes a column for each field of the source, when the view has none; they give way to
		/// the first column of the view's own.
		/// </summary>
		private void PopulateColumns( object list )
		{
			ArrayList columns = new ArrayList();
			foreach ( PropertyDescriptor field in ListBindingHelper.GetListItemProperties(list) )
			{
				GridColumn column = new GridColumn();
				column.FieldName = field.Name;
				column.Caption = field.DisplayName;
				column.StoredVisibleIndex = columns.Count;
				columns.Add( column );
			}
			m_PopulatedColumns.AddRange( columns );
			Columns.AddRange( (GridColumn[])columns.ToArray(typeof(GridColumn)) );
		}

		internal override void OnColumnAdded( GridColumn column )
		{
			if ( m_PopulatedColumns.Count > 0 && ! m_PopulatedColumns.Contains(column) )
			{
				ArrayList populated = m_PopulatedColumns;
				m_PopulatedColumns = new ArrayList();
				foreach ( GridColumn old in populated )
					((IList)Columns).Remove( old );
			}
			if ( m_Grid != null && ! m_Grid.Columns.Contains(column.Column) )
			{
				m_Grid.Columns.Add( column.Column );
				LayoutColumns( null );
			}
		}

		internal override void OnColumnRemoved( GridColumn column )
		{
			if ( m_Grid != null )
				m_Grid.Columns.Remove( column.Column );
		}

		/// <summary>
		/// Takes the visible indexes from the screen, before one of them changes; a grouped
		/// column, not on the screen, keeps its own.
		/// </summary>
		internal void SaveVisibleIndexes()
		{
			if ( m_Grid != null )
				foreach ( GridColumn column in Columns )
					if ( column.GroupIndex < 0 )
						column.StoredVisibleIndex = column.VisibleIndex;
		}

		/// <summary>
		/// Shows the columns with a visible index in its order, the changed column before one of
		/// the same index, and hides the others and the grouped ones.
		/// </summary>
		internal void LayoutColumns( GridColumn changed )
		{
			List<GridColumn> shown = new List<GridColumn>();
			foreach ( GridColumn column in Columns )
				if ( column.StoredVisibleIndex >= 0 )
					shown.Add( column );
			shown.Sort( delegate( GridColumn a, GridColumn b )
			{
				int result = a.StoredVisibleIndex.CompareTo( b.StoredVisibleIndex );
				if ( result == 0 )
					result = a == changed ? -1 : b == changed ? 1 : Columns.IndexOf(a).CompareTo( Columns.IndexOf(b) );
				return result;
			} );
			for ( int i = 0; i < shown.Count; i++ )
				shown[i].StoredVisibleIndex = i;
			if ( m_Grid == null )
				return;
			List<DataGridViewColumn> order = new List<DataGridViewColumn>();
			foreach ( GridColumn column in shown )
			{
				// A grouped column shows in its group rows, not among the cells.
				column.Column.Visible = column.GroupIndex < 0;
				order.Add( column.Column );
			}
			foreach ( GridColumn column in Columns )
				if ( column.StoredVisibleIndex < 0 )
				{
					column.Column.Visible = false;
					order.Add( column.Column );
				}
			// The DataGridView of Mono puts a column given another DisplayIndex one place off, so
			// where the order differs, the columns are given theirs apart and added again.
			bool same = true;
			for ( int i = 0; i < order.Count; i++ )
				same &= order[i].DisplayIndex == i;
			int focused = FocusedRowHandle;
			if ( ! same )
			{
				m_Filling = true;
				m_Grid.Columns.Clear();
				for ( int i = 0; i < order.Count; i++ )
					order[i].DisplayIndex = i;
				m_Grid.Columns.AddRange( order.ToArray() );
				m_Filling = false;
			}
			m_GroupPanel.Invalidate();
			FillRows( focused );
		}

		/// <summary>
		/// The captions of the grouped columns in the group panel, left to right by group level.
		/// </summary>
		private List<KeyValuePair<GridColumn, Rectangle>> GetGroupPanelCaptions()
		{
			List<GridColumn> grouped = new List<GridColumn>();
			foreach ( GridColumn column in Columns )
				if ( column.GroupIndex >= 0 )
					grouped.Add( column );
			grouped.Sort( delegate( GridColumn a, GridColumn b ) { return a.GroupIndex.CompareTo( b.GroupIndex ); } );
			List<KeyValuePair<GridColumn, Rectangle>> captions = new List<KeyValuePair<GridColumn, Rectangle>>();
			int x = 6, height = m_GroupPanel.Font.Height + 6;
			foreach ( GridColumn column in grouped )
			{
				int width = TextRenderer.MeasureText( column.Caption, m_GroupPanel.Font ).Width + 12;
				captions.Add( new KeyValuePair<GridColumn, Rectangle>( column, new Rectangle(x, (m_GroupPanel.Height - height) / 2, width, height) ) );
				x += width + 6;
			}
			return captions;
		}

		private void OnGroupPanelPaint( object sender, PaintEventArgs e )
		{
			foreach ( KeyValuePair<GridColumn, Rectangle> caption in GetGroupPanelCaptions() )
			{
				ControlPaint.DrawButton( e.Graphics, caption.Value, ButtonState.Normal );
				TextRenderer.DrawText( e.Graphics, caption.Key.Caption, m_GroupPanel.Font, caption.Value, SystemColors.ControlText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
			}
		}

		/// <summary>
		/// Sorts the rows by the grouped, then the sorted columns, and keeps only the rows that
		/// pass the view's own filter and the column filters. Needs a DataTable or DataView source.
		/// </summary>
		internal void ApplySortAndFilter()
		{
			if ( m_BoundView == null )
				return;
			List<GridColumn> sorted = new List<GridColumn>();
			List<string> filters = new List<string>();
			foreach ( GridColumn column in Columns )
			{
				if ( ! m_BoundView.Table.Columns.Contains(column.FieldName) )
					continue;
				string field = "[" + column.FieldName.Replace( "]", "\\]" ) + "]";
				if ( column.SortOrder != ColumnSortOrder.None || column.GroupIndex >= 0 )
					sorted.Add( column );
				if ( column.FilterInfo.Type == ColumnFilterType.Value )
					filters.Add( column.FilterInfo.Value == null ? field + " IS NULL"
						: field + " = '" + column.FilterInfo.Value.ToString().Replace("'", "''") + "'" );
			}
			sorted.Sort( delegate( GridColumn a, GridColumn b )
			{
				int ga = a.GroupIndex >= 0 ? a.GroupIndex : int.MaxValue, gb = b.GroupIndex >= 0 ? b.GroupIndex : int.MaxValue;
				return ga != gb ? ga.CompareTo( gb ) : a.SortIndex.CompareTo( b.SortIndex );
			} );
			List<string> sort = new List<string>();
			foreach ( GridColumn column in sorted )
				sort.Add( "[" + column.FieldName.Replace( "]", "\\]" ) + "]" + (column.SortOrder == ColumnSortOrder.Descending ? " DESC" : "") );
			m_BoundView.Sort = String.Join( ", ", sort.ToArray() );
			if ( m_BoundView.RowFilter != m_AppliedFilter )
				m_SourceFilter = m_BoundView.RowFilter;
			if ( m_SourceFilter != "" )
				filters.Insert( 0, "(" + m_SourceFilter + ")" );
			m_BoundView.RowFilter = m_AppliedFilter = String.Join( " AND ", filters.ToArray() );
			foreach ( GridColumn column in Columns )
				if ( column.Column.SortMode != DataGridViewColumnSortMode.NotSortable )
					column.Column.HeaderCell.SortGlyphDirection = column.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
						: column.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
			m_Grid.Invalidate();
		}

		internal void OnFilterChanged()
		{
			ApplySortAndFilter();
			if ( ColumnFilterChanged != null )
				ColumnFilterChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// A row heading the rows of a group: its grouped column and that column's level, and the
		/// key of the values its rows share.
		/// </summary>
		private class GroupRow
		{
			public GridColumn Column;
			public int Level;
			public string Key;
		}

		/// <summary>
		/// Lays the rows out anew from the source: its rows in its order, and where columns are
		/// grouped, a group row before the rows of each group, one a level. Only drawn anew when the
		/// layout is the same; the focus goes to the focused item's new handle, or where that is
		/// gone, back to the handle given (the last data row for one past them), or else the first
		/// data row. The items selected are selected at their new rows.
		/// </summary>
		private void FillRows( int focused )
		{
			if ( m_Grid == null )
				return;
			List<GridColumn> grouped = new List<GridColumn>();
			foreach ( GridColumn column in Columns )
				if ( column.GroupIndex >= 0 )
					grouped.Add( column );
			grouped.Sort( delegate( GridColumn a, GridColumn b ) { return a.GroupIndex.CompareTo( b.GroupIndex ); } );
			List<int> rows = new List<int>();
			List<GroupRow> groups = new List<GroupRow>();
			string[] keys = new string[grouped.Count];
			int count = m_List != null ? m_List.Count : 0, editorRow = GridControl.InvalidRowHandle;
			bool kept = false;
			for ( int handle = 0; handle < count; handle++ )
			{
				string key = "";
				for ( int level = 0; level < grouped.Count; level++ )
				{
					key += grouped[level].FieldName + "=" + GetRowCellValue( handle, grouped[level] ) + "\n";
					if ( key == keys[level] )
						continue;
					keys[level] = key;
					GroupRow group = new GroupRow();
					group.Column = grouped[level];
					group.Level = level;
					group.Key = key;
					groups.Add( group );
					rows.Add( -groups.Count );
				}
				rows.Add( handle );
				if ( m_FocusedRecord != null && m_FocusedRecord == GetRecord(handle) )
					focused = handle;
				kept = kept || m_FocusedRecord == GetRecord( handle ) || m_SelectedRecords.Contains( GetRecord(handle) );
				if ( m_ActiveEditor != null && m_EditorRecord == GetRecord(handle) )
					editorRow = handle;
			}
			focused = focused >= count ? count - 1 : focused;
			bool same = rows.Count == m_Layout.Count && groups.Count == m_Groups.Count;
			for ( int i = 0; same && i < rows.Count; i++ )
				same = rows[i] == m_Layout[i];
			for ( int i = 0; same && i < groups.Count; i++ )
				same = groups[i].Key == m_Groups[i].Key;
			m_Groups = groups;
			// A group gone, its key is no longer kept collapsed.
			m_Collapsed.RemoveAll( delegate( string key ) { return ! groups.Exists( delegate( GroupRow group ) { return group.Key == key; } ); } );
			m_Grid.Invalidate();
			// An open editor whose record moves or goes is closed once the present handling ends
			// (which may be its own value's post), its value stored in its record.
			if ( m_ActiveEditor != null && editorRow != m_EditorRow )
			{
				m_EditorRow = editorRow;
				m_Grid.BeginInvoke( new MethodInvoker(CloseMovedEditor) );
			}
			bool moved = ! same || m_Grid.Rows.Count != m_Rows.Count || focused != FocusedRowHandle;
			// Where neither the focused item nor one selected is left (new items), the selection
			// stays as the current cell leaves it: the focused row, where the rows move.
			if ( ! kept && moved )
				m_SelectedRecords = IsDataRow( focused ) ? new List<object>( new object[] { GetRecord(focused) } ) : new List<object>();
			m_Filling = true;
			if ( moved )
			{
				m_Layout = rows;
				ShowExpandedRows( focused );
			}
			else if ( kept )
				SelectRecords( m_SelectedRecords );
			else
				KeepSelectedRecords();
			m_Filling = false;
			if ( moved )
				RaiseFocusedRowChanged();
		}

		/// <summary>
		/// Selects the rows of the items given, and only they, and keeps the items, those of rows
		/// not shown included.
		/// </summary>
		private void SelectRecords( List<object> records )
		{
			bool filling = m_Filling;
			m_Filling = true;
			for ( int i = 0; i < m_Grid.Rows.Count; i++ )
				if ( m_Grid.Rows[i].Selected != records.Contains( GetRecord(RowHandle(i)) ) )
					m_Grid.Rows[i].Selected = ! m_Grid.Rows[i].Selected;
			m_Filling = filling;
			m_SelectedRecords = records;
		}

		/// <summary>
		/// Keeps the items of the data rows selected.
		/// </summary>
		private void KeepSelectedRecords()
		{
			m_SelectedRecords = new List<object>();
			foreach ( DataGridViewRow row in m_Grid.SelectedRows )
				if ( GetRecord(RowHandle(row.Index)) != null )
					m_SelectedRecords.Add( GetRecord(RowHandle(row.Index)) );
		}

		/// <summary>
		/// The caption of a group row: its column's caption and value, or GroupFormat of them
		/// ({0}, {1}) and of the group summaries over the group's rows ({2}).
		/// </summary>
		private string GetGroupText( int index )
		{
			GroupRow group = GetGroupRow( index );
			List<int> handles = new List<int>();
			for ( int i = m_Layout.IndexOf( RowHandle(index) ) + 1; i < m_Layout.Count && (m_Layout[i] >= 0 || GetGroup(m_Layout[i]).Level > group.Level); i++ )
				if ( m_Layout[i] >= 0 )
					handles.Add( m_Layout[i] );
			List<string> summaries = new List<string>();
			foreach ( GridSummaryItem item in m_GroupSummary )
			{
				object result = null;
				decimal sum = 0;
				PropertyDescriptor field = GetField( item.FieldName );
				foreach ( int handle in handles )
				{
					object value = field != null ? field.GetValue( m_List[handle] ) : null;
					if ( value == null || value is DBNull )
						continue;
					if ( result == null || (item.SummaryType == SummaryItemType.Max && Comparer.Default.Compare(value, result) > 0)
						|| (item.SummaryType == SummaryItemType.Min && Comparer.Default.Compare(value, result) < 0) )
						result = value;
					if ( item.SummaryType == SummaryItemType.Sum || item.SummaryType == SummaryItemType.Average )
						sum += Convert.ToDecimal( value );
				}
				result = item.SummaryType == SummaryItemType.Count ? handles.Count : item.SummaryType == SummaryItemType.Sum ? sum
					: item.SummaryType == SummaryItemType.Average ? sum / handles.Count : result;
				summaries.Add( String.Format( item.DisplayFormat != "" ? item.DisplayFormat : item.SummaryType + "={0}", result ) );
			}
			return String.Format( m_GroupFormat != "" ? m_GroupFormat : "{0}: {1}", group.Column.Caption,
				GetRowCellDisplayText( handles[0], group.Column ), String.Join( ", ", summaries.ToArray() ) );
		}

		/// <summary>
		/// Shows the group rows whose groups above are expanded and the data rows of expanded
		/// groups, the rows of the DataGridView, and focuses the row of the handle given, or the
		/// shown row above it; the items selected stay selected. The rows of collapsed groups are
		/// left out, not hidden: Mono's DataGridView counts hidden rows when it moves or scrolls.
		/// </summary>
		private void ShowExpandedRows( int focused )
		{
			List<object> selected = m_SelectedRecords;
			int depth = 0;
			foreach ( GroupRow group in m_Groups )
				depth = Math.Max( depth, group.Level + 1 );
			bool[] expanded = new bool[depth + 1];
			bool[] shown = new bool[m_Layout.Count];
			List<int> rows = new List<int>();
			expanded[0] = true;
			for ( int i = 0; i < m_Layout.Count; i++ )
			{
				GroupRow group = GetGroup( m_Layout[i] );
				shown[i] = expanded[group != null ? group.Level : depth];
				if ( shown[i] )
					rows.Add( m_Layout[i] );
				if ( group != null )
					expanded[group.Level + 1] = shown[i] && ! m_Collapsed.Contains( group.Key );
			}
			int index = m_Layout.IndexOf( focused ) >= 0 ? m_Layout.IndexOf( focused ) : Math.Max( 0, m_Layout.IndexOf(0) );
			while ( index > 0 && ! shown[index] )
				index--;
			// The current cell's column, or the first column shown (Mono's GetFirstColumn answers
			// none).
			DataGridViewColumn column = m_Grid.CurrentCell != null ? m_Grid.Columns[m_Grid.CurrentCell.ColumnIndex] : null;
			for ( int i = 0; i < m_Grid.Columns.Count && (column == null || ! column.Visible); i++ )
				column = m_Grid.Columns[i].Visible ? m_Grid.Columns[i] : null;
			bool same = rows.Count == m_Rows.Count && rows.Count == m_Grid.Rows.Count;
			for ( int i = 0; same && i < rows.Count; i++ )
				same = rows[i] == m_Rows[i];
			if ( ! same )
			{
				bool filling = m_Filling;
				m_Filling = true;
				m_Rows = rows;
				if ( m_ActiveEditor != null )
					m_Grid.BeginInvoke( new MethodInvoker(CloseMovedEditor) );
				m_Grid.CurrentCell = null;
				m_Grid.RowCount = 0;
				if ( m_Grid.Columns.Count > 0 )
					m_Grid.RowCount = rows.Count;
				m_Filling = filling;
			}
			if ( column != null && m_Grid.Rows.Count > 0 )
				m_Grid.CurrentCell = m_Grid.Rows[m_Rows.IndexOf( m_Layout[index] )].Cells[column.Index];
			SelectRecords( selected );
		}

		/// <summary>
		/// The number of rows shown, group rows included.
		/// </summary>
		public int RowCount
		{
			get { return m_Grid != null ? m_Grid.Rows.GetRowCount( DataGridViewElementStates.Visible ) : 0; }
		}

		private bool IsDataRow( int rowHandle )
		{
			return rowHandle >= 0 && m_List != null && rowHandle < m_List.Count;
		}

		/// <summary>
		/// The handle of a row of the DataGridView.
		/// </summary>
		private int RowHandle( int index )
		{
			return index >= 0 && index < m_Rows.Count ? m_Rows[index] : GridControl.InvalidRowHandle;
		}

		/// <summary>
		/// The group row at a row of the DataGridView, or null.
		/// </summary>
		private GroupRow GetGroupRow( int index )
		{
			return GetGroup( RowHandle(index) );
		}

		/// <summary>
		/// The group row of a handle, or null.
		/// </summary>
		private GroupRow GetGroup( int rowHandle )
		{
			return rowHandle < 0 && rowHandle != GridControl.InvalidRowHandle ? m_Groups[-rowHandle - 1] : null;
		}

		private object GetItem( int rowHandle )
		{
			return IsDataRow( rowHandle ) ? m_List[rowHandle] : null;
		}

		/// <summary>
		/// The item of a row, a DataRowView's row, which stays the same through a sort.
		/// </summary>
		private object GetRecord( int rowHandle )
		{
			object item = GetItem( rowHandle );
			return item is DataRowView ? ((DataRowView)item).Row : item;
		}

		/// <summary>
		/// The handle of the row shown at a position, or GridControl.InvalidRowHandle.
		/// </summary>
		public int GetVisibleRowHandle( int visibleIndex )
		{
			for ( int i = 0; m_Grid != null && i < m_Grid.Rows.Count; i++ )
				if ( m_Grid.Rows[i].Visible && visibleIndex-- == 0 )
					return RowHandle( i );
			return GridControl.InvalidRowHandle;
		}

		public override DataRow GetDataRow( int rowHandle )
		{
			DataRowView view = GetItem( rowHandle ) as DataRowView;
			return view != null ? view.Row : null;
		}

		private object GetRowCellValue( int rowHandle, GridColumn column )
		{
			PropertyDescriptor field = column != null ? GetField( column.FieldName ) : null;
			return field != null && IsDataRow( rowHandle ) ? field.GetValue( m_List[rowHandle] ) : null;
		}

		public string GetRowCellDisplayText( int rowHandle, GridColumn column )
		{
			return Convert.ToString( GetRowCellValue(rowHandle, column) );
		}

		/// <summary>
		/// The focused row, or GridControl.InvalidRowHandle.
		/// </summary>
		public int FocusedRowHandle
		{
			get { return m_Grid != null && m_Grid.CurrentCell != null ? RowHandle( m_Grid.CurrentCell.RowIndex ) : GridControl.InvalidRowHandle; }
			set
			{
				int index = m_Layout.IndexOf( value );
				if ( m_Grid == null || index < 0 )
					return;
				// The groups above a row in a collapsed group are expanded.
				int level = m_Rows.Contains( value ) ? 0 : value < 0 ? GetGroup( value ).Level : int.MaxValue;
				for ( int i = index - 1; i >= 0 && level > 0; i-- )
				{
					GroupRow group = GetGroup( m_Layout[i] );
					if ( group != null && group.Level < level )
					{
						level = group.Level;
						m_Collapsed.Remove( group.Key );
					}
				}
				ShowExpandedRows( value );
			}
		}

		public override GridColumn FocusedColumn
		{
			get { return m_Grid != null && m_Grid.CurrentCell != null ? m_Grid.Columns[m_Grid.CurrentCell.ColumnIndex].Tag as GridColumn : null; }
		}

		/// <summary>
		/// Value of the focused cell.
		/// </summary>
		public object FocusedValue
		{
			get { return FocusedColumn != null ? GetRowCellValue( FocusedRowHandle, FocusedColumn ) : null; }
		}

		public int[] GetSelectedRows()
		{
			List<int> rows = new List<int>();
			if ( m_Grid != null )
				foreach ( DataGridViewRow row in m_Grid.SelectedRows )
					rows.Add( RowHandle(row.Index) );
			rows.Sort();
			return rows.ToArray();
		}

		public bool IsRowSelected( int rowHandle )
		{
			int index = m_Rows.IndexOf( rowHandle );
			return index >= 0 && index < m_Grid.Rows.Count && m_Grid.Rows[index].Selected;
		}

		private List<GridColumn> VisibleColumns
		{
			get
			{
				List<GridColumn> columns = new List<GridColumn>();
				foreach ( GridColumn column in Columns )
					if ( column.VisibleIndex >= 0 )
						columns.Add( column );
				columns.Sort( delegate( GridColumn a, GridColumn b ) { return a.VisibleIndex.CompareTo( b.VisibleIndex ); } );
				return columns;
			}
		}

		public int VisibleColumnCount
		{
			get { return VisibleColumns.Count; }
		}

		public GridColumn GetVisibleColumn( int visibleIndex )
		{
			List<GridColumn> columns = VisibleColumns;
			return visibleIndex >= 0 && visibleIndex < columns.Count ? columns[visibleIndex] : null;
		}

		public void BestFitColumns()
		{
			foreach ( GridColumn column in VisibleColumns )
				column.BestFit();
		}

		/// <summary>
		/// While updates are open, deleted rows stay in place, so that row handles keep their rows.
		/// </summary>
		public void BeginUpdate()
		{
			m_UpdateCount++;
		}

		public void EndUpdate()
		{
			m_UpdateCount = Math.Max( 0, m_UpdateCount - 1 );
			if ( m_UpdateCount == 0 )
			{
				foreach ( object item in m_PendingDeletes )
					DeleteItem( item );
				m_PendingDeletes.Clear();
			}
		}

		public void DeleteRow( int rowHandle )
		{
			if ( ! IsDataRow(rowHandle) )
				return;
			object item = m_List[rowHandle];
			if ( m_UpdateCount > 0 )
				m_PendingDeletes.Add( item );
			else
				DeleteItem( item );
		}

		private void DeleteItem( object item )
		{
			if ( item is DataRowView )
				((DataRowView)item).Delete();
			else if ( m_List != null )
			{
				m_List.Remove( item );
				FillRows( FocusedRowHandle );
			}
		}

		/// <summary>
		/// The editor of a cell: the column's, or the view's default, as CustomRowCellEdit chooses.
		/// </summary>
		private RepositoryItem GetCellItem( int rowHandle, GridColumn column )
		{
			RepositoryItem item = column.ColumnEdit ?? m_DefaultEdit;
			if ( CustomRowCellEdit != null )
			{
				CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs( rowHandle, column, item );
				CustomRowCellEdit( this, e );
				item = e.RepositoryItem;
			}
			return item;
		}

		/// <summary>
		/// Opens the editor of the focused cell, as a key would.
		/// </summary>
		public void ShowEditorByKey( KeyEventArgs e )
		{
			ShowCellEditor();
		}

		public override BaseEdit ActiveEditor
		{
			get { return m_ActiveEditor; }
		}

		/// <summary>
		/// Opens the editor of the focused cell unless its column is not editable or a
		/// ShowingEditor handler cancels; a check box cell is toggled instead.
		/// </summary>
		private void ShowCellEditor()
		{
			int row = FocusedRowHandle;
			GridColumn column = FocusedColumn;
			if ( m_Grid == null || m_ActiveEditor != null || ! IsDataRow(row) || column == null || column.IsOption(ColumnOptions.NonEditable) )
				return;
			CancelEventArgs showing = new CancelEventArgs();
			if ( ShowingEditor != null )
				ShowingEditor( this, showing );
			if ( showing.Cancel )
				return;
			RepositoryItem item = GetCellItem( row, column );
			object value = GetRowCellValue( row, column );
			if ( item is RepositoryItemCheckEdit )
			{
				PersistentCheckEdit check = ((RepositoryItemCheckEdit)item).Properties;
				if ( ! check.ReadOnly )
					SetCellValue( row, column, check.IsChecked(value) ? check.ValueUnchecked : check.ValueChecked, true );
				return;
			}
			BaseEdit editor = item != null ? item.CreateEditor() : null;
			if ( editor == null )
				return;
			editor.InGrid = true;
			editor.EditValue = value;
			editor.Bounds = m_Grid.GetCellDisplayRectangle( column.Column.Index, m_Rows.IndexOf(row), false );
			editor.EditValueChanged += delegate
			{
				if ( CellValueChanging != null && editor == m_ActiveEditor )
					CellValueChanging( this, new CellValueChangedEventArgs(row, editor.EditValue) );
			};
			editor.KeyDown += OnEditorKeyDown;
			editor.Validating += OnEditorValidating;
			editor.Leave += delegate { m_Grid.BeginInvoke( new MethodInvoker(delegate { CloseLeftEditor(editor); }) ); };
			m_ActiveEditor = editor;
			m_EditorItem = item;
			m_EditorRow = row;
			m_EditorRecord = GetRecord( row );
			m_EditorColumn = column;
			m_EditorStoredValue = value;
			m_EditorClosing = false;
			m_Grid.Controls.Add( editor );
			editor.FocusText();
			if ( IsBehaviorOption(BehaviorOptionsFlags.AutoSelectAllInEditor) )
				editor.SelectAll();
			if ( ShownEditor != null )
				ShownEditor( this, EventArgs.Empty );
		}

		/// <summary>
		/// Typing in a cell opens its editor with the typed character.
		/// </summary>
		private void OnGridKeyPress( object sender, KeyPressEventArgs e )
		{
			if ( m_ActiveEditor != null || (char.IsControl(e.KeyChar) && e.KeyChar != ' ') )
				return;
			ShowCellEditor();
			if ( m_ActiveEditor != null && ! m_ActiveEditor.ReadOnly && e.KeyChar != ' ' )
			{
				m_ActiveEditor.Text = e.KeyChar.ToString();
				m_ActiveEditor.SelectionStart = m_ActiveEditor.TextLength;
			}
			e.Handled = true;
		}

		private void OnEditorKeyDown( object sender, KeyEventArgs e )
		{
			if ( e.KeyData == Keys.Enter )
				CloseEditor();
			else if ( e.KeyData == Keys.Escape )
				CancelEditor();
			else
				return;
			e.Handled = true;
			e.SuppressKeyPress = true;
			if ( m_ActiveEditor == null )
				m_Grid.Focus();
		}

		/// <summary>
		/// The item's Validating handlers run first; then the value is stored, or the editor
		/// stays open when it can't be.
		/// </summary>
		private void OnEditorValidating( object sender, CancelEventArgs e )
		{
			if ( sender != m_ActiveEditor || m_EditorClosing )
				return;
			if ( m_EditorItem is RepositoryItemTextEdit )
				((RepositoryItemTextEdit)m_EditorItem).RaiseValidating( m_ActiveEditor, e );
			if ( e.Cancel || ! TryPostEditor() )
			{
				e.Cancel = true;
				return;
			}
			m_EditorClosing = true;
			m_Grid.BeginInvoke( new MethodInvoker(HideEditor) );
		}

		/// <summary>
		/// An editor left for another control of the form closes, even where the form raises no
		/// Validating; one left for another window (a dialog its button opened) stays.
		/// </summary>
		private void CloseLeftEditor( BaseEdit editor )
		{
			if ( editor == m_ActiveEditor && ! editor.ContainsFocus && Form.ActiveForm == m_Grid.FindForm() )
				CloseEditor();
		}

		/// <summary>
		/// Stores the editor's value in the cell; a value the field does not take raises
		/// InvalidValueException, whose handler decides what happens.
		/// </summary>
		private bool TryPostEditor()
		{
			BaseEdit editor = m_ActiveEditor;
			if ( editor == null || Equals(editor.EditValue, m_EditorStoredValue) )
				return true;
			// A value is not posted again while its error is reported: the editor's queued close
			// may run inside the error's dialog.
			if ( m_Posting )
				return false;
			m_Posting = true;
			try
			{
				SetCellValue( m_EditorRow, m_EditorColumn, editor.EditValue, false );
				m_EditorStoredValue = editor.EditValue;
				return true;
			}
			catch ( Exception ex )
			{
				InvalidValueExceptionEventArgs e = new InvalidValueExceptionEventArgs( ex );
				if ( InvalidValueException != null )
					InvalidValueException( this, e );
				if ( e.ThrowException )
					throw;
				if ( e.DisplayError )
					MessageBox.Show( m_Grid.FindForm(), ex.Message, "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Error );
				if ( e.IgnoreValue )
					editor.EditValue = m_EditorStoredValue;
				return e.IgnoreValue;
			}
			finally
			{
				m_Posting = false;
			}
		}

		/// <summary>
		/// Writes a value into the field of a row, converted to the field's type, and ends the
		/// row's edit.
		/// </summary>
		private void SetCellValue( int row, GridColumn column, object value, bool changing )
		{
			object item = GetItem( row );
			PropertyDescriptor field = item != null ? TypeDescriptor.GetProperties( item )[column.FieldName] : null;
			if ( field != null )
			{
				Type type = Nullable.GetUnderlyingType( field.PropertyType ) ?? field.PropertyType;
				if ( value == null || value is DBNull || ("" + value == "" && type != typeof(string)) )
					value = item is DataRowView ? (object)DBNull.Value : null;
				else if ( ! type.IsInstanceOfType(value) )
					value = Convert.ChangeType( value, type );
			}
			if ( changing && CellValueChanging != null )
				CellValueChanging( this, new CellValueChangedEventArgs(row, value) );
			if ( field != null )
				field.SetValue( item, value );
			if ( CellValueChanged != null )
				CellValueChanged( this, new CellValueChangedEventArgs(row, value) );
			if ( item is IEditableObject )
				((IEditableObject)item).EndEdit();
			m_Grid.Invalidate();
		}

		/// <summary>
		/// Stores the open editor's value and leaves the editor open.
		/// </summary>
		public void PostEditor()
		{
			TryPostEditor();
		}

		/// <summary>
		/// Validates and stores the open editor's value, then closes the editor; it stays open
		/// when a handler cancels or the value can't be stored.
		/// </summary>
		public override void CloseEditor()
		{
			BaseEdit editor = m_ActiveEditor;
			if ( editor != null && (m_EditorClosing || editor.ValidateValue()) )
				HideEditor();
		}

		/// <summary>
		/// Closes an editor that the rows laid out anew moved away from: its value is stored in
		/// its record, or dropped where that is gone or the value can't be stored; once, where
		/// more than one re-layout asked.
		/// </summary>
		private void CloseMovedEditor()
		{
			if ( m_ActiveEditor == null || m_ActiveEditor == m_MovedEditor )
				return;
			m_MovedEditor = m_ActiveEditor;
			if ( IsDataRow(m_EditorRow) )
				CloseEditor();
			CancelEditor();
		}

		/// <summary>
		/// Closes the open editor without storing its value.
		/// </summary>
		private void CancelEditor()
		{
			m_EditorClosing = true;
			HideEditor();
		}

		private void HideEditor()
		{
			BaseEdit editor = m_ActiveEditor;
			if ( editor == null )
				return;
			m_ActiveEditor = null;
			m_EditorItem = null;
			bool focused = editor.ContainsFocus;
			m_Grid.Controls.Remove( editor );
			editor.Dispose();
			if ( focused )
				m_Grid.Focus();
		}

		public override void UpdateCurrentRow()
		{
			if ( GetItem(FocusedRowHandle) is IEditableObject )
				((IEditableObject)GetItem(FocusedRowHandle)).EndEdit();
		}

		public void CancelUpdateCurrentRow()
		{
			CancelEditor();
			if ( GetItem(FocusedRowHandle) is IEditableObject )
				((IEditableObject)GetItem(FocusedRowHandle)).CancelEdit();
		}

		private void OnCurrentCellChanged( object sender, EventArgs e )
		{
			if ( m_Filling )
				return;
			CloseEditor();
			RaiseFocusedRowChanged();
			if ( (Control.ModifierKeys & Keys.Shift) == 0 )
				m_AnchorRecord = m_FocusedRecord;
		}

		private void RaiseFocusedRowChanged()
		{
			int row = FocusedRowHandle;
			// Where no column is shown for a current cell, the item stays, to be focused again.
			if ( row != GridControl.InvalidRowHandle )
				m_FocusedRecord = GetRecord( row );
			if ( row != m_FocusedRow )
			{
				m_FocusedRow = row;
				if ( FocusedRowChanged != null )
					FocusedRowChanged( this, new FocusedRowChangedEventArgs() );
			}
		}

		/// <summary>
		/// Colours a cell from the grid's styles: "Row", then "SelectedRow", "FocusedRow" or
		/// "FocusedCell"; a RowCellStyle handler can give another style.
		/// </summary>
		private void OnCellFormatting( object sender, DataGridViewCellFormattingEventArgs e )
		{
			int handle = RowHandle( e.RowIndex );
			GridColumn column = IsDataRow( handle ) && e.ColumnIndex >= 0 ? m_Grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
			if ( column == null )
				return;
			ViewStyles styles = GridControl.Styles;
			DataGridViewCell current = m_Grid.CurrentCell;
			bool selected = m_Grid.Rows[e.RowIndex].Selected;
			ViewStyle style = styles.Find( "Row" );
			if ( style != null )
				style.ApplyTo( e.CellStyle, false );
			if ( current != null && current.RowIndex == e.RowIndex )
				style = (current.ColumnIndex == e.ColumnIndex ? styles.Find("FocusedCell") : null) ?? styles.Find( "FocusedRow" ) ?? style;
			else if ( selected )
				style = styles.Find( "SelectedRow" ) ?? style;
			if ( RowCellStyle != null )
			{
				ViewStyle copy = new ViewStyle();
				if ( style != null )
					style.AssignTo( copy );
				if ( copy.Font == null )
					copy.Font = e.CellStyle.Font ?? m_Grid.Font;
				RowCellStyleEventArgs args = new RowCellStyleEventArgs( handle, column, copy );
				RowCellStyle( this, args );
				style = args.CellStyle;
			}
			if ( style != null )
				style.ApplyTo( e.CellStyle, selected );
		}

		/// <summary>
		/// Draws a check box or an image where the cell's editor shows one.
		/// </summary>
		private void OnCellPainting( object sender, DataGridViewCellPaintingEventArgs e )
		{
			GridColumn column = e.RowIndex >= 0 && e.ColumnIndex >= 0 ? m_Grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
			if ( column == null )
				return;
			RepositoryItem item = GetCellItem( RowHandle(e.RowIndex), column );
			if ( ! (item is RepositoryItemCheckEdit) && ! (item is RepositoryItemPickImage) )
				return;
			Rectangle bounds = e.CellBounds;
			e.Paint( bounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground );
			if ( item is RepositoryItemCheckEdit )
			{
				PersistentCheckEdit check = ((RepositoryItemCheckEdit)item).Properties;
				int x = check.CheckAlign == CheckAlignStyles.Center ? bounds.X + (bounds.Width - 13) / 2 : bounds.X + 3;
				ControlPaint.DrawCheckBox( e.Graphics, new Rectangle(x, bounds.Y + (bounds.Height - 13) / 2, 13, 13),
					check.IsChecked(e.Value) ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat );
			}
			else
			{
				PersistentPickImage pick = ((RepositoryItemPickImage)item).Properties;
				PickImageItem shown = pick.Items.FindByValue( e.Value );
				int x = bounds.X + 2;
				if ( shown != null && pick.SmallImages != null && shown.ImageIndex >= 0 && shown.ImageIndex < pick.SmallImages.Images.Count )
				{
					Image image = pick.SmallImages.Images[shown.ImageIndex];
					e.Graphics.DrawImage( image, x, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height );
					x += image.Width + 2;
				}
				if ( shown != null && shown.Caption != "" )
					TextRenderer.DrawText( e.Graphics, shown.Caption, e.CellStyle.Font, new Rectangle(x, bounds.Y, bounds.Right - x, bounds.Height),
						(e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor,
						TextFormatFlags.VerticalCenter | TextFormatFlags.Left );
			}
			e.Handled = true;
		}

		/// <summary>
		/// Draws a group row over its cells as one band: its button, a minus when expanded and a
		/// plus when collapsed, and its caption.
		/// </summary>
		private void OnRowPostPaint( object sender, DataGridViewRowPostPaintEventArgs e )
		{
			GroupRow group = GetGroupRow( e.RowIndex );
			if ( group == null )
				return;
			Rectangle button = GetGroupButton( e.RowIndex );
			int middle = button.Y + button.Height / 2, left = m_Grid.RowHeadersVisible ? m_Grid.RowHeadersWidth : 0;
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			using ( Brush back = new SolidBrush(selected ? m_Grid.DefaultCellStyle.SelectionBackColor : SystemColors.ControlLight) )
				e.Graphics.FillRectangle( back, e.RowBounds.X + left, e.RowBounds.Y, e.RowBounds.Width - left, e.RowBounds.Height - 1 );
			e.Graphics.DrawLine( SystemPens.ControlDark, e.RowBounds.X + left, e.RowBounds.Bottom - 1, e.RowBounds.Right, e.RowBounds.Bottom - 1 );
			e.Graphics.FillRectangle( SystemBrushes.Window, button );
			e.Graphics.DrawRectangle( SystemPens.ControlDarkDark, button );
			e.Graphics.DrawLine( SystemPens.ControlText, button.X + 2, middle, button.Right - 2, middle );
			if ( m_Collapsed.Contains(group.Key) )
				e.Graphics.DrawLine( SystemPens.ControlText, button.X + button.Width / 2, button.Y + 2, button.X + button.Width / 2, button.Bottom - 2 );
			Rectangle text = new Rectangle( button.Right + 4, e.RowBounds.Y, e.RowBounds.Right - button.Right - 4, e.RowBounds.Height );
			TextRenderer.DrawText( e.Graphics, GetGroupText(e.RowIndex), m_Grid.Font, text,
				selected ? m_Grid.DefaultCellStyle.SelectionForeColor : m_Grid.DefaultCellStyle.ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis );
		}

		/// <summary>
		/// The button of a group row, indented by its level.
		/// </summary>
		private Rectangle GetGroupButton( int index )
		{
			Rectangle row = m_Grid.GetRowDisplayRectangle( index, false );
			int x = (m_Grid.RowHeadersVisible ? m_Grid.RowHeadersWidth : 0) + 4 + 16 * GetGroupRow( index ).Level;
			return new Rectangle( x, row.Y + (row.Height - 9) / 2, 9, 9 );
		}

		/// <summary>
		/// The part of the view at a point of the grid control: the group panel or a grouped
		/// column's caption in it, a column header, the headers' corner, a cell.
		/// </summary>
		public GridHitInfo CalcHitInfo( Point point )
		{
			if ( m_GroupPanel.Visible && m_GroupPanel.Bounds.Contains(point) )
			{
				foreach ( KeyValuePair<GridColumn, Rectangle> caption in GetGroupPanelCaptions() )
					if ( caption.Value.Contains( point.X - m_GroupPanel.Left, point.Y - m_GroupPanel.Top ) )
						return new GridHitInfo( GridHitTest.GroupPanelColumn, caption.Key );
				return new GridHitInfo( GridHitTest.GroupPanel, null );
			}
			DataGridView.HitTestInfo hit = m_Grid.HitTest( point.X - m_Grid.Left, point.Y - m_Grid.Top );
			GridColumn column = hit.ColumnIndex >= 0 ? m_Grid.Columns[hit.ColumnIndex].Tag as GridColumn : null;
			GridHitTest test = hit.Type == DataGridViewHitTestType.ColumnHeader ? GridHitTest.Column
				: hit.Type == DataGridViewHitTestType.Cell ? GridHitTest.RowCell
				: hit.Type == DataGridViewHitTestType.TopLeftHeader ? GridHitTest.ColumnPanel : GridHitTest.EmptyRow;
			return new GridHitInfo( test, column );
		}

		public bool CanResizeColumn( GridColumn column )
		{
			return column != null && column.IsOption( ColumnOptions.CanResized );
		}

		public bool CanShowFilterButton( GridColumn column )
		{
			return column != null && column.IsOption( ColumnOptions.CanFiltered );
		}

		public int GroupedColumnCount
		{
			get
			{
				int count = 0;
				foreach ( GridColumn column in Columns )
					if ( column.GroupIndex >= 0 )
						count++;
				return count;
			}
		}

		public void ClearGrouping()
		{
			foreach ( GridColumn column in Columns )
				column.GroupIndex = -1;
		}

		public void ExpandAllGroups()
		{
			m_Collapsed.Clear();
			if ( m_Grid != null )
				ShowExpandedRows( FocusedRowHandle );
		}

		/// <summary>
		/// Leaves the group rows of the first level shown; the focus moves to the group row of a
		/// row hidden.
		/// </summary>
		public void CollapseAllGroups()
		{
			foreach ( GroupRow group in m_Groups )
				if ( ! m_Collapsed.Contains(group.Key) )
					m_Collapsed.Add( group.Key );
			if ( m_Grid != null )
				ShowExpandedRows( FocusedRowHandle );
		}

		/// <summary>
		/// Opens the customization window, the hidden columns by caption; a column double-clicked
		/// there is shown again, after the others, and a column header dragged onto it is hidden.
		/// </summary>
		public void ColumnsCustomization()
		{
			Form window = m_CustomizationList != null ? m_CustomizationList.FindForm() : null;
			if ( window == null || window.IsDisposed )
			{
				m_CustomizationList = new ListBox();
				m_CustomizationList.Dock = DockStyle.Fill;
				m_CustomizationList.DisplayMember = "Caption";
				m_CustomizationList.DoubleClick += delegate
				{
					if ( m_CustomizationList.SelectedItem != null )
						((GridColumn)m_CustomizationList.SelectedItem).VisibleIndex = Columns.Count;
					FillCustomizationList();
				};
				Point corner = GridControl.PointToScreen( new Point(GridControl.Width, GridControl.Height) );
				window = new Form();
				window.Text = "Customization";
				window.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				window.ShowInTaskbar = false;
				window.StartPosition = FormStartPosition.Manual;
				window.Bounds = new Rectangle( corner.X - 170, corner.Y - 210, 160, 200 );
				window.Owner = GridControl.FindForm();
				window.Controls.Add( m_CustomizationList );
			}
			FillCustomizationList();
			window.Show();
			window.Activate();
		}

		/// <summary>
		/// A column header dropped on the customization window hides its column there.
		/// </summary>
		private void OnGridMouseUp( object sender, MouseEventArgs e )
		{
			GridColumn column = m_DraggedColumn;
			Form window = m_CustomizationList != null ? m_CustomizationList.FindForm() : null;
			m_DraggedColumn = null;
			if ( column != null && window != null && window.Visible && window.Bounds.Contains(m_Grid.PointToScreen(e.Location))
				&& column.IsOption(ColumnOptions.ShowInCustomizationForm) )
			{
				column.VisibleIndex = -1;
				FillCustomizationList();
			}
		}

		private void FillCustomizationList()
		{
			m_CustomizationList.Items.Clear();
			foreach ( GridColumn column in Columns )
				if ( column.StoredVisibleIndex < 0 && column.IsOption(ColumnOptions.ShowInCustomizationForm) )
					m_CustomizationList.Items.Add( column );
		}

		/// <summary>
		/// Passes a grid menu click on; no handler takes it, so it stays unhandled.
		/// </summary>
		public void InvokeMenuItemClick( GridMenuItemClickEventArgs e )
		{
		}

		public void LayoutChanged()
		{
			if ( m_Grid != null )
				m_Grid.Invalidate();
		}
	}
}
