/*
 * A wizard page that shows a new connection's settings from an IxDefinition. For an MSSQL
 * definition without a name, the constructor generates a unique default name and remembers it, so
 * IsConnectionNameChanged can compare the text box against it later. The password-request checkbox
 * reads and writes the definition's IsPasswordRequestRequired value as "Yes" or "No".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole.Wizards;

namespace DalvoTra.WinGuiConsole.Wizards.CreateNewConnection
{
	public class CxCreateConnectionWizardPage1 : CxAbstractWizardFrame
	{
		private System.Windows.Forms.GroupBox gbTop;
		private System.Windows.Forms.GroupBox gbBottom;
		private System.Windows.Forms.Label lbConnectionName;
		private System.Windows.Forms.TextBox edConnectionName;
		private System.Windows.Forms.Label lbConnectionType;
		private System.Windows.Forms.TextBox edConnectionType;
		private System.Windows.Forms.Label lbProvider;
		private System.Windows.Forms.TextBox edProvider;
		private System.Windows.Forms.Label lbDataSource;
		private System.Windows.Forms.TextBox edDataSource;
		private System.Windows.Forms.Label lbDatabase;
		private System.Windows.Forms.TextBox edDatabase;
		private System.Windows.Forms.Label lbConnectionString;
		private System.Windows.Forms.TextBox edConnectionString;
		private System.Windows.Forms.TextBox edUsername;
		private System.Windows.Forms.Label lbUserName;
		private System.Windows.Forms.CheckBox cbRequestPassword;
		private System.ComponentModel.IContainer components;
		private IxDefinition m_Definition;
		private string m_OldConnectionName;
		private System.Windows.Forms.TextBox edPassword;

		public CxCreateConnectionWizardPage1(IxDefinition definition)
		{
			InitializeComponent();
			m_Definition = definition;

			if (((string)m_Definition["ConnectionType"]) == "MSSQL")
			{
				if(CxUtils.IsNull(m_Definition["ConnectionName"]) || ((string)m_Definition["ConnectionName"]) == "")
				{
					string connName = GetDefaultConnectionName(m_Definition);
					int count = 1;
					// Example: if Sales@srv1 is taken, the loop tries Sales@srv1_1 and then
					// Sales@srv1_2. The suffix is always added to the base name, not to the
					// previous candidate.
					while (CxRepositoryConnectionDefinitionList.Get(connName) != null)
					{
						connName = GetDefaultConnectionName(m_Definition) + "_" + count.ToString();
						count++;
					}
					m_Definition["ConnectionName"] = connName;
					m_OldConnectionName = connName;
				}
			}

			// ToUpper makes the comparison case-insensitive, so "yes" also checks the box.
			// Checking it fires CheckedChanged, which writes "Yes" back.
			cbRequestPassword.Checked = m_Definition["IsPasswordRequestRequired"].ToString().ToUpper() == "YES";
		}

		protected string GetDefaultConnectionName(IxDefinition definition)
		{
			// The server part is lowercased and the database case is kept. For example, database
			// Sales and server SRV1 give Sales@srv1, provided NvlServerName returns the name
			// unchanged. An empty database yields just the server name.
			string datasource = CxSqlUtils.NvlServerName(CxUtils.Nvl(m_Definition["DataSource"], "").ToString());
			string database = CxUtils.Nvl(m_Definition["Database"], "").ToString();
			return (CxUtils.NotEmpty(database) ? database + "@" : "") + datasource.ToLower();
		}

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

		#region Designer Generated Code
		private void InitializeComponent()
		{
			this.gbTop = new System.Windows.Forms.GroupBox();
			this.edConnectionName = new System.Windows.Forms.TextBox();
			this.lbConnectionName = new System.Windows.Forms.Label();
			this.gbBottom = new System.Windows.Forms.GroupBox();
			this.edPassword = new System.Windows.Forms.TextBox();
			this.edUsername = new System.Windows.Forms.TextBox();
			this.lbUserName = new System.Windows.Forms.Label();
			this.lbConnectionString = new System.Windows.Forms.Label();
			this.edConnectionString = new System.Windows.Forms.TextBox();
			this.edDatabase = new System.Windows.Forms.TextBox();
			this.lbDatabase = new System.Windows.Forms.Label();
			this.edDataSource = new System.Windows.Forms.TextBox();
			this.lbDataSource = new System.Windows.Forms.Label();
			this.edProvider = new System.Windows.Forms.TextBox();
			this.lbProvider = new System.Windows.Forms.Label();
			this.edConnectionType = new System.Windows.Forms.TextBox();
			this.lbConnectionType = new System.Windows.Forms.Label();
			this.cbRequestPassword = new System.Windows.Forms.CheckBox();
			this.gbTop.SuspendLayout();
			this.gbBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbTop
			// 
			this.gbTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.edConnectionName,
																				this.lbConnectionName});
			this.gbTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbTop.Name = "gbTop";
			this.gbTop.Size = new System.Drawing.Size(466, 45);
			this.gbTop.TabIndex = 0;
			this.gbTop.TabStop = false;
			// 
			// edConnectionName
			// 
			this.edConnectionName.Location = new System.Drawing.Point(115, 15);
			this.edConnectionName.Name = "edConnectionName";
			this.edConnectionName.Size = new System.Drawing.Size(340, 20);
			this.edConnectionName.TabIndex = 1;
			this.edConnectionName.Text = "";
			// 
			// lbConnectionName
			// 
			this.lbConnectionName.Location = new System.Drawing.Point(10, 15);
			this.lbConnectionName.Name = "lbConnectionName";
			this.lbConnectionName.Size = new System.Drawing.Size(100, 20);
			this.lbConnectionName.TabIndex = 0;
			this.lbConnectionName.Text = "Connection Name";
			this.lbConnectionName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// gbBottom
			// 
			this.gbBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.edPassword,
																				   this.edUsername,
																				   this.lbUserName,
																				   this.lbConnectionString,
																				   this.edConnectionString,
																				   this.edDatabase,
																				   this.lbDatabase,
																				   this.edDataSource,
																				   this.lbDataSource,
																				   this.edProvider,
																				   this.lbProvider,
																				   this.edConnectionType,
																				   this.lbConnectionType,
																				   this.cbRequestPassword});
			this.gbBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBottom.Location = new System.Drawing.Point(0, 45);
			this.gbBottom.Name = "gbBottom";
			this.gbBottom.Size = new System.Drawing.Size(466, 151);
			this.gbBottom.TabIndex = 1;
			this.gbBottom.TabStop = false;
			// 
			// edPassword
			// 
			this.edPassword.Enabled = false;
			this.edPassword.Location = new System.Drawing.Point(352, 40);
			this.edPassword.Name = "edPassword";
			this.edPassword.TabIndex = 13;
			this.edPassword.Text = "textBox1";
			this.edPassword.Visible = false;
			// 
			// edUsername
			// 
			this.edUsername.Location = new System.Drawing.Point(115, 85);
			this.edUsername.Name = "edUsername";
			this.edUsername.ReadOnly = true;
			this.edUsername.Size = new System.Drawing.Size(105, 20);
			this.edUsername.TabIndex = 9;
			this.edUsername.Text = "";
			// 
			// lbUserName
			// 
			this.lbUserName.Location = new System.Drawing.Point(10, 85);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new System.Drawing.Size(100, 20);
			this.lbUserName.TabIndex = 8;
			this.lbUserName.Text = "User Name";
			this.lbUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbConnectionString
			// 
			this.lbConnectionString.Location = new System.Drawing.Point(10, 115);
			this.lbConnectionString.Name = "lbConnectionString";
			this.lbConnectionString.Size = new System.Drawing.Size(100, 20);
			this.lbConnectionString.TabIndex = 12;
			this.lbConnectionString.Text = "Connection String";
			this.lbConnectionString.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edConnectionString
			// 
			this.edConnectionString.Location = new System.Drawing.Point(115, 115);
			this.edConnectionString.Name = "edConnectionString";
			this.edConnectionString.ReadOnly = true;
			this.edConnectionString.Size = new System.Drawing.Size(340, 20);
			this.edConnectionString.TabIndex = 13;
			this.edConnectionString.Text = "";
			// 
			// edDatabase
			// 
			this.edDatabase.Location = new System.Drawing.Point(290, 55);
			this.edDatabase.Name = "edDatabase";
			this.edDatabase.ReadOnly = true;
			this.edDatabase.Size = new System.Drawing.Size(165, 20);
			this.edDatabase.TabIndex = 7;
			this.edDatabase.Text = "";
			// 
			// lbDatabase
			// 
			this.lbDatabase.Location = new System.Drawing.Point(230, 55);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new System.Drawing.Size(55, 20);
			this.lbDatabase.TabIndex = 6;
			this.lbDatabase.Text = "Database";
			this.lbDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edDataSource
			// 
			this.edDataSource.Location = new System.Drawing.Point(115, 55);
			this.edDataSource.Name = "edDataSource";
			this.edDataSource.ReadOnly = true;
			this.edDataSource.Size = new System.Drawing.Size(105, 20);
			this.edDataSource.TabIndex = 5;
			this.edDataSource.Text = "";
			// 
			// lbDataSource
			// 
			this.lbDataSource.Location = new System.Drawing.Point(10, 55);
			this.lbDataSource.Name = "lbDataSource";
			this.lbDataSource.Size = new System.Drawing.Size(100, 20);
			this.lbDataSource.TabIndex = 4;
			this.lbDataSource.Text = "Server";
			this.lbDataSource.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edProvider
			// 
			this.edProvider.Location = new System.Drawing.Point(290, 25);
			this.edProvider.Name = "edProvider";
			this.edProvider.ReadOnly = true;
			this.edProvider.Size = new System.Drawing.Size(165, 20);
			this.edProvider.TabIndex = 3;
			this.edProvider.Text = "";
			// 
			// lbProvider
			// 
			this.lbProvider.Location = new System.Drawing.Point(230, 25);
			this.lbProvider.Name = "lbProvider";
			this.lbProvider.Size = new System.Drawing.Size(55, 20);
			this.lbProvider.TabIndex = 2;
			this.lbProvider.Text = "Provider";
			this.lbProvider.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edConnectionType
			// 
			this.edConnectionType.Location = new System.Drawing.Point(115, 25);
			this.edConnectionType.Name = "edConnectionType";
			this.edConnectionType.ReadOnly = true;
			this.edConnectionType.Size = new System.Drawing.Size(105, 20);
			this.edConnectionType.TabIndex = 1;
			this.edConnectionType.Text = "";
			// 
			// lbConnectionType
			// 
			this.lbConnectionType.Location = new System.Drawing.Point(10, 25);
			this.lbConnectionType.Name = "lbConnectionType";
			this.lbConnectionType.Size = new System.Drawing.Size(100, 20);
			this.lbConnectionType.TabIndex = 0;
			this.lbConnectionType.Text = "Database Type";
			this.lbConnectionType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbRequestPassword
			// 
			this.cbRequestPassword.Location = new System.Drawing.Point(290, 85);
			this.cbRequestPassword.Name = "cbRequestPassword";
			this.cbRequestPassword.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbRequestPassword.Size = new System.Drawing.Size(165, 20);
			this.cbRequestPassword.TabIndex = 11;
			this.cbRequestPassword.Text = "Ask Password before Login";
			this.cbRequestPassword.CheckedChanged += new System.EventHandler(this.cbRequestPassword_CheckedChanged);
			// 
			// CxCreateConnectionWizardPage1
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.gbBottom,
																		   this.gbTop});
			this.Name = "CxCreateConnectionWizardPage1";
			this.gbTop.ResumeLayout(false);
			this.gbBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cbRequestPassword_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbRequestPassword.Checked)
			{
				m_Definition["IsPasswordRequestRequired"] = "Yes";
			}
			else
			{
				m_Definition["IsPasswordRequestRequired"] = "No";
			}
		}

		public bool IsConnectionNameChanged
		{
			get
			{
				// m_OldConnectionName is set only when the constructor generated a name. Otherwise
				// it stays null, and any text in the box counts as changed.
				return m_OldConnectionName != edConnectionName.Text;
			}
		}
	}
}
