/*
 * SQL Server connection page for repository setup. For every setup action other than Connect, it
 * asks for the database to be created and rejects a database that already holds the repository.
 */
using System.ComponentModel;
using DalvoTra.Utils;
using DalvoTra.ScriptInstaller;

namespace DalvoTra.WinGuiConsole.RepositorySetup
{
	public class CxRpSqlConnectionFrame : DalvoTra.ScriptInstaller.CxSqlServerConnectionFrame
	{
		private System.ComponentModel.IContainer components = null;

		public CxRpSqlConnectionFrame() : base()
		{
			InitializeComponent();
		}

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

        protected override bool GetIsDatabaseShouldBeCreated()
        {
            // False only for Connect, where an existing database is used as it is.
            return CxSetupEvents.SetupAction != NxSetupAction.Connect;
        }

        public override void ValidatePage()
        {
            // The base validation runs first. The repository check then runs only for non-Connect
            // actions, using the OLE DB connection string built with argument true, and throws
            // ExException when it finds an installed repository.
            base.ValidatePage();
            if (CxSetupEvents.SetupAction != NxSetupAction.Connect)
            {
                if (CxSetupEvents.GetIsRepositoryInstalled (GetOleDbConnectionString (true)))
                {
                    throw new ExException ("Repository is already installed.\r\n" +
                        "Please select another database, or enter the name for a new database to create.");
                }
            }
        }

		#region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnControls
            // 
            this.pnControls.Location = new System.Drawing.Point(15, 12);
            // 
            // CxRpSqlConnectionFrame
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pnControls});
            this.Name = "CxRpSqlConnectionFrame";
            this.pnControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
