/*
 * Collects a server name, user and password for an Oracle database, turns them into an OLE DB
 * connection string, and checks that string by opening and closing a real connection. Page
 * validation runs the base checks and then this connection check. The Test button runs the same
 * check under a wait cursor and reports success in a message box. A failed check surfaces as the
 * exception thrown by the open, which is not caught here.
 */
using System;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using DalvoTra.Utils;
using Microsoft.Win32;

namespace DalvoTra.ScriptInstaller
{
	public class CxOracleConnectionFrame : PrileRexSetupFrame
	{
		#region "Visual Designer related code"

		public CxOracleConnectionFrame()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.pnControls = new System.Windows.Forms.Panel();
			this.btTest = new System.Windows.Forms.Button();
			this.edServer = new System.Windows.Forms.TextBox();
			this.lbServer = new System.Windows.Forms.Label();
			this.edUserID = new System.Windows.Forms.TextBox();
			this.lbUser = new System.Windows.Forms.Label();
			this.edPassword = new System.Windows.Forms.TextBox();
			this.lb_Password = new System.Windows.Forms.Label();
			this.pnControls.SuspendLayout();
			this.SuspendLayout();

	
			this.pnControls.Controls.Add(this.btTest);
			this.pnControls.Controls.Add(this.edServer);
			this.pnControls.Controls.Add(this.lbServer);
			this.pnControls.Controls.Add(this.edUserID);
			this.pnControls.Controls.Add(this.lbUser);
			this.pnControls.Controls.Add(this.edPassword);
			this.pnControls.Controls.Add(this.lb_Password);
			this.pnControls.Location = new System.Drawing.Point(10, 16);
			this.pnControls.Name = "pnControls";
			this.pnControls.Size = new System.Drawing.Size(247, 152);
			this.pnControls.TabIndex = 25;

			this.btTest.Location = new System.Drawing.Point(132, 119);
			this.btTest.Name = "btTest";
			this.btTest.Size = new System.Drawing.Size(100, 23);
			this.btTest.TabIndex = 28;
			this.btTest.Text = "&Test Connection";
			this.btTest.Click += new System.EventHandler(this.btTest_Click);

			this.edServer.Location = new System.Drawing.Point(104, 16);
			this.edServer.Name = "edServer";
			this.edServer.Size = new System.Drawing.Size(128, 20);
			this.edServer.TabIndex = 10;

			this.lbServer.Location = new System.Drawing.Point(16, 16);
			this.lbServer.Name = "lbServer";
			this.lbServer.Size = new System.Drawing.Size(72, 14);
			this.lbServer.TabIndex = 9;
			this.lbServer.Text = "Server name";

			this.edUserID.Location = new System.Drawing.Point(104, 48);
			this.edUserID.Name = "edUserID";
			this.edUserID.Size = new System.Drawing.Size(128, 20);
			this.edUserID.TabIndex = 22;

			this.lbUser.Location = new System.Drawing.Point(16, 48);
			this.lbUser.Name = "lbUser";
			this.lbUser.Size = new System.Drawing.Size(72, 16);
			this.lbUser.TabIndex = 21;
			this.lbUser.Text = "User";

			this.edPassword.Location = new System.Drawing.Point(104, 80);
			this.edPassword.Name = "edPassword";
			this.edPassword.PasswordChar = '*';
			this.edPassword.Size = new System.Drawing.Size(128, 20);
			this.edPassword.TabIndex = 27;

			this.lb_Password.Location = new System.Drawing.Point(16, 80);
			this.lb_Password.Name = "lb_Password";
			this.lb_Password.Size = new System.Drawing.Size(72, 16);
			this.lb_Password.TabIndex = 26;
			this.lb_Password.Text = "Password";
	

			this.Controls.Add(this.pnControls);
			this.Name = "CxOracleConnectionFrame";
			this.Size = new System.Drawing.Size(279, 187);
			this.pnControls.ResumeLayout(false);
			this.pnControls.PerformLayout();
			this.ResumeLayout(false);

		}
		
		#region "Visual Designer controls"

		protected System.Windows.Forms.Panel pnControls;
		private System.Windows.Forms.TextBox edServer;
		private System.Windows.Forms.Label lbServer;
		private System.Windows.Forms.TextBox edUserID;
		private System.Windows.Forms.Label lbUser;
		private System.Windows.Forms.TextBox edPassword;
		private System.Windows.Forms.Label lb_Password;
		protected System.Windows.Forms.Button btTest;

		#endregion
	
		#endregion

		#region Overwritable methods

		protected virtual void LayoutControls()
		{
			// Centers the panel with integer division: the designer sizes 279x187 and 247x152 give
			// ((279-247)/2, (187-152)/2) = (16, 17).
			pnControls.Location = new Point((this.Width - pnControls.Width)/2, 
				(this.Height - pnControls.Height)/2);
		}

		protected override void FrameLoad()
		{
			base.FrameLoad ();
			LayoutControls();
		}

		#endregion


		#region Public methods

		public string GetOleDbConnectionString()
		{
				// The three text box values go in exactly as typed, with no trimming, so spaces
				// around the server or user name stay in the string.
				return CxOleDbUtils.GetConnectionString(edServer.Text, edUserID.Text, edPassword.Text, null, 
				NxDataProvider.Oracle, NxSqlAuthMode.Sql, 
				NxConnectStringOptions.None);
		}

		protected virtual void ValidateConnection()
		{
			using (OleDbConnection Connection = new OleDbConnection(GetOleDbConnectionString()))
			{	
				// An unreachable server or bad login throws here; the using block still disposes
				// the connection, and the exception aborts ValidatePage or TestConnection.
				Connection.Open();
				Connection.Close();
			}
		}
			
		public override void ValidatePage()
		{
			base.ValidatePage();
			this.ValidateConnection();
		}

		protected void TestConnection()
		{
			this.ValidateConnection();
			// Reached only when ValidateConnection returned without throwing.
			MessageBox.Show(Form.ActiveForm, "Connection is valid.", "Test Connection", 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion
		

		#region "Control event handlers"

		private void btTest_Click(object sender, EventArgs e)
		{
			// Disposing the CxWaitCursor restores the previous cursor even when TestConnection
			// throws.
			using (new PrileRexForm.CxWaitCursor())
				TestConnection();
				
		}
	
		#endregion

	}
}
