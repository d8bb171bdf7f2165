/*
 * Puts in-memory tables in front of another connection. Reads, counts, max values, schema and
 * structure checks use a memory table when one is registered under the storage name for this
 * connection id, and otherwise pass through to the original connection. Inserts, updates and
 * deletes always work on a memory table, first loading it from the original storage if needed. The
 * memory tables sit in a static two-level Hashtable keyed by connection id and then by storage
 * name, so every instance with the same id, clones included, sees the same tables. Messager,
 * server, open state and Close all come from the original connection.
 */
using System.IO;
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data.DemoProvider
{
	/// <summary>
	/// Summary description for CxDemoConnection.
	/// </summary>
	public class CxDemoConnection: CxAbstractConnection
	{
		private CxAbstractConnection m_OriginalConnection;
		/// <summary>
		/// Outer key is the connection id; each value is an inner Hashtable mapping storage names
		/// to table handlers.
		/// </summary>
		private static Hashtable m_MemoConnections;
		private string m_ConnectionId;
		private string m_TempPath;

		public string ConnectionId
		{
			get{return m_ConnectionId;}
		}

		/// <summary>
		/// Gets or sets the related messager instance to notice user about internal processes.
		/// </summary>
		public override IxMessager Messager
		{
			get{
				return this.OriginalConnection.Messager;
			}

			set{
				this.OriginalConnection.Messager = value;
			}
		}


		/// <summary>
		/// Returns current server instance.
		/// </summary>
		/// <returns></returns>
		protected override IxServer GetServer()
		{
			return this.OriginalConnection.Server;
		}

		/// <summary>
		/// Gets the original connection.
		/// </summary>
		public CxAbstractConnection OriginalConnection
		{
			get{return m_OriginalConnection;}
		}

		/// <summary>
		/// Gets connection folder (used to store *.prj files)
		/// </summary>
		public string ConnectionFolder
		{
			get{ 
				if(m_TempPath != null){
					return m_TempPath;
				}
				// Built once and cached: for id "abc" it is the temp path, a separator, "abc" and
				// a trailing separator.
				m_TempPath = Path.GetTempPath() + Path.DirectorySeparatorChar + ConnectionId + Path.DirectorySeparatorChar;
				return m_TempPath;
			}
		}

		/// <summary>
		/// When the original connection has no server, the base receives a null server type instead
		/// of dereferencing it.
		/// </summary>
		public CxDemoConnection(string connectionId, CxAbstractConnection originalConnection):
		base(originalConnection.Messager, originalConnection.Server == null ? null:originalConnection.Server.ServerType)
		{
			m_ConnectionId = connectionId;
			m_OriginalConnection = originalConnection;
			// The instance is registered as soon as it is built, before any storage is touched.
			CxConnectionFolderHandler.GetInstance().RegisterConnection(this);
		}

		#region Read Operation
		public override IDataReader OpenStorageReader(string storageName, int timeOut, object storageInfo, bool forUpdate)
		{
			// A memory table takes precedence, so rows inserted or deleted in memory are what the
			// reader returns.
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler != null){
				return new CxDataTableReader(tableHandler);
			}
			return m_OriginalConnection.OpenStorageReader(storageName, timeOut, storageInfo, forUpdate);
		}

		public override IDataReader OpenReader(string storageName, ICollection columns, int timeOut, object storageInfo, bool forUpdate)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler != null){
				return new CxDataTableReader(tableHandler, columns);
			}
			return m_OriginalConnection.OpenReader(storageName, columns, timeOut, storageInfo, forUpdate);
		}

		/// <summary>
		/// Free-form queries always go to the original connection and never see memory tables.
		/// </summary>
		public override IDataReader OpenReader(string query, int timeOut, object readerInfo)
		{
			return m_OriginalConnection.OpenReader(query, timeOut, readerInfo);
		}
		#endregion

		#region Meta-Data retrieving
		public override object GetMaxColumnValue(string storageName, IxField field, int timeOut, object storageInfo)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				return m_OriginalConnection.GetMaxColumnValue(storageName, field, timeOut, storageInfo);
			}
			DataTable table = tableHandler.Table;
			// Uses a DataTable expression, so for field "AMOUNT" the computed string is
			// "Max(AMOUNT)".
			return table.Compute("Max(" + field.Name + ")", null);
		}

		public override int GetRecordCount(string storageName, int timeOut, object storageInfo)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				return m_OriginalConnection.GetRecordCount(storageName, timeOut, storageInfo);
			}
			DataTable table = tableHandler.Table;
			return table.Rows.Count;
		}
		#endregion

		#region Data modification

		/// <summary>
		/// The connection folder is created before the first write. A storage not yet in memory is
		/// copied from the original with a top record count of -1, and the inserter then works on
		/// that copy.
		/// </summary>
		public override IxStorageModifier OpenInserter(string storageName, ICollection columns, object storageInfo)
		{
			CreateConnectionFolder();
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				tableHandler = LoadStorage(storageName, storageInfo);
			}
			return new CxDataTableInserter(tableHandler, columns, this, storageName);
		}

		/// <summary>
		/// Same load-on-first-write path as OpenInserter, with an updater that also takes the key
		/// columns.
		/// </summary>
		public override IxStorageModifier OpenUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns, object storageInfo)
		{
			CreateConnectionFolder();
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				tableHandler = this.LoadStorage(storageName, storageInfo);
			}
			return new CxDataTableUpdater(tableHandler, modifiedColumns, pkColumns, this, storageName);
			
		}

		/// <summary>
		/// A storage not yet loaded is loaded with a top record count of 0, while one already in
		/// memory is cleared in place. Either way the handler's modifier is closed afterwards.
		/// </summary>
		public override void DeleteStorage(string storageName, object storageInfo)
		{
			CreateConnectionFolder();
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				tableHandler = LoadStorage(storageName, storageInfo, 0);
			}else{
				tableHandler.Table.Clear();
			}
			tableHandler.CloseModifer();
		}

		/// <summary>
		/// Truncation is the same operation as deletion here.
		/// </summary>
		public override void TruncateStorage(string storageName, object storageInfo)
		{
			this.DeleteStorage(storageName, storageInfo);
		}

		#endregion

		#region Management Operations

		/// <summary>
		/// Check if original table or memory version exists.
		/// </summary>
		/// <param name="storageName"></param>
		/// <returns></returns>
		public override bool IsStorageExists(string storageName)
		{
			// Also true for a storage that exists only in memory, such as one made by
			// CreateStorage.
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler != null){
				return true;
			}
			return m_OriginalConnection.IsStorageExists(storageName);
		}

		/// <summary>
		/// Check if storage is in memory.
		/// </summary>
		/// <param name="storageName"></param>
		/// <returns></returns>
		public bool IsMemoryStorageExists(string storageName)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler != null){
				return true;
			}
			return false;
		}


		/// <summary>
		/// Create a memory storage
		/// </summary>
		/// <param name="storageName"></param>
		/// <param name="columns"></param>
		/// <param name="storageInfo"></param>
		public override void CreateStorage(string storageName, ICollection columns, object storageInfo)
		{
			// Only builds a memory table, replacing any memory table already registered under the
			// same name.
			CreateConnectionFolder();
			DataTable table = CreateDataTable(columns);
			CxDataTableHandler tableHandler = new CxDataTableHandler(this, storageName, table);
			GetConnectionTables(ConnectionId)[storageName] = tableHandler;
		}

		/// <summary>
		/// The server list is ignored.
		/// </summary>
		public override void CreateStorage(string storageName, ICollection columns, ICollection servers, object storageInfo)
		{
			this.CreateStorage(storageName, columns, storageInfo);
		}

		/// <summary>
		/// Only memory tables are dropped; a name with no memory table is left alone, including its
		/// original storage. The entry is removed from the map before the handler is told to remove
		/// its storage.
		/// </summary>
		public override void DropStorage(string storageName)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				return;
			}
			RemoveMemoryDataTable(storageName);
			tableHandler.RemoveStorage();
		}

		/// <summary>
		/// Keys, unique constraints and foreign keys are not applied to memory tables; these three
		/// methods do nothing.
		/// </summary>
		public override void CreateStoragePk(string storageName, ICollection pkColumns, object storageInfo)
		{
		}

		public override void CreateUnique(string storageName, ICollection uniqueColumns, object storageInfo)
		{
		}

		public override void CreateStorageFk(string storageName, string parentStorageName, ICollection fkColumns, ICollection pkColumns, 
			object pkStorageInfo, object fkStorageInfo)
		{
		}

		/// <summary>
		/// No statement is run and the call always reports false.
		/// </summary>
		public override bool ExecuteNonQuery(string statement)
		{
			return false;
		}

		#endregion

		#region Storage Structure
		/// <summary>
		/// Gets a strorage schema.
		/// </summary>
		/// <param name="storageName">Name of storage</param>
		/// <param name="storageInfo">FIMS extended info (null if not needed).</param>
		/// <returns></returns>
		public override CxColumn[] GetSchema(string storageName, object storageInfo)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				return this.OriginalConnection.GetSchema(storageName, storageInfo);
			}
			// The schema is read from a reader over the handler with a null column list, passed to
			// the base schema builder.
			CxColumn[] columns = base.GetSchema(new CxDataTableReader(tableHandler, null));
			return columns;
		}
		#endregion

		#region Connection handling
		public override CxAbstractConnection Clone()
		{
			// Keeps the same connection id, so the clone shares every memory table with this
			// instance while using a clone of the original connection.
			return new CxDemoConnection(this.ConnectionId, this.OriginalConnection.Clone());
		}
		#endregion

		#region Structure operation
		/// <summary>
		/// Checks the storage structure against the needed columns and returns the first missing column, or null.
		/// </summary>
		/// <param name="storageName"></param>
		/// <param name="columns">Columns needed by your process</param>
		/// <param name="storageInfo"></param>
		/// <returns></returns>
		public override IxField CheckStorageStructure(string storageName, ICollection columns, object storageInfo)
		{
			CxDataTableHandler tableHandler = GetMemoryDataTable(storageName);
			if(tableHandler == null){
				return OriginalConnection.CheckStorageStructure(storageName, columns, storageInfo);
			}
			DataTable table = tableHandler.Table;
			IxField lostColumn = null;
			// With a null column list or a null table, no column is reported missing. The
			// DataColumnCollection name lookup falls back to a case-insensitive match.
			if(columns != null && table != null){
				foreach(IxField f in columns){
					if(table.Columns[f.Name] == null){
						lostColumn = f;
						break;
					}
				}
			}
			return lostColumn;
		}
		public override CxColumn ConvertToNativeColumn(IxField column)
		{
			return new CxColumn(column);
		}

		public override CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer)
		{
			return new CxColumn(column);
		}

		#endregion
		
		public override bool IsOpened
		{
			get { return OriginalConnection.IsOpened; }
		}

		public override void Close()
		{
			OriginalConnection.Close();
		}

		public void DeleteConnectionDirectory()
		{
			// Any failure while deleting the folder is swallowed, so cleanup never throws.
			try{
				if(Directory.Exists(this.ConnectionFolder)){
					Directory.Delete(ConnectionFolder, true);
				}
			}catch{
				// Dismiss
			}
		}

		private void RemoveMemoryDataTable(string storageName)
		{
			Hashtable tables = GetConnectionTables(ConnectionId);
			tables.Remove(storageName);
		}

		private CxDataTableHandler GetMemoryDataTable(string storageName)
		{
			// The Hashtable indexer yields null for an unknown name, which every caller treats as
			// "not in memory".
			return (CxDataTableHandler)GetConnectionTables(ConnectionId)[storageName];
		}

		#region Private helper functions
		private CxDataTableHandler LoadStorage(string storageName, object storageInfo)
		{
			return LoadStorage(storageName, storageInfo, -1);	
		}

		private CxDataTableHandler LoadStorage(string storageName, object storageInfo, int topRecord)
		{
			// Reads the whole storage from the original connection with a timeout of 0 and
			// registers the result under the storage name, replacing any earlier entry.
			IDataReader reader = OriginalConnection.OpenStorageReader(storageName, 0, storageInfo);
			DataTable table = CxDataUtils.GetDataTable(reader, topRecord);
			foreach(DataColumn c in table.Columns){
				// Every column is made nullable so that later inserts or updates with null values
				// are not rejected by the copied column settings.
				c.AllowDBNull = true;
			}
			CxDataTableHandler tableHandler = new CxDataTableHandler(this, storageName, table);
			GetConnectionTables(ConnectionId)[storageName] = tableHandler;
			return tableHandler;
		}
			

		private static Hashtable GetConnectionTables(string connectionId)
		{
			// Both levels are created lazily, so the first lookup for any id returns an empty,
			// already registered table map.
			if(m_MemoConnections == null){
				m_MemoConnections = new Hashtable();
			}
			Hashtable result = (Hashtable)m_MemoConnections[connectionId];
			if(result == null){
				result = new Hashtable();
				m_MemoConnections[connectionId] = result;
			}
			return result;
		}

		private static void RemoveConnectionTables(string connectionId)
		{
			if(m_MemoConnections == null){
				return;
			}
			m_MemoConnections.Remove(connectionId);
		}

		/// <summary>
		/// Called before every write path so the folder exists once a memory table is being
		/// modified.
		/// </summary>
		private void CreateConnectionFolder()
		{
			if(!Directory.Exists(this.ConnectionFolder)){
				Directory.CreateDirectory(ConnectionFolder);
			}
		}
		
		private DataTable CreateDataTable(ICollection columns)
		{
			DataTable table = new DataTable();
			foreach(IxField field in columns){
				DataColumn column = new DataColumn();
				column.ColumnName = field.Name;
				// Each field becomes a nullable column whose .NET type comes from its logical data
				// type.
				column.DataType = LogicalDataTypeToType(field.LogicalDataType);
				column.AllowDBNull = true;
				table.Columns.Add(column);
			}
			return table;
		}
		#endregion
	}		
}
