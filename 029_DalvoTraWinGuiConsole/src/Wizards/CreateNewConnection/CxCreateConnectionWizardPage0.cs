/*
 * A wizard frame whose only content is a label with fixed text; it adds nothing beyond the
 * designer setup and disposing its components.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DalvoTra.WinGuiConsole.Wizards.CreateNewConnection
{
	/// <summary>
	/// First page of the connection wizard: says what the wizard does; Next opens the provider
	/// dialog.
	/// </summary>
	public class CxCreateConnectionWizardPage0 : CxAbstractWizardFrame
	{
		private System.Windows.Forms.Label lbWelcome;
		private System.ComponentModel.IContainer components = null;

		public CxCreateConnectionWizardPage0()
		{
			InitializeComponent();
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
			this.lbWelcome = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbWelcome
			// 
			this.lbWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbWelcome.Name = "lbWelcome";
			this.lbWelcome.Padding = new System.Windows.Forms.Padding(10);
			this.lbWelcome.TabIndex = 0;
			this.lbWelcome.Text = "This wizard creates a connection to a repository database.\r\n\r\n" +
				"Click Next to choose the data provider and enter the connection's settings, " +
				"then review them and give the connection a name.";
			// 
			// CxCreateConnectionWizardPage0
			// 
			this.Controls.Add(this.lbWelcome);
			this.Name = "CxCreateConnectionWizardPage0";
			this.Size = new System.Drawing.Size(466, 196);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
