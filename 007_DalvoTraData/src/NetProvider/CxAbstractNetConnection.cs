/*
 * Runs storage-level work over an ADO.NET connection. GetConnection opens one connection on demand
 * and caches it, and the Server object builds the SQL text for each operation. Read queries,
 * existence checks, DDL and schema queries are then run on that connection. One transaction field
 * is shared by the methods: OpenReader, IsStorageExists and the private ExecuteNonQuery commit a
 * live transaction and clear it before they run, while the parameterized ExecuteNonQuery enlists
 * its command in it. Subclasses supply the connection, the inserters and the updaters, and may
 * override CreateReader to hand back a transaction for update reads. Provider failures are
 * rethrown as coded errors built by Messager.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;

//=========================================================================

namespace DalvoTra.Data.NetProvider
{
	//=================================================================
	public abstract class CxAbstractNetConnection : CxAbstractConnection
	{
		//=============================================================
		public IDbConnection Connection
		{
			// The cached connection that GetConnection reuses while its State is Open and that
			// IsOpened tests for null.
			get { return m_DbConnection; }
			set { m_DbConnection = value; }
		}

		//=============================================================
		public IDbTransaction Transaction
		{
			// Setting this is how a transaction from CreateTransaction becomes visible to Commit,
			// RollBack and the parameterized ExecuteNonQuery.
			get { return m_Transaction; }
			set { m_Transaction = value; }
		}

		//=============================================================
		public CxAbstractNetConnection(IxMessager messager, string server) : base(messager, server)
		{}

		//=============================================================
		public CxAbstractNetConnection(IxMessager messager, string server, string connectionString) : base(messager, server, connectionString)
		{ }

		//=============================================================
		public override bool IsOpened
		{
			// True whenever a connection object is held, even a closed one; only GetConnection
			// looks at the actual State.
			get{ return (m_DbConnection!=null); }
		}
		
		//=============================================================
		public override void Close()
		{
			// Close forgets the connection but leaves the transaction field as it is.
			if (!IsOpened)
				return;

			this.m_DbConnection.Close();
			this.m_DbConnection = null;
		}

		//=============================================================
		public override bool IsValidConnection(out string mes)
		{
			mes = null;

			// A held connection counts as valid without any round trip to the server.
			if (IsOpened)
				return true;

			IDbConnection con=null;
			try 
			{
				// GetConnection caches what it opens, so closing it in finally leaves the field
				// non-null but closed; IsOpened then reports true, and the next GetConnection sees
				// a non-Open state and creates a fresh connection.
				con=GetConnection();
			}
			catch (Exception ex) 
			{
				mes = ex.Message;
				return false;
			}
			finally 
			{
				if (con!=null && con.State == ConnectionState.Open)
					con.Close();
			}

			return true;
		}
		 
		//=============================================================
		public override IDataReader OpenStorageReader(string storageName, int timeOut, object storageInfo, bool forUpdate)
		{
			string query = Server.BuildWholeStorageQuery(storageName);
			return OpenReader(query, timeOut, storageInfo, forUpdate);
		}

		//=============================================================
		public override IDataReader OpenReader(string storageName, ICollection columns, int timeOut, object storageInfo, bool forUpdate)
		{
			// With column mapping, the whole storage is read and each row is remapped by a reader
			// built from the actual result schema and the requested columns; otherwise the column
			// list is folded into the query text by Server.TransformQuery.
			if (Server.IsColMapDemanding)
			{
				IDataReader reader = this.OpenStorageReader(storageName, timeOut, storageInfo, forUpdate);
				CxColumn[] columnSchema = GetSchema(reader);
				CxColumnMapper cm = new CxColumnMapper(columnSchema, columns, Messager);
				reader = new CxRemappingReader(reader, cm, Messager);
				return reader;
			}

			string query = Server.BuildWholeStorageQuery(storageName);
			ICollection columnSpecification = ConvertIxFieldToCxColumn(columns);
			query = Server.TransformQuery(query, columnSpecification);

			return OpenReader(query, timeOut, storageInfo, forUpdate);
		}

		//=============================================================
		public override IDataReader OpenReader(string query, int timeOut, object readerInfo)
		{
			// Readers opened through this public overload are never for update.
			return OpenReader(query, timeOut, readerInfo, false);
		}

		//=============================================================
		protected virtual IDataReader OpenReader(string query, int timeOut, object readerInfo, bool forUpdate)
		{
			// Opened outside the try, so a connection failure surfaces as WRITER_001 rather than
			// being rewrapped as WRITER_002.
			IDbConnection dbcon = GetConnection();

			IDataReader reader=null;
			try
			{
				// A pending transaction is committed and dropped first, because the out argument
				// below overwrites the field with whatever CreateReader returns.
				if (m_Transaction != null && m_Transaction.Connection != null)
				{
					m_Transaction.Commit();
					m_Transaction = null;
				}

				IDbCommand cmd = dbcon.CreateCommand();
				cmd.CommandText = query;

				// The base CreateReader stores null here; an override may return a transaction for
				// forUpdate reads, which Commit and RollBack then act on.
				reader=this.CreateReader(cmd, forUpdate, out m_Transaction);
			}
			catch (Exception ex)
			{
				throw Messager.BuildErrorMessage("WRITER_002", new string[]{"QUERY", query, "MESSAGE", ex.Message});
			}

			// The open type is recorded only after the reader was created successfully.
			m_OpenType = NxConnectionOpenType.Select;
			return reader;
		} 

		//=============================================================
		public override IxStorageModifier OpenInserter(string storageName, ICollection columns, object inserterInfo)
		{
			ICollection preparedColumns = ConvertIxFieldToCxColumn(columns);
			// The subclass receives the columns already converted to native CxColumn form.
			CxAbstractNetStorageInserter inserter = CreateInserter(storageName, preparedColumns);
			m_OpenType = NxConnectionOpenType.Insert;
			return inserter;
		}

		//=============================================================
		public override IxStorageModifier OpenUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns, object inserterInfo)
		{
			ICollection preparedColumns = ConvertIxFieldToCxColumn(modifiedColumns);
			ICollection pkPreparedColumns = ConvertIxFieldToCxColumn(pkColumns);
			CxAbstractNetStorageUpdater updater = CreateUpdater(storageName, preparedColumns, pkPreparedColumns);
			m_OpenType = NxConnectionOpenType.Update;
			return updater;
		}

		//=============================================================
		public override void DeleteStorage(string storageName, object storageInfo)
		{
			// Opens the connection before the SQL is built, so connection errors come before
			// statement errors.
			GetConnection();

			string sqlCommand = Server.BuildDeleteStatement(storageName);
			// The empty params array selects the public overload, which runs inside any current
			// transaction with the default timeout and rethrows provider errors unwrapped.
			ExecuteNonQuery(sqlCommand, new CxParam[] {});
		}

		//=============================================================
		public override void TruncateStorage(string storageName, object storageInfo)
		{
			GetConnection();

			string sqlCommand = Server.BuildTruncateStatement(storageName);
			// The int argument selects the private overload: any transaction is committed first,
			// errors become WRITER_031 and the timeout is 10 seconds.
			ExecuteNonQuery(sqlCommand, 10);
		}

		//=============================================================
		public override bool IsStorageExists(string storageName)
		{
			string sqlText=Server.IsStorageExistsStatement(storageName);
			// A null statement means the server has no SQL form for this check, so the virtual
			// fallback decides, which is false by default.
			if (sqlText == null)
				return IsSpecificStorageExists(storageName);

			// Like OpenReader, this commits the transaction and clears the field.
			if (Transaction != null && Transaction.Connection != null)
			{
				Transaction.Commit();
				m_Transaction = null;
			}

			IDbCommand cmd = GetConnection().CreateCommand();
			cmd.CommandText = sqlText;

			IDataReader reader=null;
			try
			{
				// Failures here are wrapped as WRITER_003; the finally block closes the reader
				// either way.
				reader = this.ExecuteReader(cmd,sqlText);

				int result=-1;
				// Read () method returns the result isn't empty.
				if (reader.Read())
					result = System.Convert.ToInt32(reader.GetValue(0));
				// The first column of the first row is read as a count: 0 gives false, 1 or more
				// gives true, and no rows leaves -1, which also gives false.
				return (result > 0);
			}
			finally
			{
				if (reader!=null && !reader.IsClosed)
					reader.Close();
			}	
		}

		//=============================================================
		public override void CreateStorage(string storageName, ICollection columns, object storageInfo)
		{
			ICollection ourColumns = ConvertIxFieldToCxColumn(columns);

			string sqlCommand = Server.BuildCreateStorage(storageName, ourColumns);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});

			// The SQL is logged only after the statement succeeded.
			Messager.SendDetailMessage("WRITER_036", "SQL", sqlCommand);
		}

		//=============================================================
		public override void CreateStorage(string storageName, ICollection columns, ICollection servers, object storageInfo)
		{
			ICollection ourColumns = ConvertIxFieldToCxColumn(columns);

			string sqlCommand = Server.BuildCreateStorage(storageName, ourColumns, servers);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});

			Messager.SendDetailMessage("WRITER_036", "SQL", sqlCommand);
		}

		//=============================================================
		public override void DropStorage(string storageName)
		{
			string sqlCommand = Server.BuildDropStorage(storageName);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});
		}

		//=============================================================
		public override void CreateStoragePk(string storageName, ICollection pkColumns, object storageInfo)
		{
			ICollection ourPkColumns = ConvertIxFieldToCxColumn(pkColumns);

			string sqlCommand = Server.BuildCreateStoragePk(storageName, ourPkColumns);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});
		}

		//=============================================================
		public override void CreateUnique(string storageName, ICollection uniqueColumns, object storageInfo)
		{
			ICollection ourPkColumns = ConvertIxFieldToCxColumn(uniqueColumns);

			string sqlCommand = Server.BuildCreateStorageUnique(storageName, ourPkColumns);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});
		}

		//=============================================================
		public override void CreateStorageFk(string fkStorageName, string pkStorageName, ICollection fkColumns, ICollection pkColumns, object fkStorageInfo, object pkStorageInfo)
		{
			ICollection ourFkColumns = ConvertIxFieldToCxColumn(fkColumns);
			ICollection ourPkColumns = ConvertIxFieldToCxColumn(pkColumns);

			string sqlCommand = Server.BuildCreateStorageFk(fkStorageName, pkStorageName, ourFkColumns , ourPkColumns);
			ExecuteNonQuery(sqlCommand, new CxParam[] {});
		}

		//=============================================================
		public override bool ExecuteNonQuery(string statement)
		{
			ExecuteNonQuery(statement, 0);	// cmd.CommandTimeout
			return true;
		}

		//=============================================================
		public override IxField CheckStorageStructure(string storageName, ICollection columns, object storageInfo)
		{
			CxColumn[] schema=GetSchema(storageName,storageInfo);
			// Returns the first requested field that has no case-insensitive name match in the
			// storage schema, or null when all are found, including when columns is empty.
			foreach (IxField field in columns)
			{
				bool colFound = false;
				for (int i=0; i!=schema.Length; i++)
				{
					CxColumn col=schema[i];

					if (col.Name.ToUpper() == field.Name.ToUpper())
					{
						colFound = true;
						break;
					}
				}

				if (!colFound)
					return field;
			}
			return null;
		}

		//=============================================================
		public override CxColumn ConvertToNativeColumn(IxField column)
		{
			return Server.ConvertToNativeColumn(column);
		}

		//=============================================================
		public override CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer)
		{
			return Server.ConvertToNativeColumn(column, fromServer);
		}

		//=============================================================
		public override CxColumn[] GetSchema(string storageName, object storageInfo)
		{
			string query=Server.BuildStorageColumnInfoQuery(storageName);
			// A null query means the server has no column-info query, so the base class builds the
			// schema.
			if (query == null)
				return base.GetSchema(storageName,storageInfo);

			IDataReader reader=null;
			Hashtable columns = new Hashtable();
			ArrayList order = new ArrayList();
			try
			{
				// Goes through OpenReader, so any live transaction is committed before the
				// metadata query runs.
				reader = OpenReader(query, 0, storageInfo);

				while (reader.Read())
				{
					string colName=reader["COLUMN_NAME"].ToString();
					int ordinalPosition=Convert.ToInt32(reader["ORDINAL_POSITION"]);
					string dataType=reader["DATA_TYPE"].ToString();

					// -1 marks length, precision or scale values that the metadata row reports as
					// DBNull.
					int maxChar=-1;
					int numericPrecision=-1;
					int numericScale=-1;
					object result = reader["CHAR_MAX_LENGTH"];
					if (result!=DBNull.Value)
						maxChar=Convert.ToInt32(result);

					result = reader["NUMERIC_PRECISION"];
					if (result!=DBNull.Value)
						numericPrecision=Convert.ToInt32(result);

					result = reader["NUMERIC_SCALE"];
					if (result!=DBNull.Value)
						numericScale=Convert.ToInt32(result);

					// Convert.ToBoolean accepts bools, numbers and the strings "True" and "False";
					// other strings throw a FormatException.
					bool isNullable=Convert.ToBoolean(reader["IS_NULLABLE"]);

					// The logical type starts as Unknown; CxTypeMapper.DefineField derives the
					// field from the native type name and sizes, and the stored column is rebuilt
					// from that field.
					CxColumn col = new CxColumn(colName, NxLogicalDataType.Unknown, maxChar, numericPrecision,numericScale,isNullable, dataType, "");
					IxField fld = CxTypeMapper.DefineField(this.Server, col);

					// Hashtable.Add throws on a repeated ORDINAL_POSITION, so each ordinal must
					// appear once.
					columns.Add(ordinalPosition, new CxColumn(fld));
					order.Add(ordinalPosition);
				}
			}
			finally
			{
				if (reader!=null)
					reader.Close();
			}

			// The array follows the order in which rows were read, not a sort by ordinal; rows
			// read as 3, 1, 2 stay in that order.
			CxColumn[] schema=new CxColumn[order.Count];
			for (int i=0; i!=schema.Length; i++)
			{
				int ordPos=(int) order[i];
				schema[i]=(CxColumn) columns[ordPos];
			}

			return schema;
		}

		//=============================================================
		public IDbConnection GetConnection()
		{
			// Only an Open connection is reused; a closed or broken one is replaced by a new
			// object from CreateConnection.
			if (m_DbConnection != null && m_DbConnection.State == ConnectionState.Open)
				return this.m_DbConnection;

			try
			{				
				m_DbConnection = CreateConnection();
				m_DbConnection.Open();
			}
			catch (Exception ex)
			{
				string mes;
				this.m_DbConnection=null;
				// The inner exception's message is appended after a line break so the provider's
				// underlying cause is kept.
				if (ex.InnerException != null)
					mes = ex.Message + "\r\n" + ex.InnerException.Message;
				else 
					mes=ex.Message;

				throw Messager.BuildErrorMessage("WRITER_001", new string[]{"CONNECTION_STRING", ConnectionString, "MESSAGE", mes});
			}

			// The version check runs only on a fresh open; on failure the new connection is closed
			// and forgotten before WRITER_060 is thrown.
			if (!this.Server.IsValidServerVersion())
			{
				m_DbConnection.Close();
				m_DbConnection = null;
				throw Messager.BuildErrorMessage("WRITER_060", new string[0]);
			}

			return m_DbConnection;
		}

		//=============================================================
		private void ExecuteNonQuery(string sql, int timeout)
		{
			// A live transaction is committed first so that DDL and bulk statements run on their
			// own and do not get caught up in pending work. The field is cleared afterwards.
			if (Transaction != null && Transaction.Connection != null)
			{
				Transaction.Commit();
				m_Transaction = null;
			}

			IDbCommand cmd = GetConnection().CreateCommand();
			cmd.CommandText = sql;
			// ExecuteNonQuery(string) passes 0, which in ADO.NET means no command timeout.
			cmd.CommandTimeout = timeout;
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw Messager.BuildErrorMessage("WRITER_031", new string[]{"MESSAGE", ex.Message, "SQL",sql});
			}
		}

		//=============================================================
		private IDataReader ExecuteReader(IDbCommand cmd, string query)
		{
			try
			{
				return cmd.ExecuteReader();
			}
			catch (Exception ex)
			{
				throw Messager.BuildErrorMessage("WRITER_003", new string[]{"MESSAGE", ex.Message, "QUERY", query});
			}
		}

		//=============================================================
		protected virtual bool IsSpecificStorageExists(string storageName)
		{
			// Subclasses override this for servers whose IsStorageExistsStatement returns null.
			return false;
		}

		//=============================================================
		protected virtual IDataReader CreateReader(IDbCommand select, bool forUpdate, out IDbTransaction transaction)
		{
			// The base ignores forUpdate and starts no transaction, so OpenReader leaves the
			// transaction field null.
			transaction=null;
			return select.ExecuteReader();
		}

		//=============================================================
		public virtual IDbTransaction CreateTransaction()
		{
			// The returned transaction is not stored; the caller has to assign it to Transaction
			// for Commit and RollBack to use it.
			return GetConnection().BeginTransaction(IsolationLevel.ReadCommitted);
		}

		//=============================================================
		public virtual void RollBack()
		{
			// Unlike the internal commits, RollBack and Commit leave the field set after
			// completing.
			if (m_Transaction!=null)
				m_Transaction.Rollback();
		}
		
		//=============================================================
		public virtual void Commit()
		{
			if (m_Transaction!=null)
				m_Transaction.Commit();
		}

		//=============================================================
		protected virtual DbParameter CreateParameters(CxParam param, bool UsePref)
		{
			// The base creates no parameters; providers that use parameterized calls override
			// this.
			return null;
		}
		  
		//=============================================================
		public virtual DataTable ExecuteScript(string query, int topCount, params CxParam[] param)
		{
			IDataReader reader = null;
			try
			{
				reader = ExecuteScriptReader( query, param);
				// topCount is passed unchanged to CxDataUtils.GetDataTable, and the reader is
				// closed in finally whether or not the load succeeded.
				return CxDataUtils.GetDataTable(reader,topCount);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (reader!=null && !reader.IsClosed)
					reader.Close();
			}
		}

		//=============================================================
		private IDataReader ExecuteScriptReader(string query, params CxParam[] param)
		{
			IDbCommand cmd = null;
			try
			{
				// These commands are not enlisted in the current transaction, unlike those of the
				// parameterized ExecuteNonQuery.
				cmd= GetConnection().CreateCommand();
				cmd.CommandText = query;

				if (param != null)
				{
					for (int i = 0; i < param.Length ; i++)
					{
						// Null entries in the parameter array are skipped, not passed to
						// CreateParameters.
						if (param[i] == null)
							continue;

						CxParam cxp=param[i];
						cmd.Parameters.Add(CreateParameters(cxp,true));
					}
				}
				
				return  cmd.ExecuteReader();
			}
			catch (Exception ex) 
			{
				throw ex;
			}
			finally
			{
				if (cmd != null)
					cmd.Dispose();				
			}
		} 	

		//=============================================================
		public virtual DbDataAdapter CreateDataAdapter(IDbCommand cmd)
		{
			return null;
		}

		//=============================================================
		public virtual int ExecuteNonQuery(string query, params CxParam[] param)
		{
			int res;
			try
			{
				IDbCommand cmd = GetConnection().CreateCommand();
				// Only a null check here; the transaction's Connection is not tested and the
				// transaction is not committed.
				if (m_Transaction != null)
					cmd.Transaction = m_Transaction;

				cmd.CommandText = query;

				if (param != null)
				{
					for (int i = 0; i < param.Length ; i++)
					{
						if (param[i] == null)
							continue;

						CxParam cxp=param[i];
						cmd.Parameters.Add(CreateParameters(cxp,true));					
					}
				}
			
				// Returns the provider's affected-row count.
				res =cmd.ExecuteNonQuery();
			}
			catch (Exception ex) 
			{
				throw ex;
			}
			
			return res;			  
		}  		

		//=============================================================
		// instance variables
		//=============================================================
		private IDbConnection m_DbConnection;
		/// <summary>
		/// Set by OpenReader through CreateReader's out parameter or through the Transaction
		/// property, and nulled wherever the class commits it internally.
		/// </summary>
		private IDbTransaction m_Transaction; 
		
		//=============================================================
		// abstract methods
		//=============================================================
		protected abstract CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns);
		protected abstract CxAbstractNetStorageUpdater CreateUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns);
		/// <summary>
		/// Called by GetConnection, which opens the result and then runs the server version check.
		/// </summary>
		protected abstract IDbConnection CreateConnection();
	}
}
