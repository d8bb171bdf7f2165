using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Children inspector: a grid with one row per child of the inspected object (or top object of the
	/// inspected application) and one column per property of the child class, led by an image column
	/// showing each child's state. The rows come from the object's shared children table, so they
	/// follow every change of the children. Actions
	/// started in the grid apply to the focused child (or to the inspected object for actions aimed
	/// at the grid's parent); its popup menu offers the focused child's actions.
	/// </summary>
	public class CxDefaultChildrenInspectorFrame : CxAbstractInspectorFrame
	{
		/// <summary>
		/// Column of the children table holding the state image index (see ilObjectState).
		/// </summary>
		public const string STATE_IMAGE_FIELD_NAME = "SYS_ObjectStateImage";
		/// <summary>
		/// Image indexes of ilObjectState (see CxImages): invalid child and child with warnings; a valid
		/// child shows no image.
		/// </summary>
		public const int STATE_IMAGE_INVALID = 0;
		public const int STATE_IMAGE_WARNING = 1;

		protected System.Windows.Forms.Panel pnMain;
		protected DevExpress.XtraGrid.GridControl gdMain;
		protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
		protected DevExpress.XtraEditors.Repository.PersistentRepository rpGridMain;
		protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedGridMainDefault;
		protected DevExpress.XtraEditors.Repository.RepositoryItemPickImage rpcbObjectStateImage;
		protected System.Windows.Forms.ImageList ilObjectState;
		/// <summary>
		/// Bar manager holding the items of the grid's popup menu.
		/// </summary>
		protected DevExpress.XtraBars.BarManager bmPopupMenu;
		protected DevExpress.XtraBars.PopupMenu pmGrid;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The inspected object's children table; released in Dispose.
		/// </summary>
		protected CxRepositoryObjectsTable m_ChildrenTable;
		/// <summary>
		/// The children table's data table (reading CxRepositoryObjectsTable.DataTable refreshes it).
		/// </summary>
		protected DataTable m_DataTable;
		protected DataView m_DataView;
		protected GridColumn m_StateImageColumn;
		protected CxRepositoryObject m_LastFocusedObject;
		protected bool m_IsStateImageUpdating = false;

		/// <summary>
		/// Raised when another child becomes the focused row.
		/// </summary>
		public event DxChildInspectorRowChanged OnFocusedRowChanged;

		public CxDefaultChildrenInspectorFrame()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public CxDefaultChildrenInspectorFrame(IxDisplayable obj) : base(obj)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				ReleaseChildrenTable();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Loading
		protected override void FrameLoad()
		{
			base.FrameLoad();
			if (ilObjectState.Images.Count == 0)
			{
				CxImages.LoadObjectStatusImages(ilObjectState);
			}
			gdMain.BeginUpdate();
			try
			{
				InitDataTable();
				InitGridColumns();
				gdMain.DataSource = m_DataView;
			}
			finally
			{
				gdMain.EndUpdate();
			}
			CorrectFocusedRow();
			DoOnFocusedRowChanged();
		}

		/// <summary>
		/// Takes the children table of the inspected object (a table of the top objects for a loaded
		/// application) and adds the state image column to it.
		/// </summary>
		protected virtual void InitDataTable()
		{
			CxRepositoryApplication app = m_Displayable as CxRepositoryApplication;
			if (Object != null)
			{
				m_ChildrenTable = Object.CreateChildrenTable();
			}
			else if (app != null && app.IsLoaded)
			{
				m_ChildrenTable = new CxRepositoryObjectsTable(app.Repository, app.Objects);
			}
			else
			{
				return;
			}
			m_DataTable = m_ChildrenTable.DataTable;
			DataTable table = m_DataTable;
			if (table == null)
			{
				return;
			}
			if (!table.Columns.Contains(STATE_IMAGE_FIELD_NAME))
			{
				table.Columns.Add(STATE_IMAGE_FIELD_NAME, typeof(int));
			}
			table.RowChanged += new DataRowChangeEventHandler(DoOnChildrenTableRowChanged);
			GetRepository().ObjectStateChanged += new CxRepositoryObjectStateChangeHandler(DoOnObjectStateChanged);
			UpdateStateImages();
			m_DataView = table.DefaultView;
		}

		protected void ReleaseChildrenTable()
		{
			if (m_ChildrenTable != null)
			{
				if (m_DataTable != null)
				{
					m_DataTable.RowChanged -= new DataRowChangeEventHandler(DoOnChildrenTableRowChanged);
				}
				GetRepository().ObjectStateChanged -= new CxRepositoryObjectStateChangeHandler(DoOnObjectStateChanged);
				m_ChildrenTable = null;
				m_DataTable = null;
				m_DataView = null;
				if (Object != null)
				{
					Object.DisposeChildrenTable();
				}
			}
		}

		/// <summary>
		/// The repository of the inspected object or application.
		/// </summary>
		protected CxRepository GetRepository()
		{
			return Object != null ? Object.Repository : ((CxRepositoryApplication) m_Displayable).Repository;
		}

		/// <summary>
		/// Creates the state image column and one column for each shown property of the child class.
		/// </summary>
		protected virtual void InitGridColumns()
		{
			if (m_DataView == null)
			{
				return;
			}
			ArrayList columns = new ArrayList();
			if (GetIsStateImageShown())
			{
				m_StateImageColumn = new GridColumn();
				m_StateImageColumn.FieldName = STATE_IMAGE_FIELD_NAME;
				m_StateImageColumn.Caption = " ";
				m_StateImageColumn.ColumnEdit = rpcbObjectStateImage;
				m_StateImageColumn.Options = ColumnOptions.CanFocused | ColumnOptions.NonEditable;
				m_StateImageColumn.Width = 20;
				m_StateImageColumn.MinWidth = 20;
				columns.Add(m_StateImageColumn);
			}
			CxRepositoryObject sample = GetSampleChild();
			foreach (string name in GetColumnNames(sample))
			{
				DataColumn dataColumn = m_DataView.Table.Columns[name];
				GridColumn column = new GridColumn();
				column.FieldName = name;
				column.Caption = CxUtils.Nvl(dataColumn.Caption, name).ToString();
				column.Options = ColumnOptions.CanFocused | ColumnOptions.CanMoved | ColumnOptions.CanResized |
					ColumnOptions.CanSorted | ColumnOptions.ShowCaption;
				CxAbstractProperty prop = sample != null ? sample.FindProperty(name) : null;
				int width = prop != null ? CxUtils.ParseInt(prop.FindAttr("PropertyGridColumnFixedWidth"), -1) : -1;
				if (width > 0)
				{
					column.Width = width;
					column.MinWidth = width;
				}
				columns.Add(column);
			}
			for (int i = 0; i < columns.Count; i++)
			{
				((GridColumn) columns[i]).VisibleIndex = i;
			}
			gvMain.Columns.AddRange((GridColumn[]) columns.ToArray(typeof(GridColumn)));
		}

		/// <summary>
		/// A child used to read the property attributes of the child class, or null.
		/// </summary>
		protected CxRepositoryObject GetSampleChild()
		{
			foreach (DataRowView rowView in m_DataView)
			{
				CxRepositoryObject obj = CxRepositoryObject.GetObjectReference(rowView.Row);
				if (obj != null)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Property columns shown in the grid: the list of the ChildrenInspectorColumnNames attribute
		/// when given, else every property column that is not hidden (description and dates only when
		/// the ShowDescInChildInspector / ShowObjectDateInChildInspector attributes ask for them),
		/// ordered by the PropertyGridColumnOrder attribute.
		/// </summary>
		protected virtual IList GetColumnNames(CxRepositoryObject sample)
		{
			DataColumnCollection dataColumns = m_DataView.Table.Columns;
			ArrayList names = new ArrayList();
			string list = FindConsoleAttr(m_Displayable, "ChildrenInspectorColumnNames");
			if (CxUtils.NotEmpty(list))
			{
				foreach (string name in list.Split(',', ';'))
				{
					if (dataColumns.Contains(name.Trim()))
					{
						names.Add(name.Trim());
					}
				}
				return names;
			}
			bool showDesc = FindConsoleAttr(m_Displayable, "ShowDescInChildInspector") == "Y";
			bool showDates = FindConsoleAttr(m_Displayable, "ShowObjectDateInChildInspector") == "Y";
			ArrayList orders = new ArrayList();
			foreach (DataColumn dataColumn in dataColumns)
			{
				string name = dataColumn.ColumnName;
				if (name.StartsWith("SYS_") || name == "ClassDescription" || (name == "Description" && !showDesc) ||
					((name == "CreationDate" || name == "ModificationDate") && !showDates))
				{
					continue;
				}
				CxAbstractProperty prop = sample != null ? sample.FindProperty(name) : null;
				if (prop != null && ((prop.IsHidden && name != "Description") || prop.FindAttr("PropertyIsHiddenInChildrenInspector") == "Y"))
				{
					continue;
				}
				int order = prop != null ? CxUtils.ParseInt(prop.FindAttr("PropertyGridColumnOrder"), names.Count) : names.Count;
				int index = 0;
				while (index < orders.Count && (int) orders[index] <= order)
				{
					index++;
				}
				orders.Insert(index, order);
				names.Insert(index, name);
			}
			return names;
		}

		protected virtual bool GetIsStateImageShown()
		{
			return FindConsoleAttr(m_Displayable, "ShowStateImageInChildInspector") != "N";
		}
		#endregion

		#region State images
		/// <summary>
		/// Image index showing the child's state.
		/// </summary>
		protected virtual object GetStateImageIndex(CxRepositoryObject obj)
		{
			if (obj != null && !obj.IsValid)
			{
				return STATE_IMAGE_INVALID;
			}
			return (obj != null && obj.IsWarning) ? (object) STATE_IMAGE_WARNING : DBNull.Value;
		}

		protected void UpdateStateImage(DataRow row)
		{
			if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached ||
				!row.Table.Columns.Contains(STATE_IMAGE_FIELD_NAME))
			{
				return;
			}
			object index = GetStateImageIndex(CxRepositoryObject.GetObjectReference(row));
			if (!index.Equals(row[STATE_IMAGE_FIELD_NAME]))
			{
				m_IsStateImageUpdating = true;
				try
				{
					row[STATE_IMAGE_FIELD_NAME] = index;
				}
				finally
				{
					m_IsStateImageUpdating = false;
				}
			}
		}

		protected void UpdateStateImages()
		{
			if (m_DataTable != null)
			{
				foreach (DataRow row in m_DataTable.Rows)
				{
					UpdateStateImage(row);
				}
			}
		}

		private void DoOnChildrenTableRowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (!m_IsStateImageUpdating && (e.Action == DataRowAction.Add || e.Action == DataRowAction.Change))
			{
				UpdateStateImage(e.Row);
			}
		}

		private void DoOnObjectStateChanged(object sender, CxRepositoryObjectStateChangeEventArgs e)
		{
			if (e.Object != null && e.Object.Parent == Object && m_DataTable != null)
			{
				DataRow row = GetRepository().FindObjectDataRow(m_DataTable, e.Object);
				if (row != null)
				{
					UpdateStateImage(row);
				}
			}
		}
		#endregion

		#region Selection
		/// <summary>
		/// The child of the row, or null for no row or an invalid handle.
		/// </summary>
		public virtual CxRepositoryObject GetObjectByRow(int rowHandle)
		{
			if (rowHandle < 0)
			{
				return null;
			}
			return CxRepositoryObject.GetObjectReference(gvMain.GetDataRow(rowHandle));
		}

		/// <summary>
		/// The focused child, or null.
		/// </summary>
		public virtual CxRepositoryObject GetSelectedObject()
		{
			return GetObjectByRow(gvMain.FocusedRowHandle);
		}

		/// <summary>
		/// The selected children, or the focused one when no row is marked selected.
		/// </summary>
		public virtual IList GetSelectedObjects()
		{
			ArrayList list = new ArrayList();
			int[] rows = gvMain.GetSelectedRows();
			if (rows != null)
			{
				foreach (int rowHandle in rows)
				{
					CxRepositoryObject obj = GetObjectByRow(rowHandle);
					if (obj != null)
					{
						list.Add(obj);
					}
				}
			}
			if (list.Count == 0 && GetSelectedObject() != null)
			{
				list.Add(GetSelectedObject());
			}
			return list;
		}

		/// <summary>
		/// Focuses the row of the child; returns false when the child has no row.
		/// </summary>
		public virtual bool SelectObject(CxRepositoryObject obj)
		{
			for (int i = 0; obj != null && i < gvMain.RowCount; i++)
			{
				int rowHandle = gvMain.GetVisibleRowHandle(i);
				if (GetObjectByRow(rowHandle) == obj)
				{
					gvMain.FocusedRowHandle = rowHandle;
					DoOnFocusedRowChanged();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the focus on an existing row after rows were removed or added.
		/// </summary>
		protected virtual void CorrectFocusedRow()
		{
			int count = gvMain.RowCount;
			if (count == 0)
			{
				return;
			}
			if (gvMain.FocusedRowHandle >= count)
			{
				gvMain.FocusedRowHandle = gvMain.GetVisibleRowHandle(count - 1);
			}
			else if (gvMain.FocusedRowHandle < 0)
			{
				gvMain.FocusedRowHandle = gvMain.GetVisibleRowHandle(0);
			}
		}

		protected virtual void DoOnFocusedRowChanged()
		{
			CxRepositoryObject obj = GetSelectedObject();
			if (obj != m_LastFocusedObject)
			{
				m_LastFocusedObject = obj;
				if (OnFocusedRowChanged != null)
				{
					OnFocusedRowChanged(this, new CxChildInspectorRowChangedEventArgs(obj));
				}
				SynchronizeActions();
			}
		}
		#endregion

		#region Data update
		public override void BeginUpdateData()
		{
			if (!IsDataUpdating)
			{
				gdMain.BeginUpdate();
			}
			base.BeginUpdateData();
		}

		public override void EndUpdateData()
		{
			bool wasUpdating = IsDataUpdating;
			base.EndUpdateData();
			if (wasUpdating && !IsDataUpdating)
			{
				if (m_ChildrenTable != null)
				{
					m_ChildrenTable.Refresh();
				}
				UpdateStateImages();
				gdMain.EndUpdate();
				CorrectFocusedRow();
				DoOnFocusedRowChanged();
			}
		}

		public override void PostChanges()
		{
			base.PostChanges();
			CxWinUtils.PostChangesForGridControl(gdMain);
		}
		#endregion

		#region Actions
		/// <summary>
		/// Actions apply to the focused child; actions the child lacks, or that the inspected object
		/// aims at its grid (ActionGridTarget "Parent"), apply to the inspected object.
		/// </summary>
		public override IxRepositoryActionOwner GetActiveObject(string actionCode)
		{
			CxRepositoryObject selected = GetSelectedObject();
			if (selected == null || Object == null || CxUtils.IsEmpty(actionCode))
			{
				return selected != null ? selected : Object;
			}
			CxRepositoryAction parentAction = Object.FindAction(actionCode);
			if (parentAction != null &&
				(selected.FindAction(actionCode) == null || CxActionController.GetGridTarget(parentAction) == NxActionGridTarget.Parent))
			{
				return Object;
			}
			return selected;
		}

		/// <summary>
		/// Paste goes into the inspected object; cut and copy take the focused child.
		/// </summary>
		public override IxRepositoryActionOwner GetObjectForClipboardAction(IxRepositoryActionOwner activeObject, string actionCode)
		{
			if (CxActionController.IsPasteActionCode(actionCode))
			{
				return Object;
			}
			return GetSelectedObject();
		}

		public override NxGridEditorOwnerType GetOwnerType()
		{
			return NxGridEditorOwnerType.ChildrenInspector;
		}

		/// <summary>
		/// The action controller filling the popup menu: the main form's.
		/// </summary>
		protected virtual CxActionController GetActionController()
		{
			return CxConsoleMainForm.Instance != null ? CxConsoleMainForm.Instance.ActionController : null;
		}

		/// <summary>
		/// Fills the popup menu with the actions of the focused child (or of the inspected object when
		/// no child is focused); returns whether the menu has any item.
		/// </summary>
		protected virtual bool SynchronizePopupMenu()
		{
			CxActionController controller = GetActionController();
			CxRepositoryObject selected = GetSelectedObject();
			IxRepositoryActionOwner owner = selected != null ? selected : m_Displayable as IxRepositoryActionOwner;
			if (controller == null || owner == null || FindConsoleAttr(m_Displayable, "ChildrenInspectorPopupMenu") == "N")
			{
				return false;
			}
			controller.FillPopupMenu(owner, pmGrid, selected != null ? NxPopupMenuTarget.Grid : NxPopupMenuTarget.Object, Object);
			return pmGrid.ItemLinks.Count > 0;
		}

		/// <summary>
		/// Whether the cell may be edited in place; the children are only shown here.
		/// </summary>
		protected virtual bool GetIsCellEditable(int rowHandle, GridColumn column)
		{
			return false;
		}

		protected virtual void DoOnDoubleClick()
		{
			CxActionController controller = GetActionController();
			CxRepositoryObject selected = GetSelectedObject();
			if (controller != null && selected != null)
			{
				controller.DoDefaultAction(selected);
			}
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnMain = new System.Windows.Forms.Panel();
			this.gdMain = new DevExpress.XtraGrid.GridControl();
			this.rpGridMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.rpedGridMainDefault = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.rpcbObjectStateImage = new DevExpress.XtraEditors.Repository.RepositoryItemPickImage();
			this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.ilObjectState = new System.Windows.Forms.ImageList(this.components);
			this.bmPopupMenu = new DevExpress.XtraBars.BarManager();
			this.pmGrid = new DevExpress.XtraBars.PopupMenu();
			this.pnMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpcbObjectStateImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bmPopupMenu)).BeginInit();
			this.SuspendLayout();
			//
			// pnMain
			//
			this.pnMain.Controls.Add(this.gdMain);
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Location = new System.Drawing.Point(0, 0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(312, 344);
			this.pnMain.TabIndex = 0;
			//
			// gdMain
			//
			this.gdMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdMain.EditorsRepository = this.rpGridMain;
			this.gdMain.Location = new System.Drawing.Point(0, 0);
			this.gdMain.MainView = this.gvMain;
			this.gdMain.Name = "gdMain";
			this.gdMain.Size = new System.Drawing.Size(312, 344);
			this.gdMain.TabIndex = 0;
			this.gdMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gdMain_MouseDown);
			//
			// rpGridMain
			//
			this.rpGridMain.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.rpedGridMainDefault,
				this.rpcbObjectStateImage});
			//
			// rpedGridMainDefault
			//
			this.rpedGridMainDefault.Properties.AllowFocused = false;
			this.rpedGridMainDefault.Properties.AutoHeight = false;
			this.rpedGridMainDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpedGridMainDefault.Name = "rpedGridMainDefault";
			//
			// rpcbObjectStateImage
			//
			this.rpcbObjectStateImage.Properties.AllowFocused = false;
			this.rpcbObjectStateImage.Properties.AutoHeight = false;
			this.rpcbObjectStateImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpcbObjectStateImage.Properties.ReadOnly = true;
			this.rpcbObjectStateImage.Properties.SmallImages = this.ilObjectState;
			this.rpcbObjectStateImage.Properties.Items.Add(new DevExpress.XtraEditors.Controls.PickImageItem("", new System.Int32?(STATE_IMAGE_INVALID), STATE_IMAGE_INVALID));
			this.rpcbObjectStateImage.Properties.Items.Add(new DevExpress.XtraEditors.Controls.PickImageItem("", new System.Int32?(STATE_IMAGE_WARNING), STATE_IMAGE_WARNING));
			this.rpcbObjectStateImage.Name = "rpcbObjectStateImage";
			//
			// gvMain
			//
			this.gvMain.DefaultEdit = this.rpedGridMainDefault;
			this.gvMain.MenuOptions = 0;
			this.gvMain.Name = "gvMain";
			this.gvMain.VertScrollTipFieldName = null;
			this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowColumnHeaders
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowIndicator)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowVertLines)
				| DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideNewItemRow));
			this.gvMain.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvMain_FocusedRowChanged);
			this.gvMain.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gvMain_ShowingEditor);
			//
			// ilObjectState
			//
			this.ilObjectState.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilObjectState.ImageSize = new System.Drawing.Size(16, 16);
			this.ilObjectState.TransparentColor = System.Drawing.Color.Magenta;
			//
			// bmPopupMenu
			//
			this.bmPopupMenu.Form = this;
			this.bmPopupMenu.MaxItemId = 0;
			//
			// pmGrid
			//
			this.pmGrid.Manager = this.bmPopupMenu;
			this.pmGrid.Name = "pmGrid";
			//
			// CxDefaultChildrenInspectorFrame
			//
			this.Controls.Add(this.pnMain);
			this.Name = "CxDefaultChildrenInspectorFrame";
			this.Size = new System.Drawing.Size(312, 344);
			this.pnMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpcbObjectStateImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bmPopupMenu)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void gvMain_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			DoOnFocusedRowChanged();
		}

		private void gvMain_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = !GetIsCellEditable(gvMain.FocusedRowHandle, gvMain.FocusedColumn);
		}

		/// <summary>
		/// A double click runs the focused child's default action; the right button opens the popup
		/// menu.
		/// </summary>
		private void gdMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks >= 2)
			{
				DoOnDoubleClick();
			}
			else if (e.Button == MouseButtons.Right && SynchronizePopupMenu())
			{
				pmGrid.ShowPopup(Control.MousePosition);
			}
		}
	}
}
