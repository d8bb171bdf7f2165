/*
 * Writes messages to the console. Info and detail messages print the same formatted text, progress
 * prints three row counts, and errors are not printed but returned as an Exception holding that
 * text. BuildMessage does the formatting shared by the info, detail and error paths.
 */
using System;
using DalvoTra.Utils;
using System.Resources;


namespace DalvoTra.Data
{
	public class CxConsoleMessager : IxMessager
	{
		public void SendProgressMessage(CxWriterProgress progress)
		{
			string str = "Processed: "+ progress.FetchedRows.ToString()+"Passed: " + progress.BufferedRows.ToString()+ "Committed: "+ progress.CommitedRows.ToString();
			Console.WriteLine(str);
		}

		public void SendInfoMessage(string	mne,
			params string[]	parameters)
		{
			Console.WriteLine(BuildMessage(mne,parameters));
		}
		public void SendDetailMessage(string	mne,
			params string[]	parameters)
		{
			Console.WriteLine(BuildMessage(mne,parameters));
		}
		public Exception BuildErrorMessage	(string	mne,	params string[]	parameters)
		{
			string mess=BuildMessage(mne,parameters);
			return new System.Exception(mess);
		}
	
		/// <summary>
		/// Puts the mnemonic first, then each name/value pair; with an odd count the last parameter
		/// is dropped. Example: "E1" with {"file","a.txt","row","3"} gives "MNE=E1;
		/// \r\nfile=a.txt;row=3;".
		/// </summary>
		private string BuildMessage(string	mne,	params string[]	parameters)
		{
			string mess="";
			for(int i=0;i!=parameters.Length/2;i++)
			{
				mess+=parameters[2*i]+"="+parameters[2*i+1]+";";
			}
			mess = "MNE="+mne+"; \r\n"+mess;
			return mess;
		}

		public CxConsoleMessager()
		{}
	}
}
