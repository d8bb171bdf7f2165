/*
 * Shows the repository connection definitions held by the static
 * CxRepositoryConnectionDefinitionList as a tree, and the selected one as rows in a Property/Value
 * grid. Selecting a node clones the stored definition into m_CurrentDefinition, makes it the list
 * default and fills m_PropertiesList. Grid edits change only that clone. The clone goes back into
 * the list through Replace when the selection leaves the node or OK is pressed. OK saves the list,
 * and any close without an OK result calls the list's Cancel. New and Remove change the list and
 * then rebuild the tree, which selects the default again.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.ScriptInstaller;
using DalvoTra.WinUtils;
using DalvoTra.WinGuiConsole.RepositorySetup;

namespace DalvoTra.WinGuiConsole
{
	public class CxConnectionManagerDialog : PrileRexForm
	{
		#region Fields
		/// <summary>
		/// These must equal the grid columns' FieldName values set in InitializeComponent, because
		/// the grid binds to the DataTable columns by these names.
		/// </summary>
		private const string PROPERTY_COLUMN_NAME = "Property";
		private const string VALUE_COLUMN_NAME    = "Value";
		/// <summary>
		/// These labels fill the Property column. They are also the switch cases that choose each
		/// row's editor and decide which rows may be edited, so renaming one changes that behaviour
		/// too.
		/// </summary>
		private const string NAME_PROPERTY_NAME            = "Name";
		private const string CONNECTION_TYPE_PROPERTY_NAME = "Database Type";
		private const string PROVIDER_PROPERTY_NAME        = "Provider";
		private const string DATA_SOURCE_PROPERTY_NAME     = "Server";
		private const string DATABASE_PROPERTY_NAME        = "Database";
		private const string USER_NAME_PROPERTY_NAME       = "User Name";
		private const string CONNECTION_STRING_PROPERTY_NAME = "Connection String";
		private const string ASK_PASSWORD_PROPERTY_NAME      = "Ask Password";

		/// <summary>
		/// The connection name as it was when the node was selected. It is the key passed to
		/// Replace, and a case-insensitive comparison against it detects a rename.
		/// </summary>
		private string m_CurrentDefinitionName;
		/// <summary>
		/// A clone of the stored definition, so edits do not reach the list until
		/// SaveCurrentDefinition. It is null while the root node is selected.
		/// </summary>
		private CxRepositoryConnectionDefinition m_CurrentDefinition;
		private CxMemoEditDialog m_MemoEdit = new CxMemoEditDialog();  
		private DataTable m_PropertiesList = new DataTable();

		/// <summary>
		/// Set while rpedWritable_Validating runs, so that a nested call made while that handler is
		/// already running does nothing.
		/// </summary>
		private bool m_IsValidating = false;
		private Panel pnBottom;
		private Panel panel1;
		private Panel pnCenter;
		private Panel pnRight;
		private DevExpress.XtraBars.BarManager bmMain;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private DevExpress.XtraBars.Bar tbToolbar;
		private DevExpress.XtraBars.BarButtonItem miNew;
		private DevExpress.XtraBars.BarButtonItem miEditDelete;
		private DevExpress.XtraBars.PopupMenu pmTreePopupMenu;
		private ImageList ilImageList;
		private DevExpress.XtraEditors.Repository.PersistentRepository rpPropertiesInspector;
		private DevExpress.XtraEditors.Repository.PersistentRepository rpMain;
		private TreeView tvConnectionsInspector;
		private Splitter spSplitter;
		private DevExpress.XtraGrid.GridControl gcPropertiesInspector;
		private Panel pnLeft;
		private Button btOk;
		private Button btCancel;
		private StatusBar sbBottom;
		private DevExpress.XtraGrid.Views.Grid.GridView gvPropertiesInspector;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedWritable;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit rpceCheckEdit;
		private DevExpress.XtraGrid.Columns.GridColumn m_PropertyColumn;
		private DevExpress.XtraGrid.Columns.GridColumn m_ValueColumn;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit rpbeButtonEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedReadOnly;
		private System.ComponentModel.IContainer components = null;
		#endregion Fields
		#region Constructors

		public CxConnectionManagerDialog
		   (	)
			: base(	)
		{
			InitializeComponent();
		}

		#endregion Constructors

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The memo dialog comes from a field initializer and is not in components, so it
				// must be disposed here on its own.
				if (m_MemoEdit != null) m_MemoEdit.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxConnectionManagerDialog));
			this.pnBottom = new System.Windows.Forms.Panel();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.sbBottom = new System.Windows.Forms.StatusBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnCenter = new System.Windows.Forms.Panel();
			this.pnRight = new System.Windows.Forms.Panel();
			this.gcPropertiesInspector = new DevExpress.XtraGrid.GridControl();
			this.rpPropertiesInspector = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.rpedReadOnly = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.rpedWritable = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.rpceCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.rpbeButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.gvPropertiesInspector = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.m_PropertyColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.m_ValueColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.spSplitter = new System.Windows.Forms.Splitter();
			this.pnLeft = new System.Windows.Forms.Panel();
			this.tvConnectionsInspector = new System.Windows.Forms.TreeView();
			this.ilImageList = new System.Windows.Forms.ImageList(this.components);
			this.bmMain = new DevExpress.XtraBars.BarManager();
			this.pmTreePopupMenu = new DevExpress.XtraBars.PopupMenu();
			this.miNew = new DevExpress.XtraBars.BarButtonItem();
			this.miEditDelete = new DevExpress.XtraBars.BarButtonItem();
			this.tbToolbar = new DevExpress.XtraBars.Bar();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.rpMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.pnBottom.SuspendLayout();
			this.panel1.SuspendLayout();
			this.pnCenter.SuspendLayout();
			this.pnRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcPropertiesInspector)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedReadOnly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedWritable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpceCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpbeButtonEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvPropertiesInspector)).BeginInit();
			this.pnLeft.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pmTreePopupMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btOk,
																				   this.btCancel,
																				   this.sbBottom});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 334);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(480, 39);
			this.pnBottom.TabIndex = 0;
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.Location = new System.Drawing.Point(315, 10);
			this.btOk.Name = "btOk";
			this.btOk.TabIndex = 4;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(395, 10);
			this.btCancel.Name = "btCancel";
			this.btCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.btCancel.TabIndex = 5;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// sbBottom
			// 
			this.sbBottom.Location = new System.Drawing.Point(0, 17);
			this.sbBottom.Name = "sbBottom";
			this.sbBottom.Size = new System.Drawing.Size(480, 22);
			this.sbBottom.TabIndex = 3;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.pnCenter});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 26);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(480, 308);
			this.panel1.TabIndex = 5;
			// 
			// pnCenter
			// 
			this.pnCenter.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.pnRight});
			this.pnCenter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnCenter.Name = "pnCenter";
			this.pnCenter.Size = new System.Drawing.Size(480, 308);
			this.pnCenter.TabIndex = 1;
			// 
			// pnRight
			// 
			this.pnRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.gcPropertiesInspector,
																				  this.spSplitter,
																				  this.pnLeft});
			this.pnRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnRight.Name = "pnRight";
			this.pnRight.Size = new System.Drawing.Size(480, 308);
			this.pnRight.TabIndex = 2;
			// 
			// gcPropertiesInspector
			// 
			this.gcPropertiesInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gcPropertiesInspector.EditorsRepository = this.rpPropertiesInspector;
			this.gcPropertiesInspector.Location = new System.Drawing.Point(164, 0);
			this.gcPropertiesInspector.MainView = this.gvPropertiesInspector;
			this.gcPropertiesInspector.Name = "gcPropertiesInspector";
			this.gcPropertiesInspector.Size = new System.Drawing.Size(316, 308);
			this.gcPropertiesInspector.Styles.AddReplace("PressedColumn", new DevExpress.Utils.ViewStyle("PressedColumn", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "HeaderPanel", ((DevExpress.Utils.StyleOptions)(((DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor) 
																																																																					 | DevExpress.Utils.StyleOptions.UseFont))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.InfoText));
			this.gcPropertiesInspector.Styles.AddReplace("FocusedRow", new DevExpress.Utils.ViewStyle("FocusedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)(((DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor) 
																																																													 | DevExpress.Utils.StyleOptions.UseFont))), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.InfoText));
			this.gcPropertiesInspector.Styles.AddReplace("SelectedRow", new DevExpress.Utils.ViewStyle("SelectedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)(((DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor) 
																																																														 | DevExpress.Utils.StyleOptions.UseFont))), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.HighlightText));
			this.gcPropertiesInspector.TabIndex = 3;
			this.gcPropertiesInspector.Text = "gridControl1";
			this.gcPropertiesInspector.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gcPropertiesInspector_KeyDown);
			// 
			// rpPropertiesInspector
			// 
			this.rpPropertiesInspector.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																												this.rpedReadOnly,
																												this.rpedWritable,
																												this.rpceCheckEdit,
																												this.rpbeButtonEdit});
			// 
			// rpedReadOnly
			// 
			this.rpedReadOnly.Name = "rpedReadOnly";
			this.rpedReadOnly.Properties.AllowFocused = false;
			this.rpedReadOnly.Properties.AutoHeight = false;
			this.rpedReadOnly.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpedReadOnly.Properties.ReadOnly = true;
			// 
			// rpedWritable
			// 
			this.rpedWritable.Name = "rpedWritable";
			this.rpedWritable.Properties.AllowFocused = false;
			this.rpedWritable.Properties.AutoHeight = false;
			this.rpedWritable.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpedWritable.Validating += new System.ComponentModel.CancelEventHandler(this.rpedWritable_Validating);
			// 
			// rpceCheckEdit
			// 
			this.rpceCheckEdit.Name = "rpceCheckEdit";
			this.rpceCheckEdit.Properties.AllowFocused = false;
			this.rpceCheckEdit.Properties.AutoHeight = false;
			this.rpceCheckEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpceCheckEdit.Properties.CheckAlign = DevExpress.XtraEditors.Controls.CheckAlignStyles.Center;
			this.rpceCheckEdit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", "BaseEdit", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((((((((DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor) 
				| DevExpress.Utils.StyleOptions.UseDrawEndEllipsis) 
				| DevExpress.Utils.StyleOptions.UseDrawFocusRect) 
				| DevExpress.Utils.StyleOptions.UseFont) 
				| DevExpress.Utils.StyleOptions.UseForeColor) 
				| DevExpress.Utils.StyleOptions.UseHorzAlignment) 
				| DevExpress.Utils.StyleOptions.UseImage) 
				| DevExpress.Utils.StyleOptions.UseWordWrap) 
				| DevExpress.Utils.StyleOptions.UseVertAlignment))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Default, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.rpceCheckEdit.Properties.ValueChecked = "YES";
			this.rpceCheckEdit.Properties.ValueUnchecked = "NO";
			// 
			// rpbeButtonEdit
			// 
			this.rpbeButtonEdit.Name = "rpbeButtonEdit";
			this.rpbeButtonEdit.Properties.AllowFocused = false;
			this.rpbeButtonEdit.Properties.AutoHeight = false;
			this.rpbeButtonEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpbeButtonEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																										new DevExpress.XtraEditors.Controls.EditorButton()});
			this.rpbeButtonEdit.Properties.ButtonsBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.rpbeButtonEdit.Properties.ReadOnly = true;
			this.rpbeButtonEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.rpbeButtonEdit.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.rpbeButtonEdit_ButtonPressed);
			// 
			// gvPropertiesInspector
			// 
			this.gvPropertiesInspector.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																										 this.m_PropertyColumn,
																										 this.m_ValueColumn});
			this.gvPropertiesInspector.DefaultEdit = this.rpedWritable;
			this.gvPropertiesInspector.MenuOptions = DevExpress.XtraGrid.Views.Grid.MenuOptionsFlags.None;
			this.gvPropertiesInspector.Name = "gvPropertiesInspector";
			this.gvPropertiesInspector.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.Default;
			this.gvPropertiesInspector.VertScrollTipFieldName = null;
			this.gvPropertiesInspector.ViewOptions = DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowColumnHeaders | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowVertLines | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ColumnAutoWidth;
			this.gvPropertiesInspector.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvPropertiesInspector_CellValueChanging);
			this.gvPropertiesInspector.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gvPropertiesInspector_CustomRowCellEdit);
			this.gvPropertiesInspector.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gvPropertiesInspector_ShowingEditor);
			this.gvPropertiesInspector.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvPropertiesInspector_CellValueChanged);
			// 
			// m_PropertyColumn
			// 
			this.m_PropertyColumn.Caption = "Property";
			this.m_PropertyColumn.FieldName = "Property";
			this.m_PropertyColumn.Name = "m_PropertyColumn";
			this.m_PropertyColumn.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)(((((DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.CanResized) 
				| DevExpress.XtraGrid.Columns.ColumnOptions.ShowCaption)
				| DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted)
				| DevExpress.XtraGrid.Columns.ColumnOptions.CanGrouped)));
			this.m_PropertyColumn.VisibleIndex = 0;
			// 
			// m_ValueColumn
			// 
			this.m_ValueColumn.Caption = "Value";
			this.m_ValueColumn.FieldName = "Value";
			this.m_ValueColumn.Name = "m_ValueColumn";
			this.m_ValueColumn.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)((((((DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.CanResized) 
				| DevExpress.XtraGrid.Columns.ColumnOptions.ShowCaption)
				| DevExpress.XtraGrid.Columns.ColumnOptions.Editable)
				| DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted)
				| DevExpress.XtraGrid.Columns.ColumnOptions.CanGrouped)));
			this.m_ValueColumn.VisibleIndex = 1;
			// 
			// spSplitter
			// 
			this.spSplitter.Location = new System.Drawing.Point(160, 0);
			this.spSplitter.Name = "spSplitter";
			this.spSplitter.Size = new System.Drawing.Size(4, 308);
			this.spSplitter.TabIndex = 2;
			this.spSplitter.TabStop = false;
			// 
			// pnLeft
			// 
			this.pnLeft.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnLeft.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tvConnectionsInspector});
			this.pnLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnLeft.DockPadding.All = 1;
			this.pnLeft.Name = "pnLeft";
			this.pnLeft.Size = new System.Drawing.Size(160, 308);
			this.pnLeft.TabIndex = 1;
			// 
			// tvConnectionsInspector
			// 
			this.tvConnectionsInspector.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvConnectionsInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvConnectionsInspector.HideSelection = false;
			this.tvConnectionsInspector.ImageIndex = 5;
			this.tvConnectionsInspector.ImageList = this.ilImageList;
			this.tvConnectionsInspector.ItemHeight = 18;
			this.tvConnectionsInspector.Location = new System.Drawing.Point(1, 1);
			this.tvConnectionsInspector.Name = "tvConnectionsInspector";
			this.bmMain.SetPopupContextMenu(this.tvConnectionsInspector, this.pmTreePopupMenu);
			this.tvConnectionsInspector.SelectedImageIndex = 3;
			this.tvConnectionsInspector.Size = new System.Drawing.Size(158, 306);
			this.tvConnectionsInspector.Sorted = true;
			this.tvConnectionsInspector.TabIndex = 1;
			this.tvConnectionsInspector.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvConnectionsInspector_KeyDown);
			this.tvConnectionsInspector.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvConnectionsInspector_MouseDown);
			this.tvConnectionsInspector.DoubleClick += new System.EventHandler(this.tvConnectionsInspector_DoubleClick);
			this.tvConnectionsInspector.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvConnectionsInspector_AfterSelect);
			this.tvConnectionsInspector.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvConnectionsInspector_BeforeSelect);
			// 
			// ilImageList
			// 
			this.ilImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.ilImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImageList.ImageStream")));
			this.ilImageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// bmMain
			// 
			this.bmMain.AllowCustomization = false;
			this.bmMain.AllowShowToolbarsPopup = false;
			this.bmMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																		this.tbToolbar});
			this.bmMain.Categories.AddRange(new string[] {
															 "Edit"});
			this.bmMain.DockControls.Add(this.barDockControl1);
			this.bmMain.DockControls.Add(this.barDockControl2);
			this.bmMain.DockControls.Add(this.barDockControl3);
			this.bmMain.DockControls.Add(this.barDockControl4);
			this.bmMain.EditorsRepository = this.rpMain;
			this.bmMain.Form = this;
			this.bmMain.Images = this.ilImageList;
			this.bmMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																			 this.miNew,
																			 this.miEditDelete});
			this.bmMain.MaxItemId = 8;
			// 
			// pmTreePopupMenu
			// 
			this.pmTreePopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										  new DevExpress.XtraBars.LinkPersistInfo(this.miNew),
																										  new DevExpress.XtraBars.LinkPersistInfo(this.miEditDelete)});
			this.pmTreePopupMenu.Manager = this.bmMain;
			this.pmTreePopupMenu.Name = "pmTreePopupMenu";
			// 
			// miNew
			// 
			this.miNew.Caption = "New...";
			this.miNew.Hint = "New...";
			this.miNew.Id = 5;
			this.miNew.ImageIndex = 0;
			this.miNew.ItemShortcut = new DevExpress.XtraBars.BarShortcut(((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control))));
			this.miNew.Name = "miNew";
			this.miNew.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miNew_ItemClick);
			// 
			// miEditDelete
			// 
			this.miEditDelete.Caption = "Remove";
			this.miEditDelete.Hint = "Remove";
			this.miEditDelete.Id = 7;
			this.miEditDelete.ImageIndex = 2;
			this.miEditDelete.Name = "miEditDelete";
			this.miEditDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miEditDelete_ItemClick);
			// 
			// tbToolbar
			// 
			this.tbToolbar.BarName = "Toolbar";
			this.tbToolbar.DockCol = 0;
			this.tbToolbar.DockRow = 0;
			this.tbToolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.tbToolbar.FloatSize = new System.Drawing.Size(0, 0);
			this.tbToolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																								   new DevExpress.XtraBars.LinkPersistInfo(this.miNew),
																								   new DevExpress.XtraBars.LinkPersistInfo(this.miEditDelete)});
			this.tbToolbar.Options = ((DevExpress.XtraBars.BarOptionFlags)((((DevExpress.XtraBars.BarOptionFlags.UseWholeRow | DevExpress.XtraBars.BarOptionFlags.Container) 
				| DevExpress.XtraBars.BarOptionFlags.Popup)
				| DevExpress.XtraBars.BarOptionFlags.StandAlone)));
			this.tbToolbar.Text = "Toolbar";
			// 
			// CxConnectionManagerDialog
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(480, 373);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1,
																		  this.pnBottom,
																		  this.barDockControl3,
																		  this.barDockControl4,
																		  this.barDockControl2,
																		  this.barDockControl1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(488, 400);
			this.Name = "CxConnectionManagerDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Repository Manager";
			this.Load += new System.EventHandler(this.CxConnectionManagerDialog_Load);
			this.Closed += new System.EventHandler(this.CxConnectionManagerDialog_Closed);
			this.pnBottom.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.pnCenter.ResumeLayout(false);
			this.pnRight.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gcPropertiesInspector)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedReadOnly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedWritable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpceCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpbeButtonEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvPropertiesInspector)).EndInit();
			this.pnLeft.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pmTreePopupMenu)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code

		#region Private and Protected Methods

		public static void ShowUniqueValidationError()
		{
			MessageBox.Show(
				"Connection name is not unique.", 
				"Application error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowEmptyValidationError()
		{
			MessageBox.Show(
				"Connection name could not be empty.", 
				"Application error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Sets the check editor's alignment back to Default after the designer set Center, then
		/// runs the base fixes. Load calls this last.
		/// </summary>
		protected override void FixVsNetBugs()
		{
			rpceCheckEdit.Properties.CheckAlign = DevExpress.XtraEditors.Controls.CheckAlignStyles.Default;
			base.FixVsNetBugs();
		}

		/// <summary>
		/// Rebuilds the whole tree: one root node, then one child per stored name. Because the tree
		/// is Sorted, the children appear in alphabetical order. IsLoaded is set before the names
		/// are read.
		/// </summary>
		private void DevelopTree()
		{
            CxRepositoryConnectionDefinitionList.IsLoaded = true;
			tvConnectionsInspector.BeginUpdate();
			tvConnectionsInspector.Nodes.Clear();

			TreeNode root = new TreeNode("Repositories", 3, 5);
			tvConnectionsInspector.Nodes.Add(root);

			foreach (string name in CxRepositoryConnectionDefinitionList.GetNames())
			{
				TreeNode node = new TreeNode(name);
				node.ImageIndex = 4;
				node.SelectedImageIndex = 4;
				root.Nodes.Add(node);
			}
			tvConnectionsInspector.EndUpdate();
			// Selecting the default node raises the BeforeSelect and AfterSelect handlers, which
			// load the grid and set the state of the buttons.
			SelectDefaultConnectionInTree();
			tvConnectionsInspector.TopNode.Expand();
			tvConnectionsInspector.Focus();
		}

		/// <summary>
		/// Selects the root when there is no default or no children. Otherwise it selects the child
		/// whose text matches the default name ignoring case (for example, default "Main" matches
		/// node "MAIN"). If no child matches, the selection is left as it was.
		/// </summary>
		private void SelectDefaultConnectionInTree()
		{
			CxRepositoryConnectionDefinition defaultDefinition = CxRepositoryConnectionDefinitionList.Default;
			TreeNode rootNode = tvConnectionsInspector.TopNode;
			if (rootNode != null)
			{
				if ((defaultDefinition == null) || (rootNode.Nodes.Count == 0))
				{
					tvConnectionsInspector.SelectedNode = rootNode;
				}
				else
				{
					foreach (TreeNode node in rootNode.Nodes)
					{
						if (node.Text.ToUpper() == defaultDefinition.ConnectionName.ToUpper())
						{
							tvConnectionsInspector.SelectedNode = node;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Remove and OK are enabled only while a connection node, not the root, is selected.
		/// </summary>
		private void EnableButtons()
		{
			miEditDelete.Enabled = true;
			btOk.Enabled = true;
		}

		private void DisableButtons()
		{
			miEditDelete.Enabled = false;
			btOk.Enabled = false;
		}

		/// <summary>
		/// Adds the two columns the rows are written into. This must run before any node is
		/// selected, and only once, because DataTable rejects duplicate column names.
		/// </summary>
		private void InitPropertiesInspector()
		{
			m_PropertiesList.Columns.Add(PROPERTY_COLUMN_NAME);
			m_PropertiesList.Columns.Add(VALUE_COLUMN_NAME);

			gcPropertiesInspector.DataSource = m_PropertiesList;
		}

		/// <summary>
		/// Runs after DevelopTree has filled the rows, so BestFit sizes the Property column to the
		/// real labels. That column is then locked against editing.
		/// </summary>
		private void InitPropertiesInspectorColumns()
		{
			m_PropertyColumn.BestFit();
			m_PropertyColumn.Width = m_PropertyColumn.VisibleWidth;
			m_PropertyColumn.Options |= DevExpress.XtraGrid.Columns.ColumnOptions.NonEditable;
		}

		/// <summary>
		/// Rebuilds the grid rows in a fixed order. The User Name row is added only when Username
		/// is not null, so there are 7 rows with a user name and 6 without. Ask Password is
		/// uppercased so that it matches the check editor's "YES" and "NO" values.
		/// </summary>
		private void LoadCurrentDefinition()
		{
			m_PropertiesList.Clear();
			DataRow row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = NAME_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.ConnectionName;
			m_PropertiesList.Rows.Add(row);

			row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = CONNECTION_TYPE_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.ConnectionType;
			m_PropertiesList.Rows.Add(row);

			row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = DATA_SOURCE_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.DataSource;
			m_PropertiesList.Rows.Add(row);

			row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = DATABASE_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.Database;
			m_PropertiesList.Rows.Add(row);

			if (m_CurrentDefinition.Username != null)
			{
				row = m_PropertiesList.NewRow();
				row[PROPERTY_COLUMN_NAME] = USER_NAME_PROPERTY_NAME;
				row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.Username;
				m_PropertiesList.Rows.Add(row);
			}

			row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = CONNECTION_STRING_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.ConnectionString;
			m_PropertiesList.Rows.Add(row);

			row = m_PropertiesList.NewRow();
			row[PROPERTY_COLUMN_NAME] = ASK_PASSWORD_PROPERTY_NAME;
			row[VALUE_COLUMN_NAME]    = m_CurrentDefinition.IsPasswordRequestRequired.ToUpper();
			m_PropertiesList.Rows.Add(row);
		}

		/// <summary>
		/// Stores the clone under the name it had when it was selected, so a renamed connection
		/// replaces its old entry instead of being added beside it.
		/// </summary>
		private void SaveCurrentDefinition()
		{
			if (m_CurrentDefinition != null)
			{
				CxRepositoryConnectionDefinitionList.Replace(m_CurrentDefinitionName, m_CurrentDefinition);
			}
		}

		/// <summary>
		/// The width of the left panel is saved with the base layout, so the tree's size is kept
		/// between sessions.
		/// </summary>
		protected override void SaveLayout
		(	NameValueCollection layout )
		{
			base.SaveLayout(layout);
			SaveControlGeometry(pnLeft, layout);
		}

		protected override void RestoreLayout
			(	NameValueCollection layout )
		{
			base.RestoreLayout(layout);
			RestoreControlGeometry(pnLeft, layout);
		}

        /// <summary>
        /// Any failure while reading the names is treated as having no names. The setup dialog gets
        /// no template definition.
        /// </summary>
        public static CxRepositoryConnectionDefinition CreateConnection()
        {
            ICollection names = null;
            try
            {
                names = CxRepositoryConnectionDefinitionList.GetNames();
            }
            catch
            {
                names = null;
            }
            return DalvoTra.WinGuiConsole.RepositorySetup.CxRepositorySetupDialog.CreateRepository(null, names);
        }

        #endregion Private and Protected Methods
		#region Event Handling Methods

        /// <summary>
        /// The clone is stored first so that pending grid edits are included in Save. The dialog
        /// result is set to OK before Close, which keeps the Closed handler from cancelling.
        /// </summary>
        private void DoOKAction()
        {
            SaveCurrentDefinition();
            CxRepositoryConnectionDefinitionList.Save();
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Discards the list's changes, then closes with a Cancel result.
        /// </summary>
        private void DoCancelAction()
        {
            CxRepositoryConnectionDefinitionList.Cancel();
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

		/// <summary>
		/// Asks for confirmation before removing the current definition from the list.
		/// </summary>
		private void DoDeleteAction()
		{
			if (m_CurrentDefinition != null)
			{
				DialogResult answer = MessageBox.Show(
					Form.ActiveForm,
					@"Are you sure you want to remove repository connection '" + m_CurrentDefinition.ConnectionName + "' " +
					@"from the connections list?",
					"Warning",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

				if (answer == DialogResult.Yes)
				{
					CxRepositoryConnectionDefinitionList.Remove(m_CurrentDefinition);

                    // Makes the first child of the tree, as it stands before the rebuild, the
                    // default. DevelopTree then reselects the default.
                    TreeNode rootNode = tvConnectionsInspector.TopNode;
                    if (rootNode.Nodes.Count > 0)
                    {
                        CxRepositoryConnectionDefinitionList.SetDefault(rootNode.FirstNode.Text);
                    }

					DevelopTree();
				}
			}
		}

		/// <summary>
		/// Opens the setup dialog with the current definition as template and the existing names. A
		/// null result means nothing was created and nothing changes.
		/// </summary>
		private void DoNewAction()
		{
			CxRepositoryConnectionDefinition definition = CxRepositorySetupDialog.CreateRepository(m_CurrentDefinition, CxRepositoryConnectionDefinitionList.GetNames());
			if (definition != null)
			{
				CxRepositoryConnectionDefinitionList.Add(definition);
                if( m_CurrentDefinition != null )
                {
                    // Only the clone is marked non-default here. The new definition becomes the
                    // list default, and the rebuilt tree selects it.
                    m_CurrentDefinition.Default = "No";
                }
                CxRepositoryConnectionDefinitionList.Default = definition;
				DevelopTree();
			}
		}

        #endregion Event Handling Methods
		#region Event Handlers

        /// <summary>
        /// The order matters: the table columns must exist before DevelopTree selects a node and
        /// fills rows, and the column is sized only after rows exist.
        /// </summary>
        private void CxConnectionManagerDialog_Load(object sender, EventArgs e)
        {
            InitPropertiesInspector();
            DevelopTree();
            InitPropertiesInspectorColumns();
            FixVsNetBugs();
        }

        /// <summary>
        /// Selecting a connection clones it, makes it the list default and marks it "Yes", then
        /// shows its properties. Selecting the root clears the grid and disables Remove and OK.
        /// </summary>
        private void tvConnectionsInspector_AfterSelect
            (object sender,
            TreeViewEventArgs e)
        {
            if (e.Node != tvConnectionsInspector.TopNode)
            {
                m_CurrentDefinition = (CxRepositoryConnectionDefinition)CxRepositoryConnectionDefinitionList.Get(tvConnectionsInspector.SelectedNode.Text).Clone();
                m_CurrentDefinitionName = m_CurrentDefinition.ConnectionName;
                CxRepositoryConnectionDefinitionList.Default = m_CurrentDefinition;
                m_CurrentDefinition.Default = "Yes";
                LoadCurrentDefinition();
                EnableButtons();
            }
            else
            {
                m_CurrentDefinition = null;
                m_PropertiesList.Clear();
                DisableButtons();
            }
        }

		/// <summary>
		/// Runs before the selection moves away from a connection. If the name was changed and the
		/// new name is empty or already in the list, the move is cancelled and the user stays on
		/// the node. For example, renaming "Main" to "main" is not counted as a change, so it is
		/// saved. Otherwise the clone is stored, the old node's text is updated, and the current
		/// state is cleared.
		/// </summary>
		private void tvConnectionsInspector_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (m_CurrentDefinition != null)
			{
				if ((m_CurrentDefinitionName.ToUpper() != m_CurrentDefinition.ConnectionName.ToUpper())
					&& (CxUtils.IsEmpty(m_CurrentDefinition.ConnectionName) || CxRepositoryConnectionDefinitionList.Contains(m_CurrentDefinition)))
				{
					e.Cancel = true;
				}
				else
				{
					SaveCurrentDefinition();

					if (tvConnectionsInspector.SelectedNode != null )
					{
						tvConnectionsInspector.SelectedNode.Text = m_CurrentDefinition.ConnectionName;
					}
					m_CurrentDefinition = null;
					m_CurrentDefinitionName = null;
				}
			}
		}

        /// <summary>
        /// A right click first selects the node under the cursor, so the context menu's Remove acts
        /// on that node. Clicking empty space passes null and clears the selection.
        /// </summary>
        private void tvConnectionsInspector_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                tvConnectionsInspector.SelectedNode = tvConnectionsInspector.GetNodeAt(e.X, e.Y);
            }
        }

        private void btOk_Click(object sender, System.EventArgs e)
        {
            DoOKAction();
        }

        private void miEditDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DoDeleteAction();
        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {
            DoCancelAction();
        }

        private void miNew_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DoNewAction();
        }

        /// <summary>
        /// Double-clicking a node works the same as pressing OK.
        /// </summary>
        private void tvConnectionsInspector_DoubleClick(object sender, System.EventArgs e)
        {
            btOk.PerformClick();
        }

        /// <summary>
        /// Only the Value cells of Ask Password (check box) and Connection String (button editor)
        /// get special editors. Every other row uses the grid's default writable text editor.
        /// </summary>
        private void gvPropertiesInspector_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            if (e.Column.FieldName == VALUE_COLUMN_NAME)
            {
                string propertyName = (string)gvPropertiesInspector.GetDataRow(e.RowHandle)[PROPERTY_COLUMN_NAME];
                if (propertyName != null)
                {
                    switch (propertyName)
                    {
                    case ASK_PASSWORD_PROPERTY_NAME:
                        e.RepositoryItem = rpceCheckEdit;
                        break;
                    case CONNECTION_STRING_PROPERTY_NAME:
                        e.RepositoryItem = rpbeButtonEdit;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the Name, Ask Password and Connection String rows may open an editor. The other
        /// rows show the writable editor but cannot be edited.
        /// </summary>
        private void gvPropertiesInspector_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string propertyName = gvPropertiesInspector.GetDataRow(gvPropertiesInspector.FocusedRowHandle)[PROPERTY_COLUMN_NAME].ToString();
            if ((propertyName != NAME_PROPERTY_NAME) && 
                (propertyName != ASK_PASSWORD_PROPERTY_NAME)
                && (propertyName != CONNECTION_STRING_PROPERTY_NAME))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Opens the connection string in the memo dialog, read-only, unless that dialog is already
        /// visible. The caption starts with the selected node's name when there is one.
        /// </summary>
        private void rpbeButtonEdit_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if ((m_MemoEdit == null) || !m_MemoEdit.Visible)
            {
                string connectionString = gvPropertiesInspector.FocusedValue as string;
                if (connectionString != null)
                {
                    TreeNode node = tvConnectionsInspector.SelectedNode;
                    string caption = (node != null) ? node.Text + ": Connection String (Read-Only)" : "Connection String (Read-Only)";
                    m_MemoEdit.Edit(connectionString, caption, true);
                }
            }
        }

        /// <summary>
        /// Copies each change to the Value cell into the clone as it happens. Only Name and Ask
        /// Password map to definition properties, and other rows change nothing.
        /// </summary>
        private void gvPropertiesInspector_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (m_CurrentDefinition != null)
            {
                DataRow row = gvPropertiesInspector.GetDataRow(e.RowHandle);
                string fieldName = gvPropertiesInspector.FocusedColumn.FieldName;
                string propertyName = (string)row[PROPERTY_COLUMN_NAME];
                string newValue = e.Value.ToString();

                if (fieldName == VALUE_COLUMN_NAME)
                {
                    switch (propertyName)
                    {
                        case NAME_PROPERTY_NAME:
                            m_CurrentDefinition.ConnectionName = newValue;
                            break;
                        case ASK_PASSWORD_PROPERTY_NAME:
                            m_CurrentDefinition.IsPasswordRequestRequired = newValue;
            				break;
                    }
                }
            }
        }

        /// <summary>
        /// After a Name value is committed, the selected tree node is renamed to match, so the tree
        /// shows the new name before the selection moves.
        /// </summary>
        private void gvPropertiesInspector_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            TreeNode node = tvConnectionsInspector.SelectedNode;
            DataRow row = gvPropertiesInspector.GetDataRow(e.RowHandle);
            string fieldName = gvPropertiesInspector.FocusedColumn.FieldName;
            string propertyName = (string)row[PROPERTY_COLUMN_NAME];
            string newValue = e.Value.ToString();

            if (fieldName == VALUE_COLUMN_NAME)
            {
                switch (propertyName)
                {
                    case NAME_PROPERTY_NAME:
                        node.Text = newValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Any empty value puts the old text back and shows the empty-name error. The Validating
        /// event is never cancelled; the old text is restored instead.
        /// </summary>
        private void rpedWritable_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_IsValidating)
            {
                m_IsValidating = true;
        	    DevExpress.XtraEditors.TextEdit edit = (DevExpress.XtraEditors.TextEdit)sender;
                DataRow row = gvPropertiesInspector.GetDataRow(gvPropertiesInspector.FocusedRowHandle);
                string propertyName = (string)row[PROPERTY_COLUMN_NAME];
                string fieldName = gvPropertiesInspector.FocusedColumn.FieldName;
                string newValue = edit.EditValue.ToString();
                string oldValue = edit.OldEditValue.ToString();

                if (CxUtils.IsEmpty(newValue))
                {
                    edit.Text = oldValue.ToString();
                    ShowEmptyValidationError();
                }
                else if ((propertyName == NAME_PROPERTY_NAME) 
                    && (fieldName == VALUE_COLUMN_NAME)
                    && (newValue.ToUpper() != m_CurrentDefinitionName.ToUpper())
                    && (oldValue != newValue)
                    && CxRepositoryConnectionDefinitionList.Contains(newValue))
                {
                    edit.Text = oldValue.ToString();
                    ShowUniqueValidationError();
                }
                m_IsValidating = false;
            }
        }

        /// <summary>
        /// Pressing Delete in either the tree or the grid removes the current connection, after
        /// confirmation.
        /// </summary>
        private void tvConnectionsInspector_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DoDeleteAction();
            }
        }

        private void gcPropertiesInspector_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DoDeleteAction();
            }
        }

        /// <summary>
        /// Any close without an OK result, such as the window's close box, discards the list's
        /// changes.
        /// </summary>
        private void CxConnectionManagerDialog_Closed(object sender, System.EventArgs e)
        {
            if( this.DialogResult != DialogResult.OK )
            {
                DoCancelAction();
            }
        }

		#endregion Event Handlers
	}
}
