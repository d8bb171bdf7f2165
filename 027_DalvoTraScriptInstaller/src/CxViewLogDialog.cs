/*
 * A modal "Installation Log" window with three read-only, non-wrapping tabs: the log file content,
 * the process output and the process error text. The three-argument ShowDialog fills all three
 * boxes and then opens the window. Ctrl+A selects all text in whichever box has focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DalvoTra.ScriptInstaller
{
	public class CxViewLogDialog : PrileRexForm
	{
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.TabControl tcMain;
		private System.Windows.Forms.TabPage tpLog;
		private System.Windows.Forms.TabPage tpOutput;
		private System.Windows.Forms.RichTextBox rtLog;
		private System.Windows.Forms.RichTextBox rtOutput;
		private System.Windows.Forms.TabPage tpError;
		private System.Windows.Forms.RichTextBox rtError;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxViewLogDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxViewLogDialog));
			this.tcMain = new System.Windows.Forms.TabControl();
			this.tpLog = new System.Windows.Forms.TabPage();
			this.rtLog = new System.Windows.Forms.RichTextBox();
			this.tpOutput = new System.Windows.Forms.TabPage();
			this.rtOutput = new System.Windows.Forms.RichTextBox();
			this.tpError = new System.Windows.Forms.TabPage();
			this.rtError = new System.Windows.Forms.RichTextBox();
			this.btClose = new System.Windows.Forms.Button();
			this.tcMain.SuspendLayout();
			this.tpLog.SuspendLayout();
			this.tpOutput.SuspendLayout();
			this.tpError.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcMain
			// 
			this.tcMain.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.tcMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tpLog,
																				 this.tpOutput,
																				 this.tpError});
			this.tcMain.Location = new System.Drawing.Point(10, 10);
			this.tcMain.Name = "tcMain";
			this.tcMain.SelectedIndex = 0;
			this.tcMain.Size = new System.Drawing.Size(525, 315);
			this.tcMain.TabIndex = 0;
			// 
			// tpLog
			// 
			this.tpLog.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.rtLog});
			this.tpLog.Location = new System.Drawing.Point(4, 22);
			this.tpLog.Name = "tpLog";
			this.tpLog.Size = new System.Drawing.Size(517, 289);
			this.tpLog.TabIndex = 0;
			this.tpLog.Text = "Log File Content";
			// 
			// rtLog
			// 
			this.rtLog.DetectUrls = false;
			this.rtLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.rtLog.Name = "rtLog";
			this.rtLog.ReadOnly = true;
			this.rtLog.Size = new System.Drawing.Size(517, 289);
			this.rtLog.TabIndex = 0;
			this.rtLog.Text = "";
			this.rtLog.WordWrap = false;
			this.rtLog.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtLog_KeyDown);
			// 
			// tpOutput
			// 
			this.tpOutput.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.rtOutput});
			this.tpOutput.Location = new System.Drawing.Point(4, 22);
			this.tpOutput.Name = "tpOutput";
			this.tpOutput.Size = new System.Drawing.Size(517, 289);
			this.tpOutput.TabIndex = 1;
			this.tpOutput.Text = "Process Output";
			// 
			// rtOutput
			// 
			this.rtOutput.DetectUrls = false;
			this.rtOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtOutput.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.rtOutput.Name = "rtOutput";
			this.rtOutput.ReadOnly = true;
			this.rtOutput.Size = new System.Drawing.Size(517, 289);
			this.rtOutput.TabIndex = 1;
			this.rtOutput.Text = "";
			this.rtOutput.WordWrap = false;
			this.rtOutput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtLog_KeyDown);
			// 
			// tpError
			// 
			this.tpError.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.rtError});
			this.tpError.Location = new System.Drawing.Point(4, 22);
			this.tpError.Name = "tpError";
			this.tpError.Size = new System.Drawing.Size(517, 289);
			this.tpError.TabIndex = 2;
			this.tpError.Text = "Process Error";
			// 
			// rtError
			// 
			this.rtError.DetectUrls = false;
			this.rtError.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtError.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.rtError.Name = "rtError";
			this.rtError.ReadOnly = true;
			this.rtError.Size = new System.Drawing.Size(517, 289);
			this.rtError.TabIndex = 2;
			this.rtError.Text = "";
			this.rtError.WordWrap = false;
			this.rtError.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtLog_KeyDown);
			// 
			// btClose
			// 
			this.btClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Location = new System.Drawing.Point(460, 335);
			this.btClose.Name = "btClose";
			this.btClose.TabIndex = 1;
			this.btClose.Text = "&Close";
			// 
			// CxViewLogDialog
			// 
			this.AcceptButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(542, 363);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btClose,
																		  this.tcMain});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CxViewLogDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Installation Log";
			this.tcMain.ResumeLayout(false);
			this.tpLog.ResumeLayout(false);
			this.tpOutput.ResumeLayout(false);
			this.tpError.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The texts are set before the modal call, so they are visible when the window opens. The
		/// call returns only when the window closes.
		/// </summary>
		public void ShowDialog(string logFileContent, string processOutput, string processError)
		{
			rtLog.Text = logFileContent;
			rtOutput.Text = processOutput;
			rtError.Text = processError;
			ShowDialog();
		}

		/// <summary>
		/// Shared by all three boxes, so the sender selects the right one. Modifiers must equal
		/// Control exactly, so Ctrl+Shift+A does nothing.
		/// </summary>
		private void rtLog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.A) && (e.Modifiers == Keys.Control) && (sender is RichTextBox))
				((RichTextBox) sender).SelectAll();
		}
	}
}
