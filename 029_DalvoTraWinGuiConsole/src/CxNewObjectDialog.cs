/*
 * Lays out a small dialog for naming a new repository object, with a prompt label above a single
 * name text box in the main panel and the inherited OK and Cancel buttons below.
 */
using System.Drawing;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxNewObjectDialog : CxAbstractObjectDialog
	{
		/// <summary>
		/// Protected so derived dialogs can read the entered name.
		/// </summary>
		protected System.Windows.Forms.TextBox edName;
		/// <summary>
		/// The prompt text carries a %class_caption% placeholder; nothing in this class replaces
		/// it.
		/// </summary>
		protected System.Windows.Forms.Label lbNewObjectPrompt;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.IContainer components;

		public CxNewObjectDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.lbNewObjectPrompt = new System.Windows.Forms.Label();
			this.edName = new System.Windows.Forms.TextBox();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Location = new System.Drawing.Point(0, 80);
			this.pnBottom.Size = new System.Drawing.Size(354, 39);
			this.pnBottom.Visible = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																																				 this.edName,
																																				 this.lbNewObjectPrompt});
			this.pnMain.Size = new System.Drawing.Size(354, 80);
			this.pnMain.Visible = true;
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(191, 9);
			this.btOk.Visible = true;
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(270, 9);
			this.btCancel.Visible = true;
			// 
			// lbNewObjectPrompt
			// 
			this.lbNewObjectPrompt.Location = new System.Drawing.Point(8, 24);
			this.lbNewObjectPrompt.Name = "lbNewObjectPrompt";
			this.lbNewObjectPrompt.Size = new System.Drawing.Size(336, 32);
			this.lbNewObjectPrompt.TabIndex = 0;
			this.lbNewObjectPrompt.Text = "Please enter name for the new %class_caption%";
			// 
			// edName
			// 
			this.edName.Location = new System.Drawing.Point(8, 56);
			this.edName.Name = "edName";
			this.edName.Size = new System.Drawing.Size(336, 20);
			this.edName.TabIndex = 1;
			this.edName.Text = "";
			// 
			// CxNewObjectDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 119);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pnMain,
																																	this.pnBottom});
			this.Name = "CxNewObjectDialog";
			this.Text = "New";
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
