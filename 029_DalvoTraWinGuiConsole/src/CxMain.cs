using System;

using DalvoTra.Data;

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
			// The provider plug-ins are looked up in Connectivity beside DalvoTra.Data.dll, as by 002.
			CxConnectionImplDesc.ProvidersDirectory = CxConnectionImplDesc.ProvidersDirectory.Replace("DataGenerator\\", "");
			CxAbstractMainForm.Run(typeof(CxConsoleMainForm), args);
		}
	}
}
