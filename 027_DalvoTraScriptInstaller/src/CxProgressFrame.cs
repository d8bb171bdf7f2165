using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Page that runs the setup's command (its file name and parameters with the variables put in)
	/// as soon as it is shown, and shows the command's output while it runs. The log, output and
	/// error text can then be viewed in CxViewLogDialog. Next is enabled only when the command
	/// succeeded, Back only when it failed, Cancel once it has ended.
	/// </summary>
	public class CxProgressFrame : PrileRexSetupFrame
	{
		protected Process m_Process;
		protected CxProcessOutputReader m_Reader;
		protected bool m_IsRunning = false;
		protected int m_ExitCode = -1;

		public CxProgressFrame()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				tmProcess.Stop();
				if (m_Process != null)
					m_Process.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region "Visual Designer related code"

		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lb_Status = new System.Windows.Forms.Label();
			this.edOutput = new System.Windows.Forms.TextBox();
			this.btViewLog = new System.Windows.Forms.Button();
			this.tmProcess = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();

			this.lb_Status.Location = new System.Drawing.Point(15, 12);
			this.lb_Status.Name = "lb_Status";
			this.lb_Status.Size = new System.Drawing.Size(475, 32);
			this.lb_Status.TabIndex = 0;

			this.edOutput.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.edOutput.Location = new System.Drawing.Point(15, 47);
			this.edOutput.Multiline = true;
			this.edOutput.Name = "edOutput";
			this.edOutput.ReadOnly = true;
			this.edOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.edOutput.Size = new System.Drawing.Size(475, 185);
			this.edOutput.TabIndex = 1;
			this.edOutput.WordWrap = false;

			this.btViewLog.Enabled = false;
			this.btViewLog.Location = new System.Drawing.Point(390, 240);
			this.btViewLog.Name = "btViewLog";
			this.btViewLog.Size = new System.Drawing.Size(100, 23);
			this.btViewLog.TabIndex = 2;
			this.btViewLog.Text = "&View Log...";
			this.btViewLog.Click += new System.EventHandler(this.btViewLog_Click);

			this.tmProcess.Interval = 200;
			this.tmProcess.Tick += new System.EventHandler(this.tmProcess_Tick);

			this.Controls.Add(this.lb_Status);
			this.Controls.Add(this.edOutput);
			this.Controls.Add(this.btViewLog);
			this.Name = "CxProgressFrame";
			this.Size = new System.Drawing.Size(506, 272);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lb_Status;
		private System.Windows.Forms.TextBox edOutput;
		private System.Windows.Forms.Button btViewLog;
		private System.Windows.Forms.Timer tmProcess;

		#endregion

		/// <summary>
		/// Starts the command; a relative file name is taken from the program's folder, where the
		/// command also runs.
		/// </summary>
		public void RunCommand()
		{
			string fileName = CxUtils.GetAssemblyAbsoluteName(CxSetup.ReplaceParamsWithValues(CxSetup.CommandFileName));
			ProcessStartInfo info = new ProcessStartInfo(fileName,
				CxSetup.ReplaceParamsWithValues(CxSetup.CommandParameters, CxSetup.IsParamQuotationUsed));
			info.WorkingDirectory = Path.GetDirectoryName(fileName);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			m_Process = Process.Start(info);
			m_Reader = new CxProcessOutputReader(m_Process);
			m_Reader.Read();
			m_IsRunning = true;
			lb_Status.Text = "Running " + Path.GetFileName(fileName) + ", please wait...";
			btViewLog.Enabled = true;
			tmProcess.Start();
			UpdateButtonState();
		}

		protected void ShowOutput()
		{
			string text = m_Reader.Output + (m_Reader.Error.NotEmpty() ? "\r\n" + m_Reader.Error : "");
			if (edOutput.Text != text)
			{
				edOutput.Text = text;
				edOutput.SelectionStart = text.Length;
				edOutput.ScrollToCaret();
			}
		}

		/// <summary>
		/// Called once the process has exited: the whole output, the result and the buttons.
		/// </summary>
		protected virtual void DoAfterCommand()
		{
			m_Reader.WaitForEnd();
			m_ExitCode = m_Process.ExitCode;
			m_IsRunning = false;
			ShowOutput();
			lb_Status.Text = IsSucceeded
				? "The setup has completed successfully."
				: "The setup has failed (exit code " + m_ExitCode + "). Click Back to change the settings,\r\nor View Log for details.";
			UpdateButtonState();
			if (IsSucceeded && SetupDialog != null && SetupDialog.IsLastPage)
				SetupDialog.SetupNextButtonForClose();
		}

		protected void UpdateButtonState()
		{
			if (SetupDialog != null)
				SetupDialog.UpdateButtonState();
		}

		protected string ReadLogFile()
		{
			return File.Exists(CxSetup.LogFileName) ? CxUtils.GetFileAsString(CxSetup.LogFileName) : "";
		}

		#region overriden members

		public override void DoAfterShow()
		{
			base.DoAfterShow();
			RunCommand();
		}

		public override bool GetIsCancelButtonEnabled()
		{
			return !m_IsRunning;
		}

		/// <summary>
		/// Back is for changing the settings after a failure; a command that succeeded is not run again.
		/// </summary>
		public override bool GetIsPrevButtonEnabled()
		{
			return !m_IsRunning && !IsSucceeded;
		}

		public override bool GetIsNextButtonEnabled()
		{
			return IsSucceeded;
		}

		public override bool FrameCanClose()
		{
			return !m_IsRunning;
		}

		#endregion

		public bool IsRunning
		{
			get { return m_IsRunning; }
		}

		/// <summary>
		/// The command has run and returned 0.
		/// </summary>
		public bool IsSucceeded
		{
			get { return m_Process != null && !m_IsRunning && m_ExitCode == 0; }
		}

		public int ExitCode
		{
			get { return m_ExitCode; }
		}

		public string Output
		{
			get { return m_Reader != null ? m_Reader.Output : ""; }
		}

		private void tmProcess_Tick(object sender, EventArgs e)
		{
			ShowOutput();
			if (m_Process.HasExited)
			{
				tmProcess.Stop();
				DoAfterCommand();
			}
		}

		private void btViewLog_Click(object sender, EventArgs e)
		{
			using (CxViewLogDialog dialog = new CxViewLogDialog())
			{
				dialog.ShowDialog(ReadLogFile(), m_Reader.Output, m_Reader.Error);
			}
		}
	}
}
