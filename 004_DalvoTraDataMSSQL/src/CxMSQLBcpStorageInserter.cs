/*
 * Writes each record as a delimited text line into a temporary file, then loads that file into an
 * MSSQL table by starting bcp.exe. Process reorders the current record through m_InsertIndexes and
 * writes it with "\t~#" between fields and "\r\n@~#" after the row. RunUtility starts bcp with the
 * table, the connection's server and credentials, the delimiters and a log file. ExitBcp runs when
 * bcp exits: it reads the log, records any failure in m_Exception, deletes a file and sets
 * m_UtilEvent.
 */
using System;
using DalvoTra.Data;
using System.Diagnostics;
using DalvoTra.Utils;

namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSQLBcpStorageInserter.
	/// </summary>
	public class CxMSQLBcpStorageInserter : CxAbstractExternalUtilityInserter
	{
		/// <summary>
		/// "MMM" and "tt" are written with the invariant culture, and hh is a 12-hour value, so
		/// this format relies on the AM/PM marker.
		/// </summary>
		protected const string DATE_TIME_FORMAT = "dd-MMM-yy hh:mm:ss:ff tt";

		/// <summary>
		/// Replaced on each RunBcp call; its Exited event is wired to ExitBcp.
		/// </summary>
		protected Process m_BcpProcess;
		/// <summary>
		/// Direction word placed after the table name in the bcp arguments; it also becomes the
		/// extension of the -o log file.
		/// </summary>
		protected string m_Param = "in";

		public CxMSQLBcpStorageInserter(CxAbstractConnection connection, string storageName, System.Collections.ICollection columns) : 
			base(connection, storageName, columns)
		{
			try
			{
				CreateStream();
			}
			catch(Exception error)
			{
				throw m_Messager.BuildErrorMessage("WRITER_049", "ERROR_TEXT", error.Message);
			}
			
			// Field and row terminators passed to bcp as -t and -r, derived through CxUtils from
			// the same literals that Process writes.
			m_Tab_Delimiter = CxUtils.HandleMetaSymbols("\t~#");
			m_Row_Delimiter = CxUtils.HandleMetaSymbols(CxUtils.RemoveCarriage("\r\n@~#"));
		}

		#region Implemetation of virtual methods
		public override void Process()
		{
			//Place values into inserting sequence.
			for(int i = 0; i < m_CurrentRecord.Length; i++)
			{
				// m_InsertIndexes[i] gives the written position of the i-th incoming value, so
				// values are reordered into the column order of the file.
				m_InsertedValues[m_InsertIndexes[i]] = m_CurrentRecord[i];
			}

			try
			{
				for(int j = 0; j < m_InsertedValues.Length; j++)
				{
					// Checks run in this order: null, empty text, DateTime, bool, byte[], then any
					// other value through its default text. A zero-length byte[] writes no digits.
					if(m_InsertedValues[j] == null)
					{
						m_Writer.Write(m_NullValuesReplace);
					}
					else
					{
						string v = m_InsertedValues[j].ToString();
						if(v == "")
						{
							m_Writer.Write(m_EmptyString);
						}
						else
						{
							if(m_InsertedValues[j] is DateTime)
							{
								// For example, a time of 14:07:09.250 is written as "02:07:09:25
								// PM" after the date part, since ff keeps hundredths.
								m_Writer.Write(((DateTime)m_InsertedValues[j]).ToString(DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture));
							}
							else
							{
								if(m_InsertedValues[j] is bool)
								{
									// True becomes "1" and false "0", rather than the "True" or
									// "False" text that the default branch would write.
									m_Writer.Write(((bool)m_InsertedValues[j]) ? "1" : "0");
								}
								else
								{
									if(m_InsertedValues[j] is byte[])
									{
										for(int h = 0; h < ((byte[])m_InsertedValues[j]).Length; h++)
										{
											// Each byte is written as two hexadecimal digits,
											// so 0x0A 0xFF becomes "0AFF".
											m_Writer.Write(((byte[])m_InsertedValues[j])[h].ToString("X2"));
										}
									}
									else
									{
										m_Writer.Write(m_InsertedValues[j]);	
									}
								}
							}
						}
					}

					// The separator goes only between fields, so a row of three values has two
					// separators and then the row terminator.
					if(j < m_InsertedValues.Length - 1)
					{
						m_Writer.Write("\t~#");
					}
				}

				m_Writer.Write("\r\n@~#");
			}
			catch(Exception error)
			{
				throw m_Messager.BuildErrorMessage("WRITER_048", "ERROR_TEXT", error.Message);
			}

			// Both counters advance only after the whole row was written; a write failure throws
			// before reaching them.
			m_ProcessedRows++;
			m_BufferedRows++;
		}

		protected override void RunUtility()
		{
			RunBcp();
		}
		#endregion

		#region Bcp helpers
		private void RunBcp()
		{
			string sWith = @" -h""TABLOCK""";
			// The table is qualified with the catalog. The batch size is one more than
			// m_BufferedRows, so 500 buffered rows give "-b 501". The -o log path must stay last,
			// because ExitBcp cuts it out from "-o \"" up to the final character.
			string argument = 
				"\"" + EscapeArgument(m_Connection.InitialCatalog + "." + m_StorageName) + "\" " 
				+ m_Param + " \""+ m_FileName + "\" -S\"" + EscapeArgument(m_Connection.DataSource) 
				+ "\" -U\"" + EscapeArgument(m_Connection.User) + "\" -P\"" + EscapeArgument(m_Connection.Password) 
				+ "\" -C RAW -c " + sWith 
				+ " -b " + Convert.ToString(m_BufferedRows + 1)
				+ " -t \"" + m_Tab_Delimiter 
				+ "\" -r \"" + m_Row_Delimiter + "\"" 
				+ " -a 65535 -o \"" + CxUtils.GetFileNameWithoutExt(m_FileName) + "." + m_Param + "\"";


			ProcessStartInfo processInfo = new ProcessStartInfo("bcp.exe", argument);
			processInfo.UseShellExecute = false;
			processInfo.CreateNoWindow = true;

			m_BcpProcess = new Process();
			m_BcpProcess.EnableRaisingEvents = true;
			m_BcpProcess.StartInfo = processInfo;
			m_BcpProcess.Exited += new EventHandler(ExitBcp);
			
			//Wait to commit as may not run bcp utility
			//due to the competition for resources.
			WaitCommit();
			// m_UtilEvent is reset only after WaitCommit returns and is set again in ExitBcp's
			// finally block, so it stays unsignaled while this bcp run lasts.
			m_UtilEvent.Reset();
			try
			{
				m_BcpProcess.Start();	
			}
			catch(System.ComponentModel.Win32Exception e)
			{
				// Native error 2 is the Windows file-not-found code, so a missing bcp.exe is
				// reported as WRITER_051 and other start failures as WRITER_052.
				if(e.NativeErrorCode == 2)
				{
					throw this.m_Messager.BuildErrorMessage("WRITER_051", "ERROR_TEXT", e.Message);	
				}
				else
				{
					throw this.m_Messager.BuildErrorMessage("WRITER_052", "ERROR_TEXT", e.Message);
				}
			}
		}

		//Escapes a value placed between double quotes on the command line.
		private static string EscapeArgument(string value)
		{
			// Backslashes are counted and emitted only once the next character is known. Before a
			// quote they are doubled plus one, so a\"b becomes a\\\"b; elsewhere they are kept as
			// they are. Trailing ones are doubled so the closing quote stays a quote, so dir\
			// becomes dir\\. Null yields an empty string.
			if(value == null)
				return "";

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int slashes = 0;
			foreach(char ch in value)
			{
				if(ch == '\\')
				{
					slashes++;
					continue;
				}
				if(ch == '"')
					sb.Append('\\', slashes * 2 + 1);
				else
					sb.Append('\\', slashes);
				sb.Append(ch);
				slashes = 0;
			}
			sb.Append('\\', slashes * 2);
			return sb.ToString();
		}

		/// <summary>
		/// Runs from the process Exited event, so failures are stored in m_Exception instead of
		/// being thrown to the caller of RunBcp.
		/// </summary>
		private void ExitBcp(object sender, EventArgs e)
		{
			string sErrorSection = null;
			string fileName = "";

			try
			{
				//Try to open bcp log file
				Process prcs = (Process)sender;
				bool bSuccess = false;
				fileName = prcs.StartInfo.Arguments.ToString();
				int ii = fileName.IndexOf("-o \"");
				// Keeps everything after "-o \"" except the closing quote, so an argument ending
				// in -o "tmp\data.in" gives tmp\data.in.
				fileName = fileName.Substring(ii + 4, fileName.Length - ii - 4 - 1);
				
				System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				System.IO.StreamReader sr = new System.IO.StreamReader(fs);
				// The log is upper-cased so the search matches "error" in any case. Any occurrence
				// counts as failure, even when the exit code is zero.
				sErrorSection = sr.ReadToEnd().ToUpper();

				//Check if there some errors.
				if(sErrorSection.IndexOf("ERROR") == -1)
					bSuccess = true;

				sr.Close();
				fs.Close();

				//Check a running result
				if((!bSuccess) || (prcs.ExitCode != 0))
				{
					Console.WriteLine(fileName);
					this.m_Exception = this.m_Messager.BuildErrorMessage("WRITER_046", "ERROR_TEXT", sErrorSection);
				}
			}
			catch(Exception error)
			{
				// Failures while reading the log are reported as info; a non-zero exit code
				// still sets m_Exception.
				m_Messager.SendInfoMessage("WRITER_056", "ERROR_TEXT", error.Message);
				Process failed = sender as Process;
				if(failed != null && failed.ExitCode != 0)
				{
					this.m_Exception = this.m_Messager.BuildErrorMessage("WRITER_046", "ERROR_TEXT", error.Message);
				}
			}
			finally
			{
				//Delete temporary file.
				base.DeleteTemporaryFile(fileName);
				// Set on every path, including a failed log read, so m_UtilEvent does not stay
				// unsignaled after bcp exits.
				m_UtilEvent.Set();
			}
		}
		#endregion
	}
}
