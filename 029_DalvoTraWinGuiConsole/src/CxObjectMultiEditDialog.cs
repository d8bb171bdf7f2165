/*
 * Lists a set of repository objects in a grid and shows a property inspector for the first
 * selected row. A property change on that first object is copied to the other selected objects.
 * Edit stores the list, makes the first object the dialog's Definition with a controller built for
 * it, and runs the base Edit. DoBeforeEdit builds the objects table and BeginUpdate binds it to
 * the grid. ApplyUpdate and CancelUpdate do nothing here, OK is hidden and Cancel reads Close.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Summary description for CxObjectMultiEditDialog.
	/// </summary>
	public class CxObjectMultiEditDialog : CxAbstractDialog, IxMultiObjectActionDialog, IxObjectActionDialog
	{
		private CxRepository m_Repository;

		/// <summary>
		/// Object of the first selected row, or null when nothing is selected; only its property
		/// changes are copied to the rest.
		/// </summary>
		private CxRepositoryObject m_GroupLeaderObject;

		protected CxRepositoryObjectsTable m_ChildrenTable;

		private DataTable m_DataTable;

		private IList m_ObjectsToEdit;

		/// <summary>
		/// Objects of the selected rows, created on the first selection change and refilled in
		/// place afterwards.
		/// </summary>
		private IList m_Selection;

		/// <summary>
		/// Inspector for the current group leader, replaced on each selection change.
		/// </summary>
		private CxAbstractInspectorFrame m_PropInspector;
		private System.Windows.Forms.Panel pnObjectList;
		protected DevExpress.XtraGrid.GridControl gdMain;
		protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
		protected DevExpress.XtraGrid.Columns.GridColumn gcObjectPath;
		private System.Windows.Forms.Panel pnObjectInspectorBack;
		private System.Windows.Forms.Panel pnObjectInspector;
		protected System.Windows.Forms.Panel pnObjectInspectorCaption;
		protected System.Windows.Forms.Label lbObjectInspectorCaption;
		private DevExpress.XtraEditors.Repository.PersistentRepository persistentRepository1;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;

		private System.ComponentModel.IContainer components = null;

		public CxObjectMultiEditDialog() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public virtual bool Edit(IList objectList, CxRepositoryAction action)
		{
			// An empty list returns true without showing the dialog.
			if ( objectList.Count == 0 ) {
				return true;
			}
			m_ObjectsToEdit = objectList;
			m_Repository = ((CxRepositoryObject)m_ObjectsToEdit[0]).Repository;
			CxRepositoryObject obj = (CxRepositoryObject)m_ObjectsToEdit[0];
			Controller = new CxObjectDialogController(this, obj, action);
			return Edit(obj);
		}

		/// <summary>
		/// One object is edited as a list of one.
		/// </summary>
		public virtual bool Edit(CxRepositoryObject obj, CxRepositoryAction action)
		{
			// The array serves as the IList, so one object takes the same path as many.
			return Edit(new object[] { obj }, action);
		}

		protected override void DoBeforeEdit()
		{
			base.DoBeforeEdit ();

			// Built after the base hook, from the first object's repository and the full list of
			// objects.
			m_ChildrenTable = new CxRepositoryObjectsTable(((CxRepositoryObject)m_ObjectsToEdit[0]).Repository, m_ObjectsToEdit);
			m_DataTable = m_ChildrenTable.DataTable;
		}

		private void RefreshPropertyInspector(CxRepositoryObject groupLeader)
		{
			using ( new CxBlockRedraw(pnObjectInspector) ) {
				// The old inspector's state plus the current selection seed the new inspector. The
				// handler is detached before the old inspector is disposed and attached again only
				// when a new one is created, which keeps one subscription per inspector.
				ArrayList stateList = new ArrayList();
				if ( m_PropInspector != null ) {
					stateList.AddRange(m_PropInspector.GetStateObject());
					m_Repository.ObjectPropertyChanged -= new CxRepositoryObjectPropertyChangeHandler(DoOnGroupLeaderObjectPropChanged);
					m_PropInspector.Dispose();
				}
				stateList.Add(m_Selection);
				if ( groupLeader != null ) {
					m_PropInspector = CreatePropertyInspector(groupLeader, stateList.ToArray());
					m_PropInspector.AddToParent(pnObjectInspector);
					groupLeader.Repository.ObjectPropertyChanged += new CxRepositoryObjectPropertyChangeHandler(DoOnGroupLeaderObjectPropChanged);
				}
			}
		}

		protected virtual void DoOnGroupLeaderObjectPropChanged(object sender, CxRepositoryObjectPropertyChangeEventArgs e)
		{
			// Cancelled changes and changes on objects other than the group leader are ignored.
			if ( e.Cancel ) {
				return;
			}
			if ( e.Object != m_GroupLeaderObject || m_GroupLeaderObject == null ) {
				return;
			}
			string errorMessages = "";
			// Each other selected object gets the same property by name. A failure is recorded as
			// the object's name and message, and the loop goes on, so one failing object does not
			// stop the rest; all failures appear in a single warning.
			foreach ( CxRepositoryObject obj in m_Selection ) {
				if ( obj != m_GroupLeaderObject ) {
					try {
					obj[e.Property.Name] = e.NewValue;
					}
					catch ( Exception exc ) {
						errorMessages += obj.Name + ":\r\n" + exc.Message + "\r\n";
					}
				}
			}
			if ( errorMessages != "" ) {
				MessageBox.Show("Following objects in selection was not edited. \r\n" + errorMessages, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		protected override void BeginUpdate()
		{
			AttachToDataSource();
		}

		protected override void ApplyUpdate()
		{
		}

		protected override void CancelUpdate()
		{
		}

		private void AttachToDataSource()
		{
			// The table is bound only when the grid has a visible column.
			if ( gvMain.VisibleColumnCount > 0 ) {
				gdMain.DataSource = m_DataTable;
			}
		}

		private void DetachFromDataSource()
		{
			gdMain.DataSource = null;
		}

		private bool IsAttachedToDataSource()
		{
			return gdMain.DataSource != null;
		}

		protected override void Dispose( bool disposing )
		{
			// Detached whether or not disposing, so the repository stops calling back into this
			// form.
			if ( m_PropInspector != null ) {
				m_Repository.ObjectPropertyChanged -= new CxRepositoryObjectPropertyChangeHandler(DoOnGroupLeaderObjectPropChanged);
			}

			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void FormLoad()
		{
			base.FormLoad();
			// The first column's caption becomes the class caption of the first object.
			gvMain.Columns[0].Caption = ((CxRepositoryObject)m_ObjectsToEdit[0]).ClassCaption;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.pnObjectList = new System.Windows.Forms.Panel();
			this.gdMain = new DevExpress.XtraGrid.GridControl();
			this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gcObjectPath = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.persistentRepository1 = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.pnObjectInspectorBack = new System.Windows.Forms.Panel();
			this.pnObjectInspector = new System.Windows.Forms.Panel();
			this.pnObjectInspectorCaption = new System.Windows.Forms.Panel();
			this.lbObjectInspectorCaption = new System.Windows.Forms.Label();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.pnObjectList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			this.pnObjectInspectorBack.SuspendLayout();
			this.pnObjectInspectorCaption.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Location = new System.Drawing.Point(0, 336);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(490, 39);
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.pnObjectInspectorBack,
																				 this.pnObjectList});
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(490, 336);
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(330, 9);
			this.btOk.Name = "btOk";
			this.btOk.Visible = false;
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(409, 9);
			this.btCancel.Name = "btCancel";
			this.btCancel.Text = "Close";
			// 
			// pnObjectList
			// 
			this.pnObjectList.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.gdMain});
			this.pnObjectList.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnObjectList.Location = new System.Drawing.Point(0, 0);
			this.pnObjectList.Name = "pnObjectList";
			this.pnObjectList.Size = new System.Drawing.Size(208, 336);
			this.pnObjectList.TabIndex = 1;
			// 
			// gdMain
			// 
			this.gdMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdMain.EditorsRepository = this.persistentRepository1;
			this.gdMain.Location = new System.Drawing.Point(0, 0);
			this.gdMain.MainView = this.gvMain;
			this.gdMain.Name = "gdMain";
			this.gdMain.Size = new System.Drawing.Size(208, 336);
			this.gdMain.TabIndex = 1;
			this.gdMain.Text = "gdMain";
			// 
			// gvMain
			// 
			this.gvMain.BehaviorOptions = ((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags) ((((((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowIncrementalSearch | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowAddRows) 
				| DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowDeleteRows) 
				| DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.UseCaseSensitivePrefixIncrementalSearch) 
				| DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.UsePersistentColumnsSettings) 
				| DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.UsePersistentLayouts) 
				| DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.CopyToClipboardWithColumnHeaders));
			this.gvMain.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																						  this.gcObjectPath});
			this.gvMain.DefaultEdit = this.repositoryItemTextEdit1;
			this.gvMain.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.gvMain.MenuOptions = 0;
			this.gvMain.Name = "gvMain";
			this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ColumnAutoWidth | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ColumnViewCaptionMode)));
			this.gvMain.SelectionChanged += new DevExpress.XtraGrid.SelectionChangedEventHandler(this.gvMain_SelectionChanged);
			// 
			// gcObjectPath
			// 
			this.gcObjectPath.Caption = "Object";
			this.gcObjectPath.FieldName = "Name";
			this.gcObjectPath.Name = "gcObjectPath";
			this.gcObjectPath.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)(((DevExpress.XtraGrid.Columns.ColumnOptions.CanFocused | DevExpress.XtraGrid.Columns.ColumnOptions.CanGrouped) 
				| DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm)));
			this.gcObjectPath.VisibleIndex = 0;
			this.gcObjectPath.Width = 300;
			// 
			// repositoryItemTextEdit1
			// 
			this.repositoryItemTextEdit1.Properties.AllowFocused = false;
			this.repositoryItemTextEdit1.Properties.AutoHeight = false;
			this.repositoryItemTextEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			this.repositoryItemTextEdit1.Properties.HideSelection = false;
			// 
			// persistentRepository1
			// 
			this.persistentRepository1.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																											   this.repositoryItemTextEdit1});
			// 
			// pnObjectInspectorBack
			// 
			this.pnObjectInspectorBack.Controls.AddRange(new System.Windows.Forms.Control[] {
																								this.pnObjectInspector,
																								this.pnObjectInspectorCaption});
			this.pnObjectInspectorBack.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnObjectInspectorBack.Location = new System.Drawing.Point(208, 0);
			this.pnObjectInspectorBack.Name = "pnObjectInspectorBack";
			this.pnObjectInspectorBack.Size = new System.Drawing.Size(282, 336);
			this.pnObjectInspectorBack.TabIndex = 2;
			// 
			// pnObjectInspector
			// 
			this.pnObjectInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnObjectInspector.Location = new System.Drawing.Point(0, 20);
			this.pnObjectInspector.Name = "pnObjectInspector";
			this.pnObjectInspector.Size = new System.Drawing.Size(282, 316);
			this.pnObjectInspector.TabIndex = 1;
			// 
			// pnObjectInspectorCaption
			// 
			this.pnObjectInspectorCaption.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnObjectInspectorCaption.Controls.AddRange(new System.Windows.Forms.Control[] {
																								   this.lbObjectInspectorCaption});
			this.pnObjectInspectorCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnObjectInspectorCaption.Location = new System.Drawing.Point(0, 0);
			this.pnObjectInspectorCaption.Name = "pnObjectInspectorCaption";
			this.pnObjectInspectorCaption.Size = new System.Drawing.Size(282, 20);
			this.pnObjectInspectorCaption.TabIndex = 0;
			// 
			// lbObjectInspectorCaption
			// 
			this.lbObjectInspectorCaption.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.lbObjectInspectorCaption.Location = new System.Drawing.Point(4, 2);
			this.lbObjectInspectorCaption.Name = "lbObjectInspectorCaption";
			this.lbObjectInspectorCaption.TabIndex = 1;
			this.lbObjectInspectorCaption.Text = "Properties";
			// 
			// CxObjectMultiEditDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 375);
			this.Name = "CxObjectMultiEditDialog";
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.pnObjectList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			this.pnObjectInspectorBack.ResumeLayout(false);
			this.pnObjectInspectorCaption.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void gvMain_SelectionChanged(object sender, DevExpress.XtraGrid.SelectionChangedEventArgs e)
		{
			// Rebuilds the selection from the grid's selected row handles, skipping rows whose
			// object is missing or disposed. The leader is whichever object comes first in that
			// array.
			if ( m_Selection == null ) {
				m_Selection = new ArrayList();
			}
			m_Selection.Clear();
			int[] selected = gvMain.GetSelectedRows();
			if ( selected != null ) {
				for ( int i = 0; i != selected.Length; i++ ) {
					CxRepositoryObject obj = GetObjectByRow(selected[i]);
					if ( obj != null ) {
						m_Selection.Add(obj);
					}
				}
			}
			if ( m_Selection.Count == 0 ) {
				m_GroupLeaderObject = null;
			}
			else {
				m_GroupLeaderObject = (CxRepositoryObject)m_Selection[0];
			}
			RefreshPropertyInspector(m_GroupLeaderObject); 
		}

		protected virtual CxAbstractInspectorFrame CreatePropertyInspector(IxDisplayable obj, object[] state)
		{
			return CxAbstractInspectorFrame.Create(obj, NxInspectorType.Property, state);
		}

		#region Objects on Grid

		public virtual CxRepositoryObject GetObjectByRow(int rowHandle)
		{
			if ( IsInvalidRowHandle(rowHandle) ) {
				return null;
			}
			DataRow row = gvMain.GetDataRow(rowHandle);
			CxRepositoryObject rowObj = GetRowObject(row);
			// An object already disposed is treated as no object.
			if ( rowObj != null && rowObj.IsDisposed ) {
				rowObj = null;
			}
			return rowObj;
		}

		public virtual CxRepositoryObject GetRowObject(DataRow row)
		{
			return CxRepositoryObject.GetObjectReference(row);
		}

		protected bool IsInvalidRowHandle(int rh)
		{
			// Rejects the grid's invalid handle, negative handles and handles past the last row;
			// with RowCount 5, handle 4 is valid and 5 is not.
			return rh == GridControl.InvalidRowHandle || rh < 0 || !(rh < gvMain.RowCount);
		}

		#endregion
	}
}
