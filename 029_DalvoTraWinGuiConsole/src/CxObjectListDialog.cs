/*
 * Modal dialog listing repository objects in a read-only grid with two columns, display path and
 * class caption. ShowDialog stores the list and an optional title, then opens the form. FormLoad
 * builds a DataTable from the list and binds it to the grid, so the list must be set before the
 * form loads. The grid's layout is saved and restored together with the form's layout.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Data;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
    public class CxObjectListDialog : PrileRexForm
    {
        /// <summary>
        /// Every element is treated as a CxRepositoryObject when the table is built.
        /// </summary>
        protected System.Collections.IList m_Objects = null;
        /// <summary>
        /// Rebuilt from m_Objects on every FormLoad.
        /// </summary>
        protected System.Data.DataTable m_DataTable = null;
        protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
        protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedGridMainDefault;
        protected DevExpress.XtraGrid.Columns.GridColumn gcObjectPath;
        protected DevExpress.XtraGrid.GridControl gdMain;
        protected System.Windows.Forms.Button btClose;
        protected DevExpress.XtraEditors.Repository.PersistentRepository rpGridMain;
        protected DevExpress.XtraGrid.Columns.GridColumn gcObjectType;
        private System.ComponentModel.IContainer components = null;

        public CxObjectListDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxObjectListDialog));
            this.gdMain = new DevExpress.XtraGrid.GridControl();
            this.rpGridMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
            this.rpedGridMainDefault = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcObjectPath = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcObjectType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize) (this.gdMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.rpedGridMainDefault)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // gdMain
            // 
            this.gdMain.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.gdMain.EditorsRepository = this.rpGridMain;
            this.gdMain.Location = new System.Drawing.Point(10, 10);
            this.gdMain.MainView = this.gvMain;
            this.gdMain.Name = "gdMain";
            this.gdMain.Size = new System.Drawing.Size(425, 270);
            this.gdMain.TabIndex = 0;
            this.gdMain.Text = "gdMain";
            // 
            // rpGridMain
            // 
            this.rpGridMain.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                                                                                                      this.rpedGridMainDefault});
            // 
            // rpedGridMainDefault
            // 
            this.rpedGridMainDefault.Name = "rpedGridMainDefault";
            this.rpedGridMainDefault.Properties.AllowFocused = false;
            this.rpedGridMainDefault.Properties.AutoHeight = false;
            this.rpedGridMainDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // gvMain
            // 
            this.gvMain.BehaviorOptions = ((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags) (((((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowDrag | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowColumnMoving) 
                | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowColumnSorting) 
                | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AutoSelectAllInEditor) 
                | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.ResizeColumns)));
            this.gvMain.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                                                                                          this.gcObjectPath,
                                                                                          this.gcObjectType});
            this.gvMain.DefaultEdit = this.rpedGridMainDefault;
            this.gvMain.MenuOptions = 0;
            this.gvMain.Name = "gvMain";
            this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags) (((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowVertLines) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowColumnHeaders) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideFocusedRow) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideNewItemRow)));
            // 
            // gcObjectPath
            // 
            this.gcObjectPath.Caption = "Object";
            this.gcObjectPath.FieldName = "ObjectPath";
            this.gcObjectPath.Name = "gcObjectPath";
            this.gcObjectPath.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions) ((((DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.CanResized) 
                | DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted) 
                | DevExpress.XtraGrid.Columns.ColumnOptions.NonEditable)));
            this.gcObjectPath.VisibleIndex = 0;
            this.gcObjectPath.Width = 300;
            // 
            // gcObjectType
            // 
            this.gcObjectType.Caption = "Type";
            this.gcObjectType.FieldName = "ObjectType";
            this.gcObjectType.Name = "gcObjectType";
            this.gcObjectType.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions) ((((DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.CanResized) 
                | DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted) 
                | DevExpress.XtraGrid.Columns.ColumnOptions.NonEditable)));
            this.gcObjectType.VisibleIndex = 1;
            this.gcObjectType.Width = 123;
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Location = new System.Drawing.Point(360, 290);
            this.btClose.Name = "btClose";
            this.btClose.TabIndex = 1;
            this.btClose.Text = "Close";
            // 
            // CxObjectListDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(442, 323);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                           this.btClose,
                                                                           this.gdMain});
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "CxObjectListDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Objects";
            ((System.ComponentModel.ISupportInitialize) (this.gdMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.rpedGridMainDefault)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        
        protected virtual void InitDataTable()
        {
            m_DataTable = new DataTable();
            // These column names must match the grid columns' FieldName values, "ObjectPath" and
            // "ObjectType", or the cells stay blank. A null list gives a table with columns but no
            // rows.
            m_DataTable.Columns.Add(new DataColumn("ObjectPath", typeof(string)));
            m_DataTable.Columns.Add(new DataColumn("ObjectType", typeof(string)));
            if (m_Objects != null)
            {
                // The typed foreach casts each element, so an element of another type throws
                // InvalidCastException. A null element reaches GetDisplayPath and throws
                // NullReferenceException.
                foreach (CxRepositoryObject obj in m_Objects)
                {
                    DataRow dr = m_DataTable.NewRow();
                    dr["ObjectPath"] = obj.GetDisplayPath();
                    dr["ObjectType"] = obj.ClassCaption;
                    m_DataTable.Rows.Add (dr);
                }
            }
        }

        protected virtual void InitDataGrid()
        {
            gdMain.DataSource = m_DataTable;
        }

        protected override void FormLoad()
        {
            // The table is filled before it is bound, so the grid receives complete data in one
            // step.
            base.FormLoad();
            InitDataTable();
            InitDataGrid();
        }

        protected override void SaveLayout(NameValueCollection layout)
        {
            base.SaveLayout(layout);
            // The grid layout is written into the same collection after the base form's entries.
            CxWinUtils.SaveGridLayout(gvMain, layout);
        }

        protected override void RestoreLayout(NameValueCollection layout)
        {
            base.RestoreLayout(layout);
            CxWinUtils.RestoreGridLayout(gvMain, layout);
        }

        /// <summary>
        /// The title replaces the designer caption "Objects" only when CxUtils.NotEmpty accepts it.
        /// The dialog result is discarded, and btClose closes the form as the cancel button.
        /// </summary>
        public virtual void ShowDialog(IList objList, string formTitle)
        {
            m_Objects = objList;
            if (CxUtils.NotEmpty(formTitle))
            {
                Text = formTitle;                
            }
            base.ShowDialog();
        }

        public static void Show(IList objList, string formTitle)
        {
            // The using block disposes the form as soon as the modal loop ends.
            using (CxObjectListDialog lstDialog = new CxObjectListDialog())
            {
                lstDialog.ShowDialog (objList, formTitle);
            }
        }

    }
}
