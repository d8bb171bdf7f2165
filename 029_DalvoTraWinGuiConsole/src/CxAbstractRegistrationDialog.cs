/*
 * Base registration form that subclasses turn into a product-specific dialog by overriding its
 * virtual hooks for status, editions, key checking and plug-ins. After the designer code builds
 * the controls, AlterContents fills the status labels, edition list, key boxes, icon and plug-in
 * grid, and FormLoad shows the CPU count and hides the plug-in panel when there are no plug-ins.
 * The user copies the first key, which can come from the hardware, and types or pastes the second
 * key. Register checks it with ValidateNewKey and either records success and closes or throws a
 * validation exception. m_Status, m_Success and m_PluginsTable are the state these steps share.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;

using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Persistent;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
	//------------------------------------------------------------------------
	public class CxAbstractRegistrationDialog : PrileRexForm
	{
		// состояние
		protected NxRegistrationStatus m_Status;
		/// <summary>
		/// Starts false and becomes true after a successful Register or after any plug-in dialog
		/// that reports success, so a caller can read it once the dialog has closed.
		/// </summary>
		protected bool m_Success;
		/// <summary>
		/// Owned by this form: InitPluginsGrid rebuilds it and Dispose releases it, and it stays
		/// null when GetPluginCount is zero.
		/// </summary>
		protected System.Data.DataTable m_PluginsTable;

		protected System.Windows.Forms.Panel pnBottom;
		protected System.Windows.Forms.Panel pnTop;
		protected System.Windows.Forms.Panel pnMain;
		/// <summary>
		/// The three four-character boxes of the first key, read and written as one string through
		/// KeyPart1 and joined with dashes by CopyKey1.
		/// </summary>
		protected System.Windows.Forms.TextBox edSN_1_1;
		protected System.Windows.Forms.TextBox edSN_1_2;
		protected System.Windows.Forms.TextBox edSN_1_3;
		/// <summary>
		/// The boxes of the second key, filled by typing, by PasteKey2 or through KeyPart2; the
		/// last box, edSN_2_4, takes its length from GetSecondKeyLastElementLength.
		/// </summary>
		protected System.Windows.Forms.TextBox edSN_2_2;
		protected System.Windows.Forms.TextBox edSN_2_3;
		protected System.Windows.Forms.TextBox edSN_2_1;
		protected System.Windows.Forms.TextBox edSN_2_4;
		protected System.Windows.Forms.Button btRegister;
		protected System.Windows.Forms.Button btQuit;
		protected System.Windows.Forms.Label lbStep1;
		protected System.Windows.Forms.Label lbProductType;
		protected System.Windows.Forms.ComboBox cbProductType;
		protected System.Windows.Forms.Label lbStep2;
		protected System.Windows.Forms.Label lbPhoneNumber;
		protected System.Windows.Forms.LinkLabel lbWebLink;
		protected System.Windows.Forms.Label lbStep3;
		protected System.Windows.Forms.Label lbRegCode;
		protected System.Windows.Forms.Label lbStatus;
		protected System.Windows.Forms.Label lbRegCodeSecond;
		protected System.Windows.Forms.Button btCopy;
		protected System.Windows.Forms.ImageList ilButtons;
		protected System.Windows.Forms.Label lbProductDesc;
		protected System.Windows.Forms.Button btPaste;
		protected System.Windows.Forms.ToolTip ttDialog;
		protected System.Windows.Forms.Panel pnPlugins;
		protected System.Windows.Forms.Label lbPlugins;
		protected System.Windows.Forms.Label lbStep4;
		protected DevExpress.XtraGrid.GridControl gdPlugins;
		protected DevExpress.XtraEditors.Repository.PersistentRepository rpGridPlugins;
		protected DevExpress.XtraGrid.Views.Grid.GridView gvPlugins;
		protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedGridPluginsDefault;
		protected DevExpress.XtraGrid.Columns.GridColumn gcPluginName;
		protected DevExpress.XtraGrid.Columns.GridColumn pgPluginStatus;
		protected DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit rpedPluginStatus;
		protected System.Windows.Forms.Label lbHint;
		private System.Windows.Forms.Label lbCpuCount;
		protected System.Windows.Forms.Panel pnStep1;
		private System.ComponentModel.IContainer components;

		//----------------------------------------------------------------------
		public CxAbstractRegistrationDialog()
		{
			// CheckShowInTaskbar runs after InitializeComponent, which sets ShowInTaskbar to
			// false; in the reverse order that designer assignment would overwrite it.
			InitializeComponent();

			// добавить опцию виджимости в панели задач
			CheckShowInTaskbar();
		}
		//----------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				// The table is released and set to null here, together with the components
				// container that holds the image list and the tooltip.
				if (m_PluginsTable != null)
				{
					m_PluginsTable.Dispose();
					m_PluginsTable = null;
				}

				if (components != null)
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxAbstractRegistrationDialog));
			this.pnBottom = new System.Windows.Forms.Panel();
			this.btRegister = new System.Windows.Forms.Button();
			this.btQuit = new System.Windows.Forms.Button();
			this.pnTop = new System.Windows.Forms.Panel();
			this.lbCpuCount = new System.Windows.Forms.Label();
			this.lbHint = new System.Windows.Forms.Label();
			this.lbProductDesc = new System.Windows.Forms.Label();
			this.lbStatus = new System.Windows.Forms.Label();
			this.pnMain = new System.Windows.Forms.Panel();
			this.btPaste = new System.Windows.Forms.Button();
			this.ilButtons = new System.Windows.Forms.ImageList(this.components);
			this.btCopy = new System.Windows.Forms.Button();
			this.lbRegCodeSecond = new System.Windows.Forms.Label();
			this.lbRegCode = new System.Windows.Forms.Label();
			this.lbStep3 = new System.Windows.Forms.Label();
			this.lbPhoneNumber = new System.Windows.Forms.Label();
			this.lbWebLink = new System.Windows.Forms.LinkLabel();
			this.lbStep2 = new System.Windows.Forms.Label();
			this.cbProductType = new System.Windows.Forms.ComboBox();
			this.lbProductType = new System.Windows.Forms.Label();
			this.lbStep1 = new System.Windows.Forms.Label();
			this.edSN_2_4 = new System.Windows.Forms.TextBox();
			this.edSN_1_2 = new System.Windows.Forms.TextBox();
			this.edSN_1_1 = new System.Windows.Forms.TextBox();
			this.edSN_1_3 = new System.Windows.Forms.TextBox();
			this.edSN_2_2 = new System.Windows.Forms.TextBox();
			this.edSN_2_3 = new System.Windows.Forms.TextBox();
			this.edSN_2_1 = new System.Windows.Forms.TextBox();
			this.ttDialog = new System.Windows.Forms.ToolTip(this.components);
			this.pnPlugins = new System.Windows.Forms.Panel();
			this.gdPlugins = new DevExpress.XtraGrid.GridControl();
			this.rpGridPlugins = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.rpedGridPluginsDefault = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.rpedPluginStatus = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.gvPlugins = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gcPluginName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.pgPluginStatus = new DevExpress.XtraGrid.Columns.GridColumn();
			this.lbPlugins = new System.Windows.Forms.Label();
			this.lbStep4 = new System.Windows.Forms.Label();
			this.pnStep1 = new System.Windows.Forms.Panel();
			this.pnBottom.SuspendLayout();
			this.pnTop.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.pnPlugins.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdPlugins)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridPluginsDefault)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedPluginStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvPlugins)).BeginInit();
			this.pnStep1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btRegister,
																				   this.btQuit});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 370);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(334, 40);
			this.pnBottom.TabIndex = 3;
			// 
			// btRegister
			// 
			this.btRegister.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btRegister.Location = new System.Drawing.Point(171, 8);
			this.btRegister.Name = "btRegister";
			this.btRegister.TabIndex = 0;
			this.btRegister.Text = "Register";
			this.btRegister.Click += new System.EventHandler(this.btRegister_Click);
			// 
			// btQuit
			// 
			this.btQuit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btQuit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btQuit.Location = new System.Drawing.Point(251, 8);
			this.btQuit.Name = "btQuit";
			this.btQuit.TabIndex = 1;
			this.btQuit.Text = "Close";
			this.btQuit.Click += new System.EventHandler(this.btQuit_Click);
			// 
			// pnTop
			// 
			this.pnTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.lbCpuCount,
																				this.lbHint,
																				this.lbProductDesc,
																				this.lbStatus});
			this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnTop.Name = "pnTop";
			this.pnTop.Size = new System.Drawing.Size(334, 80);
			this.pnTop.TabIndex = 0;
			// 
			// lbCpuCount
			// 
			this.lbCpuCount.Location = new System.Drawing.Point(25, 45);
			this.lbCpuCount.Name = "lbCpuCount";
			this.lbCpuCount.Size = new System.Drawing.Size(295, 15);
			this.lbCpuCount.TabIndex = 3;
			this.lbCpuCount.Text = "CPU number detected: 1";
			// 
			// lbHint
			// 
			this.lbHint.Location = new System.Drawing.Point(25, 65);
			this.lbHint.Name = "lbHint";
			this.lbHint.Size = new System.Drawing.Size(295, 15);
			this.lbHint.TabIndex = 2;
			this.lbHint.Text = "To purchase or activate this product:";
			// 
			// lbProductDesc
			// 
			this.lbProductDesc.Location = new System.Drawing.Point(25, 25);
			this.lbProductDesc.Name = "lbProductDesc";
			this.lbProductDesc.Size = new System.Drawing.Size(295, 15);
			this.lbProductDesc.TabIndex = 1;
			// 
			// lbStatus
			// 
			this.lbStatus.Location = new System.Drawing.Point(25, 10);
			this.lbStatus.Name = "lbStatus";
			this.lbStatus.Size = new System.Drawing.Size(295, 13);
			this.lbStatus.TabIndex = 0;
			this.lbStatus.Text = "You are currently running Unregistered Version of";
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.cbProductType,
																				 this.lbProductType,
																				 this.lbStep1});
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnMain.Location = new System.Drawing.Point(0, 80);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(334, 56);
			this.pnMain.TabIndex = 2;
			// 
			// btPaste
			// 
			this.btPaste.Image = ((System.Drawing.Image)(resources.GetObject("btPaste.Image")));
			this.btPaste.ImageIndex = 1;
			this.btPaste.ImageList = this.ilButtons;
			this.btPaste.Location = new System.Drawing.Point(296, 104);
			this.btPaste.Name = "btPaste";
			this.btPaste.Size = new System.Drawing.Size(25, 23);
			this.btPaste.TabIndex = 17;
			this.ttDialog.SetToolTip(this.btPaste, "Paste Activation Code from Clipboard");
			this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
			// 
			// ilButtons
			// 
			this.ilButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilButtons.ImageSize = new System.Drawing.Size(16, 16);
			this.ilButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtons.ImageStream")));
			this.ilButtons.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// btCopy
			// 
			this.btCopy.Image = ((System.Drawing.Image)(resources.GetObject("btCopy.Image")));
			this.btCopy.ImageIndex = 0;
			this.btCopy.ImageList = this.ilButtons;
			this.btCopy.Location = new System.Drawing.Point(248, 64);
			this.btCopy.Name = "btCopy";
			this.btCopy.Size = new System.Drawing.Size(25, 23);
			this.btCopy.TabIndex = 10;
			this.ttDialog.SetToolTip(this.btCopy, "Copy Serial Number to Clipboard");
			this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
			// 
			// lbRegCodeSecond
			// 
			this.lbRegCodeSecond.Location = new System.Drawing.Point(24, 96);
			this.lbRegCodeSecond.Name = "lbRegCodeSecond";
			this.lbRegCodeSecond.Size = new System.Drawing.Size(265, 15);
			this.lbRegCodeSecond.TabIndex = 12;
			this.lbRegCodeSecond.Text = "Enter Activation Code:";
			// 
			// lbRegCode
			// 
			this.lbRegCode.Location = new System.Drawing.Point(24, 48);
			this.lbRegCode.Name = "lbRegCode";
			this.lbRegCode.Size = new System.Drawing.Size(265, 15);
			this.lbRegCode.TabIndex = 6;
			this.lbRegCode.Text = "Serial Number:";
			// 
			// lbStep3
			// 
			this.lbStep3.AutoSize = true;
			this.lbStep3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep3.Location = new System.Drawing.Point(8, 96);
			this.lbStep3.Name = "lbStep3";
			this.lbStep3.Size = new System.Drawing.Size(14, 13);
			this.lbStep3.TabIndex = 11;
			this.lbStep3.Text = "3.";
			// 
			// lbPhoneNumber
			// 
			this.lbPhoneNumber.AutoSize = true;
			this.lbPhoneNumber.Location = new System.Drawing.Point(24, 8);
			this.lbPhoneNumber.Name = "lbPhoneNumber";
			this.lbPhoneNumber.Size = new System.Drawing.Size(102, 13);
			this.lbPhoneNumber.TabIndex = 5;
			this.lbPhoneNumber.Text = "call (800)-555-0100";
			// 
			// lbWebLink
			// 
			this.lbWebLink.AutoSize = true;
			this.lbWebLink.Location = new System.Drawing.Point(24, 24);
			this.lbWebLink.Name = "lbWebLink";
			this.lbWebLink.Size = new System.Drawing.Size(77, 13);
			this.lbWebLink.TabIndex = 4;
			this.lbWebLink.TabStop = true;
			this.lbWebLink.Text = "or order online";
			this.lbWebLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbWebLink_LinkClicked);
			// 
			// lbStep2
			// 
			this.lbStep2.AutoSize = true;
			this.lbStep2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep2.Location = new System.Drawing.Point(8, 8);
			this.lbStep2.Name = "lbStep2";
			this.lbStep2.Size = new System.Drawing.Size(14, 13);
			this.lbStep2.TabIndex = 3;
			this.lbStep2.Text = "2.";
			// 
			// cbProductType
			// 
			this.cbProductType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProductType.Location = new System.Drawing.Point(25, 27);
			this.cbProductType.Name = "cbProductType";
			this.cbProductType.Size = new System.Drawing.Size(300, 21);
			this.cbProductType.TabIndex = 2;
			this.cbProductType.SelectedIndexChanged += new System.EventHandler(this.cbProductType_SelectedIndexChanged);
			// 
			// lbProductType
			// 
			this.lbProductType.AutoSize = true;
			this.lbProductType.Location = new System.Drawing.Point(25, 10);
			this.lbProductType.Name = "lbProductType";
			this.lbProductType.Size = new System.Drawing.Size(95, 13);
			this.lbProductType.TabIndex = 1;
			this.lbProductType.Text = "Select the Edition:";
			// 
			// lbStep1
			// 
			this.lbStep1.AutoSize = true;
			this.lbStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep1.Location = new System.Drawing.Point(10, 10);
			this.lbStep1.Name = "lbStep1";
			this.lbStep1.Size = new System.Drawing.Size(14, 13);
			this.lbStep1.TabIndex = 0;
			this.lbStep1.Text = "1.";
			// 
			// edSN_2_4
			// 
			this.edSN_2_4.Location = new System.Drawing.Point(248, 112);
			this.edSN_2_4.MaxLength = 2;
			this.edSN_2_4.Name = "edSN_2_4";
			this.edSN_2_4.Size = new System.Drawing.Size(45, 20);
			this.edSN_2_4.TabIndex = 16;
			this.edSN_2_4.Text = "";
			// 
			// edSN_1_2
			// 
			this.edSN_1_2.Location = new System.Drawing.Point(104, 64);
			this.edSN_1_2.MaxLength = 4;
			this.edSN_1_2.Name = "edSN_1_2";
			this.edSN_1_2.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_2.TabIndex = 8;
			this.edSN_1_2.Text = "";
			// 
			// edSN_1_1
			// 
			this.edSN_1_1.Location = new System.Drawing.Point(24, 64);
			this.edSN_1_1.MaxLength = 4;
			this.edSN_1_1.Name = "edSN_1_1";
			this.edSN_1_1.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_1.TabIndex = 7;
			this.edSN_1_1.Text = "";
			// 
			// edSN_1_3
			// 
			this.edSN_1_3.Location = new System.Drawing.Point(176, 64);
			this.edSN_1_3.MaxLength = 4;
			this.edSN_1_3.Name = "edSN_1_3";
			this.edSN_1_3.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_3.TabIndex = 9;
			this.edSN_1_3.Text = "";
			// 
			// edSN_2_2
			// 
			this.edSN_2_2.Location = new System.Drawing.Point(104, 112);
			this.edSN_2_2.MaxLength = 4;
			this.edSN_2_2.Name = "edSN_2_2";
			this.edSN_2_2.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_2.TabIndex = 14;
			this.edSN_2_2.Text = "";
			// 
			// edSN_2_3
			// 
			this.edSN_2_3.Location = new System.Drawing.Point(176, 112);
			this.edSN_2_3.MaxLength = 4;
			this.edSN_2_3.Name = "edSN_2_3";
			this.edSN_2_3.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_3.TabIndex = 15;
			this.edSN_2_3.Text = "";
			// 
			// edSN_2_1
			// 
			this.edSN_2_1.Location = new System.Drawing.Point(24, 112);
			this.edSN_2_1.MaxLength = 4;
			this.edSN_2_1.Name = "edSN_2_1";
			this.edSN_2_1.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_1.TabIndex = 13;
			this.edSN_2_1.Text = "";
			// 
			// pnPlugins
			// 
			this.pnPlugins.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.gdPlugins,
																					this.lbPlugins,
																					this.lbStep4});
			this.pnPlugins.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnPlugins.Location = new System.Drawing.Point(0, 280);
			this.pnPlugins.Name = "pnPlugins";
			this.pnPlugins.Size = new System.Drawing.Size(334, 90);
			this.pnPlugins.TabIndex = 3;
			// 
			// gdPlugins
			// 
			this.gdPlugins.EditorsRepository = this.rpGridPlugins;
			this.gdPlugins.Location = new System.Drawing.Point(25, 20);
			this.gdPlugins.MainView = this.gvPlugins;
			this.gdPlugins.Name = "gdPlugins";
			this.gdPlugins.Size = new System.Drawing.Size(300, 85);
			this.gdPlugins.TabIndex = 15;
			this.gdPlugins.Text = "gdPlugins";
			// 
			// rpGridPlugins
			// 
			this.rpGridPlugins.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																										  this.rpedGridPluginsDefault,
																										  this.rpedPluginStatus});
			// 
			// rpedGridPluginsDefault
			// 
			this.rpedGridPluginsDefault.Properties.AllowFocused = false;
			this.rpedGridPluginsDefault.Properties.AutoHeight = false;
			this.rpedGridPluginsDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpedGridPluginsDefault.Name = "rpedGridPluginsDefault";
			// 
			// rpedPluginStatus
			// 
			this.rpedPluginStatus.Properties.AllowFocused = false;
			this.rpedPluginStatus.Properties.AutoHeight = false;
			this.rpedPluginStatus.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpedPluginStatus.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton("Register"));
			this.rpedPluginStatus.Properties.ButtonsBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.rpedPluginStatus.Name = "rpedPluginStatus";
			this.rpedPluginStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.rpedPluginStatus.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonClickEventHandler(this.rpedPluginStatus_ButtonClick);
			// 
			// gvPlugins
			// 
			this.gvPlugins.BehaviorOptions = DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.UquoteSearchText | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.DontMoveFocusedRowWhenSelecting | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.ShowIncrementalColumnSearch | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.StandardEditorKeyUsage;
			this.gvPlugins.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																							 this.gcPluginName,
																							 this.pgPluginStatus});
			this.gvPlugins.DefaultEdit = this.rpedGridPluginsDefault;
			this.gvPlugins.MenuOptions = DevExpress.XtraGrid.Views.Grid.MenuOptionsFlags.Undefined;
			this.gvPlugins.Name = "gvPlugins";
			this.gvPlugins.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.Default;
			this.gvPlugins.VertScrollTipFieldName = null;
			this.gvPlugins.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)(10374));
			// 
			// gcPluginName
			// 
			this.gcPluginName.Caption = "Plug-In Name";
			this.gcPluginName.FieldName = "Name";
			this.gcPluginName.Name = "gcPluginName";
			this.gcPluginName.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)(168));
			this.gcPluginName.VisibleIndex = 0;
			// 
			// pgPluginStatus
			// 
			this.pgPluginStatus.Caption = "Registration Status";
			this.pgPluginStatus.ColumnEdit = this.rpedPluginStatus;
			this.pgPluginStatus.FieldName = "StatusText";
			this.pgPluginStatus.Name = "pgPluginStatus";
			this.pgPluginStatus.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)(136));
			this.pgPluginStatus.VisibleIndex = 1;
			// 
			// lbPlugins
			// 
			this.lbPlugins.Location = new System.Drawing.Point(25, 5);
			this.lbPlugins.Name = "lbPlugins";
			this.lbPlugins.Size = new System.Drawing.Size(295, 15);
			this.lbPlugins.TabIndex = 14;
			this.lbPlugins.Text = "Plug-Ins (optional):";
			// 
			// lbStep4
			// 
			this.lbStep4.AutoSize = true;
			this.lbStep4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep4.Location = new System.Drawing.Point(10, 5);
			this.lbStep4.Name = "lbStep4";
			this.lbStep4.Size = new System.Drawing.Size(14, 13);
			this.lbStep4.TabIndex = 13;
			this.lbStep4.Text = "4.";
			// 
			// pnStep1
			// 
			this.pnStep1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.edSN_1_2,
																				  this.edSN_2_1,
																				  this.lbPhoneNumber,
																				  this.lbRegCodeSecond,
																				  this.lbWebLink,
																				  this.edSN_1_1,
																				  this.lbRegCode,
																				  this.edSN_1_3,
																				  this.lbStep3,
																				  this.btCopy,
																				  this.btPaste,
																				  this.edSN_2_2,
																				  this.edSN_2_4,
																				  this.edSN_2_3,
																				  this.lbStep2});
			this.pnStep1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnStep1.Location = new System.Drawing.Point(0, 136);
			this.pnStep1.Name = "pnStep1";
			this.pnStep1.Size = new System.Drawing.Size(334, 144);
			this.pnStep1.TabIndex = 1;
			// 
			// CxAbstractRegistrationDialog
			// 
			this.AcceptButton = this.btRegister;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btQuit;
			this.ClientSize = new System.Drawing.Size(334, 410);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnPlugins,
																		  this.pnStep1,
																		  this.pnMain,
																		  this.pnTop,
																		  this.pnBottom});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CxAbstractRegistrationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Registration";
			this.pnBottom.ResumeLayout(false);
			this.pnTop.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.pnPlugins.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdPlugins)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridPluginsDefault)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedPluginStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvPlugins)).EndInit();
			this.pnStep1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Navigation
		//------------------------------------------------------------------------
		private void lbWebLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Forwards to a virtual method so a subclass can change what the link does.
			WebLinkClicked();
		}
		//------------------------------------------------------------------------
		protected virtual void WebLinkClicked()
		{
			string url = GetWebLinkUrl();
			// If an override returns an empty address, nothing is launched; otherwise
			// Process.Start hands the address to the shell's default handler.
			if (CxUtils.NotEmpty(url))
				Process.Start(url);
		}
		//------------------------------------------------------------------------
		protected virtual string GetWebLinkUrl()
		{
			return "http://www.vendor.example";
		}

		#endregion

		#region Button Events
		//------------------------------------------------------------------------
		private void btRegister_Click(object sender, System.EventArgs e)
		{
			Register();
		}
		//------------------------------------------------------------------------
		protected virtual string GetHardwareDependentKey()
		{
			// Used only by SetControlState, and only when GetIsKeyHardwareDependent returns true;
			// KeyPart1 fills the boxes only in whole four-character groups.
			return "";
		}

		//------------------------------------------------------------------------
		protected virtual void RegisterNewKey()
		{
		}
		//------------------------------------------------------------------------
		protected virtual void Register()
		{
			// Each failure goes through an exception: rsExpired gives the "expired" text and any
			// other status the "invalid" one. Input focus goes to edSN_2_1 when edSN_1_1 is
			// read-only and to edSN_1_1 otherwise.
			NxRegistrationStatus keyStatus = ValidateNewKey();
			if (keyStatus == NxRegistrationStatus.rsOK)
			{
				// m_Status is updated before RegisterNewKey runs, so an override already sees the
				// new status.
				m_Status = keyStatus;
				RegisterNewKey();
				// m_Success is set before Close, so code that calls ShowDialog can read it after
				// the dialog returns.
				m_Success = true;
				Close();
			}
			else
				throw new ExValidationException((keyStatus == NxRegistrationStatus.rsExpired) ? "Registration code is expired" : "Registration code is invalid", edSN_1_1.ReadOnly ? edSN_2_1 : edSN_1_1);
		}
		//------------------------------------------------------------------------
		protected virtual NxRegistrationStatus ValidateNewKey()
		{
			// By default every key is rejected, so Register always throws unless a subclass
			// overrides this method.
			return NxRegistrationStatus.rsInvalid;
		}
		#endregion


		#region Initial State
		//------------------------------------------------------------------------
		protected override void AlterContents()
		{
			// Order matters: the status labels come first, and the edition list is filled before
			// an entry is selected. Selecting an entry raises SelectedIndexChanged, which already
			// runs SetControlState; the explicit call after it covers an empty list, where no
			// event fires.
			base.AlterContents();

			// With the default empty application name the caption is just " Registration".
			Text = GetDisplayAppName() + " Registration";

			SetStatus();
			FillProductTypes();
			SetInitialProductType();
			SetControlState();

			// установка иконки - ПОСЛЕ инициализации контролов, а то она сущенствует на другом уровне и конфликтует с иконками контролов
			Image img = GetDialogIcon();
			if (img != null)
				SetIconFromImage(img);

			// The plug-in grid is built last, after the icon.
			InitPluginsGrid();
		}
		//------------------------------------------------------------------------
		protected virtual Color GetStatusColor()
		{
			// Black only for rsOK; every other status, including rsExpired, gives red.
			return ((m_Status == NxRegistrationStatus.rsOK) ? Color.Black : Color.Red);
		}

		//------------------------------------------------------------------------
		protected virtual NxRegistrationStatus GetCurrentStatus()
		{
			return NxRegistrationStatus.rsUnregistered;
		}
		#endregion

		#region State Display
		//------------------------------------------------------------------------
		protected virtual string GetCurrentProductType()
		{
			return "";
		}
		//------------------------------------------------------------------------
		protected virtual void SetInitialProductType()
		{
			// With an empty list nothing is selected and the key boxes are set only by the
			// explicit SetControlState call.
			if (cbProductType.Items.Count > 0)
				cbProductType.SelectedIndex = 0;
		}

		//------------------------------------------------------------------------
		protected virtual void SetStatus()
		{
			// m_Status is read again from GetCurrentStatus every time SetStatus runs.
			m_Status = GetCurrentStatus();
			lbStatus.Text = GetStatusLabelText();
			lbProductDesc.Text = GetProductDescLabelText();
		}

		//------------------------------------------------------------------------
		protected virtual bool GetIsKeyHardwareDependent()
		{
			return false;
		}

		//------------------------------------------------------------------------
		protected virtual void SetControlState()
		{
			bool isHardwareDependent = GetIsKeyHardwareDependent();
			edSN_2_4.MaxLength = GetSecondKeyLastElementLength();
			// Runs again on every edition change and clears the second key, so an activation code
			// typed before changing the edition is lost.
			KeyPart1	= (isHardwareDependent) ? GetHardwareDependentKey() : "";
			KeyPart2	= "";
		}


		private void btQuit_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		//------------------------------------------------------------------------
		protected virtual string GetStatusLabelText()
		{
			// Example: rsExpired gives "You are currently running the Expired Version of".
			return "You are currently running the " + GetStatusName() + " Version of";
		}
		//------------------------------------------------------------------------
		protected virtual string GetProductDescLabelText()
		{
			// Example: name "App", edition "Pro" and 1 day left give "App Pro Edition (1 day
			// left)."; 5 days gives "days", and 0 or less leaves out the part in brackets.
			string appName = GetDisplayAppName();
			string productType = GetCurrentProductType();
			if (CxUtils.NotEmpty(productType))
				appName = appName + " " + productType + " Edition";
			int daysLeft = GetExpirationDaysLeft();
			if (daysLeft > 0)
				appName = appName + " (" + daysLeft.ToString() + " day" + ((daysLeft > 1) ? "s" : "") + " left)";
			return appName + ".";
		}

		//------------------------------------------------------------------------
		protected virtual string GetStatusName()
		{
			// Uses GetCurrentStatus rather than m_Status, so the label follows the override even
			// after Register has changed m_Status.
			return GetStatusName(GetCurrentStatus());
		}
		//------------------------------------------------------------------------
		public virtual string GetStatusName(NxRegistrationStatus status)
		{
			// rsOK and rsExpired have their own names; rsUnregistered, rsInvalid and any other
			// value all map to "Unregistered".
			switch (status)
			{
				case NxRegistrationStatus.rsOK: return "Registered";
				case NxRegistrationStatus.rsExpired: return "Expired";
				default: return "Unregistered";
			}
		}

		//------------------------------------------------------------------------
		public virtual string GetDisplayAppName()
		{
			return "";
		}
		//------------------------------------------------------------------------
		public virtual int GetExpirationDaysLeft()
		{
			return 0;
		}
		//------------------------------------------------------------------------
		protected virtual void FillProductTypes()
		{
		}
		//------------------------------------------------------------------------
		public virtual Image GetDialogIcon()
		{
			return null;
		}

		//------------------------------------------------------------------------
		public virtual int GetPluginCount()
		{
			return 0;
		}
		//------------------------------------------------------------------------
		public virtual string GetPluginCode(int index)
		{
			return "";
		}
		//------------------------------------------------------------------------
		public virtual string GetPluginName(int index)
		{
			return "";
		}
		//------------------------------------------------------------------------
		protected virtual string GetPluginStatusText(int index)
		{
			return "";
		}
		//------------------------------------------------------------------------
		public virtual NxRegistrationStatus GetPluginStatus(int index)
		{
			return NxRegistrationStatus.rsUnregistered;
		}
		//------------------------------------------------------------------------
		public virtual int GetPluginDaysLeft(int index)
		{
			return 0;
		}

		//------------------------------------------------------------------------
		protected virtual int GetSecondKeyLastElementLength()
		{
			// The default of 2 matches the MaxLength the designer gives edSN_2_4. KeyPart2 and
			// PasteKey2 use the same value when they cut the last group.
			return 2;
		}

		//------------------------------------------------------------------------
		protected override void FormLoad()
		{
			base.FormLoad ();
			lbCpuCount.Text = "CPU number detected: " + CxImports.GetNumberOfProcessors().ToString() + ".";

			// Hiding the panel also shrinks the window by the panel's height (90 at design time),
			// and CenterToScreen centres the window again at its new size.
			if (GetPluginCount() <= 0)
			{
				pnPlugins.Visible = false;
				Height -= pnPlugins.Height;
				CenterToScreen();
			}
		}


		//------------------------------------------------------------------------
		protected virtual void InitPluginsGrid()
		{
			CxWinUtils.CopyGridStyle(gdPlugins, "FocusedRow", "FocusedCell");
			CxWinUtils.CopyGridStyle(gdPlugins, "Row", "HideSelectionRow");

			// The grid is detached before the old table is disposed, so it never holds a disposed
			// source.
			gdPlugins.DataSource = null;
			if (m_PluginsTable != null)
			{
				m_PluginsTable.Dispose();
				m_PluginsTable = null;
			}
			if (GetPluginCount() > 0)
			{
				m_PluginsTable = new DataTable();
				// "Name" and "StatusText" must match the FieldName of the two grid columns.
				// "Index" is not shown in the grid but is read back in
				// rpedPluginStatus_ButtonClick to map a row to its plug-in.
				m_PluginsTable.Columns.Add(new DataColumn("Index",	typeof(int)));
				m_PluginsTable.Columns.Add(new DataColumn("Name",	typeof(string)));
				m_PluginsTable.Columns.Add(new DataColumn("StatusText",	typeof(string)));

				for (int i = 0; i < GetPluginCount(); i++)
				{
					DataRow row = m_PluginsTable.NewRow();
					row["Index"] = i;
					row["Name"] = GetPluginName(i);
					row["StatusText"] = GetPluginStatusText(i);
					m_PluginsTable.Rows.Add(row);
				}
			}

			// Stays null when there are no plug-ins, and then BestFit is skipped.
			gdPlugins.DataSource = m_PluginsTable;
			if (gdPlugins.DataSource != null)
				gcPluginName.BestFit();
		}

		//------------------------------------------------------------------------
		protected virtual CxAbstractRegistrationPluginDialog CreatePluginDialog(int pluginIndex)
		{
			// Subclasses override this to supply their own plug-in dialog, which gets this form
			// and the plug-in index.
			return new CxAbstractRegistrationPluginDialog(this, pluginIndex);
		}
		//------------------------------------------------------------------------
		protected bool ShowPluginDialog(int pluginIndex)
		{
			bool success = false;
			// The using block disposes the dialog after it closes, and Success is read before
			// that.
			using (CxAbstractRegistrationPluginDialog dialog = CreatePluginDialog(pluginIndex))
			{
				dialog.ShowDialog();
				success = dialog.Success;
			}
			if (success)
			{
				// On success the grid is rebuilt to show the new status, and m_Success is set even
				// if the main key was never registered.
				InitPluginsGrid();
				m_Success = true;
			}
			return success;
		}

		//------------------------------------------------------------------------
		protected virtual void CopyKey1()
		{
			// A part is appended only while the text built so far is not empty. Example: "ABCD",
			// "EFGH", "" gives "ABCD-EFGH"; an empty first box copies "" whatever the other boxes
			// hold.
			string str = CxUtils.Nvl(edSN_1_1.Text);
			if (CxUtils.NotEmpty(str) && CxUtils.NotEmpty(edSN_1_2.Text))
				str = str + "-" + edSN_1_2.Text;
			if (CxUtils.NotEmpty(str) && CxUtils.NotEmpty(edSN_1_3.Text))
				str = str + "-" + edSN_1_3.Text;
			Clipboard.SetDataObject(str);
		}

		//------------------------------------------------------------------------
		protected virtual void PasteKey2()
		{
			// The trimmed clipboard text is split into groups of four, four, four and the
			// last-group length, and a dash after a group is skipped if there is one. Example:
			// "ABCD-EFGH-IJKL-MN" and "ABCDEFGHIJKLMN" both give ABCD, EFGH, IJKL and MN. Short
			// text like "AB" fills only the first box and empties the rest.
			string str = CxWinUtils.GetClipboardText().Trim();
			if (CxUtils.NotEmpty(str))
			{
				// part1
				if (str.Length >= 4)
				{
					edSN_2_1.Text = str.Substring(0, 4);
					str = str.Remove(0, 4);
				}
				else
				{
					edSN_2_1.Text = str;
					str = "";
				}
				if	(str.Length >= 1 && str.Substring(0, 1) == "-")
					str = str.Remove(0, 1);
				// part2
				if (str.Length >= 4)
				{
					edSN_2_2.Text = str.Substring(0, 4);
					str = str.Remove(0, 4);
				}
				else
				{
					edSN_2_2.Text = str;
					str = "";
				}
				if	(str.Length >= 1 && str.Substring(0, 1) == "-")
					str = str.Remove(0, 1);
				// part3
				if (str.Length >= 4)
				{
					edSN_2_3.Text = str.Substring(0, 4);
					str = str.Remove(0, 4);
				}
				else
				{
					edSN_2_3.Text = str;
					str = "";
				}
				if	(str.Length >= 1 && str.Substring(0, 1) == "-")
					str = str.Remove(0, 1);
				// part4
				int lastElementLength = GetSecondKeyLastElementLength();
				// Characters beyond the last group's length are dropped.
				if (str.Length >= lastElementLength)
				{
					edSN_2_4.Text = str.Substring(0, lastElementLength);
				}
				else
				{
					edSN_2_4.Text = str;
					str = "";
				}
			}
		}

		//------------------------------------------------------------------------
		protected void SetPluginsEnabled(bool isEnabled)
		{
			// The change applies to every plug-in row, and RefreshDataSource makes the grid redraw
			// with it.
			rpedGridPluginsDefault.Properties.Enabled = isEnabled;
			rpedPluginStatus.Properties.Enabled = isEnabled;
			gdPlugins.RefreshDataSource();
		}

		#region Properties
		//------------------------------------------------------------------------
		protected string KeyPart1
		{
			set
			{
				// Only whole four-character groups are used. Example: a 10-character value fills
				// the first two boxes, blanks the third and drops the last two characters. The
				// getter joins the boxes without dashes.
				string str = CxUtils.Nvl(value);
				edSN_1_1.Text = (str.Length >= 4) ? str.Substring(0, 4) : "";
				edSN_1_2.Text = (str.Length >= 8) ? str.Substring(4, 4) : "";
				edSN_1_3.Text = (str.Length >= 12) ? str.Substring(8, 4) : "";
			}
			get
			{
				return edSN_1_1.Text + edSN_1_2.Text + edSN_1_3.Text;
			}
		}
		//------------------------------------------------------------------------
		protected string KeyPart2
		{
			set
			{
				string str = CxUtils.Nvl(value);
				edSN_2_1.Text = (str.Length >= 4) ? str.Substring(0, 4) : "";
				edSN_2_2.Text = (str.Length >= 8) ? str.Substring(4, 4) : "";
				edSN_2_3.Text = (str.Length >= 12) ? str.Substring(8, 4) : "";
				// The last group is set only when the value has at least 14 characters, taking
				// GetSecondKeyLastElementLength characters from position 12; a shorter value
				// leaves that box blank.
				edSN_2_4.Text = (str.Length >= 14) ? str.Substring(12, GetSecondKeyLastElementLength()) : "";
			}
			get
			{
				return edSN_2_1.Text + edSN_2_2.Text + edSN_2_3.Text + edSN_2_4.Text;
			}
		}
		#endregion

		#region Event Handlers
		//------------------------------------------------------------------------
		private void cbProductType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Changing the edition reruns SetControlState, which resets both keys.
			SetControlState();
		}
		//------------------------------------------------------------------------
		private void btCopy_Click(object sender, System.EventArgs e)
		{
			CopyKey1();
		}
		//------------------------------------------------------------------------
		private void btPaste_Click(object sender, System.EventArgs e)
		{
			PasteKey2();
		}
		//------------------------------------------------------------------------
		private void rpedPluginStatus_ButtonClick(object sender, ButtonClickEventArgs e)
		{
			DataRow row = CxWinUtils.GetFocusedRow(gdPlugins);
			if (row != null)
			{
				// A missing or unparsable Index gives -1, which opens no dialog.
				int index = CxUtils.ParseInt(row["Index"], -1);
				if (index >= 0)
					ShowPluginDialog(index);
			}
		}
		#endregion
	}
}
