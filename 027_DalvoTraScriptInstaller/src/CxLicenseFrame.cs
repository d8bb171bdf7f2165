/*
 * A license-agreement page for the setup wizard. On load it searches the executable's folder, and
 * then its subfolders depth-first, for a loadable assembly with an embedded resource whose name
 * ends with the license file name. The first match is loaded into the read-only rich text box as
 * RTF. "I Do Not Agree" starts checked, and Next is enabled only while "I Agree" is checked.
 * Clicks on either button ask the setup dialog to refresh its button state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	public class CxLicenseFrame : PrileRexSetupFrame
	{
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.RadioButton rbDoNotAgree;
		private System.Windows.Forms.RadioButton rbAgree;
		private System.Windows.Forms.RichTextBox edLicense;
		private Container components = null;

		public CxLicenseFrame()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.edLicense = new System.Windows.Forms.RichTextBox();
			this.lbl = new System.Windows.Forms.Label();
			this.rbDoNotAgree = new System.Windows.Forms.RadioButton();
			this.rbAgree = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// edLicense
			// 
			this.edLicense.Location = new System.Drawing.Point(30, 55);
			this.edLicense.Name = "edLicense";
			this.edLicense.ReadOnly = true;
			this.edLicense.Size = new System.Drawing.Size(450, 175);
			this.edLicense.TabIndex = 0;
			this.edLicense.Text = "";
			// 
			// lbl
			// 
			this.lbl.Location = new System.Drawing.Point(30, 15);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(450, 32);
			this.lbl.TabIndex = 1;
			this.lbl.Text = "Please take a moment to read the license agreement now. If you accept the terms b" +
				"elow, click \"I Agree\", then \"Next\". Otherwise click \"Cancel\".";
			// 
			// rbDoNotAgree
			// 
			this.rbDoNotAgree.Checked = true;
			this.rbDoNotAgree.Location = new System.Drawing.Point(30, 240);
			this.rbDoNotAgree.Name = "rbDoNotAgree";
			this.rbDoNotAgree.Size = new System.Drawing.Size(128, 16);
			this.rbDoNotAgree.TabIndex = 2;
			this.rbDoNotAgree.TabStop = true;
			this.rbDoNotAgree.Text = "I &Do Not Agree";
			this.rbDoNotAgree.Click += new System.EventHandler(this.rbAgree_Click);
			// 
			// rbAgree
			// 
			this.rbAgree.Location = new System.Drawing.Point(215, 240);
			this.rbAgree.Name = "rbAgree";
			this.rbAgree.Size = new System.Drawing.Size(120, 16);
			this.rbAgree.TabIndex = 3;
			this.rbAgree.Text = "I &Agree";
			this.rbAgree.Click += new System.EventHandler(this.rbAgree_Click);
			// 
			// CxLicenseFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.rbAgree,
																		  this.rbDoNotAgree,
																		  this.lbl,
																		  this.edLicense});
			this.Name = "CxLicenseFrame";
			this.Size = new System.Drawing.Size(504, 272);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void FrameLoad()
		{
			base.FrameLoad ();
			LoadLicense();
		}
		
		protected Stream GetLicenseFrom(Assembly assembly)
		{
			// The page attribute "LicenseFileName" overrides the default name. An empty or missing
			// value falls back to "License.rtf".
			string licenseFileName = Page.Attributes["LicenseFileName"];
			if (CxUtils.IsEmpty(licenseFileName))
				licenseFileName = "License.rtf";
			if (assembly != null)
			{
				string fileName;
				string[] fileNames = assembly.GetManifestResourceNames();
				for (int i = 0; i < fileNames.Length; ++i)
				{
					fileName = fileNames[i];
					// This is a suffix match, so a resource named "Setup.License.rtf" matches
					// "License.rtf". The first match in manifest order wins.
					if (fileName.EndsWith(licenseFileName))
						return assembly.GetManifestResourceStream(fileName);
				}
			}
			return null;
		}

		/// <summary>
		/// Any load failure gives null, so files that are not assemblies are skipped.
		/// GetLicenseFrom accepts null.
		/// </summary>
		private static Assembly LoadAssembly(string fileName)
		{
			try
			{
				return Assembly.LoadFrom(fileName);
			}
			catch
			{
			}
			return null;
		}

		protected bool LoadLicense()
		{
			return LoadLicense(Path.GetDirectoryName(Application.ExecutablePath));
		}

		/// <summary>
		/// Returns true as soon as one license loads. Returns false if no match is found anywhere
		/// under path, which leaves the box empty.
		/// </summary>
		protected bool LoadLicense(string path)
		{
			Stream licenseStream;
			Assembly assembly;
			string[] fileNames, directoryNames;
			string fileName;

			fileNames = Directory.GetFiles(path, "*.dll");
			for (int i = 0; i < fileNames.Length; ++i)
			{
				fileName = fileNames[i];
				assembly = LoadAssembly(fileName);
				licenseStream = GetLicenseFrom(assembly);
				if (licenseStream != null)
				{
					edLicense.LoadFile(licenseStream, RichTextBoxStreamType.RichText);
					return true;
				}
			}
			directoryNames = Directory.GetDirectories(path, "*.*");
			for (int i = 0; i < directoryNames.Length; ++i)
				if (LoadLicense(Path.Combine(path, directoryNames[i])))
					return true;
			return false;
		}

		/// <summary>
		/// Kept in step with the radio buttons by rbAgree_Click.
		/// </summary>
		public override bool GetIsNextButtonEnabled()
		{
			return rbAgree.Checked;
		}

		private void rbAgree_Click(object sender, System.EventArgs e)
		{
			SetupDialog.UpdateButtonState();
		}
	}
}
