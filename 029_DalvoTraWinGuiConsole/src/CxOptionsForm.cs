/*
 * A modal options dialog that lists the console options object and, for each application that
 * defines an options class, that application's options object as top-level tree nodes. Execute
 * builds the tree, which puts every listed object into edit mode, then shows the form. It posts
 * all edits on OK and cancels them on any other result. Selecting a node replaces the inspector
 * frame on the right with one for that node's object. The tree panel's size is saved and restored
 * with the form layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils;
using DalvoTra.ScriptInstaller;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
    /// Console application options form.
	/// </summary>
	public class CxOptionsForm : PrileRexForm
	{
        private Panel pnButtons;
        private Panel pnTop;
        private TreeView tvObjects;
        private Button btOk;
        private Button btCancel;
        private System.ComponentModel.IContainer components = null;
        private Label lbOptionsCaption;
        private Panel pnInspector;
        protected StatusBar sbBottom;
        private Splitter spVert;
        private Panel pnHeader;
        private Panel pnTreeBorder;
        private Panel pnRight;
        private CxAbstractInspectorFrame m_Inspector;

        protected override void Dispose(bool disposing) 
        {
            if (disposing && components != null) 
                components.Dispose();
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxOptionsForm));
            this.pnButtons = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.sbBottom = new System.Windows.Forms.StatusBar();
            this.pnTop = new System.Windows.Forms.Panel();
            this.pnInspector = new System.Windows.Forms.Panel();
            this.pnHeader = new System.Windows.Forms.Panel();
            this.lbOptionsCaption = new System.Windows.Forms.Label();
            this.spVert = new System.Windows.Forms.Splitter();
            this.tvObjects = new System.Windows.Forms.TreeView();
            this.pnTreeBorder = new System.Windows.Forms.Panel();
            this.pnRight = new System.Windows.Forms.Panel();
            this.pnButtons.SuspendLayout();
            this.pnTop.SuspendLayout();
            this.pnHeader.SuspendLayout();
            this.pnTreeBorder.SuspendLayout();
            this.pnRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnButtons
            // 
            this.pnButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.btCancel,
                                                                                    this.btOk,
                                                                                    this.sbBottom});
            this.pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnButtons.Location = new System.Drawing.Point(0, 268);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.Size = new System.Drawing.Size(499, 40);
            this.pnButtons.TabIndex = 10;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(415, 10);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Cancel";
            // 
            // btOk
            // 
            this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Location = new System.Drawing.Point(335, 10);
            this.btOk.Name = "btOk";
            this.btOk.TabIndex = 2;
            this.btOk.Text = "OK";
            // 
            // sbBottom
            // 
            this.sbBottom.Location = new System.Drawing.Point(0, 18);
            this.sbBottom.Name = "sbBottom";
            this.sbBottom.Size = new System.Drawing.Size(499, 22);
            this.sbBottom.TabIndex = 4;
            // 
            // pnTop
            // 
            this.pnTop.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                this.pnRight,
                                                                                this.spVert,
                                                                                this.pnTreeBorder});
            this.pnTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnTop.DockPadding.Left = 7;
            this.pnTop.DockPadding.Right = 7;
            this.pnTop.DockPadding.Top = 7;
            this.pnTop.Name = "pnTop";
            this.pnTop.Size = new System.Drawing.Size(499, 268);
            this.pnTop.TabIndex = 11;
            // 
            // pnInspector
            // 
            this.pnInspector.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnInspector.DockPadding.Top = 1;
            this.pnInspector.Location = new System.Drawing.Point(0, 18);
            this.pnInspector.Name = "pnInspector";
            this.pnInspector.Size = new System.Drawing.Size(335, 243);
            this.pnInspector.TabIndex = 1;
            // 
            // pnHeader
            // 
            this.pnHeader.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.pnHeader.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.lbOptionsCaption});
            this.pnHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnHeader.Name = "pnHeader";
            this.pnHeader.Size = new System.Drawing.Size(335, 18);
            this.pnHeader.TabIndex = 13;
            // 
            // lbOptionsCaption
            // 
            this.lbOptionsCaption.AutoSize = true;
            this.lbOptionsCaption.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.lbOptionsCaption.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lbOptionsCaption.Location = new System.Drawing.Point(5, 2);
            this.lbOptionsCaption.Name = "lbOptionsCaption";
            this.lbOptionsCaption.Size = new System.Drawing.Size(107, 14);
            this.lbOptionsCaption.TabIndex = 14;
            this.lbOptionsCaption.Text = "Console Options";
            // 
            // spVert
            // 
            this.spVert.Location = new System.Drawing.Point(152, 7);
            this.spVert.Name = "spVert";
            this.spVert.Size = new System.Drawing.Size(5, 261);
            this.spVert.TabIndex = 12;
            this.spVert.TabStop = false;
            // 
            // tvObjects
            // 
            this.tvObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvObjects.HideSelection = false;
            this.tvObjects.ImageIndex = -1;
            this.tvObjects.Location = new System.Drawing.Point(1, 1);
            this.tvObjects.Name = "tvObjects";
            this.tvObjects.SelectedImageIndex = -1;
            this.tvObjects.Size = new System.Drawing.Size(143, 259);
            this.tvObjects.TabIndex = 0;
            this.tvObjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterSelect);
            // 
            // pnTreeBorder
            // 
            this.pnTreeBorder.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnTreeBorder.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.tvObjects});
            this.pnTreeBorder.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnTreeBorder.DockPadding.All = 1;
            this.pnTreeBorder.Location = new System.Drawing.Point(7, 7);
            this.pnTreeBorder.Name = "pnTreeBorder";
            this.pnTreeBorder.Size = new System.Drawing.Size(145, 261);
            this.pnTreeBorder.TabIndex = 14;
            // 
            // pnRight
            // 
            this.pnRight.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                  this.pnInspector,
                                                                                  this.pnHeader});
            this.pnRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnRight.Location = new System.Drawing.Point(157, 7);
            this.pnRight.Name = "pnRight";
            this.pnRight.Size = new System.Drawing.Size(335, 261);
            this.pnRight.TabIndex = 15;
            // 
            // CxOptionsForm
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(499, 308);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pnTop,
                                                                          this.pnButtons});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "CxOptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.pnButtons.ResumeLayout(false);
            this.pnTop.ResumeLayout(false);
            this.pnHeader.ResumeLayout(false);
            this.pnTreeBorder.ResumeLayout(false);
            this.pnRight.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
		public CxOptionsForm() 
		{
			InitializeComponent();
		}
				
		#region Private methods
		
		/// <summary>
		/// Every node's Tag gets a repository object that has had Edit called on it, so that DoOk
		/// and DoCancel can later Post or Cancel each one.
		/// </summary>
		private void BuildTree() 
		{
			CxRepository rep = CxConsoleMainForm.Instance.Repository; 
			CxRepositoryApplicationCollection apps = rep.Applications; 
			
			TreeNode consoleNode = tvObjects.Nodes.Add("Console");
			CxRepositoryObject opt = CxConsoleOptions.OptionsObject;
            opt.Edit();
			consoleNode.Tag = opt; 
			tvObjects.SelectedNode = consoleNode; 
			
			foreach (CxRepositoryApplication app in apps) 
			{
				if (CxUtils.NotEmpty(app.GetOptionsClassCode())) 
				{
                    // If loading the application or finding its options object throws, the error
                    // is swallowed and that application gets no node.
                    try 
                    {
                        CxConsoleMainForm.Instance.LoadApplication(app); 
					    opt = rep.FindObjectByClass(app.Objects, app.GetOptionsClassCode()); 
                    }
                    catch 
                    {
                        opt = null;
                    }
					if (opt != null) 
					{
						TreeNode appNode = tvObjects.Nodes.Add(app.Name); 
                        opt.Edit(); 
						appNode.Tag = opt; 
					}
				}
			}
			tvObjects.Focus();				
		}
		
		/// <summary>
		/// The previous inspector is removed and disposed before a new one is built for the node's
		/// object, and redraw of the panel is blocked during the swap. The caption becomes the node
		/// text plus " Options", for example "Console Options".
		/// </summary>
		private void DoSelectNode(TreeNode node) 
		{
			using (new CxBlockRedraw(pnInspector)) 
			{
				if (m_Inspector != null) 
				{
                    m_Inspector.RemoveFromParent(); 
					m_Inspector.Dispose(); 
				}
				m_Inspector = CxAbstractInspectorFrame.Create(node.Tag as CxRepositoryObject, NxInspectorType.Object, null); 
				m_Inspector.AddToParent(pnInspector);
				
				lbOptionsCaption.Text = node.Text+" Options"; 
			}
		}

		private void DoCancel() 
		{
			// Each top-level node was tagged with an object in edit mode by BuildTree, so each one
			// is cancelled.
			foreach (TreeNode node in tvObjects.Nodes) 
			{
                CxRepositoryObject opt = node.Tag as CxRepositoryObject; 
				opt.Cancel();
			}
		}
		
		/// <summary>
		/// Edits are posted first, then every loaded application is notified, and only then does
		/// the main form write the options.
		/// </summary>
		private void DoOk() 
		{
			foreach (TreeNode node in tvObjects.Nodes) 
			{
                CxRepositoryObject opt = node.Tag as CxRepositoryObject;
				opt.Post();
			}
			if (CxConsoleMainForm.Instance != null) 
			{
				if (CxConsoleMainForm.Instance.Repository != null) 
				{
					foreach (CxRepositoryApplication app in CxConsoleMainForm.Instance.Repository.Applications) 
					{
						if (app.IsLoaded) 
							app.OptionsChanged(); 
					}
				}
				CxConsoleMainForm.Instance.WriteOptions();
			}
		}
		
		#endregion
		
		#region Protected methods
		protected override void DoBeforeShow() 
		{
			base.DoBeforeShow ();
			tvObjects.Focus(); 
		}
		#endregion 
		
		#region Handlers 
			
		private void tvObjects_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) 
		{
			DoSelectNode(e.Node);
		}
		
		#endregion 
		
		/// <summary>
		/// Beyond the base layout, only the tree panel's geometry is stored, which keeps the split
		/// position the user chose.
		/// </summary>
		protected override void SaveLayout(NameValueCollection layout) 
		{
			base.SaveLayout (layout);
			SaveControlGeometry(pnTreeBorder, layout); 
		}
		
		protected override void RestoreLayout(NameValueCollection layout) 
		{
			base.RestoreLayout (layout);
			RestoreControlGeometry(pnTreeBorder, layout); 
		}
		
		/// <summary>
		/// Help follows the selected node's repository object and falls back to the base context
		/// when no node is selected.
		/// </summary>
		protected override object GetFormHelpContextObject() 
		{
			TreeNode node = tvObjects.SelectedNode; 
			if (node != null) 
			{
				if (node.Tag is CxRepositoryObject) 
				{
					return (CxRepositoryObject)node.Tag; 
				}
			}
			return base.GetFormHelpContextObject ();
		}
		
		/// <summary>
		/// The dialog is refused with an exception when there is no console options object. DoOk or
		/// DoCancel runs inside the using block, before the form is disposed.
		/// </summary>
		public static DialogResult Execute() 
		{
			if (CxConsoleOptions.OptionsObject == null) 
				throw new ExException("Options are not available."); 
			
			DialogResult res=DialogResult.Cancel;
			
			using (CxOptionsForm f = new CxOptionsForm()) 
			{
				f.BuildTree(); 
				res = f.ShowDialog(); 
				if (res == DialogResult.OK) 
				{
					f.DoOk(); 
				}
				else 
				{
					f.DoCancel(); 
				}
			}
			
			return res; 
		}
}
}
