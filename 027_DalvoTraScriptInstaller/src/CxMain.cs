using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Runs the setup described by Setup.xml in the program's folder; the command line's
	/// name=value arguments override its variables.
	/// </summary>
	public class CxMain
	{
		public const string SETUP_FILE_NAME = "Setup.xml";

		[STAThread]
		static void Main(string[] args)
		{
			Application.ThreadException += new ThreadExceptionEventHandler(new CxExceptionHandler().OnThreadException);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(CxUtils.GetAppFolder(), SETUP_FILE_NAME));
			CxSetup.LoadFrom(doc);
			CxSetup.ParseCmdLine(args);
			// The setup may name its own dialog class; the standard wizard otherwise.
			Form dialog = CxSetup.SetupDialogClass.NotEmpty()
				? (Form)CxUtils.CreateInstance("", CxUtils.GetAssemblyAbsoluteName(CxSetup.SetupDialogAssembly), CxSetup.SetupDialogClass)
				: new PrileRexSetupDialog();
			Application.Run(dialog);
		}
	}
}
