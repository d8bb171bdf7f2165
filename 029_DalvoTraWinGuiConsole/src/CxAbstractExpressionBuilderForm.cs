/*
 * Dialog that edits an expression taken from, and written back to, the Text of another control.
 * Init stores that control and a property, builds the editing frame through the virtual
 * InitExpressionBuilderFrame, loads the starting text into the frame and records it in
 * m_PrevExpression. OK writes the frame's expression back through DoSaveExpression. Cancel can ask
 * whether to save, but only when IsAskOnCanceling is overridden to return true and the text has
 * changed. The geometry of the frame's tree view and bottom panel, and the word-wrap checkbox
 * state, are saved and restored with the form's layout. Subclasses fill the tree and supply
 * validation by overriding the virtual methods.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using DalvoTra.WinUtils;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Summary description for CxAbstractExpressionBuilderForm.
	/// </summary>
	public class CxAbstractExpressionBuilderForm : PrileRexForm,
		IxExpressionBuilderContainer
	{
		protected System.Windows.Forms.Panel pnButtons;
		protected System.Windows.Forms.Panel pnFrame;
		protected System.Windows.Forms.GroupBox gbLine;
		protected System.Windows.Forms.Button btOK;
		protected System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Stays null until Init runs, and EBFrame, the layout methods and DoBeforeShow all read
		/// through it.
		/// </summary>
		protected CxAbsrtactExpressionBuilderFrame m_EBFrame;
		/// <summary>
		/// The control whose Text supplies the starting expression and receives the saved one.
		/// </summary>
		protected System.Windows.Forms.Control m_Control;
		protected System.Windows.Forms.ImageList ilTree;
		protected System.Windows.Forms.Button btValidate;
		protected System.Windows.Forms.StatusBar sbBottom;
		protected System.Windows.Forms.Button btHelp;
		protected System.Windows.Forms.ImageList ilIcons;
		protected CxAbstractProperty m_Property;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxAbstractExpressionBuilderForm));
			this.pnButtons = new System.Windows.Forms.Panel();
			this.btHelp = new System.Windows.Forms.Button();
			this.ilIcons = new System.Windows.Forms.ImageList(this.components);
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btValidate = new System.Windows.Forms.Button();
			this.sbBottom = new System.Windows.Forms.StatusBar();
			this.pnFrame = new System.Windows.Forms.Panel();
			this.gbLine = new System.Windows.Forms.GroupBox();
			this.ilTree = new System.Windows.Forms.ImageList(this.components);
			this.pnButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnButtons
			// 
			this.pnButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btHelp,
																					this.btCancel,
																					this.btOK,
																					this.btValidate,
																					this.sbBottom});
			this.pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnButtons.Location = new System.Drawing.Point(0, 328);
			this.pnButtons.Name = "pnButtons";
			this.pnButtons.Size = new System.Drawing.Size(472, 40);
			this.pnButtons.TabIndex = 0;
			// 
			// btHelp
			// 
			this.btHelp.Image = ((System.Drawing.Image)(resources.GetObject("btHelp.Image")));
			this.btHelp.ImageIndex = 0;
			this.btHelp.ImageList = this.ilIcons;
			this.btHelp.Location = new System.Drawing.Point(8, 9);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(28, 23);
			this.btHelp.TabIndex = 4;
			this.btHelp.Visible = false;
			// 
			// ilIcons
			// 
			this.ilIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilIcons.ImageSize = new System.Drawing.Size(16, 16);
			this.ilIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilIcons.ImageStream")));
			this.ilIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btCancel.Location = new System.Drawing.Point(387, 10);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btOK
			// 
			this.btOK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(307, 10);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btValidate
			// 
			this.btValidate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btValidate.Location = new System.Drawing.Point(227, 10);
			this.btValidate.Name = "btValidate";
			this.btValidate.TabIndex = 0;
			this.btValidate.Text = "Validate";
			this.btValidate.Click += new System.EventHandler(this.btValidate_Click);
			// 
			// sbBottom
			// 
			this.sbBottom.Location = new System.Drawing.Point(0, 18);
			this.sbBottom.Name = "sbBottom";
			this.sbBottom.Size = new System.Drawing.Size(472, 22);
			this.sbBottom.TabIndex = 3;
			// 
			// pnFrame
			// 
			this.pnFrame.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnFrame.DockPadding.Left = 5;
			this.pnFrame.DockPadding.Right = 5;
			this.pnFrame.DockPadding.Top = 5;
			this.pnFrame.Name = "pnFrame";
			this.pnFrame.Size = new System.Drawing.Size(472, 326);
			this.pnFrame.TabIndex = 1;
			// 
			// gbLine
			// 
			this.gbLine.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbLine.Location = new System.Drawing.Point(0, 326);
			this.gbLine.Name = "gbLine";
			this.gbLine.Size = new System.Drawing.Size(472, 2);
			this.gbLine.TabIndex = 2;
			this.gbLine.TabStop = false;
			// 
			// ilTree
			// 
			this.ilTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilTree.ImageSize = new System.Drawing.Size(16, 16);
			this.ilTree.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// CxAbstractExpressionBuilderForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(472, 368);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnFrame,
																		  this.gbLine,
																		  this.pnButtons});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(480, 395);
			this.Name = "CxAbstractExpressionBuilderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Expression Builder";
			this.pnButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//=====================================================================
		protected virtual void InitExpressionBuilderFrame()
		{
			// The frame is docked to fill pnFrame, so it takes the space above the separator line
			// and the button panel. Override this method to create a more specific frame.
			m_EBFrame = new CxAbsrtactExpressionBuilderFrame();
			m_EBFrame.Dock = DockStyle.Fill;
			m_EBFrame.AddToParent(pnFrame);
		}

		//=====================================================================
		protected string m_PrevExpression = "";
		/// <summary>
		/// This constructor does not call Init, so callers must call Init before anything touches
		/// EBFrame.
		/// </summary>
		public CxAbstractExpressionBuilderForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		//=====================================================================
		public CxAbstractExpressionBuilderForm(CxAbstractProperty prop,
			Control control) : this()
		{
			Init(prop, control);
		}

		//=====================================================================
		protected virtual void DoSaveExpression()
		{
			// This relies on Init having set m_Control; it is not checked for null.
			m_Control.Text = EBFrame.Expression;
		}

		//=====================================================================
		public virtual void BuildTree(TreeView tv)
		{
			// Only the image list is attached here; the default adds no nodes, and overrides are
			// expected to fill the tree.
			tv.ImageList = ilTree;
		}

		//=====================================================================
		public virtual string GetNodeExpression(TreeNode node)
		{
			// By default a node stands for its own visible text.
			return node.Text;
		}

		//=====================================================================
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// btOK has DialogResult.OK, so the form closes after this handler returns and the
			// expression is already saved by then.
			DoSaveExpression();
		}

		//=====================================================================
		protected void Init(CxAbstractProperty prop, Control control)
		{
			m_Control = control;
			m_Property = prop;
			InitExpressionBuilderFrame();
			// The frame has to exist before Expression is set, which is why
			// InitExpressionBuilderFrame comes first.
			EBFrame.Expression = m_Control.Text;
			// This snapshot is what btCancel_Click compares against to decide whether to ask about
			// unsaved changes.
			m_PrevExpression = EBFrame.Expression;
		}

		//=====================================================================
		protected void Init(CxAbstractProperty prop, Control control,
			string initialValue)
		{
			m_Control = control;
			m_Property = prop;
			InitExpressionBuilderFrame();
			EBFrame.Expression = initialValue;
			m_PrevExpression = EBFrame.Expression;
		}

		//=====================================================================
		protected override void FixVsNetBugs()
		{
			base.FixVsNetBugs ();
			// The buttons are laid out from the right edge. With a 472-wide panel and 75-wide
			// buttons, Cancel lands at 387, OK at 387-75-5=307 and Validate at 307-75-5=227.
			btCancel.Left = btCancel.Parent.Width - btCancel.Width - 10;
			btOK.Left = btCancel.Left - btOK.Width - 5;
			btValidate.Left = btOK.Left - btValidate.Width - 5;
		}

		//=====================================================================
		protected virtual TreeNode AddTreeNode(TreeNode parent, string name,
			int imageIndex, object tag)
		{
			// The parent node must not be null. The node shows the same image whether it is
			// selected or not.
			TreeNode node = parent.Nodes.Add(name);
			node.Tag = tag;
			node.ImageIndex = imageIndex;
			node.SelectedImageIndex = imageIndex;
			return node;
		}

		//=====================================================================
		private void btValidate_Click(object sender, System.EventArgs e)
		{
			ValidateExpression();
		}

		//=====================================================================
		protected virtual void ValidateExpression()
		{
			// The default reports success without examining the expression.
			MessageBox.Show(this, "Expression validated successfully.", "Success",
				MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
		}

		//=====================================================================
		protected override void SaveLayout(NameValueCollection layout)
		{
			base.SaveLayout (layout);
			// The splitter-driven sizes of the tree and bottom panel go into the same collection
			// as the form's own layout.
			SaveControlGeometry(EBFrame.tv, layout);
			SaveControlGeometry(EBFrame.pnBottom, layout);
			CxWinUtils.SaveCheckBoxState(this.EBFrame.cxWordWrap, layout);

		}

		//=====================================================================
		protected override void RestoreLayout(NameValueCollection layout)
		{
			base.RestoreLayout (layout);
			RestoreControlGeometry(EBFrame.tv, layout);
			RestoreControlGeometry(EBFrame.pnBottom, layout);
			CxWinUtils.RestoreCheckBoxState (this.EBFrame.cxWordWrap, layout);
		}

		//=====================================================================
		protected override void DoBeforeShow()
		{
			base.DoBeforeShow ();
			// Focus goes to the frame so the user can type straight away when the dialog appears.
			EBFrame.SetFocus();
		}

		//=====================================================================
		public virtual bool IsAskOnCanceling()
		{
			// With the default of false, Cancel (or Escape, because btCancel is the CancelButton)
			// closes the form without a prompt.
			return false;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			if(IsAskOnCanceling())
			{
				if(EBFrame.Expression != m_PrevExpression)
				{
					DialogResult aResult = MessageBox.Show("Do you want to save the changes?", "Confirmation",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if(aResult == DialogResult.Cancel)
					{
						// btCancel has no DialogResult of its own, so returning here leaves the
						// dialog open.
						return;
					}
					else if(aResult == DialogResult.Yes)
					{
						// Choosing Yes saves the expression and closes with OK.
						ValidateBeforeClose();
						// ValidateBeforeClose runs first, so an override can check the expression
						// before it is written to the control.
						DoSaveExpression();
						this.DialogResult = DialogResult.OK;
						this.Close();
						return;
					}
					else if(aResult == DialogResult.No)
					{
						this.DialogResult = DialogResult.Cancel;
						this.Close();
						return;
					}
				}
			}
			// Reached when no prompt is wanted or the expression equals the recorded starting
			// value.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		//=====================================================================
		public virtual void ValidateBeforeClose()
		{
		}

		//=====================================================================
		public virtual CxAbsrtactExpressionBuilderFrame EBFrame
		{
			get
			{
				// Being virtual, this lets a subclass return its own frame type.
				return this.m_EBFrame;
			}
		}
	}
}
