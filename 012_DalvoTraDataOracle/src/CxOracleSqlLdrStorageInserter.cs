/*
 * Loads rows into an Oracle table by writing them to a delimited text file and running the
 * SQL*Loader executable over it. The constructor rejects BFILE, ROWID and UROWID columns, warns
 * about interval columns, and opens the data stream and a first control file. Process appends one
 * record per call. RunUtility rewrites the control file, calls base.WaitCommit and starts
 * SQLLDR.EXE, passing the password on standard input. ExitSqlldr runs when the process exits,
 * turns its exit code into m_Exception and always sets m_UtilEvent.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data.Oracle
{
	/// <summary>
	/// Oracle implementation of CxAbstractExternalUtilityInserter using SqlLoader utility
	/// </summary>
	public class CxOracleSqlLdrStorageInserter:CxAbstractExternalUtilityInserter
	{
		/// <summary>
		/// FormatDate applies these formats with the invariant culture. "hh" with "tt" gives a
		/// 12-hour clock, so 14:07:09.5 on 5 March 2024 becomes "05-Mar-24 02:07:09.50 PM".
		/// </summary>
		protected const string  DATE_TIME_FORMAT = "dd-MMM-yy hh:mm:ss.ff tt";
		protected const string  DATE_FORMAT = "dd-MMM-yy";
		protected const string	INTERVAL_YEAR_FORMAT = "yy-MM";
		protected const string  INTERVAL_DAY_FORMAT = "dd HH:mm:ss";

		protected Process m_SqlLdrProcess;
		protected string m_ControlFileName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="connection">CxOracleConnection</param>
		/// <param name="storageName">Table name</param>
		/// <param name="columns">ICollection of columns wich need to be inserted</param>
		public CxOracleSqlLdrStorageInserter(CxAbstractConnection connection, string storageName, 
			ICollection columns)
			:base(connection, storageName, columns)
		{
			// All columns are checked, not only the affected ones, because the control file and
			// every written line cover all of them.
			foreach(CxColumn column in m_AllColumns)
			{
				if(column.BaseNativeDataType.ToUpper() == "BFILE" 
					|| column.BaseNativeDataType.ToUpper() == "ROWID"
					|| column.BaseNativeDataType.ToUpper() == "UROWID" )
					throw m_Messager.BuildErrorMessage("WRITER_058",
						new string[]{"COLUMN_NAME",column.Name,"COLUMN_TYPE",
										column.BaseNativeDataType});
			}

			// Interval columns are only reported with a detail message, and construction goes on.
			foreach (CxColumn column in m_AffectedColumns)
			{
				if(column.BaseNativeDataType.ToUpper() == "INTERVAL DAY"
					|| column.BaseNativeDataType.ToUpper() == "INTERVAL YEAR")
					
					m_Messager.SendDetailMessage("WRITER_059",
						new string[]{"COLUMN_NAME",column.Name,"COLUMN_TYPE",
										column.BaseNativeDataType});						
			}

			try
			{
				CreateStream();
				CreateControlFile();
			}
			catch (Exception e)
			{
				throw m_Messager.BuildErrorMessage("WRITER_049",
					new string[]{"ERROR_TEXT",e.Message});
			}
			// These meta-symbol forms are what the control file written by RunUtility embeds;
			// Process writes the literal strings "\t~#" and "\r\n@~#" itself.
			m_Tab_Delimiter = CxUtils.HandleMetaSymbols("\t~#");
			m_Row_Delimiter = CxUtils.HandleMetaSymbols("\r\n@~#");
		}			

		/// <summary>
		/// Appends CurrentRecord values to temporary file
		/// </summary>
		public override void Process()
		{

			// Record values are placed into m_InsertedValues through m_InsertIndexes, so each line
			// follows the full column order. Any position not named there keeps whatever value it
			// already held.
			for(int i=0; i<((Object[])m_CurrentRecord).Length; i++ )
			{
				((Object[])m_InsertedValues)[m_InsertIndexes[i]]=((Object[])m_CurrentRecord)[i];
			}
			try
			{
				for (int i = 0; i < ((Object[])m_InsertedValues).Length; i++)
				{
					// The empty-text test runs before the type tests, so any value whose ToString
					// is empty is written as m_EmptyString, whatever its type.
					if(((Object[])m_InsertedValues)[i] == null)
					{
						m_Writer.Write(m_NullValuesReplace);
					}
					else 
					{
						String s = ((Object[])m_InsertedValues)[i].ToString();
						if( s == "")
							m_Writer.Write(m_EmptyString);
						else if(((Object[])m_InsertedValues)[i] is DateTime)
						{
							m_Writer.Write(FormatDate(i));
						}
						else if(((Object[])m_InsertedValues)[i] is Boolean)
						{	
							m_Writer.Write((bool)((Object[])m_InsertedValues)[i]?"Y":"N");
						}
						else if(((Object[])m_InsertedValues)[i] is Byte[])
						{
							// Each byte is written as two hex digits with no separator, so the
							// bytes {1, 20} become "0114".
							for(int j = 0; j < ((Byte[])((Object[])m_InsertedValues)[i]).Length; j++ )
							{
								m_Writer.Write((((Byte[])((Object[])m_InsertedValues)[i])[j]).ToString("X2"));
							}
						}
						else 
							m_Writer.Write(((Object[])m_InsertedValues)[i]);
					}
					// The separator goes only between fields, so three columns give two separators
					// per line, and each line then ends with the row terminator.
					if (i != ((Object[])m_InsertedValues).Length-1)
						m_Writer.Write("\t~#");
				}
				m_Writer.Write("\r\n@~#");
			}
			catch (Exception e)
			{
				throw m_Messager.BuildErrorMessage("WRITER_048",
					new string[]{"ERROR_TEXT",e.Message});
			}		
			// The counters advance only after the whole line has been written without error.
			m_ProcessedRows++;
			m_BufferedRows++;
		}

		protected override void RunUtility()
		{
			try
			{
				CreateControlFile();
			}
			catch (Exception e)
			{
				throw m_Messager.BuildErrorMessage("WRITER_057",new string[]{"ERROR_TEXT",e.Message});		
			}
			RunSqlldr();
		}

		private void CreateControlFile()
		{
			// The control file sits beside the data file, with its extension replaced by ".ctl".
			// In the options, ERRORS=0 allows no rejected rows, APPEND keeps the table's existing
			// rows, and TRAILING NULLCOLS loads missing trailing fields as null.
			m_ControlFileName = CxUtils.GetFileNameWithoutExt(m_FileName) + ".ctl";
			StringBuilder	controlFileString = new StringBuilder();
 			controlFileString.Append("OPTIONS (SKIP=0, DIRECT=TRUE, ERRORS=0) \n");
			controlFileString.Append("LOAD DATA \n");
			controlFileString.Append("INFILE '"+m_FileName + "' \"str '" + m_Row_Delimiter + "'\" ");
			controlFileString.Append("INTO TABLE " + m_StorageName + " APPEND \n");
			controlFileString.Append("FIELDS TERMINATED BY '"+m_Tab_Delimiter+"' TRAILING NULLCOLS \n");
			controlFileString.Append("( \n");
			for(int i=0; i< m_AllColumns.Length; i++)
			{
				controlFileString.Append(m_AllColumns[i].Name+ " ,\n");
			}

			// Each column adds "name ,\n", and removing the last two characters drops the final
			// comma and newline. Columns A and B therefore give "( \nA ,\nB )\n".
			controlFileString.Remove(controlFileString.Length-2,2);
			controlFileString.Append(")\n");
			
			FileStream file = new FileStream(m_ControlFileName, FileMode.Create,FileAccess.Write );
			StreamWriter sw = new StreamWriter(file);
			sw.Write(controlFileString);
			sw.Close();
			file.Close();
		}

		private void RunSqlldr()
		{
			// ExitSqlldr reads the bad file name back out of this string by searching for BAD='
			// and the next quote. Keep that quoting as it is. USERID names no password, so
			// SQL*Loader asks for it, and it is written to the loader's input after Start.
			String Ageument = "USERID= " + m_Connection.User + "@"
				+ m_Connection.DataSource 
				+ " CONTROL='" + m_ControlFileName + "' " + "PARALLEL=FALSE " + "BAD='" 
				+ CxUtils.GetFileNameWithoutExt(m_FileName)
				+ ".bad' LOG='" + CxUtils.GetFileNameWithoutExt(m_FileName) + ".log'";

			ProcessStartInfo startInfo = new ProcessStartInfo("SQLLDR.EXE", Ageument);
			// UseShellExecute must be false for standard input to be redirected, and
			// EnableRaisingEvents must be true for the Exited handler to run.
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardInput = true;

			m_SqlLdrProcess = new Process();
			m_SqlLdrProcess.EnableRaisingEvents = true;
			m_SqlLdrProcess.StartInfo = startInfo;
			m_SqlLdrProcess.Exited += new EventHandler(ExitSqlldr);

			// The event is reset before the process starts, so the Set in ExitSqlldr marks the end
			// of this run and not of an earlier one.
			base.WaitCommit();
			m_UtilEvent.Reset();

			try
			{
				m_SqlLdrProcess.Start();
				m_SqlLdrProcess.StandardInput.WriteLine(m_Connection.Password);
				m_SqlLdrProcess.StandardInput.Close();
			}
				// File not found
			catch(System.ComponentModel.Win32Exception e)
			{
				if(e.NativeErrorCode == 2)
				{
					throw m_Messager.BuildErrorMessage("WRITER_051",
						new string[]{"ERROR_TEXT",e.Message});
				}
				else
					throw m_Messager.BuildErrorMessage("WRITER_052",
						new string[]{"ERROR_TEXT",e.Message});
					
			}
		}

		private void ExitSqlldr(object sender, EventArgs e)
		{
			try
			{
				Process myProcess = (Process)sender;
				String badFile = myProcess.StartInfo.Arguments.ToString();
				// The offset 5 is the length of "BAD='", and the name runs up to the next quote,
				// so "BAD='x.bad' LOG=..." yields "x.bad".
				int startpos = badFile.IndexOf("BAD='");
				int endpos = badFile.IndexOf("'", startpos + 5);
				badFile = badFile.Substring(startpos + 5, endpos - startpos - 5);
				int status = myProcess.ExitCode;
				// Exit code 0 deletes the bad file, and codes 2, 3 and 4 set m_Exception with the
				// bad file's name. Any other code leaves m_Exception as it was.
				switch(status)
				{
					case 0 :
						DeleteTemporaryFile(badFile);
						break;
					case 2 :
						m_Exception = m_Messager.BuildErrorMessage("WRITER_053",
							new string[]{"ERROR_TEXT",badFile});
						break;
					case 3 :
						m_Exception = m_Messager.BuildErrorMessage("WRITER_054",
							new string[]{"ERROR_TEXT",badFile});
						break;
					case 4 :
						m_Exception = m_Messager.BuildErrorMessage("WRITER_055",
							new string[]{"ERROR_TEXT",badFile});
						break;
				}
			}
			catch(Exception excp)
			{
				// An error inside this handler is only reported as information, and the finally
				// block still sets m_UtilEvent.
				m_Messager.SendInfoMessage("WRITER_056",
					new string[]{"ERROR_TEXT",excp.Message});
			}
			finally
			{
				m_UtilEvent.Set();
			}
		}

		/// <summary>
		/// The native type name is compared case-insensitively, and i indexes both m_AllColumns and
		/// m_InsertedValues. Interval values come from a DateTime, so INTERVAL_YEAR_FORMAT turns
		/// June 2003 into "03-06".
		/// </summary>
		private string FormatDate(int i)
		{
			// DATE and the interval types use their own formats; other DateTime values use
			// DATE_TIME_FORMAT. Month names come from the invariant culture, so DATE_FORMAT gives
			// "05-Mar-24".
			switch (m_AllColumns[i].BaseNativeDataType.ToUpper())
			{
				case "DATE" :
				{
					DateTime tmpDt = (DateTime)((Object[])m_InsertedValues)[i];
					return tmpDt.ToString(DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
				}
				case "INTERVAL YEAR" :
				{
					DateTime tmpDt = (DateTime)((Object[])m_InsertedValues)[i];
					return tmpDt.ToString(INTERVAL_YEAR_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
				}
				case "INTERVAL DAY" :
				{
					DateTime tmpDt = (DateTime)((Object[])m_InsertedValues)[i];
					return tmpDt.ToString(INTERVAL_DAY_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return  ((DateTime)((Object[])m_InsertedValues)[i]).ToString(DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
		}

	}
}
