/*
 * Base for inserters that buffer rows in a temporary file and hand that file to an external
 * loading utility, which subclasses run in RunUtility. The constructor reads the target schema,
 * finds where each affected column sits in it and resets the counters, but it does not open the
 * file; CreateStream does that and must run before rows are written. Commit and FinalCommit close
 * the file and run the utility only when rows are buffered. Commit then opens a fresh file, while
 * RollBack discards the file and removes the buffered rows from the processed count. WaitCommit
 * blocks on m_UtilEvent and rethrows any exception left in m_Exception.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using DalvoTra.Utils;

namespace DalvoTra.Data
{
	public abstract class CxAbstractExternalUtilityInserter : CxAbstractStorageModifier
	{
        /// <summary>
        /// Each delimiter is a control sequence followed by a marker, tab plus "~#" between fields
        /// and CR LF plus "@~#" between rows.
        /// </summary>
        protected const string TAB_DELIMITER = "\t~#";
		protected const string ROW_DELIMITER = "\r\n@~#";
		protected const int ERROR_FILE_NOT_FOUND	= 2;

		protected string m_Tab_Delimiter = null;
		protected string m_Row_Delimiter = null;

		protected string m_EmptyString = null;
		
		protected CxColumn[] m_AllColumns = null;
		protected object[] m_InsertedValues = null;
		/// <summary>
		/// m_InsertIndexes[i] is the position in m_AllColumns of affected column i, and
		/// m_InsertedValues is sized to the full schema, not to the affected columns.
		/// </summary>
		protected int[] m_InsertIndexes = null;
		protected IxMessager m_Messager;

		/// <summary>
		/// Created signalled, so WaitCommit returns at once while no utility run is pending.
		/// </summary>
		protected ManualResetEvent m_UtilEvent = null;
		protected Exception m_Exception = null;

		protected FileStream m_FileStream = null;
		protected StreamWriter m_Writer = null;
		protected string m_FileName = null;
		
		/// <summary>
		/// Rows written to the current temporary file since the last commit or rollback; zero makes
		/// Commit and FinalCommit skip RunUtility.
		/// </summary>
		protected int m_BufferedRows = 0;
		
		protected abstract void RunUtility();

		public CxAbstractExternalUtilityInserter( CxAbstractConnection connection, string storageName, ICollection columns) 
			: base( connection, storageName)
		{
            m_AllColumns = connection.GetSchema(storageName, null);
            m_InsertedValues = new object [m_AllColumns.Length];
			
			// m_AffectedColumns must be filled before GetInsertIndexes runs, because that method
			// reads it.
			m_AffectedColumns = new CxColumn[columns.Count];
			columns.CopyTo(m_AffectedColumns, 0);

			m_InsertIndexes = new int[columns.Count];
            m_CurrentRecord = new object[columns.Count];

			m_Messager = m_Connection.Messager;

			GetInsertIndexes();
			// Field initializers run before the constructor body, so m_EmptyChar already exists
			// here and this gives a one-character string holding '\0'.
			m_EmptyString = new string(m_EmptyChar);
			m_UtilEvent = new ManualResetEvent(true);
			m_BufferedRows = 0;
			m_ProcessedRows = 0;
		}

		/// <summary>
		/// Names are compared case-insensitively through ToUpper. With full schema ID, NAME, AGE
		/// and affected columns "name", "id", the indexes become [1, 0]. If a name matches twice,
		/// the last match wins; if it matches nothing, the index stays 0.
		/// </summary>
		private void GetInsertIndexes()
		{
			for (int i=0; i != m_AffectedColumns.Length; i++)
				for (int j=0; j != m_AllColumns.Length; j++)
					if (m_AllColumns[j].Name.ToUpper() == m_AffectedColumns[i].Name.ToUpper())
						m_InsertIndexes[i] = j;
		}

		protected void CreateStream()
		{
			// GetTempFileName creates an empty file on disk, and FileMode.Create truncates it; the
			// writer uses Encoding.Default and a 1,000,000-character buffer.
			m_FileName = Path.GetTempFileName();
			m_FileStream = new FileStream(m_FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			m_Writer = new StreamWriter( m_FileStream, Encoding.Default, 1000000);
		}

		protected void DeleteTemporaryFile( string dataFileName )
		{
			string	fileNameWithoutExt	= "";	// имя файла без его расширения, как правило полный путь к файлу без расширения.

			// для каждого из обертываемых утилит может быть свой набор расширений файла, которые нужно удалитиь
			// из директории.
			string [] exts = { ".in", ".out", ".log", ".bad", ".tmp", ".ctl" };

			// Each candidate name is CxUtils.GetFileNameWithoutExt of the data file plus one
			// extension from the list, and every delete failure is swallowed.
			fileNameWithoutExt = CxUtils.GetFileNameWithoutExt( dataFileName );
			for( int i = 0; i < exts.Length; i++ )
			{
				string fileNam = fileNameWithoutExt + exts[i];
				if( System.IO.File.Exists( fileNam ) )
				{
					try
					{
						System.IO.File.Delete( fileNam );	// если не удаленился, пусть будет.
					}
					catch( Exception )
					{
					}
				}
			}
		}
		
		/// <summary>
		/// The connection is closed before the file. Temporary files are deleted only when
		/// m_Exception is null, so after a failure they stay on disk.
		/// </summary>
		public override void Close()
		{
			m_Connection.Close();
			m_Writer.Close();
			m_FileStream.Close();
			if(m_Exception == null)
				DeleteTemporaryFile(m_FileName);
		}

		public override void WaitCommit()
		{
			m_UtilEvent.WaitOne();
			if(m_Exception != null)
				throw m_Exception;
		}
		/// <summary>
		/// The stored exception is rethrown whether the wait ended by signal or by timeout, and an
		/// expired timeout is not reported in any other way.
		/// </summary>
		public override void WaitCommit(int timeOut)
		{
			m_UtilEvent.WaitOne( timeOut, false);
			if(m_Exception != null)
				throw m_Exception;
		}
		/// <summary>
		/// Errors while closing or deleting the old file are ignored, but failing to open a new one
		/// throws WRITER_049. If 150 rows were processed and 50 were buffered, 100 remain counted
		/// as processed.
		/// </summary>
		public override void RollBack()
		{
			try
			{
				m_Writer.Close();
				m_FileStream.Close();
				DeleteTemporaryFile( m_FileName );
			} 
			catch( Exception )
			{
			}
			try
			{
				CreateStream();
			}
			catch(Exception ex)
			{
				throw m_Messager.BuildErrorMessage("WRITER_049", "ERROR_TEXT", ex.Message);
			}
			m_ProcessedRows = m_ProcessedRows - m_BufferedRows;
			m_BufferedRows = 0;
		}

		/// <summary>
		/// A stored failure is thrown before anything is closed. The writer is closed first so its
		/// buffer is flushed before the utility reads the file. Afterwards a new file takes further
		/// rows and every processed row counts as committed.
		/// </summary>
		public override void Commit( CxWriterProgress progress )
		{
			if (m_Exception != null)
				throw m_Exception;
			// close file
			try
			{
				m_Writer.Close();
				m_FileStream.Close();
			}
			catch(Exception ex)
			{
				throw m_Messager.BuildErrorMessage("WRITER_047", "ERROR_TEXT", ex.Message);
			}
			// run utility
			if(m_BufferedRows != 0)
			{
				try
				{
					RunUtility();
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}
			// open new file
			try
			{
				CreateStream();
			}
			catch(Exception ex)
			{
				throw m_Messager.BuildErrorMessage("WRITER_049", "ERROR_TEXT", ex.Message);
			}
			// reenit
			m_CommitedRows = m_ProcessedRows;
			m_BufferedRows = 0;
			if(progress != null)
				progress.CommitedRows = m_CommitedRows;
		}

		/// <summary>
		/// Unlike Commit, this opens no new file, waits for the utility run to finish, resets both
		/// counters to zero, and catches only IOException while closing.
		/// </summary>
		public override void FinalCommit( CxWriterProgress progress )
		{
			if(m_Exception != null)
				throw m_Exception;
			// close file
			try
			{
				m_Writer.Close();
				m_FileStream.Close();
			}
			catch(IOException ex)
			{
				throw m_Messager.BuildErrorMessage("WRITER_047", "ERROR_TEXT", ex.Message);
			}
			// run uaitlitiy
			if(m_BufferedRows != 0)
			{
				try
				{
					RunUtility();
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}
			// Blocks until m_UtilEvent is signalled and rethrows a failure recorded during the
			// run, so committed rows are counted only after a successful finish.
			WaitCommit();
			m_CommitedRows = m_ProcessedRows;
			if(progress != null)
				progress.CommitedRows = m_CommitedRows;
			m_BufferedRows = 0;
			m_ProcessedRows = 0;
		}

		protected char[] m_EmptyChar = new char[1];
		protected string m_NullValuesReplace = "";
	}
}
