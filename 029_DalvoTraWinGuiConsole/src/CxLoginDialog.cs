/*
 * Shows a modal repository login in which the user picks a connection definition from the global
 * CxRepositoryConnectionDefinitionList and enters or inherits credentials. Load fills the combo
 * box, and each selection change refills the user fields and makes that connection the list's
 * default. OK writes the credentials into the selected definition, runs a test query and saves the
 * whole list only if the query succeeds. Cancel calls the list's Cancel and closes. The combo's
 * second button opens the connection manager and reloads the list when it returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DalvoTra;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public class CxLoginDialog : PrileRexForm
	{
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lbConnection;
		private System.Windows.Forms.TextBox edPassword;
		private System.Windows.Forms.Label lbPassword;
		private System.Windows.Forms.TextBox edUserName;
		private System.Windows.Forms.Label lbUserName;
        private DevExpress.XtraEditors.ComboBox cbConnectionList;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxLoginDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			CheckShowInTaskbar();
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

        private void LoadConnections()
        {
            // Items are cleared first so that a reload after the connection manager does not
            // duplicate names; if the default name is absent, IndexOf gives -1 and nothing is
            // selected.
            cbConnectionList.Properties.Items.Clear();
            cbConnectionList.Properties.BeginUpdate();
            if (CxRepositoryConnectionDefinitionList.Count > 0)
            {
                cbConnectionList.Properties.Items.AddRange(CxRepositoryConnectionDefinitionList.GetNames());
                cbConnectionList.SelectedIndex = cbConnectionList.Properties.Items.IndexOf(
                    CxRepositoryConnectionDefinitionList.Default.ConnectionName);
            }
            cbConnectionList.Properties.EndUpdate();
            ShowCurrentConnection();

            // Focus goes to the password box only when the user name is already filled in and
            // editable.
            if (CxUtils.IsEmpty(edUserName.Text) || !edUserName.Enabled)
            {
                edUserName.Focus();
            }
            else
            {
                edPassword.Focus();
            }
        }

        private void ShowCurrentConnection()
        {
            CxRepositoryConnectionDefinition conDef = CxRepositoryConnectionDefinitionList.Get(cbConnectionList.Text);
            if (conDef.IntegratedSecurity != null)
            {
                edUserName.Text = Environment.UserDomainName + '\\' + Environment.UserName;
                edUserName.Enabled = false;
                edPassword.Enabled = false;
            }
            else
            {
                edUserName.Text = conDef.Username;
                edUserName.Enabled = true;
                edPassword.Enabled = true;
            }
            // The password is cleared on every selection change, so a password typed for one
            // connection is not carried over to another.
            edPassword.Text = "";
            // The default set here is what LoadConnections selects on the next load.
            CxRepositoryConnectionDefinitionList.SetDefault(cbConnectionList.Text);
        }

        public static bool IsLoginFormRequired(CxRepositoryConnectionDefinition connectionDefinition)
        {
            // A missing definition always requires the dialog; otherwise the flag is upper-cased
            // before comparing, so "yes" or "Yes" require it and any other text does not.
            bool ldResult = connectionDefinition == null || connectionDefinition.IsPasswordRequestRequired.ToUpper() == "YES";
            return ldResult;
        }


        private static void ShowLoginErrorMessage(string message)
        {
            MessageBox.Show(Form.ActiveForm, message, "Login error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool ValidateConnection(CxRepositoryConnectionDefinition connectionDefinition)
        {
            bool ldResult = true;
            try
            {
                // Mono has no OLE DB: the repository is opened through its reader, over the
                // provider plug-ins, and must hold the applications table.
                CxAbstractRepositoryReader reader = CxAbstractRepositoryReader.Create(connectionDefinition.FullConnectionString);
                // The reader is disposed even when the query throws; only whether the command runs
                // matters, and no result is examined.
                try { reader.ExecCommand("select count(*) from Applications", null); } finally { reader.Dispose(); }
            }
            catch(Exception ex)
            {
                // Any failure, from creating the reader through the query, is reported through the
                // thread-exception handler and makes the result false.
                ldResult = false;
                Application.OnThreadException(ex);
            }
            return ldResult;
        }

        private bool ValidateCurrentConnection()
        {
            return ValidateConnection(CxRepositoryConnectionDefinitionList.Get(cbConnectionList.Text));
        }
        private void DoOKAction()
        {
            // The form is disabled during validation so that OK cannot be triggered again while a
            // slow connection attempt runs.
            Enabled = false;
            // Credentials are written into the definition before validation so the test uses what
            // the user typed; on failure they remain in the in-memory list, which is not saved.
            CxRepositoryConnectionDefinitionList.Get(cbConnectionList.Text).Username = edUserName.Text;
            CxRepositoryConnectionDefinitionList.Get(cbConnectionList.Text).Password = edPassword.Text;
            if (ValidateCurrentConnection())
            {
                CxRepositoryConnectionDefinitionList.Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            Enabled = true;
        }

        private void DoCancelAction()
        {
            // The list is told to cancel before closing, the counterpart of the Save on a
            // successful OK.
            CxRepositoryConnectionDefinitionList.Cancel();
            DialogResult = DialogResult.Cancel;
            Close();
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxLoginDialog));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lbConnection = new System.Windows.Forms.Label();
            this.edPassword = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.edUserName = new System.Windows.Forms.TextBox();
            this.lbUserName = new System.Windows.Forms.Label();
            this.cbConnectionList = new DevExpress.XtraEditors.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.cbConnectionList)).BeginInit();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(235, 120);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(155, 120);
            this.btOk.Name = "btOk";
            this.btOk.TabIndex = 5;
            this.btOk.Text = "OK";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(10, 70);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(300, 2);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(10, 110);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(300, 2);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            // 
            // lbConnection
            // 
            this.lbConnection.Location = new System.Drawing.Point(10, 80);
            this.lbConnection.Name = "lbConnection";
            this.lbConnection.Size = new System.Drawing.Size(75, 20);
            this.lbConnection.TabIndex = 3;
            this.lbConnection.Text = "Connection";
            this.lbConnection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // edPassword
            // 
            this.edPassword.Location = new System.Drawing.Point(90, 40);
            this.edPassword.Name = "edPassword";
            this.edPassword.PasswordChar = '*';
            this.edPassword.Size = new System.Drawing.Size(215, 20);
            this.edPassword.TabIndex = 0;
            this.edPassword.Text = "";
            this.edPassword.WordWrap = false;
            // 
            // lbPassword
            // 
            this.lbPassword.Location = new System.Drawing.Point(10, 40);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(75, 20);
            this.lbPassword.TabIndex = 1;
            this.lbPassword.Text = "Password";
            this.lbPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // edUserName
            // 
            this.edUserName.Location = new System.Drawing.Point(90, 8);
            this.edUserName.Name = "edUserName";
            this.edUserName.Size = new System.Drawing.Size(215, 20);
            this.edUserName.TabIndex = 7;
            this.edUserName.Text = "";
            // 
            // lbUserName
            // 
            this.lbUserName.Location = new System.Drawing.Point(10, 10);
            this.lbUserName.Name = "lbUserName";
            this.lbUserName.Size = new System.Drawing.Size(75, 20);
            this.lbUserName.TabIndex = 8;
            this.lbUserName.Text = "User Name";
            this.lbUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbConnectionList
            // 
            this.cbConnectionList.Location = new System.Drawing.Point(90, 80);
            this.cbConnectionList.Name = "cbConnectionList";
            this.cbConnectionList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cbConnectionList.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbConnectionList.Size = new System.Drawing.Size(215, 21);
            this.cbConnectionList.TabIndex = 2;
            this.cbConnectionList.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonClickEventHandler(this.cbConnectionList_ButtonClick);
            this.cbConnectionList.ValueChanged += new System.EventHandler(this.cbConnectionList_ValueChanged);
            // 
            // CxLoginDialog
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(314, 150);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cbConnectionList,
            this.edPassword,
            this.lbPassword,
            this.edUserName,
            this.lbUserName,
            this.lbConnection,
            this.groupBox2,
            this.groupBox1,
            this.btOk,
            this.btCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CxLoginDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Repository Login";
            this.Load += new System.EventHandler(this.CxLoginDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cbConnectionList)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void CxLoginDialog_Load(object sender, System.EventArgs e)
		{
			LoadConnections();
		}

		private void cbConnectionList_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonClickEventArgs e)
		{
			// Index 1 is the plain button added after the drop-down arrow in InitializeComponent;
			// clicks on the arrow at index 0 are ignored here.
			if (cbConnectionList.Properties.Buttons.IndexOf(e.Button) == 1)
			{
				CxConnectionManagerDialog connManagerDialog = new CxConnectionManagerDialog();
				try
				{
					if (connManagerDialog.ShowDialog() == DialogResult.OK)
					{
						LoadConnections();
						this.Refresh();
					}
				}
				finally
				{
					// Disposed in finally because a form shown with ShowDialog is not disposed
					// when it closes.
					connManagerDialog.Dispose();
				}
			}
		}

		private void btOk_Click(object sender, System.EventArgs e)
		{
			DoOKAction();
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			DoCancelAction();
		}

		private void cbConnectionList_ValueChanged(object sender, System.EventArgs e)
		{
			ShowCurrentConnection();
		}
	}
}
