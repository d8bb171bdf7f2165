/*
 * Acts as the last page of the repository setup wizard, where the user names the new connection
 * and reviews its parameters. On load it proposes a unique default name into the shared
 * CxSetup.Variables, fills a read-only summary for the target database type, and turns Next into
 * Finish. Validation requires a non-empty name that is unique in the setup dialog. ApplyChanges
 * builds a CxRepositoryConnectionDefinition from the setup variables and the connection string,
 * hands it to the dialog and marks the setup as successful.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DalvoTra.ScriptInstaller;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole.RepositorySetup
{
	public class CxFinishFrame : PrileRexSetupFrame
	{
		private Label lb_ConnectionName;
		private TextBox edConnectionName;
		private CheckBox cbAskPassword;
		private TextBox edConnectionParams;
		private Label lb_ConnectionParams;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public CxFinishFrame()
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
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void FrameLoad()
		{
			// The proposed name is stored in the setup variables before the base load runs.
			InitConnectionName();
			base.FrameLoad();

			edConnectionParams.Text = GetConnectionParameters();
			// Asking for a password applies only to SQL Server with SQL Server authentication
			// (DoWinAuth false) or to Oracle; Access and integrated logins leave it disabled.
			cbAskPassword.Enabled =
				(CxSetupEvents.TargetDbType == NxConnectionType.SqlServer && !CxUtils.ParseBool(CxSetup.Variables["DoWinAuth"])) || CxSetupEvents.TargetDbType == NxConnectionType.Oracle;

			if(!cbAskPassword.Enabled)
			{
				// A disabled box is also unchecked, so no password prompt is recorded for those
				// connection types.
				cbAskPassword.Checked = false;
			}

			SetupDialog.SetupNextButtonForFinish();
		}

		protected void InitConnectionName()
		{
			// The default name comes from the connection string and is then made unique by the
			// setup dialog.
			CxSetup.Variables["ConnectionName"] = ((CxRepositorySetupDialog)SetupDialog).GetUniqueConnectionName(CxOleDbUtils.GetDefaultConnectionName(CxSetupEvents.ConnectionString));
		}

		protected string GetConnectionParameters()
		{
			string result = "";

			// Any other connection type leaves the summary empty.
			switch(CxSetupEvents.TargetDbType)
			{
				case NxConnectionType.SqlServer:
				result =
					"Target Database: MS SQL Server\r\n" +
					"Server Name: " + CxSetup.Variables["ServerName"] + "\r\n" +
					"Database Name: " + CxSetup.Variables["DatabaseName"] + "\r\n" +
					"User Name: " + CxSetup.Variables["UserName"] + "\r\n" +
					"Authentication: " + (CxUtils.ParseBool(CxSetup.Variables["DoWinAuth"]) ? "Integrated" : "SQL Server");
				break;
				
				case NxConnectionType.Access:
				result =
					"Target Database: MS Access\r\n" +
					"Database File Name: " + CxSetup.Variables["AccessFileName"];
				break;
				
				case NxConnectionType.Oracle:
				result =
					"Target Database: Oracle\r\n" +
					"Database Name: " + CxSetup.Variables["DatabaseName"] + "\r\n" +
					"User Name: " + CxSetup.Variables["UserName"];
				break;
			}

			return result;
		}

		#region overriden members

		/// <summary>
		/// Cancel and Previous are turned off on this final page.
		/// </summary>
		public override bool GetIsCancelButtonEnabled()
		{
			return false;
		}

		public override bool GetIsPrevButtonEnabled()
		{
			return false;
		}

		public override void ApplyChanges()
		{
			// The trimmed name is written back into the text box before the base apply.
			edConnectionName.Text = ConnectionName;
			base.ApplyChanges();

			if(SetupDialog is CxRepositorySetupDialog)
			{
				CxRepositorySetupDialog dlg = (CxRepositorySetupDialog)SetupDialog;
				
				CxRepositoryConnectionDefinition definition = new CxRepositoryConnectionDefinition();
				// Name and AskPassword are read from the setup variables after the base apply, not
				// from the controls directly.
				definition.ConnectionName = CxSetup.Variables["ConnectionName"];
				definition.ConnectionString = CxSetupEvents.ConnectionString;
				definition.PersistSecurityInfo = "Yes";
				definition.IsPasswordRequestRequired = CxUtils.ParseBool(CxSetup.Variables["AskPassword"]) ? "Yes" : "No";
				dlg.TargetConnection = definition;

				// Success is set only when the owner is a CxRepositorySetupDialog.
				dlg.Success = true;
			}
		}

		public override void ValidatePage()
		{
			base.ValidatePage();
			if(CxUtils.IsEmpty(ConnectionName))
			{
				throw new ExException("Connection name should be not empty.");
			}
			// SetupDialog is cast directly here, so this check needs a CxRepositorySetupDialog as
			// owner.
			if(!((CxRepositorySetupDialog)SetupDialog).GetIsConnectionNameUnique(ConnectionName))
			{
				throw new ExException("Connection name '" + ConnectionName + "' is already used.\r\nPlease, specify another name.");
			}
		}

		#endregion overriden members

		public string ConnectionName
		{
			get
			{
				// Nvl guards a null text before Trim, so "  Main " becomes "Main" and blanks
				// become empty.
				return CxUtils.Nvl(edConnectionName.Text).Trim();
			}
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lb_ConnectionName = new System.Windows.Forms.Label();
			this.edConnectionName = new System.Windows.Forms.TextBox();
			this.cbAskPassword = new System.Windows.Forms.CheckBox();
			this.edConnectionParams = new System.Windows.Forms.TextBox();
			this.lb_ConnectionParams = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lb_ConnectionName
			// 
			this.lb_ConnectionName.Location = new System.Drawing.Point(20, 20);
			this.lb_ConnectionName.Name = "lb_ConnectionName";
			this.lb_ConnectionName.Size = new System.Drawing.Size(470, 15);
			this.lb_ConnectionName.TabIndex = 0;
			this.lb_ConnectionName.Text = "Enter Repository Connection &Name:";
			// 
			// edConnectionName
			// 
			this.edConnectionName.Location = new System.Drawing.Point(20, 35);
			this.edConnectionName.Name = "edConnectionName";
			this.edConnectionName.Size = new System.Drawing.Size(465, 20);
			this.edConnectionName.TabIndex = 1;
			this.edConnectionName.Text = "";
			// 
			// cbAskPassword
			// 
			this.cbAskPassword.Location = new System.Drawing.Point(20, 70);
			this.cbAskPassword.Name = "cbAskPassword";
			this.cbAskPassword.Size = new System.Drawing.Size(465, 20);
			this.cbAskPassword.TabIndex = 2;
			this.cbAskPassword.Text = "&Ask Password Every Time before Login";
			// 
			// edConnectionParams
			// 
			this.edConnectionParams.Location = new System.Drawing.Point(20, 120);
			this.edConnectionParams.Multiline = true;
			this.edConnectionParams.Name = "edConnectionParams";
			this.edConnectionParams.ReadOnly = true;
			this.edConnectionParams.Size = new System.Drawing.Size(465, 130);
			this.edConnectionParams.TabIndex = 3;
			this.edConnectionParams.Text = "";
			// 
			// lb_ConnectionParams
			// 
			this.lb_ConnectionParams.Location = new System.Drawing.Point(20, 105);
			this.lb_ConnectionParams.Name = "lb_ConnectionParams";
			this.lb_ConnectionParams.Size = new System.Drawing.Size(465, 15);
			this.lb_ConnectionParams.TabIndex = 4;
			this.lb_ConnectionParams.Text = "Connection Parameters:";
			// 
			// CxFinishFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.lb_ConnectionParams,
																																	this.edConnectionParams,
																																	this.cbAskPassword,
																																	this.edConnectionName,
																																	this.lb_ConnectionName});
			this.Name = "CxFinishFrame";
			this.Size = new System.Drawing.Size(506, 272);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
