/*
 * Inserts rows into an MSSQL table through the MSSqlDirect CxBcpInserter over a direct connection
 * of its own, instead of through SQL statements or an external process. The constructor maps each
 * requested column onto its schema position and opens that connection. Each Process call converts
 * and hands over one record, and Commit flushes the rows and updates the committed count. Close
 * releases the inserter and then the connection, while WaitCommit and RollBack do nothing.
 */
using System;
using DalvoTra.MSSqlDirect;

namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSQLBulkStorageInserter.
	/// </summary>
	public class CxMSQLBulkStorageInserter : CxAbstractStorageModifier
	{
		private DalvoTra.MSSqlDirect.CxMSQLConnection m_DirectConnection;
		private CxBcpInserter m_BCPInserter;

		public CxMSQLBulkStorageInserter(CxAbstractConnection connection, string storageName, System.Collections.ICollection columns) : 
			base(connection, storageName)
		{
			// Schema columns of the target table; their order defines the positions that the bcp
			// column descriptors refer to.
			CxColumn[] fields = connection.GetSchema(storageName, null);

			m_AffectedColumns = new CxColumn[columns.Count];
			columns.CopyTo(m_AffectedColumns, 0);
			m_CurrentRecord = new object[columns.Count];
			
			//Build columns info for bcp inserter.
			DalvoTra.MSSqlDirect.CxColumn[] bCols = new DalvoTra.MSSqlDirect.CxColumn[columns.Count];
			for(int i = 0; i != m_AffectedColumns.Length; i++)
			{
				int colIndex = -1;
				for(int j = 0; j != fields.Length; j++)
				{
					// Names compare case-insensitively. Matched positions are passed 1-based, and
					// a column absent from the schema leaves colIndex at -1, so it is passed as 0.
					if(fields[j].Name.ToUpper() == m_AffectedColumns[i].Name.ToUpper())
					{
						colIndex = j;
						break;
					}
				}
				
				string baseNativeDataType = m_AffectedColumns[i].BaseNativeDataType.ToUpper();
				bCols[i] = new DalvoTra.MSSqlDirect.CxColumn(connection.Server.ToCShartType(m_AffectedColumns[i]), colIndex + 1, baseNativeDataType);
			}

			
			//Create connection for bcp operationas.
			m_DirectConnection = new DalvoTra.MSSqlDirect.CxMSQLConnection();
			// An empty DataSource falls back to "." as the direct connection's server.
			m_DirectConnection.Server = Utils.CxUtils.IsEmpty(connection.DataSource) == true ? "." : connection.DataSource;
			m_DirectConnection.User = connection.User;
			m_DirectConnection.Password = connection.Password;
			m_DirectConnection.Catalog = connection.InitialCatalog;

			try
			{
				m_DirectConnection.Open();					

				m_BCPInserter = new CxBcpInserter(storageName, m_DirectConnection, bCols, fields.Length);
			}
			catch(ExMSSqlDirectError error)
			{
				throw this.Connection.Messager.BuildErrorMessage("WRITER_042", "ERROR_TEXT", error.Message);
			}
		}

		public override void Close()
		{
			m_BCPInserter.Close();
			m_DirectConnection.Close();
		}

		public override void Process()
		{
			//Convert values to cshart-type.
			for(int i = 0; i < m_CurrentRecord.Length; i++)
			{
				CxColumn info = m_AffectedColumns[i];
				// Each value is converted with the column description at the same index, so
				// m_CurrentRecord must follow m_AffectedColumns order.
				m_BCPInserter.CurrectRecord[i] = Connection.Server.ToCSharpType(m_CurrentRecord[i], info);
			}

			try
			{
				m_BCPInserter.Process();
			}	
			catch(ExMSSqlDirectError error)
			{
				HandleStatementError(error);
			}

			m_ProcessedRows++;
		}

		public override void Commit(CxWriterProgress progress)
		{
			try
			{
				m_BCPInserter.Commit();
			}
			catch(ExMSSqlDirectError error)
			{
				throw this.Connection.Messager.BuildErrorMessage("WRITER_042", "ERROR_TEXT", error.Message);
			}

			// Every processed row counts as committed once CxBcpInserter.Commit returns without
			// error.
			m_CommitedRows = m_ProcessedRows;

			if(progress != null)
			{
				progress.CommitedRows = m_CommitedRows; 
			}
		}

		public override void WaitCommit()
		{
		}

		public override void WaitCommit(int timeOut)
		{
		}

		public override void RollBack()
		{
		}

		protected void HandleStatementError(Exception error)
		{
			// Builds one Name='value'; line per column, giving ID='5';\r\nNAME=NULL;\r\n when NAME
			// is null. It always ends by throwing WRITER_041 with that list and the original
			// message.
			string sParams = "";
			for(int i = 0; i < m_CurrentRecord.Length; i++)
			{
				sParams += AffectedColumns[i].Name + "=";
				if(m_CurrentRecord[i] == null)
				{
					sParams += "NULL;\r\n";
				}
				else
				{
					sParams += "'" + m_CurrentRecord[i].ToString() + "';\r\n";
				}
			}

			sParams = "\r\n" + sParams;
			throw this.Connection.Messager.BuildErrorMessage("WRITER_041", "PARAMETERS", sParams, "ERROR_TEXT", error.Message);
		}
	}
}
