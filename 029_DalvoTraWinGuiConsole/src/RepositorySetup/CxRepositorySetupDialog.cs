/*
 * Shows a wizard that builds a new repository connection from an existing one and returns it to
 * the caller. CreateRepository loads the Setup.xml resource into CxSetup and picks the dialog
 * class, preferring a subclass exported by a *.Gui.dll in any subfolder of the application folder.
 * It then hands the source connection and the taken names to InitDialog, shows the dialog modally,
 * and returns TargetConnection only if Success is true. Name checks treat names as equal when
 * CxUtils.ToUpper gives the same result. F1 help goes through a help controller that is given the
 * current frame.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.ScriptInstaller;

namespace DalvoTra.WinGuiConsole.RepositorySetup
{
	public class CxRepositorySetupDialog : PrileRexSetupDialog
	{
		/// <summary>
		/// Set by InitDialog. SourceConnectionString reads it and gives an empty string when it is
		/// null.
		/// </summary>
		protected CxRepositoryConnectionDefinition m_SourceConnection;
		
		protected CxRepositoryConnectionDefinition m_TargetConnection;
		
		/// <summary>
		/// After the dialog closes, CreateRepository returns TargetConnection only when this is
		/// true.
		/// </summary>
		protected bool m_Success;
		
		/// <summary>
		/// Names already in use. It may be null, and the name helpers then treat it as empty.
		/// </summary>
		protected ICollection m_UsedConnectionNames;
		
		protected IxHelpController m_HelpController = new CxHelpController();
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxRepositorySetupDialog()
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
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Panels
			//
			this.pnTop.SuspendLayout();
			this.pnImage.SuspendLayout();
			this.pnBottom.SuspendLayout();
			this.SuspendLayout();

			//
			// Top Panel
			//
			this.pnTop.Size = new System.Drawing.Size(506, 75);
			this.pnTop.Visible = true;

			//
			// Image Panel
			//
			this.pnImage.Location = new System.Drawing.Point(431, 0);
			this.pnImage.Visible = true;

			//
			// Title
			//
			this.pbImage.Visible = true;
			this.lbTitle.Visible = true;
			this.lbDescription.Visible = true;

			//
			// Main Panel
			//
			this.pnMain.Size = new System.Drawing.Size(506, 272);
			this.pnMain.Visible = true;

			//
			// Bottom Panel
			//
			this.pnBottom.Location = new System.Drawing.Point(0, 347);
			this.pnBottom.Size = new System.Drawing.Size(506, 40);
			this.pnBottom.Visible = true;

			//
			// Buttons
			//
			this.btCancel.Visible = true;
			this.btPrev.Visible = true;
			this.btNext.Visible = true;

			//
			// Bottom Line
			//
			this.gbBottom.Location = new System.Drawing.Point(0, 345);
			this.gbBottom.Size = new System.Drawing.Size(506, 2);
			this.gbBottom.Visible = true;

			//
			// Setup Dialog
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(506, 387);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.gbBottom, this.pnMain, this.pnBottom, this.pnTop});
			this.Name = "CxRepositorySetupDialog";
			this.Text = " Setup";
			this.HelpRequested += new HelpEventHandler(this.CxRepositorySetupDialog_HelpRequested);

			pnTop.ResumeLayout(false);
			pnImage.ResumeLayout(false);
			pnBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the subclass found in a GUI plug-in, or this dialog when there is none; returns null
		/// when the user does not finish with Success set. The dialog is disposed on every path,
		/// including when loading or showing throws.
		/// </summary>
		public static CxRepositoryConnectionDefinition CreateRepository(CxRepositoryConnectionDefinition sourceConnection, ICollection usedConnectionNames)
		{
			CxRepositorySetupDialog setupDialog = GetSetupDialog();
			if (setupDialog != null)
			{
				try
				{
					// Load the Setup.xml file
					XmlDocument doc = CxXmlUtils.LoadXmlFromResource(typeof(CxRepositorySetupDialog).Assembly, @"Setup.xml");
					// The setup definition is loaded before InitDialog and ShowDialog run.
					CxSetup.LoadFrom(doc);

					setupDialog.InitDialog(sourceConnection, usedConnectionNames);
					setupDialog.ShowDialog();
					if (setupDialog.Success)
						return setupDialog.TargetConnection;
				}
				finally
				{
					setupDialog.Dispose();
				}
			}
			return null;
		}

		protected static CxRepositorySetupDialog GetSetupDialog()
		{
			Type setupDialogType = GetSetupDialogType();
			// Uses the base class when no plug-in subclass is found, so the cast cannot fail on
			// the fallback.
			return (CxRepositorySetupDialog)CxUtils.CreateInstance(setupDialogType != null ? setupDialogType : typeof(CxRepositorySetupDialog));
		}

		public static Type GetSetupDialogType()
		{
			String appFolder = CxUtils.GetAppFolder();
			String[] appNames = Directory.GetDirectories(appFolder);
			// Loads every *.Gui.dll in each subfolder until one exports a match. The first match
			// found in enumeration order wins, and assemblies loaded before it stay loaded.
			foreach (String appName in appNames)
			{
				String fileName = Path.Combine(appFolder, appName);

				String[] assemblies = Directory.GetFiles(fileName, "*.Gui.dll");
				foreach (String assemblyName in assemblies)
				{
					String assemblyFile = Path.Combine(fileName, assemblyName);
					Assembly assembly = Assembly.LoadFrom(assemblyFile);
					if (assembly != null)
					{
						Type[] types = assembly.GetExportedTypes();
						foreach (Type type in types)
						{
							// IsSubclassOf is false for this class itself, so only derived types
							// are picked.
							if (type.IsSubclassOf(typeof(CxRepositorySetupDialog)))
							{
								return type;
							}
						}
					}
				}
			}
			return null;
		}

		public virtual void InitDialog(CxRepositoryConnectionDefinition sourceConnection, ICollection usedConnectionNames)
		{
			m_SourceConnection = sourceConnection;
			m_UsedConnectionNames = usedConnectionNames;
		}

		protected override bool GetIsPageVisible(CxPage page)
		{
			// The Progress page is hidden only for the Install action. Other pages, and other
			// actions, fall through to the base rule.
			if ((page != null) && (page.Name == "Progress") && (CxSetupEvents.SetupAction == NxSetupAction.Install))
			{
				return false;
			}
			return base.GetIsPageVisible (page);
		}

        public bool GetIsConnectionNameUnique(string name)
		{
            // Returns false as soon as one used name matches ignoring case. A null collection
            // means every name is unique.
            if (m_UsedConnectionNames != null)
                foreach (string s in m_UsedConnectionNames)
                    if (CxUtils.ToUpper(s) == CxUtils.ToUpper(name))
                        return false;
            return true;
		}

        public string GetUniqueConnectionName(string proposedName)
		{
            // The keys are upper-cased names, so lookups ignore case and duplicate used names
            // collapse into one key.
            Hashtable table = new Hashtable();
            if (m_UsedConnectionNames != null)
                foreach (string s in m_UsedConnectionNames)
                    table[CxUtils.ToUpper(s)] = true;

            // Example: with used names Repo and Repo 1 and the proposal repo, the key REPO exists,
            // so "repo 1" is tried. REPO 1 also exists, so IncrementStringSequence runs until the
            // upper-cased name is free. A name that is not taken is returned unchanged.
            if (table.ContainsKey(CxUtils.ToUpper(proposedName)))
            {
                // Name found. Give another name without using a dialog
                string name = proposedName + " 1";
                while (table.ContainsKey(CxUtils.ToUpper(name)))
                    name = CxUtils.IncrementStringSequence(name, 1, 0);
                return name;
            }
            return proposedName;
		}

        public virtual bool GetIsConnectionEnabled(NxConnectionType connectionType)
		{
            // Only ODBC, OLE DB and local connections are enabled here. Subclasses can override
            // this.
            return ((connectionType == NxConnectionType.ODBCConnection) ||
                (connectionType == NxConnectionType.OLEDBConnection) ||
                (connectionType == NxConnectionType.LocalConnection));
		}

		protected virtual CxHelpLocation GetHelpLocation()
		{
			// Passes this dialog and its current frame, so the help location follows the page on
			// show.
			return m_HelpController.GetHelpLocation(this, m_CurrentFrame, null, null);
		}
		
		protected virtual void ShowHelp()
		{
			CxHelpLocation helpLocation = GetHelpLocation();
			m_HelpController.ShowHelp(this, helpLocation);
		}

        #region Properties

        public CxRepositoryConnectionDefinition SourceConnection
        {
        	get { return m_SourceConnection; }
        	set { m_SourceConnection = value; }
        }

        public CxRepositoryConnectionDefinition TargetConnection
        {
        	get { return m_TargetConnection; }
        	set { m_TargetConnection = value; }
        }
        
        public bool Success
        {
            get { return m_Success; }
            set { m_Success = value; }
        }

        public string SourceConnectionString
        {
            get
            {
                // Gives an empty string rather than null when there is no source connection.
                if (SourceConnection == null) 
                    return "";
                else
                    return SourceConnection.FullConnectionString;
            }
        }
        #endregion

		private void CxRepositorySetupDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Marking the event handled keeps the request from going on to parent controls after
			// this dialog's own help is shown.
			hlpevent.Handled = true;
			ShowHelp();
		}

	}
}
