/*
 * Implements a control for composing expression text: a tree of elements on the left, a memo
 * editor on the right, and a panel of operator and literal buttons below. When the control is
 * given a parent, it walks up the parent chain to the first IxExpressionBuilderContainer, which
 * fills the tree and supplies each node's expression text. Double-clicking or dragging a node
 * inserts that text and selects its first argument, while buttons insert their Tag string.
 * Selecting a node shows its title and description and rebuilds the context menu that inserts the
 * node's name as quoted text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalvoTra.Utils;
using DevExpress.XtraEditors;
using DalvoTra.WinUtils;
using Bars = DevExpress.XtraBars;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Expression builder. Uses IxExpressionBuilderContainer interface
	/// </summary>
	public class CxAbsrtactExpressionBuilderFrame : DalvoTra.WinGuiConsole.PrileRexFrame
	{
		public DevExpress.XtraEditors.MemoEdit meExpression;
		public TreeView tv;

		public Splitter sp1;
		public Splitter sp2;
		public Panel pnMain;
		public Panel pnBottom;
		public Panel pnTopInBottom;
		private GroupBox gbTopInBottom;
		protected System.Windows.Forms.ToolTip ttExpressionBuider;
		public System.Windows.Forms.Button bt2;
		public System.Windows.Forms.Button bt0;
		public System.Windows.Forms.Button bt16;
		public System.Windows.Forms.Button bt15;
		public System.Windows.Forms.Button bt17;
		public System.Windows.Forms.Button bt7;
		public System.Windows.Forms.Button bt14;
		public System.Windows.Forms.Button bt8;
		public System.Windows.Forms.Button bt12;
		public System.Windows.Forms.Button bt3;
		public System.Windows.Forms.Button bt11;
		public System.Windows.Forms.Button bt10;
		public System.Windows.Forms.Button bt4;
		public System.Windows.Forms.Button bt6;
		public System.Windows.Forms.Button bt5;
		public System.Windows.Forms.Button bt1;
		public System.Windows.Forms.Button bt9;
		public System.Windows.Forms.Button bt13;
		public System.Windows.Forms.CheckBox cxWordWrap;
		protected Bars.PopupMenu pmTree;
		protected Bars.BarManager bmExpressionBuilder;
		protected DevExpress.XtraEditors.Repository.PersistentRepository prExpressionBuilder;
		private Bars.BarDockControl barDockControl1;
		private Bars.BarDockControl barDockControl2;
		private Bars.BarDockControl barDockControl3;
		private Bars.BarDockControl barDockControl4;
		protected Bars.BarButtonItem biInsertObjectAsText;
		public System.Windows.Forms.Panel pnLabels;
		public System.Windows.Forms.TextBox edItemName;
		public System.Windows.Forms.Panel pnButton;
		public System.Windows.Forms.Button btNull;
		public System.Windows.Forms.Button btTrue;
		public System.Windows.Forms.Button btFalse;
		public System.Windows.Forms.RichTextBox rtItemDescription;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created in the constructor after BuildTree and disposed in Dispose, because it is not
		/// added to the components container.
		/// </summary>
		private DalvoTra.WinUtils.CxSelectionHandler m_SelectionHandler;
		/// <summary>
		/// Set by OnParentChanged and null when no ancestor implements the interface; in that case
		/// GetNodeExpression returns an empty string.
		/// </summary>
		private IxExpressionBuilderContainer m_Container;
		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The selection handler is released here only when disposing, together with the
			// designer components.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(m_SelectionHandler != null)
				{
					m_SelectionHandler.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.pnLabels = new System.Windows.Forms.Panel();
			this.rtItemDescription = new System.Windows.Forms.RichTextBox();
			this.edItemName = new System.Windows.Forms.TextBox();
			this.pnButton = new System.Windows.Forms.Panel();
			this.bt2 = new System.Windows.Forms.Button();
			this.bt0 = new System.Windows.Forms.Button();
			this.bt16 = new System.Windows.Forms.Button();
			this.bt15 = new System.Windows.Forms.Button();
			this.bt17 = new System.Windows.Forms.Button();
			this.bt7 = new System.Windows.Forms.Button();
			this.bt14 = new System.Windows.Forms.Button();
			this.bt8 = new System.Windows.Forms.Button();
			this.bt12 = new System.Windows.Forms.Button();
			this.btNull = new System.Windows.Forms.Button();
			this.bt3 = new System.Windows.Forms.Button();
			this.bt11 = new System.Windows.Forms.Button();
			this.bt10 = new System.Windows.Forms.Button();
			this.bt4 = new System.Windows.Forms.Button();
			this.bt6 = new System.Windows.Forms.Button();
			this.bt5 = new System.Windows.Forms.Button();
			this.bt1 = new System.Windows.Forms.Button();
			this.btFalse = new System.Windows.Forms.Button();
			this.bt9 = new System.Windows.Forms.Button();
			this.btTrue = new System.Windows.Forms.Button();
			this.bt13 = new System.Windows.Forms.Button();
			this.cxWordWrap = new System.Windows.Forms.CheckBox();
			this.pnTopInBottom = new System.Windows.Forms.Panel();
			this.gbTopInBottom = new System.Windows.Forms.GroupBox();
			this.sp1 = new System.Windows.Forms.Splitter();
			this.pnMain = new System.Windows.Forms.Panel();
			this.meExpression = new DevExpress.XtraEditors.MemoEdit();
			this.sp2 = new System.Windows.Forms.Splitter();
			this.tv = new System.Windows.Forms.TreeView();
			this.ttExpressionBuider = new System.Windows.Forms.ToolTip(this.components);
			this.pmTree = new Bars.PopupMenu();
			this.biInsertObjectAsText = new Bars.BarButtonItem();
			this.bmExpressionBuilder = new Bars.BarManager();
			this.barDockControl1 = new Bars.BarDockControl();
			this.barDockControl2 = new Bars.BarDockControl();
			this.barDockControl3 = new Bars.BarDockControl();
			this.barDockControl4 = new Bars.BarDockControl();
			this.prExpressionBuilder = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.pnBottom.SuspendLayout();
			this.pnLabels.SuspendLayout();
			this.pnButton.SuspendLayout();
			this.pnTopInBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.meExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pmTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bmExpressionBuilder)).BeginInit();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.AllowDrop = true;
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.pnLabels,
																				   this.pnButton,
																				   this.pnTopInBottom});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 181);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(690, 109);
			this.pnBottom.TabIndex = 0;
			this.ttExpressionBuider.SetToolTip(this.pnBottom, "Add Left Parenthesis");
			// 
			// pnLabels
			// 
			this.pnLabels.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.rtItemDescription,
																				   this.edItemName});
			this.pnLabels.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnLabels.Location = new System.Drawing.Point(0, 10);
			this.pnLabels.Name = "pnLabels";
			this.pnLabels.Size = new System.Drawing.Size(465, 99);
			this.pnLabels.TabIndex = 23;
			// 
			// rtItemDescription
			// 
			this.rtItemDescription.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.rtItemDescription.BackColor = System.Drawing.SystemColors.Control;
			this.rtItemDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtItemDescription.Location = new System.Drawing.Point(5, 35);
			this.rtItemDescription.Name = "rtItemDescription";
			this.rtItemDescription.ReadOnly = true;
			this.rtItemDescription.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.rtItemDescription.Size = new System.Drawing.Size(460, 55);
			this.rtItemDescription.TabIndex = 16;
			this.rtItemDescription.TabStop = false;
			this.rtItemDescription.Text = "Item\nDescription";
			this.rtItemDescription.Visible = false;
			// 
			// edItemName
			// 
			this.edItemName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.edItemName.AutoSize = false;
			this.edItemName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.edItemName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.edItemName.Location = new System.Drawing.Point(5, 5);
			this.edItemName.Multiline = true;
			this.edItemName.Name = "edItemName";
			this.edItemName.ReadOnly = true;
			this.edItemName.Size = new System.Drawing.Size(460, 26);
			this.edItemName.TabIndex = 15;
			this.edItemName.TabStop = false;
			this.edItemName.Text = "Item Name\r\nSecond Line";
			this.edItemName.Visible = false;
			// 
			// pnButton
			// 
			this.pnButton.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.bt2,
																				   this.bt0,
																				   this.bt16,
																				   this.bt15,
																				   this.bt17,
																				   this.bt7,
																				   this.bt14,
																				   this.bt8,
																				   this.bt12,
																				   this.btNull,
																				   this.bt3,
																				   this.bt11,
																				   this.bt10,
																				   this.bt4,
																				   this.bt6,
																				   this.bt5,
																				   this.bt1,
																				   this.btFalse,
																				   this.bt9,
																				   this.btTrue,
																				   this.bt13,
																				   this.cxWordWrap});
			this.pnButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnButton.Location = new System.Drawing.Point(465, 10);
			this.pnButton.Name = "pnButton";
			this.pnButton.Size = new System.Drawing.Size(225, 99);
			this.pnButton.TabIndex = 24;
			// 
			// bt2
			// 
			this.bt2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt2.Location = new System.Drawing.Point(3, 27);
			this.bt2.Name = "bt2";
			this.bt2.Size = new System.Drawing.Size(27, 27);
			this.bt2.TabIndex = 3;
			this.bt2.Tag = "*";
			this.bt2.Text = "*";
			this.ttExpressionBuider.SetToolTip(this.bt2, "Multiply");
			this.bt2.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt0
			// 
			this.bt0.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt0.Location = new System.Drawing.Point(3, 0);
			this.bt0.Name = "bt0";
			this.bt0.Size = new System.Drawing.Size(27, 27);
			this.bt0.TabIndex = 1;
			this.bt0.Tag = "+";
			this.bt0.Text = "+";
			this.ttExpressionBuider.SetToolTip(this.bt0, "Plus And String Concatenation");
			this.bt0.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt16
			// 
			this.bt16.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt16.Location = new System.Drawing.Point(121, 54);
			this.bt16.Name = "bt16";
			this.bt16.Size = new System.Drawing.Size(27, 27);
			this.bt16.TabIndex = 17;
			this.bt16.Tag = "(";
			this.bt16.Text = "(";
			this.ttExpressionBuider.SetToolTip(this.bt16, "Left Parenthesis");
			this.bt16.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt15
			// 
			this.bt15.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt15.Location = new System.Drawing.Point(148, 27);
			this.bt15.Name = "bt15";
			this.bt15.Size = new System.Drawing.Size(27, 27);
			this.bt15.TabIndex = 16;
			this.bt15.Tag = "!";
			this.bt15.Text = "!";
			this.ttExpressionBuider.SetToolTip(this.bt15, "NOT");
			this.bt15.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt17
			// 
			this.bt17.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt17.Location = new System.Drawing.Point(148, 54);
			this.bt17.Name = "bt17";
			this.bt17.Size = new System.Drawing.Size(27, 27);
			this.bt17.TabIndex = 18;
			this.bt17.Tag = ")";
			this.bt17.Text = ")";
			this.ttExpressionBuider.SetToolTip(this.bt17, "Right Parenthesis");
			this.bt17.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt7
			// 
			this.bt7.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt7.Location = new System.Drawing.Point(62, 27);
			this.bt7.Name = "bt7";
			this.bt7.Size = new System.Drawing.Size(27, 27);
			this.bt7.TabIndex = 8;
			this.bt7.Tag = "<=";
			this.bt7.Text = "<=";
			this.ttExpressionBuider.SetToolTip(this.bt7, "Less or Equals");
			this.bt7.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt14
			// 
			this.bt14.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt14.Location = new System.Drawing.Point(121, 27);
			this.bt14.Name = "bt14";
			this.bt14.Size = new System.Drawing.Size(27, 27);
			this.bt14.TabIndex = 15;
			this.bt14.Tag = "^";
			this.bt14.Text = "^";
			this.ttExpressionBuider.SetToolTip(this.bt14, "XOR");
			this.bt14.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt8
			// 
			this.bt8.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt8.Location = new System.Drawing.Point(89, 27);
			this.bt8.Name = "bt8";
			this.bt8.Size = new System.Drawing.Size(27, 27);
			this.bt8.TabIndex = 9;
			this.bt8.Tag = ">=";
			this.bt8.Text = ">=";
			this.ttExpressionBuider.SetToolTip(this.bt8, "Greater or Equals");
			this.bt8.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt12
			// 
			this.bt12.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt12.Location = new System.Drawing.Point(148, 0);
			this.bt12.Name = "bt12";
			this.bt12.Size = new System.Drawing.Size(27, 27);
			this.bt12.TabIndex = 14;
			this.bt12.Tag = "||";
			this.bt12.Text = "||";
			this.ttExpressionBuider.SetToolTip(this.bt12, "OR");
			this.bt12.Click += new System.EventHandler(this.bt_Click);
			// 
			// btNull
			// 
			this.btNull.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btNull.Location = new System.Drawing.Point(180, 0);
			this.btNull.Name = "btNull";
			this.btNull.Size = new System.Drawing.Size(40, 27);
			this.btNull.TabIndex = 19;
			this.btNull.Tag = "null";
			this.btNull.Text = "null";
			this.ttExpressionBuider.SetToolTip(this.btNull, "Null");
			this.btNull.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt3
			// 
			this.bt3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt3.Location = new System.Drawing.Point(30, 27);
			this.bt3.Name = "bt3";
			this.bt3.Size = new System.Drawing.Size(27, 27);
			this.bt3.TabIndex = 4;
			this.bt3.Tag = "/";
			this.bt3.Text = "/";
			this.ttExpressionBuider.SetToolTip(this.bt3, "Divide");
			this.bt3.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt11
			// 
			this.bt11.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt11.Location = new System.Drawing.Point(89, 54);
			this.bt11.Name = "bt11";
			this.bt11.Size = new System.Drawing.Size(27, 27);
			this.bt11.TabIndex = 12;
			this.bt11.Tag = "!=";
			this.bt11.Text = "!=";
			this.ttExpressionBuider.SetToolTip(this.bt11, "Not Equals");
			this.bt11.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt10
			// 
			this.bt10.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt10.Location = new System.Drawing.Point(62, 54);
			this.bt10.Name = "bt10";
			this.bt10.Size = new System.Drawing.Size(27, 27);
			this.bt10.TabIndex = 11;
			this.bt10.Tag = "==";
			this.bt10.Text = "==";
			this.ttExpressionBuider.SetToolTip(this.bt10, "Equals");
			this.bt10.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt4
			// 
			this.bt4.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt4.Location = new System.Drawing.Point(3, 54);
			this.bt4.Name = "bt4";
			this.bt4.Size = new System.Drawing.Size(27, 27);
			this.bt4.TabIndex = 5;
			this.bt4.Tag = "%";
			this.bt4.Text = "%";
			this.ttExpressionBuider.SetToolTip(this.bt4, "Residue of division");
			this.bt4.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt6
			// 
			this.bt6.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt6.Location = new System.Drawing.Point(62, 0);
			this.bt6.Name = "bt6";
			this.bt6.Size = new System.Drawing.Size(27, 27);
			this.bt6.TabIndex = 7;
			this.bt6.Tag = "<";
			this.bt6.Text = "<";
			this.ttExpressionBuider.SetToolTip(this.bt6, "Less");
			this.bt6.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt5
			// 
			this.bt5.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt5.Location = new System.Drawing.Point(30, 54);
			this.bt5.Name = "bt5";
			this.bt5.Size = new System.Drawing.Size(27, 27);
			this.bt5.TabIndex = 6;
			this.bt5.Tag = "(<condition> ? <expression1> : <expression2>)";
			this.bt5.Text = "? :";
			this.ttExpressionBuider.SetToolTip(this.bt5, "Conditional Expression");
			this.bt5.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt1
			// 
			this.bt1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt1.Location = new System.Drawing.Point(30, 0);
			this.bt1.Name = "bt1";
			this.bt1.Size = new System.Drawing.Size(27, 27);
			this.bt1.TabIndex = 2;
			this.bt1.Tag = "-";
			this.bt1.Text = "-";
			this.ttExpressionBuider.SetToolTip(this.bt1, "Minus");
			this.bt1.Click += new System.EventHandler(this.bt_Click);
			// 
			// btFalse
			// 
			this.btFalse.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btFalse.Location = new System.Drawing.Point(180, 54);
			this.btFalse.Name = "btFalse";
			this.btFalse.Size = new System.Drawing.Size(40, 27);
			this.btFalse.TabIndex = 21;
			this.btFalse.Tag = "false";
			this.btFalse.Text = "false";
			this.ttExpressionBuider.SetToolTip(this.btFalse, "False");
			this.btFalse.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt9
			// 
			this.bt9.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt9.Location = new System.Drawing.Point(89, 0);
			this.bt9.Name = "bt9";
			this.bt9.Size = new System.Drawing.Size(27, 27);
			this.bt9.TabIndex = 10;
			this.bt9.Tag = ">";
			this.bt9.Text = ">";
			this.ttExpressionBuider.SetToolTip(this.bt9, "Greater");
			this.bt9.Click += new System.EventHandler(this.bt_Click);
			// 
			// btTrue
			// 
			this.btTrue.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btTrue.Location = new System.Drawing.Point(180, 27);
			this.btTrue.Name = "btTrue";
			this.btTrue.Size = new System.Drawing.Size(40, 27);
			this.btTrue.TabIndex = 20;
			this.btTrue.Tag = "true";
			this.btTrue.Text = "true";
			this.ttExpressionBuider.SetToolTip(this.btTrue, "True");
			this.btTrue.Click += new System.EventHandler(this.bt_Click);
			// 
			// bt13
			// 
			this.bt13.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bt13.Location = new System.Drawing.Point(121, 0);
			this.bt13.Name = "bt13";
			this.bt13.Size = new System.Drawing.Size(27, 27);
			this.bt13.TabIndex = 13;
			this.bt13.Tag = "&&";
			this.bt13.Text = "&&&&";
			this.ttExpressionBuider.SetToolTip(this.bt13, "AND");
			this.bt13.Click += new System.EventHandler(this.bt_Click);
			// 
			// cxWordWrap
			// 
			this.cxWordWrap.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cxWordWrap.Checked = true;
			this.cxWordWrap.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cxWordWrap.Location = new System.Drawing.Point(7, 85);
			this.cxWordWrap.Name = "cxWordWrap";
			this.cxWordWrap.Size = new System.Drawing.Size(99, 16);
			this.cxWordWrap.TabIndex = 0;
			this.cxWordWrap.Text = "Word wrap";
			this.cxWordWrap.CheckedChanged += new System.EventHandler(this.cxWordWrap_CheckedChanged);
			// 
			// pnTopInBottom
			// 
			this.pnTopInBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.gbTopInBottom});
			this.pnTopInBottom.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnTopInBottom.Name = "pnTopInBottom";
			this.pnTopInBottom.Size = new System.Drawing.Size(690, 10);
			this.pnTopInBottom.TabIndex = 22;
			this.pnTopInBottom.Visible = false;
			// 
			// gbTopInBottom
			// 
			this.gbTopInBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbTopInBottom.Location = new System.Drawing.Point(0, 8);
			this.gbTopInBottom.Name = "gbTopInBottom";
			this.gbTopInBottom.Size = new System.Drawing.Size(690, 2);
			this.gbTopInBottom.TabIndex = 0;
			this.gbTopInBottom.TabStop = false;
			// 
			// sp1
			// 
			this.sp1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.sp1.Location = new System.Drawing.Point(0, 178);
			this.sp1.MinSize = 109;
			this.sp1.Name = "sp1";
			this.sp1.Size = new System.Drawing.Size(690, 3);
			this.sp1.TabIndex = 1;
			this.sp1.TabStop = false;
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.meExpression,
																				 this.sp2,
																				 this.tv});
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(690, 178);
			this.pnMain.TabIndex = 2;
			// 
			// meExpression
			// 
			this.meExpression.AllowDrop = true;
			this.meExpression.Dock = System.Windows.Forms.DockStyle.Fill;
			this.meExpression.Location = new System.Drawing.Point(148, 0);
			this.meExpression.Name = "meExpression";
			this.meExpression.Properties.AcceptsTab = true;
			this.meExpression.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.meExpression.Properties.HideSelection = false;
			this.meExpression.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.meExpression.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", "BaseEdit", new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0))), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseWordWrap, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Default, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.meExpression.Size = new System.Drawing.Size(542, 178);
			this.meExpression.TabIndex = 0;
			this.meExpression.DragEnter += new System.Windows.Forms.DragEventHandler(this.meExpression_DragEnter);
			this.meExpression.DragDrop += new System.Windows.Forms.DragEventHandler(this.meExpression_DragDrop);
			// 
			// sp2
			// 
			this.sp2.Location = new System.Drawing.Point(145, 0);
			this.sp2.Name = "sp2";
			this.sp2.Size = new System.Drawing.Size(3, 178);
			this.sp2.TabIndex = 1;
			this.sp2.TabStop = false;
			// 
			// tv
			// 
			this.tv.Dock = System.Windows.Forms.DockStyle.Left;
			this.tv.HideSelection = false;
			this.tv.ImageIndex = -1;
			this.tv.Name = "tv";
			this.bmExpressionBuilder.SetPopupContextMenu(this.tv, this.pmTree);
			this.tv.SelectedImageIndex = -1;
			this.tv.Size = new System.Drawing.Size(145, 178);
			this.tv.TabIndex = 1;
			this.tv.DoubleClick += new System.EventHandler(this.tv_DoubleClick);
			this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterSelect);
			this.tv.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tv_ItemDrag);
			// 
			// pmTree
			// 
			this.pmTree.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																								new DevExpress.XtraBars.LinkPersistInfo(this.biInsertObjectAsText)});
			this.pmTree.Manager = this.bmExpressionBuilder;
			this.pmTree.Name = "pmTree";
			// 
			// biInsertObjectAsText
			// 
			this.biInsertObjectAsText.Caption = "Insert Object Name as Text";
			this.biInsertObjectAsText.Id = 0;
			this.biInsertObjectAsText.Name = "biInsertObjectAsText";
			this.biInsertObjectAsText.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.biInsertObjectAsText_ItemClick);
			// 
			// bmExpressionBuilder
			// 
			this.bmExpressionBuilder.DockControls.Add(this.barDockControl1);
			this.bmExpressionBuilder.DockControls.Add(this.barDockControl2);
			this.bmExpressionBuilder.DockControls.Add(this.barDockControl3);
			this.bmExpressionBuilder.DockControls.Add(this.barDockControl4);
			this.bmExpressionBuilder.EditorsRepository = this.prExpressionBuilder;
			this.bmExpressionBuilder.Form = this;
			this.bmExpressionBuilder.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																						  this.biInsertObjectAsText});
			this.bmExpressionBuilder.MaxItemId = 1;
			// 
			// CxAbsrtactExpressionBuilderFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnMain,
																		  this.sp1,
																		  this.pnBottom,
																		  this.barDockControl3,
																		  this.barDockControl4,
																		  this.barDockControl2,
																		  this.barDockControl1});
			this.Name = "CxAbsrtactExpressionBuilderFrame";
			this.Size = new System.Drawing.Size(690, 290);
			this.Click += new System.EventHandler(this.bt_Click);
			this.pnBottom.ResumeLayout(false);
			this.pnLabels.ResumeLayout(false);
			this.pnButton.ResumeLayout(false);
			this.pnTopInBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.meExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pmTree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bmExpressionBuilder)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Reads and writes the memo text directly, so assigning a value replaces the whole
		/// expression and its selection.
		/// </summary>
		public string Expression
		{
			get
			{
				return meExpression.Text;
			}
			set
			{
				meExpression.Text = value;
			}
		}

		/// <summary>
		/// Empty hook called from the constructor right after InitializeComponent, so an override
		/// runs before the derived class's constructor body.
		/// </summary>
		protected virtual void BuildTree()
		{
		}	

		public CxAbsrtactExpressionBuilderFrame()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The tree is filled by the container only once the frame is placed under one, so this
			// subscription has to be made in the constructor.
			this.ParentChanged += new System.EventHandler(this.OnParentChanged);

			BuildTree();
			CreateSelectionHandler();
		}
		private void CreateSelectionHandler()
		{
			m_SelectionHandler = new CxSelectionHandler(meExpression);
		}
	
		private void OnParentChanged(object sender, System.EventArgs e)
		{	
			// Cleared first so that moving the frame under a parent chain with no container leaves
			// it null.
			m_Container = null;
			Control container;
			for(container = this.Parent; container != null; container = container.Parent)
			{
				if(container is IxExpressionBuilderContainer)
				{
					m_Container = container as IxExpressionBuilderContainer;
					// The nearest ancestor wins; the search stops after the first container builds
					// the tree.
					m_Container.BuildTree(tv);
					return;
				}
			}
		}
		/// <summary>
		/// Replaces the selection with text, then moves the selection start back by text.Length -
		/// offStart and selects text.Length - offEnd - offStart characters, clamped at zero. For
		/// "abc" with offStart 1 and offEnd 1, the start moves back 2 and one character is
		/// selected. Empty text changes nothing.
		/// </summary>
		protected virtual void InsertText(string text, int offStart, int offEnd)
		{
			if(CxUtils.NotEmpty(text))
			{
				meExpression.SelectedText = text;
				meExpression.SelectionStart -= (text.Length - offStart);
				meExpression.SelectionLength = Math.Max(0, text.Length - offEnd - offStart);
			}
		}
		/// <summary>
		/// The start position is recorded before insertion, because the argument offsets from
		/// FindFirstArgument are relative to the inserted text.
		/// </summary>
		protected virtual void InsertText(string text)
		{
			if(CxUtils.NotEmpty(text))
			{
				int pos = meExpression.SelectionStart;
				meExpression.SelectedText = text;
				int start;
				int length;
				FindFirstArgument(text, out start, out length);
				string arg = text.Substring(start, length);
				// The argument is left unselected if either end is a quote. For "Sum(a, b)"
				// inserted at pos, start is 4 and length 1, so "a" at pos+4 is selected.
				if((text[start] != '"') && (text[start + length - 1] != '"'))
				{
					meExpression.SelectionStart = pos + start;
					meExpression.SelectionLength = length;
				}
			}
		}
		protected bool IsArgumentConstString(string argument)
		{
			// Square brackets and surrounding spaces are stripped first, so a value like ["x"]
			// still counts as a quoted constant.
			string arg = argument.Trim().Replace("]", "").Replace("[", "").Trim();
			if(!CxUtils.IsEmpty(arg))
			{
				if((arg[0] != '"') || (arg[arg.Length - 1] != '"'))
				{
					return false;
				}
				else return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the offset and length of the text between the first "(" and the first following
		/// "," or ")". The "([", "])" and "]," forms are checked so that bracketed arguments are
		/// handled. If the string starts with a quote, has no parentheses, or has an empty argument
		/// list, the result is the whole string (0, s.Length).
		/// </summary>
		protected void FindFirstArgument(string s, out int start, out int length)
		{
			start = 0;
			length = s.Length;
			int i1 = s.IndexOf("([");
			int i2 = s.IndexOf("(");
			// When "([" is found, open points at the "[", so the argument starts after it. For
			// "F([a], b)", open is 2, the inner text is "a], b" and the result is start 3, length
			// 1.
			int open = (i1 != -1 && i1 <= i2) ? i1 + 1 : i2;

			int i3 = s.IndexOf("])");
			int i4 = s.IndexOf(")");
			// A "])" before the first ")" makes close point at the "]", so the closing bracket is
			// left out. For "F([a])", close is 4 and the result is "a".
			int close = (i3 != -1 && (i3 < i4)) ? i3 : i4;
			if(s.StartsWith("\"") || (open == -1) || (close == -1)) return;
			s = s.Substring(open + 1, close - open - 1);
			if(CxUtils.IsEmpty(s)) return;

			i1 = s.IndexOf("],");
			i2 = s.IndexOf(",");
			// A "]," before the first comma ends the argument at the bracket.
			int i = (i1 != -1 && (i1 < i2)) ? i1 : i2;
			start = open + 1;
			// With no comma, the argument is the whole text between open and close.
			length = (i != -1) ? i : (close - open - 1);
		}

		/// <summary>
		/// Returns the same value as GetNodeExpression.
		/// </summary>
		public virtual string IsNeedInsertByDblClick(TreeNode node)
		{
			if(m_Container == null) return "";
			else return m_Container.GetNodeExpression(node);
		}
		
		public virtual string GetNodeExpression(TreeNode node)
		{
			if(m_Container == null) return "";
			else return m_Container.GetNodeExpression(node);
		}

		protected virtual void DoOnTreeNodeSelected(TreeNode node)
		{
			bool titleAndDescriptionAreVisible = IsDescriptionVisible(node);
			// node.Tag must be null or a CxExpressionElement, or the cast throws.
			CxExpressionElement element = (CxExpressionElement)node.Tag;
			edItemName.Visible = (element != null) && CxUtils.NotEmpty(element.Title);
			// Visibility depends only on a non-empty title, but the text is filled only for nodes
			// that IsDescriptionVisible accepts, which by default are leaves, so a titled parent
			// node shows an empty name box.
			edItemName.Text = titleAndDescriptionAreVisible && edItemName.Visible ? element.Title : "";
			rtItemDescription.Visible = (element != null) && CxUtils.NotEmpty(element.Description);
			rtItemDescription.Text = titleAndDescriptionAreVisible && rtItemDescription.Visible ? element.Description : "";
			AdjustItemNameHeight();
			TunePopupMenu(node);
		}
		protected virtual bool IsDescriptionVisible(TreeNode node)
		{
			return node.Nodes.Count == 0;
		}
		protected virtual void DoOnTreeNodeClicked(TreeNode node)
		{
			// Nodes without a tag never insert anything.
			bool insert = node.Tag != null ? ((CxExpressionElement)node.Tag).InsertByDblClick : false;
			if(insert)
			{
				InsertText(GetNodeExpression(node));
			}
		}
		
		protected void tv_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			DoOnTreeNodeSelected(e.Node);
		}

		protected void tv_DoubleClick(object sender, System.EventArgs e)
		{
			TreeView txView = null;
			if(sender is TreeView)txView = (TreeView)sender;
			else txView = tv;
			if(txView.SelectedNode != null)
			{
				DoOnTreeNodeClicked(txView.SelectedNode);
			}
		}
		
		protected void bt_Click(object sender, System.EventArgs e)
		{
			// The frame's own Click also routes here. There the sender is not a Button, so focus
			// is the only effect.
			Button bt = sender as Button;
			if(bt != null && bt.Tag is string)
			{
				string tag = bt.Tag as string;
				// With offStart equal to the length and offEnd zero, the start moves back by zero
				// and the length is zero, so nothing is selected. For example, the conditional
				// template from bt5 is inserted whole.
				InsertText(tag, tag.Length, 0);
			}
			meExpression.Focus();
		}

		private void meExpression_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only TreeNode payloads, as started by tv_ItemDrag, are inserted, and they replace
			// the current selection.
			if(e.Data.GetDataPresent(typeof(TreeNode)))
			{
				TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
				string text = GetNodeExpression(node);
				InsertText(text);
			}
		}

		private void meExpression_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Copy matches the effect offered in tv_ItemDrag; any other data is refused.
			e.Effect = e.Data.GetDataPresent(typeof(TreeNode)) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		protected void tv_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if(((TreeNode)e.Item).Tag is CxExpressionElement)
			{
				CxExpressionElement element = (CxExpressionElement)((TreeNode)e.Item).Tag;
				// Only elements that allow dragging start a drag.
				if(element.DoDrag)
				{
					DoDragDrop(e.Item, DragDropEffects.Copy);
				}
			}
		}

		private void cxWordWrap_CheckedChanged(object sender, System.EventArgs e)
		{
			// Applied on every toggle of the checkbox.
			this.meExpression.Properties.WordWrap = cxWordWrap.Checked;
		}
		public string ExpressionText
		{
			get {return this.meExpression.Text;}
		}
		public void SetPosInExpression(int pos)
		{
			// The length is cleared before the start moves, so only a caret is left at pos.
			meExpression.SelectionLength = 0;
			meExpression.SelectionStart = pos;
			meExpression.Focus();
		}
		public void SetFocus()
		{
			meExpression.Focus();
		}
		protected void AdjustItemNameHeight()
		{
			// EM_GETLINECOUNT gives the wrapped line count of the name box. The height covers at
			// most two lines, and a scrollbar appears beyond that.
			int lines = CxImports.SendMessage(edItemName.Handle, CxImports.EM_GETLINECOUNT, IntPtr.Zero, IntPtr.Zero);
			int height = edItemName.Font.Height * Math.Min(lines, 2);
			int heightDelta = height - edItemName.Height;
			if(heightDelta != 0)
			{
				// The description moves by the same delta and shrinks by it, so its bottom edge
				// stays put. With a font height of 13, one line and a current height of 26, the
				// delta is -13.
				edItemName.Height = height;
				rtItemDescription.Top += heightDelta;
				rtItemDescription.Height += -1 * heightDelta;
			}
			edItemName.ScrollBars = (lines > 2) ? ScrollBars.Vertical : ScrollBars.None;
		}

		protected virtual void DoInsertObjectName(TreeNode node)
		{
			string obj = GetNodeObjectText(node);
			// The name is wrapped in double quotes, so InsertText leaves it unselected; an empty
			// name inserts nothing.
			obj = !CxUtils.IsEmpty(obj) ? "\"" + obj + "\"" : "";
			InsertText(obj);
		}

		protected virtual string GetNodeObjectText(TreeNode node)
		{
			if(node.Tag == null) return "";
			return CxUtils.Nvl(((CxExpressionElement)node.Tag).NameToInsert, node.Text);
		}

		protected void TunePopupMenu(TreeNode node)
		{
			// The links are cleared on each selection, so the menu stays empty unless the node has
			// a tag, non-empty text and ShowPopup set. A node with the text Price gets the caption
			// Insert "Price".
			pmTree.ClearLinks();
			CxExpressionElement element = (CxExpressionElement)node.Tag;
			bool popUpIsVisible = (element != null) ? element.ShowPopup : false;
			string text = (node.Tag != null) ? node.Text : "";
			if(CxUtils.IsEmpty(text) || !popUpIsVisible) return;
			biInsertObjectAsText.Caption = String.Format("Insert \"{0}\"", text);
			pmTree.AddItem(this.biInsertObjectAsText);
		}

		private void biInsertObjectAsText_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			DoInsertObjectAsText();
		}

		public virtual void DoInsertObjectAsText()
		{
			if(tv.SelectedNode != null)
			{
				DoInsertObjectName(tv.SelectedNode);
			}
		}

		public override string GetHelpContextCustomCode()
		{
			string context = base.GetHelpContextCustomCode();
			Control parent = ActiveControl;
			// Walks up from the active control, so focus anywhere inside the memo counts.
			while((parent != null) && (parent != (Control)meExpression))
			{
				parent = parent.Parent;
			}
			if(parent != null)
			{
				// The out parameter replaces the base context with the text that
				// CxUtils.GetSelectedText extracts at the caret.
				CxUtils.GetSelectedText(meExpression.Text, meExpression.SelectionStart, out context);
			}
			return context;
		}
	}
}
