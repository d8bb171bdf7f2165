/*
 * Presents one in-memory DataTable as a connection. Storage names and storage info are ignored, so
 * every storage means that one table. Reading returns a reader over the table, deleting or
 * truncating clears its rows, and the storage exists exactly when a table was given. Creation,
 * drop, constraint and statement methods do nothing, ExecuteNonQuery reports false, and query
 * readers, inserters and updaters return null. Name and type handling is answered by an SQL92
 * server object built with a null argument.
 */
using System.Data;
using System.Collections;

using DalvoTra.Data.DemoProvider;
using DalvoTra.Data.Servers;

namespace DalvoTra.Data
{
	public class CxDataTableConnection : CxAbstractConnection 
	{
		protected DataTable		m_DataTable;
		protected override IxServer	GetServer()
		{
			return	m_PseudoServer;
		}

		protected CxSQL92Server			m_PseudoServer;

		/// <summary>
		/// The table may be null; then IsStorageExists is false, deletes skip, and
		/// CheckStorageStructure finds nothing missing.
		/// </summary>
		public CxDataTableConnection	(IxMessager messager, DataTable dataTable) : 
			base(messager,"SQL92")
		{
			m_DataTable = dataTable;
			m_PseudoServer = new CxSQL92Server(null);
		}

		public override IDataReader
			OpenStorageReader(string storageName, int timeOut, object storageInfo, bool forUpdate)
		{
			return new CxDataTableReader(DataTable);
		}

		public override IDataReader
			OpenReader(string storageName, ICollection columns, int timeOut, object storageInfo, bool forUpdate)
		{
			// Same table as OpenStorageReader, but the reader is limited to the given columns.
			return new CxDataTableReader(DataTable,columns);
		}
		public override IDataReader
			OpenReader(string query, int timeOut,	object readerInfo)
		{
			return null;
		}
		public override IxStorageModifier
			OpenInserter(string storageName,
			ICollection columns, object storageInfo)
		{
			return null;
		}

		public override IxStorageModifier
			OpenUpdater(string storageName,
			ICollection modifiedColumns, 
			ICollection pkColumns, 
			object storageInfo)
		{
			return null;
		}

		public override void 
			DeleteStorage(string storageName, object storageInfo)
		{
			if(DataTable!=null)
			{
				DataTable.Clear();
			}
		}

		public override void 
			TruncateStorage(string storageName, object storageInfo)
		{
			DeleteStorage(storageName,storageInfo);
		}

		public override bool
			IsStorageExists(string storageName)
		{
			return DataTable!=null;
		}

		public override void
			CreateStorage(string storageName,
			ICollection columns,
			object storageInfo)
		{
		}
		
		public override void 
			CreateStorage(string storageName,	ICollection columns, ICollection servers, object storageInfo)
		{
		}
	
		public override void DropStorage (string storageName)
		{
		}
		
		public override void CreateStoragePk(string storageName,ICollection pkColumns, object storageInfo)
		{
		}

		public override void CreateUnique(string storageName, ICollection uniqueColumns, object storageInfo)
		{
		}
		
		public override void CreateStorageFk(string storageName,	string parentStorageName,	ICollection fkColumns, ICollection pkColumns, object pkStorageInfo, object fkStorageInfo)
		{
		}	
		
		public override bool ExecuteNonQuery(string statement)
		{
			return false;
		}	
		
		/// <summary>
		/// Opens a full-table reader and builds the columns from it through the reader-based
		/// GetSchema. The finally block closes the reader even when building the schema throws.
		/// </summary>
		public override CxColumn[] GetSchema(string storageName,	object storageInfo)
		{
			IDataReader dataReader = null;
			
			try 
			{
				dataReader=	OpenStorageReader(storageName,0,storageInfo,false);
				CxColumn[] cols = GetSchema(dataReader);

				return cols;
			}
			finally
			{
				if(dataReader!=null)
					dataReader.Close();
			}
		}	
		
		/// <summary>
		/// The clone gets the same DataTable reference, so clearing through either connection
		/// clears the rows both see.
		/// </summary>
		public override CxAbstractConnection Clone()
		{
			return new CxDataTableConnection(Messager,DataTable);
		}

		/// <summary>
		/// Returns the first field whose name is not a column of the table, or null when all are
		/// found. It also returns null when columns or the table is null. Example: fields A and B
		/// against a table with only column A returns the B field.
		/// </summary>
		public override IxField CheckStorageStructure(string storageName, ICollection columns, object storageInfo)
		{
			IxField fieldNotFound=null;

			if(columns!=null && DataTable!=null)
			{
				foreach(IxField fld in columns)
				{
					if(DataTable.Columns[fld.Name] == null)
					{
						fieldNotFound=fld;
						break;
					}
				}
			}
			
			return fieldNotFound;
		}

		public override CxColumn ConvertToNativeColumn(IxField column)
		{
			return new CxColumn(column);
		}

		public override CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer)
		{
			return new CxColumn(column);
		}

		/// <summary>
		/// There is no underlying resource, so the connection always reports itself open and Close
		/// has nothing to release.
		/// </summary>
		public override bool IsOpened
		{
			get
			{
				return true;
			}
		}
		
		public override void Close()
		{
				// do nothing
		}

		protected DataTable DataTable
		{
			get
			{
				return m_DataTable;
			}
		}
	}
}
