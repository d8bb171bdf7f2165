/*
 * Implements the first repository setup page, where the user picks an action (connect, create or
 * copy) and a target database type. FrameLoad sets the radio buttons from the shared
 * CxSetupEvents.SetupAction and TargetDbType and from the CxSetup.Variables "Service" entry. It
 * then disables the choices that the hosting dialog reports as unavailable. ApplyChanges writes
 * the selection back to the same shared values, so a later FrameLoad shows what was applied. MS
 * SQL Server 2000 and 2005 share NxConnectionType.MsSql and differ only in the "Service" string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.ScriptInstaller;
using DalvoTra.WinGuiConsole;
using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole.RepositorySetup
{
    public class CxWelcomeFrame : PrileRexSetupFrame
    {

        private RadioButton rbCreate;
        private RadioButton rbMigrate;
        private RadioButton rbConnect;
        private GroupBox gbAction;
        private GroupBox gbDatabaseType;
        private RadioButton rbMsSql;
        private RadioButton rbAccess;
        private RadioButton rbMsSql2005;
        private RadioButton rbOracle;        
        
        private System.ComponentModel.Container components = null;

        public CxWelcomeFrame()
        {
            InitializeComponent();            
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbCreate = new System.Windows.Forms.RadioButton();
            this.rbMigrate = new System.Windows.Forms.RadioButton();
            this.rbConnect = new System.Windows.Forms.RadioButton();
            this.gbAction = new System.Windows.Forms.GroupBox();
            this.gbDatabaseType = new System.Windows.Forms.GroupBox();
            this.rbMsSql2005 = new System.Windows.Forms.RadioButton();
            this.rbAccess = new System.Windows.Forms.RadioButton();
            this.rbMsSql = new System.Windows.Forms.RadioButton();
            this.rbOracle = new System.Windows.Forms.RadioButton();
            this.gbAction.SuspendLayout();
            this.gbDatabaseType.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbCreate
            // 
            this.rbCreate.Location = new System.Drawing.Point(20, 55);
            this.rbCreate.Name = "rbCreate";
            this.rbCreate.Size = new System.Drawing.Size(270, 20);
            this.rbCreate.TabIndex = 1;
            this.rbCreate.Text = "Create New Empty Repository Database";
            // 
            // rbMigrate
            // 
            this.rbMigrate.Location = new System.Drawing.Point(20, 85);
            this.rbMigrate.Name = "rbMigrate";
            this.rbMigrate.Size = new System.Drawing.Size(270, 20);
            this.rbMigrate.TabIndex = 2;
            this.rbMigrate.Text = "Copy Selected Repository to the New Database";
            // 
            // rbConnect
            // 
            this.rbConnect.Checked = true;
            this.rbConnect.Location = new System.Drawing.Point(20, 25);
            this.rbConnect.Name = "rbConnect";
            this.rbConnect.Size = new System.Drawing.Size(270, 20);
            this.rbConnect.TabIndex = 0;
            this.rbConnect.TabStop = true;
            this.rbConnect.Text = "Connect to the Existing Repository Database";
            // 
            // gbAction
            // 
            this.gbAction.Controls.Add(this.rbConnect);
            this.gbAction.Controls.Add(this.rbCreate);
            this.gbAction.Controls.Add(this.rbMigrate);
            this.gbAction.Location = new System.Drawing.Point(15, 25);
            this.gbAction.Name = "gbAction";
            this.gbAction.Size = new System.Drawing.Size(475, 115);
            this.gbAction.TabIndex = 1;
            this.gbAction.TabStop = false;
            this.gbAction.Text = "Action";
            // 
            // gbDatabaseType
            // 
            this.gbDatabaseType.Controls.Add(this.rbOracle);
            this.gbDatabaseType.Controls.Add(this.rbMsSql2005);
            this.gbDatabaseType.Controls.Add(this.rbAccess);
            this.gbDatabaseType.Controls.Add(this.rbMsSql);
            this.gbDatabaseType.Location = new System.Drawing.Point(15, 155);
            this.gbDatabaseType.Name = "gbDatabaseType";
            this.gbDatabaseType.Size = new System.Drawing.Size(475, 101);
            this.gbDatabaseType.TabIndex = 2;
            this.gbDatabaseType.TabStop = false;
            this.gbDatabaseType.Text = "Repository Database Type";
            // 
            // rbMsSql2005
            // 
            this.rbMsSql2005.Location = new System.Drawing.Point(20, 43);
            this.rbMsSql2005.Name = "rbMsSql2005";
            this.rbMsSql2005.Size = new System.Drawing.Size(145, 20);
            this.rbMsSql2005.TabIndex = 2;
            this.rbMsSql2005.Text = "MS SQL Server 2005";
            // 
            // rbAccess
            // 
            this.rbAccess.Location = new System.Drawing.Point(20, 67);
            this.rbAccess.Name = "rbAccess";
            this.rbAccess.Size = new System.Drawing.Size(145, 17);
            this.rbAccess.TabIndex = 1;
            this.rbAccess.Text = "MS Access";
            // 
            // rbMsSql
            // 
            this.rbMsSql.Checked = true;
            this.rbMsSql.Location = new System.Drawing.Point(20, 22);
            this.rbMsSql.Name = "rbMsSql";
            this.rbMsSql.Size = new System.Drawing.Size(145, 20);
            this.rbMsSql.TabIndex = 0;
            this.rbMsSql.TabStop = true;
            this.rbMsSql.Text = "MS SQL Server 2000";
            // 
            // rbOracle
            // 
            this.rbOracle.Location = new System.Drawing.Point(171, 24);
            this.rbOracle.Name = "rbOracle";
            this.rbOracle.Size = new System.Drawing.Size(145, 17);
            this.rbOracle.TabIndex = 3;
            this.rbOracle.Text = "Oracle";
            // 
            // CxWelcomeFrame
            // 
            this.Controls.Add(this.gbDatabaseType);
            this.Controls.Add(this.gbAction);
            this.Name = "CxWelcomeFrame";
            this.Size = new System.Drawing.Size(506, 272);
            this.gbAction.ResumeLayout(false);
            this.gbDatabaseType.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void FrameLoad()
        {            
            base.FrameLoad();

            // Exactly one action button ends up checked when SetupAction holds one of these three
            // values.
            rbConnect.Checked = CxSetupEvents.SetupAction == NxSetupAction.Connect;            
            rbCreate.Checked = CxSetupEvents.SetupAction == NxSetupAction.Create;
            rbMigrate.Checked = CxSetupEvents.SetupAction == NxSetupAction.Migrate;
                        
            // "MS SQL Server 2005" is the text ApplyChanges stores for the 2005 button. Any other
            // Service value with an MsSql target, such as "MS SQL Server", checks the 2000 button
            // instead.
            bool isMsSql2005 = CxSetupEvents.TargetDbType == NxConnectionType.MsSql &&
                @"MS SQL Server 2005".Equals(CxSetup.Variables["Service"]);
            rbMsSql.Checked = CxSetupEvents.TargetDbType == NxConnectionType.MsSql && !isMsSql2005;
            rbMsSql2005.Checked = isMsSql2005;
            rbAccess.Checked = CxSetupEvents.TargetDbType == NxConnectionType.Access;
            rbOracle.Checked = CxSetupEvents.TargetDbType == NxConnectionType.Oracle;
            
            // This page requires its SetupDialog to be a CxRepositorySetupDialog; the cast throws
            // otherwise.
            CxRepositorySetupDialog d = (CxRepositorySetupDialog)SetupDialog;

            //Migrate radio button is disabled if source connection string is not setup            
            rbMigrate.Enabled = CxUtils.NotEmpty(d.SourceConnectionString);

            //Ensure that if one of the database types in not enabled then non-enabled type will not be checked
            if (!d.GetIsConnectionEnabled(NxConnectionType.MsSql))
            {
                // When MS SQL is unavailable, Access becomes the selection, replacing whatever
                // target type was stored.
                rbMsSql.Enabled = false;
                rbMsSql.Checked = false;

                rbAccess.Enabled = true;
                rbAccess.Checked = true;

                rbOracle.Enabled = true;                
            }

            if (!d.GetIsConnectionEnabled(NxConnectionType.Access))
            {
                // When Access is unavailable, MS SQL Server becomes the selection, overriding the
                // stored target type; 2005 stays chosen when it was.
                rbAccess.Enabled = false;
                rbAccess.Checked = false;

                rbMsSql.Enabled = true;
                if (isMsSql2005)
                    rbMsSql2005.Checked = true;
                else
                    rbMsSql.Checked = true;
                                
                rbOracle.Enabled = true;
            }

            //If Oracle is disabled, then disable the box and unset 'checked' if it was set
            if (!d.GetIsConnectionEnabled(NxConnectionType.Oracle))
            {
                // Oracle is checked last, so it is disabled here even if an earlier block enabled
                // it.
                rbOracle.Enabled = false;
                rbOracle.Checked = false;
            }            
        }

        public override void ApplyChanges()
        {
            // The base class applies its own changes first.
            base.ApplyChanges();

            // If no action button is checked, SetupAction keeps its earlier value.
            if (rbConnect.Checked) CxSetupEvents.SetupAction = NxSetupAction.Connect;
            else if (rbCreate.Checked) CxSetupEvents.SetupAction = NxSetupAction.Create;
            else if (rbMigrate.Checked) CxSetupEvents.SetupAction = NxSetupAction.Migrate;

            // Both SQL Server buttons map to the MsSql type, so only the Service string records
            // which one was picked.
            if ((rbMsSql.Checked) || (rbMsSql2005.Checked))
            {
                CxSetupEvents.TargetDbType = NxConnectionType.MsSql;
                CxSetup.Variables["Technology"] = @"Native";
                CxSetup.Variables["Service"] = (rbMsSql2005.Checked ? @"MS SQL Server 2005" : @"MS SQL Server");
            }
            else if (rbAccess.Checked)
            {
                // Technology and Service are not changed for Access, so the values written by an
                // earlier MS SQL or Oracle choice stay in CxSetup.Variables.
                CxSetupEvents.TargetDbType = NxConnectionType.Access;                
            }
            else if (rbOracle.Checked)
            {
                // If no type button is checked, none of these branches runs and TargetDbType keeps
                // its earlier value.
                CxSetupEvents.TargetDbType = NxConnectionType.Oracle;
                CxSetup.Variables["Technology"] = @"Native";
                CxSetup.Variables["Service"] = @"ORACLE9";
            }
        }
	}
}
