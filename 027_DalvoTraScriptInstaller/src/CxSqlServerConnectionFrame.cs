/*
 * Collects a SQL Server address, login and database name, and checks them by opening a real
 * SqlClient connection. ValidatePage runs the base checks, rejects an empty database name, then
 * calls ValidateConnection. The Test Connection button runs the same ValidateConnection under a
 * wait cursor and reports success in a message box. ApplyChanges runs the base step before
 * recording the login kind.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Page of a SQL Server database: the server, the login and the database name, bound to the
	/// variables ServerName, DoWinAuth, UserName, Password and DatabaseName.
	/// </summary>
	public class CxSqlServerConnectionFrame : PrileRexSetupFrame
	{
		#region "Visual Designer related code"

		public CxSqlServerConnectionFrame()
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
			this.lb_ServerName = new System.Windows.Forms.Label();
			this.edServerName = new System.Windows.Forms.TextBox();
			this.cbDoWinAuth = new System.Windows.Forms.CheckBox();
			this.lb_UserName = new System.Windows.Forms.Label();
			this.edUserName = new System.Windows.Forms.TextBox();
			this.lb_Password = new System.Windows.Forms.Label();
			this.edPassword = new System.Windows.Forms.TextBox();
			this.lb_DatabaseName = new System.Windows.Forms.Label();
			this.edDatabaseName = new System.Windows.Forms.TextBox();
			this.btTest = new System.Windows.Forms.Button();
			this.pnControls.SuspendLayout();
			this.SuspendLayout();

			this.pnControls.Controls.Add(this.lb_ServerName);
			this.pnControls.Controls.Add(this.edServerName);
			this.pnControls.Controls.Add(this.cbDoWinAuth);
			this.pnControls.Controls.Add(this.lb_UserName);
			this.pnControls.Controls.Add(this.edUserName);
			this.pnControls.Controls.Add(this.lb_Password);
			this.pnControls.Controls.Add(this.edPassword);
			this.pnControls.Controls.Add(this.lb_DatabaseName);
			this.pnControls.Controls.Add(this.edDatabaseName);
			this.pnControls.Controls.Add(this.btTest);
			this.pnControls.Location = new System.Drawing.Point(15, 12);
			this.pnControls.Name = "pnControls";
			this.pnControls.Size = new System.Drawing.Size(470, 245);
			this.pnControls.TabIndex = 0;

			this.lb_ServerName.Location = new System.Drawing.Point(16, 19);
			this.lb_ServerName.Name = "lb_ServerName";
			this.lb_ServerName.Size = new System.Drawing.Size(120, 16);
			this.lb_ServerName.Text = "&Server name";

			this.edServerName.Location = new System.Drawing.Point(140, 16);
			this.edServerName.Name = "edServerName";
			this.edServerName.Size = new System.Drawing.Size(300, 20);
			this.edServerName.TabIndex = 1;

			this.cbDoWinAuth.Location = new System.Drawing.Point(140, 48);
			this.cbDoWinAuth.Name = "cbDoWinAuth";
			this.cbDoWinAuth.Size = new System.Drawing.Size(300, 20);
			this.cbDoWinAuth.TabIndex = 2;
			this.cbDoWinAuth.Text = "Use &Windows authentication";
			this.cbDoWinAuth.CheckedChanged += new System.EventHandler(this.cbDoWinAuth_CheckedChanged);

			this.lb_UserName.Location = new System.Drawing.Point(16, 83);
			this.lb_UserName.Name = "lb_UserName";
			this.lb_UserName.Size = new System.Drawing.Size(120, 16);
			this.lb_UserName.Text = "&User";

			this.edUserName.Location = new System.Drawing.Point(140, 80);
			this.edUserName.Name = "edUserName";
			this.edUserName.Size = new System.Drawing.Size(300, 20);
			this.edUserName.TabIndex = 3;

			this.lb_Password.Location = new System.Drawing.Point(16, 115);
			this.lb_Password.Name = "lb_Password";
			this.lb_Password.Size = new System.Drawing.Size(120, 16);
			this.lb_Password.Text = "&Password";

			this.edPassword.Location = new System.Drawing.Point(140, 112);
			this.edPassword.Name = "edPassword";
			this.edPassword.PasswordChar = '*';
			this.edPassword.Size = new System.Drawing.Size(300, 20);
			this.edPassword.TabIndex = 4;

			this.lb_DatabaseName.Location = new System.Drawing.Point(16, 155);
			this.lb_DatabaseName.Name = "lb_DatabaseName";
			this.lb_DatabaseName.Size = new System.Drawing.Size(120, 16);
			this.lb_DatabaseName.Text = "&Database";

			this.edDatabaseName.Location = new System.Drawing.Point(140, 152);
			this.edDatabaseName.Name = "edDatabaseName";
			this.edDatabaseName.Size = new System.Drawing.Size(300, 20);
			this.edDatabaseName.TabIndex = 5;

			this.btTest.Location = new System.Drawing.Point(340, 195);
			this.btTest.Name = "btTest";
			this.btTest.Size = new System.Drawing.Size(100, 23);
			this.btTest.TabIndex = 6;
			this.btTest.Text = "&Test Connection";
			this.btTest.Click += new System.EventHandler(this.btTest_Click);

			this.Controls.Add(this.pnControls);
			this.Name = "CxSqlServerConnectionFrame";
			this.Size = new System.Drawing.Size(506, 272);
			this.pnControls.ResumeLayout(false);
			this.pnControls.PerformLayout();
			this.ResumeLayout(false);
		}
		
		#region "Visual Designer controls"

		protected System.Windows.Forms.Panel pnControls;
		private System.Windows.Forms.Label lb_ServerName;
		private System.Windows.Forms.TextBox edServerName;
		private System.Windows.Forms.CheckBox cbDoWinAuth;
		private System.Windows.Forms.Label lb_UserName;
		private System.Windows.Forms.TextBox edUserName;
		private System.Windows.Forms.Label lb_Password;
		private System.Windows.Forms.TextBox edPassword;
		private System.Windows.Forms.Label lb_DatabaseName;
		private System.Windows.Forms.TextBox edDatabaseName;
		protected System.Windows.Forms.Button btTest;

		#endregion
	
		#endregion

		#region Overwritable methods

		/// <summary>
		/// Whether the setup makes the database when it is missing; otherwise it must exist.
		/// </summary>
		protected virtual bool GetIsDatabaseShouldBeCreated()
		{
			return true;
		}

		#endregion

		#region Public methods

		protected NxSqlAuthMode AuthMode
		{
			// Read from the check box at each call rather than cached, so strings built after a
			// toggle use the new mode.
			get { return cbDoWinAuth.Checked ? NxSqlAuthMode.Windows : NxSqlAuthMode.Sql; }
		}

		public string DatabaseName
		{
			// Trimmed, so ' Sales ' gives 'Sales'; the server, user and password fields are passed
			// on as typed.
			get { return CxUtils.TrimSpace(edDatabaseName.Text); }
		}

		/// <summary>
		/// OLE DB connection string of the server, and of the database when withDatabase is set.
		/// </summary>
		public string GetOleDbConnectionString(bool withDatabase)
		{
			// With withDatabase false, null goes in as the database, so the string names only the
			// server.
			return CxSqlUtils.GetConnectionString(edServerName.Text, edUserName.Text, edPassword.Text,
				withDatabase ? DatabaseName : null, AuthMode);
		}

		/// <summary>
		/// Opens the server through SqlClient and, when the database is not to be created, checks
		/// that it exists.
		/// </summary>
		protected virtual void ValidateConnection()
		{
			// The database is passed as null here, so the login can be tested before a database
			// that is still to be created exists.
			using (SqlConnection connection = new SqlConnection(CxSqlUtils.GetConnectionString(edServerName.Text,
				edUserName.Text, edPassword.Text, null, AuthMode, NxConnectStringOptions.NoProvider)))
			{
				connection.Open();
				// In this class GetIsDatabaseShouldBeCreated returns true, so the existence check
				// runs only in subclasses that override it to return false.
				if (!GetIsDatabaseShouldBeCreated() && !CxSqlUtils.IsDatabaseExist(connection, DatabaseName))
				{
					throw new ExException("Database '" + DatabaseName + "' does not exist on the server.");
				}
			}
		}
			
		public override void ValidatePage()
		{
			base.ValidatePage();
			// Checked before connecting, so an empty name fails without a server round trip.
			if (CxUtils.IsEmpty(DatabaseName))
			{
				throw new ExException("Database name should be not empty.");
			}
			this.ValidateConnection();
		}

		/// <summary>
		/// Also sets the installer's Auth variable (Sql or Win), when the setup has one.
		/// </summary>
		public override void ApplyChanges()
		{
			base.ApplyChanges();
			// The variable is only overwritten when the setup already defines it.
			if (CxSetup.Variables["Auth"] != null)
			{
				CxSetup.Variables["Auth"] = cbDoWinAuth.Checked ? "Win" : "Sql";
			}
		}

		protected void TestConnection()
		{
			this.ValidateConnection();
			// Reached only when ValidateConnection did not throw; its exceptions pass out through
			// the Click handler.
			MessageBox.Show(Form.ActiveForm, "Connection is valid.", "Test Connection", 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion

		#region "Control event handlers"

		private void btTest_Click(object sender, EventArgs e)
		{
			using (new PrileRexForm.CxWaitCursor())
				TestConnection();
		}

		private void cbDoWinAuth_CheckedChanged(object sender, EventArgs e)
		{
			// The login of the Windows account needs no user name or password.
			edUserName.Enabled = edPassword.Enabled = !cbDoWinAuth.Checked;
		}
	
		#endregion
	}
}
