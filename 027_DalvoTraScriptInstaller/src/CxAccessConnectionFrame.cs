/*
 * A setup page where the user names an Access database file, either typed or picked with a browse
 * dialog. ValidatePage rejects an empty trimmed name and, when the page is not to create the
 * database, a file that doesn't exist. GetIsDatabaseShouldBeCreated also chooses between the save
 * and open dialogs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Page of an Access database file, bound to the variable AccessFileName.
	/// </summary>
	public class CxAccessConnectionFrame : PrileRexSetupFrame
	{
		#region "Visual Designer related code"

		public CxAccessConnectionFrame()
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
			this.lb_AccessFileName = new System.Windows.Forms.Label();
			this.edAccessFileName = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.pnControls.SuspendLayout();
			this.SuspendLayout();

			this.pnControls.Controls.Add(this.lb_AccessFileName);
			this.pnControls.Controls.Add(this.edAccessFileName);
			this.pnControls.Controls.Add(this.btBrowse);
			this.pnControls.Location = new System.Drawing.Point(15, 12);
			this.pnControls.Name = "pnControls";
			this.pnControls.Size = new System.Drawing.Size(470, 80);
			this.pnControls.TabIndex = 0;

			this.lb_AccessFileName.Location = new System.Drawing.Point(16, 16);
			this.lb_AccessFileName.Name = "lb_AccessFileName";
			this.lb_AccessFileName.Size = new System.Drawing.Size(420, 16);
			this.lb_AccessFileName.Text = "Database &file name";

			this.edAccessFileName.Location = new System.Drawing.Point(16, 36);
			this.edAccessFileName.Name = "edAccessFileName";
			this.edAccessFileName.Size = new System.Drawing.Size(395, 20);
			this.edAccessFileName.TabIndex = 1;

			this.btBrowse.Location = new System.Drawing.Point(416, 35);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(25, 22);
			this.btBrowse.TabIndex = 2;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);

			this.Controls.Add(this.pnControls);
			this.Name = "CxAccessConnectionFrame";
			this.Size = new System.Drawing.Size(506, 272);
			this.pnControls.ResumeLayout(false);
			this.pnControls.PerformLayout();
			this.ResumeLayout(false);
		}
		
		#region "Visual Designer controls"

		protected System.Windows.Forms.Panel pnControls;
		private System.Windows.Forms.Label lb_AccessFileName;
		private System.Windows.Forms.TextBox edAccessFileName;
		protected System.Windows.Forms.Button btBrowse;

		#endregion
	
		#endregion

		#region Overwritable methods

		/// <summary>
		/// Whether the setup makes the database file; otherwise the file must exist.
		/// </summary>
		protected virtual bool GetIsDatabaseShouldBeCreated()
		{
			// By default the file is to be created, so no existence check is made and browsing
			// uses the save dialog.
			return true;
		}

		/// <summary>
		/// Prepares the browse dialog: the file name typed so far and the Access file filter.
		/// </summary>
		protected virtual void DoBeforeShowFileDialog(FileDialog dlg)
		{
			// Derived pages can override this to change the filter or the starting name.
			dlg.FileName = FileName;
			dlg.Filter = "Access databases (*.mdb)|*.mdb|All files (*.*)|*.*";
		}

		#endregion

		#region Public methods

		public string FileName
		{
			// Surrounding spaces are trimmed, so a name of spaces only counts as empty.
			get { return CxUtils.TrimSpace(edAccessFileName.Text); }
		}

		public override void ValidatePage()
		{
			// The base checks run first, so their errors come before these.
			base.ValidatePage();
			if (CxUtils.IsEmpty(FileName))
			{
				throw new ExException("Database file name should be not empty.");
			}
			if (!GetIsDatabaseShouldBeCreated() && !File.Exists(FileName))
			{
				throw new ExException(String.Format("Database file '{0}' does not exist.", FileName));
			}
		}

		#endregion

		#region "Control event handlers"

		private void btBrowse_Click(object sender, EventArgs e)
		{
			// A file to be made is chosen with the save dialog, an existing one with the open dialog.
			using (FileDialog dlg = GetIsDatabaseShouldBeCreated() ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
			{
				DoBeforeShowFileDialog(dlg);
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Only a confirmed dialog replaces the typed name.
					edAccessFileName.Text = dlg.FileName;
				}
			}
		}
	
		#endregion
	}
}
