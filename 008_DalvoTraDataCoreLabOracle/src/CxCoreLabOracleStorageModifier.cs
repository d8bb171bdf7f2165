/*
 * Shared insert and update logic over one prepared command and one transaction. In row mode each
 * call defers to the base modifier, which binds through the connection's SetParameterValues. In
 * bulk mode Process only appends each row's converted values to per-column lists. FinalCommit then
 * sends those lists through ExecuteArray in chunks and commits. Commit does the same but also
 * opens a new transaction for the rows that follow.
 */
using System;

using System.Data;
using CoreLab.Oracle;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.Servers;

namespace DalvoTra.Data.CoreLabOracle
{
	public abstract class CxCoreLabOracleStorageModifier : CxAbstractNetStorageModifier
	{
		/// <summary>
		/// Largest number of rows sent in one ExecuteArray call; 70000 buffered rows are sent as
		/// 30000, 30000 and 10000.
		/// </summary>
		private const int MAX_BULK_SIZE = 30000;

		/// <summary>
		/// One list per affected column, holding that column's value for every buffered row; list i
		/// lines up with the command's i-th parameter.
		/// </summary>
		protected ArrayList[]                       m_ParameterValues;

		public CxCoreLabOracleStorageModifier( CxAbstractNetConnection connection, string storageName):base(connection, storageName)
		{
		}


		/// <summary>
		/// Sets the modified values to <see cref="Command"/>.
		/// </summary>
		protected override void SetParameterValues()
		{
			if(!((CxCoreLabOracleConnection)NetConnection).IsBulk)
			{
				CxCoreLabOracleConnection cxConnection = (CxCoreLabOracleConnection)Connection;

				cxConnection.SetParameterValues(Command, (object[])CurrentRecord, m_AffectedColumns);
			}
			else
			{
				// The first bulk call creates the typed parameters and also buffers that first
				// row; later calls only append values.
				if(Command.Parameters.Count == 0) 
				{
					Command.Parameters.Clear();
					for(int currentParameter = 0; currentParameter < ((object[])CurrentRecord).Length; 
						                                          currentParameter++)
					{
						CxColumn column = m_AffectedColumns[currentParameter];
						OracleParameter parameter = (OracleParameter)Command.CreateParameter();

						if(!CxCoreLabOracleConnection.SetParameterType(parameter, column))
						{
							parameter.DbType = NetConnection.Server.ToDbType(column);
						}
						parameter.Direction = ParameterDirection.Input;
						parameter.ParameterName = currentParameter.ToString();

						// A length of -1 leaves the parameter size unset.
						if(column.Length != -1)
						{
							parameter.Size = column.Length;
						}

						object val = NetConnection.Server.ToCSharpType(((object[])m_CurrentRecord)[currentParameter], column);
						if(column.BaseNativeDataType.ToUpper() == "INTERVAL YEAR" )
						{
							// In bulk mode a null or empty INTERVAL YEAR value becomes DBNull; any
							// other value is divided by 100, as in row mode.
							val = (val == null || val.ToString() == "") ? (object)DBNull.Value : decimal.Parse(val.ToString()) / 100;
						}

						m_ParameterValues[currentParameter].Add( val );
						Command.Parameters.Add(parameter);
					}
				}
				else
				{
					for(int currentParameter = 0; currentParameter < ((object[])m_CurrentRecord).Length; 
						                                          currentParameter++)
					{
						object val = NetConnection.Server.ToCSharpType(((object[])m_CurrentRecord)[currentParameter], m_AffectedColumns[currentParameter]);
						if(m_AffectedColumns[currentParameter].BaseNativeDataType.ToUpper() == "INTERVAL YEAR" )
						{
							val = (val == null || val.ToString() == "") ? (object)DBNull.Value : decimal.Parse(val.ToString()) / 100;
						}

						m_ParameterValues[currentParameter].Add( val );
					}
				}
			}
		}

		public override void Process()
		{
			if(!((CxCoreLabOracleConnection)NetConnection).IsBulk)
			{
				base.Process ();
			}
			else
			{
				// No statement runs here; the row is only buffered and counted, and it reaches the
				// database at the next flush.
				SetParameterValues ();
				m_ProcessedRows++;
			}
		}

		public override void Commit(CxWriterProgress progress)
		{
			if(!((CxCoreLabOracleConnection)NetConnection).IsBulk)
			{
				base.Commit (progress);
			}
			else
			{
				FinalCommit(progress);

				// The flush and commit end the old transaction, so a new one is created and
				// attached to the command before more rows are buffered.
				Transaction = NetConnection.CreateTransaction();
				Command.Transaction = (OracleTransaction)Transaction;
			}
		}

		public override void FinalCommit(CxWriterProgress progress)
		{
			if(!((CxCoreLabOracleConnection)NetConnection).IsBulk)
			{
				base.FinalCommit (progress);
			}
			else
			{
				// All buffered rows are sent before the commit, and m_CommitedRows is then set to
				// the processed count.
				FlushBuffer();
				try
				{
					if(Transaction != null && Transaction.Connection != null)
					{
						Transaction.Commit();
					}
				}
				finally
				{
					Transaction = null;
				}
				m_CommitedRows = m_ProcessedRows;
				if(progress != null)
				{
					progress.CommitedRows = m_CommitedRows;
				}
			}
		}

		/// <summary>
		/// Commits any open transaction, then creates a new transaction, binds a new command to it
		/// and prepares the statement. Subclass constructors call this last, after the columns and
		/// buffers exist.
		/// </summary>
		protected override void PrepareCommand(string statement)
		{
			if(Transaction != null && Transaction.Connection != null)
			{
				Transaction.Commit();
			}

			OracleTransaction ora_transaction = (OracleTransaction)NetConnection.CreateTransaction();	

			Command = (OracleCommand)NetConnection.GetConnection().CreateCommand();
			Command.CommandText = statement;
			Transaction = ora_transaction;
			Command.Transaction = (OracleTransaction)Transaction;
			Command.Prepare();
		}

		private void FlushBuffer()
		{
			// Every list receives one value per row, so the first list gives the row count; at
			// least one affected column is required.
			int rowCount = m_ParameterValues[0].Count;
			try
			{
				int currentPos = 0;
				while(currentPos < rowCount)
				{
					int remainCount = (rowCount - currentPos)> MAX_BULK_SIZE ? MAX_BULK_SIZE: (rowCount - currentPos);
					int i = 0;

					foreach(OracleParameter param in Command.Parameters)
					{
						// Parameters are matched to buffers by position, because they were added
						// in column order.
						CopyData(param, m_ParameterValues[i], currentPos, remainCount);
						i++;
					}
					((OracleCommand)Command).ExecuteArray(remainCount);
					currentPos += remainCount;
				}
			}
			catch(Exception e)
			{
				// When the driver's exception has an empty message, the inner exception is
				// reported instead.
				if(e.Message == "" && e.InnerException!= null)
				{
					HandleStatementError(e.InnerException);
				}
				else
				{
					HandleStatementError(e);
				}
			}
			// The buffers are emptied so that the rows just sent are not sent again.
			for(int i = 0; i < m_ParameterValues.Length; i++)
			{
				m_ParameterValues[i].Clear();
			}
		}

		/// <summary>
		/// Returns a slice of a list as a new array; ToArray copies the whole list before the slice
		/// is taken.
		/// </summary>
		private object[] GetArray(ArrayList array, int startIndex, int length)
		{
			object[] retArray = new object[length];
			Array.Copy(array.ToArray(), startIndex, retArray, 0, length);
			return retArray;
		}

		private void CopyData(OracleParameter parameter, ArrayList array, int startIndex, int length)
		{
			// ArrayLength is the chunk length, cut short when fewer values remain after
			// startIndex.
			parameter.ArrayLength = ((array.Count >= (startIndex + length))? length: (array.Count - startIndex));

			for(int i = 0; i < parameter.ArrayLength; i++)
			{
				parameter[i] = array[i + startIndex];
			}
		}

		/// <summary>
		/// Must run before the first bulk SetParameterValues call, with one list per affected
		/// column.
		/// </summary>
		protected virtual void InitializeParameterValues(int length)
		{
			m_ParameterValues = new ArrayList[length];
			for(int i = 0; i < length; i++)
			{
				m_ParameterValues[i] = new ArrayList();
			}
		}
	}
}
