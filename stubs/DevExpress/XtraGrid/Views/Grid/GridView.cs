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
	/// Shows the rows of its grid control in columns, one DataGridView row a row: a row handle is
	/// the row's position on screen. A cell is edited by the editor its repository item creates,
	/// laid over the cell, and the value is written back to the data source.
	/// </summary>
	public class GridView : ColumnView, ISupportInitialize
	{
		private DataGridView m_Grid;
		private Panel m_GroupPanel;
		private ListBox m_CustomizationList;
		private DataView m_BoundView;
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
		private GridColumn m_EditorColumn;
		private object m_EditorStoredValue;
		private bool m_EditorClosing;
		private int m_FocusedRow = GridControl.InvalidRowHandle;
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
		/// Summaries of the groups; rows are not drawn in groups, so they are only kept.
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
			m_Grid.CellFormatting += OnCellFormatting;
			m_Grid.CellPainting += OnCellPainting;
			m_Grid.CurrentCellChanged += OnCurrentCellChanged;
			m_Grid.SelectionChanged += delegate { if ( SelectionChanged != null ) SelectionChanged( this, new SelectionChangedEventArgs() ); };
			m_Grid.CellMouseDown += delegate( object sender, DataGridViewCellMouseEventArgs e )
			{
				DataGridViewCell current = m_Grid.CurrentCell;
				m_ClickOnCurrent = current != null && current.RowIndex == e.RowIndex && current.ColumnIndex == e.ColumnIndex;
			};
			m_Grid.CellMouseClick += delegate( object sender, DataGridViewCellMouseEventArgs e )
			{
				if ( e.Button == MouseButtons.Left && e.RowIndex >= 0 && (m_ClickOnCurrent || IsBehaviorOption(BehaviorOptionsFlags.ImmediateEditor)) )
					ShowCellEditor();
			};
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
			m_Grid.Sorted += OnSorted;
			// A left click on a header sorts by its column; the other buttons are left to the menus.
			m_Grid.ColumnHeaderMouseClick += delegate( object sender, DataGridViewCellMouseEventArgs e )
			{
				DataGridViewColumn column = m_Grid.Columns[e.ColumnIndex];
				if ( e.Button == MouseButtons.Left && column.SortMode != DataGridViewColumnSortMode.NotSortable )
					m_Grid.Sort( column, column == m_Grid.SortedColumn && m_Grid.SortOrder == SortOrder.Ascending
						? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending );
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
			int focused = FocusedRowHandle;
			object source = GridControl.DataSource;
			object list = source is DataTable ? new DataView( (DataTable)source ) : source;
			m_BoundView = list as DataView;
			if ( Columns.Count == 0 && list != null )
				PopulateColumns( list );
			ApplySortAndFilter();
			m_Grid.DataSource = list;
			FocusedRowHandle = focused;
		}

		/// <summary>
		/// Binds the rows anew, after a column's field changed.
		/// </summary>
		internal void Rebind()
		{
			m_Grid.DataSource = null;
			Bind();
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
			int displayIndex = 0;
			foreach ( GridColumn column in shown )
			{
				// A grouped column shows in its group rows, not among the cells.
				column.Column.Visible = column.GroupIndex < 0;
				column.Column.DisplayIndex = displayIndex++;
			}
			foreach ( GridColumn column in Columns )
				if ( column.StoredVisibleIndex < 0 )
				{
					column.Column.Visible = false;
					column.Column.DisplayIndex = displayIndex++;
				}
			m_GroupPanel.Invalidate();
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
		}

		internal void OnFilterChanged()
		{
			ApplySortAndFilter();
			if ( ColumnFilterChanged != null )
				ColumnFilterChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// A sort by a column header click is kept as the columns' sort order.
		/// </summary>
		private void OnSorted( object sender, EventArgs e )
		{
			foreach ( GridColumn column in Columns )
			{
				bool byColumn = column.Column == m_Grid.SortedColumn;
				column.SortIndex = byColumn ? 0 : -1;
				column.SortOrder = ! byColumn ? ColumnSortOrder.None
					: m_Grid.SortOrder == SortOrder.Descending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
			}
			if ( EndSorting != null )
				EndSorting( this, EventArgs.Empty );
		}

		public int RowCount
		{
			get { return m_Grid != null ? m_Grid.Rows.Count : 0; }
		}

		private bool IsValidRow( int rowHandle )
		{
			return rowHandle >= 0 && rowHandle < RowCount;
		}

		public int GetVisibleRowHandle( int visibleIndex )
		{
			return visibleIndex;
		}

		public override DataRow GetDataRow( int rowHandle )
		{
			DataRowView view = IsValidRow( rowHandle ) ? m_Grid.Rows[rowHandle].DataBoundItem as DataRowView : null;
			return view != null ? view.Row : null;
		}

		private object GetRowCellValue( int rowHandle, GridColumn column )
		{
			return IsValidRow( rowHandle ) && column.Column.Index >= 0 ? m_Grid.Rows[rowHandle].Cells[column.Column.Index].Value : null;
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
			get { return m_Grid != null && m_Grid.CurrentCell != null ? m_Grid.CurrentCell.RowIndex : GridControl.InvalidRowHandle; }
			set
			{
				if ( ! IsValidRow(value) )
					return;
				DataGridViewColumn column = m_Grid.CurrentCell != null ? m_Grid.Columns[m_Grid.CurrentCell.ColumnIndex]
					: m_Grid.Columns.GetFirstColumn( DataGridViewElementStates.Visible );
				if ( column != null )
					m_Grid.CurrentCell = m_Grid.Rows[value].Cells[column.Index];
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
					rows.Add( row.Index );
			rows.Sort();
			return rows.ToArray();
		}

		public bool IsRowSelected( int rowHandle )
		{
			return IsValidRow( rowHandle ) && m_Grid.Rows[rowHandle].Selected;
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
			if ( ! IsValidRow(rowHandle) )
				return;
			object item = m_Grid.Rows[rowHandle].DataBoundItem;
			if ( m_UpdateCount > 0 )
				m_PendingDeletes.Add( item );
			else
				DeleteItem( item );
		}

		private void DeleteItem( object item )
		{
			if ( item is DataRowView )
				((DataRowView)item).Delete();
			else if ( m_Grid.DataSource is IList )
				((IList)m_Grid.DataSource).Remove( item );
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
			if ( m_Grid == null || m_ActiveEditor != null || ! IsValidRow(row) || column == null || column.IsOption(ColumnOptions.NonEditable) )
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
			editor.Bounds = m_Grid.GetCellDisplayRectangle( column.Column.Index, row, false );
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
		}

		/// <summary>
		/// Writes a value into the field of a row, converted to the field's type, and ends the
		/// row's edit.
		/// </summary>
		private void SetCellValue( int row, GridColumn column, object value, bool changing )
		{
			object item = m_Grid.Rows[row].DataBoundItem;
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
			else
				m_Grid.Rows[row].Cells[column.Column.Index].Value = value;
			if ( CellValueChanged != null )
				CellValueChanged( this, new CellValueChangedEventArgs(row, value) );
			if ( item is IEditableObject )
				((IEditableObject)item).EndEdit();
			m_Grid.InvalidateRow( Math.Min(row, RowCount - 1) );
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
			int row = FocusedRowHandle;
			if ( IsValidRow(row) && m_Grid.Rows[row].DataBoundItem is IEditableObject )
				((IEditableObject)m_Grid.Rows[row].DataBoundItem).EndEdit();
		}

		public void CancelUpdateCurrentRow()
		{
			CancelEditor();
			int row = FocusedRowHandle;
			if ( IsValidRow(row) && m_Grid.Rows[row].DataBoundItem is IEditableObject )
				((IEditableObject)m_Grid.Rows[row].DataBoundItem).CancelEdit();
		}

		private void OnCurrentCellChanged( object sender, EventArgs e )
		{
			CloseEditor();
			int row = FocusedRowHandle;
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
			GridColumn column = e.RowIndex >= 0 && e.ColumnIndex >= 0 ? m_Grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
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
				RowCellStyleEventArgs args = new RowCellStyleEventArgs( e.RowIndex, column, copy );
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
			RepositoryItem item = GetCellItem( e.RowIndex, column );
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

		/// <summary>
		/// Rows are not drawn in groups, so there is nothing to expand or collapse.
		/// </summary>
		public void ExpandAllGroups()
		{
		}

		public void CollapseAllGroups()
		{
		}

		/// <summary>
		/// Opens the customization window, the hidden columns by caption; a column double-clicked
		/// there is shown again, after the others.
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
