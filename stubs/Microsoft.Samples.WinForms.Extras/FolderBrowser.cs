// Stand-in for the Windows Forms sample folder browser (Microsoft.Samples.WinForms.Extras.FolderBrowser).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.Samples.WinForms.Extras
{
	/// <summary>
	/// Folder picker handing on to the framework's FolderBrowserDialog. That dialog shows file
	/// system folders only, so the choices of what else to show are kept and need no more.
	/// </summary>
	public class FolderBrowser : Component
	{
		private FolderBrowserDialog m_Dialog = new FolderBrowserDialog();

		public bool OnlyFilesystem;
		public bool OnlySubfolders;
		public bool SelectComputer;
		public bool SelectFiles;
		public bool SelectPrinter;
		public bool ShowNetworkFolders;
		public bool ShowTextBox;

		/// <summary>
		/// The folder shown first and, after OK, the one chosen.
		/// </summary>
		public string DirectoryPath
		{
			get { return m_Dialog.SelectedPath; }
			set { m_Dialog.SelectedPath = value; }
		}

		/// <summary>
		/// The text shown above the folder tree.
		/// </summary>
		public string Description
		{
			get { return m_Dialog.Description; }
			set { m_Dialog.Description = value; }
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			return m_Dialog.ShowDialog(owner);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_Dialog.Dispose();
			base.Dispose(disposing);
		}
	}
}
