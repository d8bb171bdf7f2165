namespace DalvoTra.WinGuiConsole {
    public partial class CxAbstractSelectObjectFromTreeFrame : PrileRexFrame {
        #region Designer generated code
        // Required designer variable.
        private System.ComponentModel.IContainer components;
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxAbstractSelectObjectFromTreeFrame));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new System.Windows.Forms.ListViewItem.ListViewSubItem[] {
																																														 new System.Windows.Forms.ListViewItem.ListViewSubItem(null, "Field_1", System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))))}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new System.Windows.Forms.ListViewItem.ListViewSubItem[] {
																																														 new System.Windows.Forms.ListViewItem.ListViewSubItem(null, "Field_2", System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))))}, -1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new System.Windows.Forms.ListViewItem.ListViewSubItem[] {
																																														 new System.Windows.Forms.ListViewItem.ListViewSubItem(null, "Field_3", System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))))}, -1);
            this.pnLeft = new System.Windows.Forms.Panel();
            this.tvAvailable = new System.Windows.Forms.TreeView();
            this.lbAvaliableText = new System.Windows.Forms.Label();
            this.pnCenter = new System.Windows.Forms.Panel();
            this.pnButtonsMove = new System.Windows.Forms.Panel();
            this.btMoveDown = new System.Windows.Forms.Button();
            this.btMoveUp = new System.Windows.Forms.Button();
            this.pnButtonsAddRemove = new System.Windows.Forms.Panel();
            this.btRemoveAll = new System.Windows.Forms.Button();
            this.btRemove = new System.Windows.Forms.Button();
            this.btAdd = new System.Windows.Forms.Button();
            this.btAddAll = new System.Windows.Forms.Button();
            this.pnRight = new System.Windows.Forms.Panel();
            this.lvSelected = new System.Windows.Forms.ListView();
            this.chSelected = new System.Windows.Forms.ColumnHeader();
            this.lbSelectedText = new System.Windows.Forms.Label();
            this.pnLeft.SuspendLayout();
            this.pnCenter.SuspendLayout();
            this.pnButtonsMove.SuspendLayout();
            this.pnButtonsAddRemove.SuspendLayout();
            this.pnRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnLeft
            // 
            this.pnLeft.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tvAvailable,
																				 this.lbAvaliableText});
            this.pnLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnLeft.Name = "pnLeft";
            this.pnLeft.Size = new System.Drawing.Size(174, 205);
            this.pnLeft.TabIndex = 0;
            // 
            // tvAvailable
            // 
            this.tvAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvAvailable.HideSelection = false;
            this.tvAvailable.ImageIndex = -1;
            this.tvAvailable.Location = new System.Drawing.Point(0, TEXT_HEIGHT);
            this.tvAvailable.Name = "tvAvailable";
            this.tvAvailable.SelectedImageIndex = -1;
            this.tvAvailable.Size = new System.Drawing.Size(174, 187);
            this.tvAvailable.TabIndex = 1;
            this.tvAvailable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Object_KeyDown);
            this.tvAvailable.Click += new System.EventHandler(this.tvAvaliable_Click);
            this.tvAvailable.DoubleClick += new System.EventHandler(this.tvAvaliable_DoubleClick);
            this.tvAvailable.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvAvaliable_AfterSelect);
            this.tvAvailable.Leave += new System.EventHandler(this.tvAvaliable_Leave);
            this.tvAvailable.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvAvaliable_BeforeExpand);
            this.tvAvailable.Enter += new System.EventHandler(this.tvAvaliable_Enter);
            // 
            // lbAvaliableText
            // 
            this.lbAvaliableText.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbAvaliableText.Name = "lbAvaliableText";
            this.lbAvaliableText.Size = new System.Drawing.Size(174, TEXT_HEIGHT);
            this.lbAvaliableText.TabIndex = 0;
            this.lbAvaliableText.Text = "Avaliable";
            this.lbAvaliableText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnCenter
            // 
            this.pnCenter.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.pnButtonsMove,
																				   this.pnButtonsAddRemove});
            this.pnCenter.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnCenter.Location = new System.Drawing.Point(174, 0);
            this.pnCenter.Name = "pnCenter";
            this.pnCenter.Size = new System.Drawing.Size(40, 205);
            this.pnCenter.TabIndex = 1;
            this.pnCenter.SizeChanged += new System.EventHandler(this.pnCenter_SizeChanged);
            // 
            // pnButtonsMove
            // 
            this.pnButtonsMove.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.btMoveDown,
																						this.btMoveUp});
            this.pnButtonsMove.Location = new System.Drawing.Point(0, 153);
            this.pnButtonsMove.Name = "pnButtonsMove";
            this.pnButtonsMove.Size = new System.Drawing.Size(40, 52);
            this.pnButtonsMove.TabIndex = 1;
            // 
            // btMoveDown
            // 
            this.btMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btMoveDown.Image")));
            this.btMoveDown.Location = new System.Drawing.Point(5, 28);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(30, 23);
            this.btMoveDown.TabIndex = 1;
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            this.btMoveDown.Enter += new System.EventHandler(this.btMoveDown_Enter);
            // 
            // btMoveUp
            // 
            this.btMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btMoveUp.Image")));
            this.btMoveUp.Location = new System.Drawing.Point(5, 2);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(30, 23);
            this.btMoveUp.TabIndex = 0;
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            this.btMoveUp.Enter += new System.EventHandler(this.btMoveUp_Enter);
            // 
            // pnButtonsAddRemove
            // 
            this.pnButtonsAddRemove.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.btRemoveAll,
																							 this.btRemove,
																							 this.btAdd,
																							 this.btAddAll});
            this.pnButtonsAddRemove.Name = "pnButtonsAddRemove";
            this.pnButtonsAddRemove.Size = new System.Drawing.Size(40, 108);
            this.pnButtonsAddRemove.TabIndex = 0;
            // 
            // btRemoveAll
            // 
            this.btRemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btRemoveAll.Location = new System.Drawing.Point(5, 84);
            this.btRemoveAll.Name = "btRemoveAll";
            this.btRemoveAll.Size = new System.Drawing.Size(30, 23);
            this.btRemoveAll.TabIndex = 3;
            this.btRemoveAll.Text = "<<";
            this.btRemoveAll.Click += new System.EventHandler(this.btRemoveAll_Click);
            // 
            // btRemove
            // 
            this.btRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btRemove.Location = new System.Drawing.Point(5, 26);
            this.btRemove.Name = "btRemove";
            this.btRemove.Size = new System.Drawing.Size(30, 23);
            this.btRemove.TabIndex = 1;
            this.btRemove.Text = "<";
            this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // btAdd
            // 
            this.btAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btAdd.Location = new System.Drawing.Point(5, 1);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(30, 23);
            this.btAdd.TabIndex = 0;
            this.btAdd.Text = ">";
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btAddAll
            // 
            this.btAddAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btAddAll.Location = new System.Drawing.Point(5, 59);
            this.btAddAll.Name = "btAddAll";
            this.btAddAll.Size = new System.Drawing.Size(30, 23);
            this.btAddAll.TabIndex = 2;
            this.btAddAll.Text = ">>";
            this.btAddAll.Click += new System.EventHandler(this.btAddAll_Click);
            // 
            // pnRight
            // 
            this.pnRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.lvSelected,
																				  this.lbSelectedText});
            this.pnRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnRight.Location = new System.Drawing.Point(214, 0);
            this.pnRight.Name = "pnRight";
            this.pnRight.Size = new System.Drawing.Size(174, 205);
            this.pnRight.TabIndex = 2;
            // 
            // lvSelected
            // 
            this.lvSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.chSelected});
            this.lvSelected.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvSelected.FullRowSelect = true;
            this.lvSelected.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvSelected.HideSelection = false;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            this.lvSelected.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					   listViewItem1,
																					   listViewItem2,
																					   listViewItem3});
            this.lvSelected.Location = new System.Drawing.Point(0, TEXT_HEIGHT);
            this.lvSelected.Name = "lvSelected";
            this.lvSelected.Size = new System.Drawing.Size(174, 187);
            this.lvSelected.TabIndex = 1;
            this.lvSelected.View = System.Windows.Forms.View.Details;
            this.lvSelected.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Object_KeyDown);
            this.lvSelected.ItemActivate += new System.EventHandler(this.lvSelected_SelectedIndexChanged);
            this.lvSelected.DoubleClick += new System.EventHandler(this.lvSelected_DoubleClick);
            this.lvSelected.SelectedIndexChanged += new System.EventHandler(this.lvSelected_SelectedIndexChanged);
            this.lvSelected.Leave += new System.EventHandler(this.lvSelected_Leave);
            this.lvSelected.Enter += new System.EventHandler(this.lvSelected_Enter);
            // 
            // chSelected
            // 
            this.chSelected.Text = "";
            // 
            // lbSelectedText
            // 
            this.lbSelectedText.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbSelectedText.Name = "lbSelectedText";
            this.lbSelectedText.Size = new System.Drawing.Size(174, TEXT_HEIGHT);
            this.lbSelectedText.TabIndex = 0;
            this.lbSelectedText.Text = "Selected";
            this.lbSelectedText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CxAbstractSelectObjectFromTreeFrame
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnRight,
																		  this.pnCenter,
																		  this.pnLeft});
            this.Name = "CxAbstractSelectObjectFromTreeFrame";
            this.Size = new System.Drawing.Size(388, 205);
            this.Resize += new System.EventHandler(this.CxAbstractSelectObjectFromTreeFrame_Resize);
            this.Load += new System.EventHandler(this.CxAbstractSelectObjectFromTreeFrame_Load);
            this.SizeChanged += new System.EventHandler(this.CxAbstractSelectObjectFromTreeFrame_SizeChanged);
            this.pnLeft.ResumeLayout(false);
            this.pnCenter.ResumeLayout(false);
            this.pnButtonsMove.ResumeLayout(false);
            this.pnButtonsAddRemove.ResumeLayout(false);
            this.pnRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
