using System;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Entry point of the console: runs the main form, which connects to the repository first.
	/// </summary>
	public class CxMain
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			CxAbstractMainForm.Run(typeof(CxConsoleMainForm), args);
		}
	}
}
