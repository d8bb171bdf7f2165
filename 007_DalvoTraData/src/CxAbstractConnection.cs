/*
 * Provides the shared base for database connections. Derived classes supply the server object, the
 * reader and modifier factories, storage DDL and Close. The base keeps the connection settings
 * parsed from the connection string and builds metadata and schema helpers on top of the abstract
 * members. The Server property calls GetServer and caches a non-null result. Every metadata reader
 * asks that server for query text and runs it through the abstract OpenReader(query, timeOut,
 * readerInfo). A null query text becomes an error built by Messager, and in most of these readers
 * an empty text yields a null reader. Schema helpers turn a reader's schema table into CxColumn
 * objects through TypeToLogicalDataType and CxTypeMapper.
 */
using System;
using System.Resources;
using System.Data;
using System.Data.Common;

using System.Collections;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.Data
{
	public abstract class CxAbstractConnection
	{
		/// <summary>
		/// The provider, data source, catalog, user and password fields are filled together by the
		/// ConnectionString setter from the parsed description. The individual property setters can
		/// then change them one by one without touching m_ConnectionString.
		/// </summary>
		protected string m_Provider;
		protected string m_DataSource;
		protected string m_InitialCatalog;
		protected string m_User;
		protected string m_Password;

		/// <summary>
		/// Raw connection string as last given. The second constructor stores it here without
		/// parsing it into the fields above.
		/// </summary>
		protected string m_ConnectionString;

		/// <summary>
		/// Nothing in this class assigns this field; it is only exposed read-only through OpenType.
		/// </summary>
		protected NxConnectionOpenType m_OpenType;

		/// <summary>
		/// Cache for the Server property; stays null until the first access, when GetServer fills
		/// it.
		/// </summary>
		protected IxServer m_Server;
		/// <summary>
		/// Source of the exceptions thrown by the metadata readers; they throw the object that
		/// BuildErrorMessage returns.
		/// </summary>
		protected IxMessager m_Messager;

		/// <summary>
		/// Set once by either constructor and exposed to derived classes through the protected
		/// ServerType property.
		/// </summary>
		protected string m_ServerType;
		//-----------------------------------------------------------------------------------------
		public abstract bool IsOpened { get; }
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public virtual IxMessager Messager 
		{
			get { return m_Messager; }
			set { m_Messager = value; }
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void Close();
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// </summary>
        /// <param name="forUpdate">This flag says, new cursor will be open for update or not</param>
		//-----------------------------------------------------------------------------------------
		public abstract IDataReader OpenStorageReader(string storageName, int timeOut, object storageInfo, bool forUpdate);

        public virtual IDataReader OpenStorageReader(string storageName, int timeOut, object storageInfo)
		{
			// Shorthand that always opens a read-only cursor by passing forUpdate = false to the
			// abstract overload.
			return OpenStorageReader(storageName, timeOut, storageInfo, false);
		}
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// </summary>
        /// <param name="forUpdate">This flag says, new cursor will be open for update or not</param>
		//-----------------------------------------------------------------------------------------
		public abstract IDataReader OpenReader(
			string storageName, ICollection columns, int timeOut, object storageInfo, bool forUpdate);

		public virtual IDataReader OpenReader(string storageName, ICollection columns, int timeOut, object storageInfo)
		{
			// Same shorthand for the column-list overload: forUpdate is fixed to false.
			return OpenReader(storageName, columns, timeOut, storageInfo, false);
		}	
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract IDataReader OpenReader(string query, int timeOut, object readerInfo);
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Opens the query with the default timeout and no reader info.
		/// </summary>
		//-----------------------------------------------------------------------------------------
		public IDataReader OpenReader(string query)
		{
			// Uses CxDataUtils.DEFAULT_TIME_OUT and passes no reader info. Derived classes must
			// handle a null readerInfo in the abstract overload.
			return OpenReader(query, CxDataUtils.DEFAULT_TIME_OUT, null);
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract IxStorageModifier OpenInserter(string storageName, ICollection columns, 
			object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract IxStorageModifier OpenUpdater(string storageName, ICollection modifiedColumns, 
			ICollection pkColumns, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void DeleteStorage(string storageName, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void TruncateStorage(string storageName, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract bool IsStorageExists(string storageName);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void CreateStorage(string storageName, ICollection columns, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void CreateStorage(string storageName, ICollection columns, ICollection servers, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void DropStorage(string storageName);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void CreateStoragePk(string storageName, ICollection pkColumns, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void CreateUnique(string storageName, ICollection uniqueColumns, object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract void CreateStorageFk(string fkStorageName, string pkStorageName, 
			ICollection fkColumns, ICollection pkColumns, object fkStorageInfo, object pkStorageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract bool ExecuteNonQuery(string statement);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract IxField CheckStorageStructure(string storageName, ICollection columns, 
			object storageInfo);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract CxColumn ConvertToNativeColumn(IxField column);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer);
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public abstract CxAbstractConnection Clone();
		//-----------------------------------------------------------------------------------------
		protected abstract IxServer GetServer();
		//-----------------------------------------------------------------------------------------
		protected string ServerType
		{
			get { return m_ServerType; }
		}


		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public IxServer Server
		{
			get
			{
				// Only a non-null server is cached. If GetServer returns null, each later access
				// calls GetServer again, and the metadata readers below see null and return null.
				if (m_Server != null)
				{
					return m_Server;
				}
				m_Server = GetServer();
				return m_Server;
			}
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public virtual string ConnectionString
		{
			get { return m_ConnectionString; }
			set
			{
				// The raw string is stored first and then parsed. All five parsed fields are
				// overwritten, so earlier changes through InitialCatalog, DataSource, User or
				// Password are lost whenever a new connection string is assigned.
				m_ConnectionString = value;
				CxDbConnectionDescription description;
				description = new CxDbConnectionDescription(m_ConnectionString);
				m_Provider = description.Provider;
				m_InitialCatalog = description.Catalog;
				m_DataSource = description.DataSource;
				m_User = description.User;
				m_Password = description.Password;
			}
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public string InitialCatalog
		{
			// Changing this property does not rewrite m_ConnectionString, so the stored string and
			// the catalog can differ afterwards.
			get { return m_InitialCatalog; }
			set { m_InitialCatalog = value; }
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public string DataSource
		{
			get { return m_DataSource; }
			set { m_DataSource = value; }
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public string User
		{
			get { return m_User; }
			set { m_User = value; }
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public string Password
		{
			get { return m_Password; }
			set { m_Password = value; }
		}
		
		//-------------------------------------------------------------------
		/// <summary>
		/// Конструктор.
		/// </summary>
		//-------------------------------------------------------------------
		public CxAbstractConnection(IxMessager messager, string serverType)
		{
			// Every setting starts null; a connection string must be assigned through the property
			// before the parsed fields have values.
			m_Messager = messager;
			m_ServerType = serverType;
			m_ConnectionString = null;
			m_Provider = null;
			m_InitialCatalog = null;
			m_DataSource = null;
			m_User = null;
			m_Password = null;
		}
		//-------------------------------------------------------------------
		//-------------------------------------------------------------------
		public CxAbstractConnection(IxMessager messager, string serverType, string connectionString)
		{
			// The field is set directly, not through the virtual ConnectionString setter. The
			// parsed fields therefore remain null, and no override of the setter runs, until
			// ConnectionString is assigned again.
			m_Messager = messager;
			m_ServerType = serverType;

			m_ConnectionString = connectionString;
		}
		//--------------------------------------------------------------
		//--------------------------------------------------------------
		public NxConnectionOpenType OpenType
		{
			get { return m_OpenType; }
		}
		//--------------------------------------------------------------------
		//--------------------------------------------------------------------
		public virtual bool IsValidConnection(out string mes)
		{
			// Probes the connection by opening a reader on the server's test query with timeout 0.
			// Any exception, including one raised while obtaining Server, is caught; its message
			// goes to mes and the method returns false. Otherwise the method returns true with mes
			// null.
			mes = null;
			IDataReader reader = null;
			try
			{	
				string testQuery = Server.BuildTestQuery();
				reader = OpenReader(testQuery, 0, null);
			}
			catch (Exception ex)
			{
				mes = ex.Message;
				return false;
			}
			finally
			{
				// This runs on both outcomes. The reader is closed, and an open connection is
				// closed as well, so after the call the connection is never left open, even if it
				// was open before.
				if (reader != null)
				{
					reader.Close();
				}
				if (IsOpened)
				{
					Close();
				}
			}
			return true;
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
        public virtual IDataReader OpenBulkForeignKeyConstraintInfoReader(
            string[] pkTableCatalogs,
            string[] pkTableSchemas,
            string[] pkTableNames,
            string[] fkTableCatalogs,
            string[] fkTableSchemas,
            string[] fkTableNames)
        {
			// A missing server gives a null reader rather than an error, so callers must check the
			// result for null.
			if (Server == null)
			{
				return null;
			}
			string query = Server.BuildBulkForeignKeyConstraintInfoQuery(
				pkTableCatalogs, 
                pkTableSchemas, 
                pkTableNames, 
                fkTableCatalogs, 
                fkTableSchemas, 
                fkTableNames);

			// A null query means the server cannot build this query. The thrown object comes from
			// Messager with message code WRITER_044; the same code is used by every metadata
			// reader here.
			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			// An empty query is treated as "nothing to read" and returns null instead of opening a
			// reader.
			if (query == "")
			{
				return null;
			}
			// The metadata readers open their queries with a fixed timeout value of 10 and no
			// reader info.
			return OpenReader(query, 10, null);
        }
        //--------------------------------------------------------------------
        /// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
        //--------------------------------------------------------------------
        public virtual IDataReader OpenForeignKeyConstraintInfoReader(
			string pkTableCatalog, 
			string pkTableSchema, 
			string pkTableName,
			string fkTableCatalog, 
			string fkTableSchema, 
			string fkTableName)
		{
			// Single-pair form of the foreign key reader. Each name is one value instead of an
			// array, and the null and empty rules match the bulk form.
			if (Server == null)
			{
				return null;
			}
			string query = Server.BuildForeignKeyConstraintInfoQuery(
				pkTableCatalog, 
				pkTableSchema, 
				pkTableName, 
				fkTableCatalog, 
				fkTableSchema, 
				fkTableName);

			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			if (query == "")
			{
				return null;
			}
			return OpenReader(query, 10, null);
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenBulkConstraintsInfoReader(
			string[] constraintCatalogs, 
			string[] constraintSchemas,
			string[] tableCatalogs,
			string[] tableSchemas,
			string[] tableNames,
			string[] constraintNames,
			string[] constraintTypes)
		{
			if (Server == null)
			{
				return null;
			}
			// The seven arrays go to the server unchanged; how they are combined into criteria is
			// left to the server's query builder.
			string query = Server.BuildBulkConstraintsInfoQuery(
				constraintCatalogs, 
				constraintSchemas,
				tableCatalogs, 
				tableSchemas, 
				tableNames,
				constraintNames,
				constraintTypes);

			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			if (query == "")
			{
				return null;
			}
			return OpenReader(query, 10, null);
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenConstraintsInfoReader(
			string constraintCatalog, 
			string constraintSchema, 
			string tableCatalog,
			string tableSchema,
			string tableName,
			string constraintName,
			string constraintType)
		{
			if (Server == null)
			{
				return null;
			}
			// Single-value form of the constraints reader; any of the names may be passed as the
			// server allows.
			string query = Server.BuildConstraintsInfoQuery(
				constraintCatalog, 
				constraintSchema, 
				tableCatalog, 
				tableSchema, 
				tableName, 
				constraintName, 
				constraintType);

            if (query == null)
            {	
				throw Messager.BuildErrorMessage("WRITER_044");
            }
            if (query == "")
            {
                return null;
            }
            return OpenReader(query, 10, null);
        }
        //--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
        /// </summary>
        //--------------------------------------------------------------------
		public virtual IDataReader OpenCheckConstraintsInfoReader(
			string constraintCatalog, 
			string constraintSchema, 
			string constraintName)
		{
			if (Server == null)
			{
				return null;
			}
			// Only catalog, schema and constraint name select the check constraints; no table is
			// involved.
			string query = Server.BuildCheckConstraintsInfoQuery(
				constraintCatalog, 
				constraintSchema, 
				constraintName);

            if (query == null)
            {	
				throw Messager.BuildErrorMessage("WRITER_044");
            }
            if (query == "")
            {
                return null;
            }
            return OpenReader(query, 10, null);
        }

        //--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenBulkConstraintColumnInfoReader(
			string[] tableCatalogs,
			string[] tableSchemas,
			string[] tableNames,
			string[] constraintCatalogs,
			string[] constraintSchemas,
			string[] constraintNames)
		{
			if (Server == null)
			{
				return null;
			}
			// Bulk reader for constraint columns. It follows the same pattern of a null server, a
			// null query or an empty query.
			string query = Server.BuildBulkConstraintColumnInfoQuery(
				tableCatalogs, 
				tableSchemas, 
				tableNames, 
				constraintCatalogs, 
				constraintSchemas, 
				constraintNames);

			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			if (query == "")
			{
				return null;
			}
			return OpenReader(query, 10, null);
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenConstraintColumnInfoReader(
			string tableCatalog, 
			string tableSchema, 
			string tableName, 
			string columnName,
			string constraintCatalog, 
			string constraintSchema, 
			string constraintName)
		{
			if (Server == null)
			{
				return null;
			}
			// The column name narrows the result to one column's constraint membership when the
			// server's builder uses it.
			string query = Server.BuildConstraintColumnInfoQuery(
				tableCatalog, 
				tableSchema, 
				tableName, 
				columnName, 
				constraintCatalog, 
				constraintSchema, 
				constraintName);

			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			if (query == "")
			{
				return null;
			}
			return OpenReader(query, 10, null);
		}
        //--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenBulkColumnInfoReader(
			string[] tableCatalogs, 
			string[] tableSchemas, 
			string[] tableNames)
		{
			if (Server == null)
			{
				return null;
			}
			// Table catalogs, schemas and names are passed as parallel arrays to the server
			// builder.
			string query = Server.BuildBulkColumnInfoQuery(	
				tableCatalogs, 
				tableSchemas, 
				tableNames);

			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			if (query == "")
			{
				return null;
			}
			return OpenReader(query, 10, null);
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenColumnInfoReader(
			string tableCatalog, 
			string tableSchema, 
			string tableName, 
			string columnName)
		{
			if (Server == null)
			{
				return null;
			}
			string query = Server.BuildColumnInfoQuery(	
				tableCatalog, 
				tableSchema, 
				tableName, 
				columnName);

            // Unlike the constraint readers, an empty query text is not turned into null here; it
            // goes straight to OpenReader.
            if (query == null)
            {	
				throw Messager.BuildErrorMessage("WRITER_044");
            }
			return OpenReader(query, 10, null);
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenTablesInfoReader(string tableCatalog, string userSchemaName)
		{
			if (Server == null)
			{
				return null;
			}
			string query = Server.BuildTablesInfoQuery(tableCatalog, userSchemaName);
			// As with the column reader, only a null query raises the WRITER_044 error; an empty
			// text is still opened.
			if (query == null)
			{	
				throw Messager.BuildErrorMessage("WRITER_044");
			}
			return OpenReader(query, 10, null);
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenUserSchemasInfoReader(string catalogName)
		{
			// Gives the same results as the other metadata readers but through one exit point. A
			// null server or an empty query leaves reader as null.
			IDataReader reader = null;
			if (Server != null)
			{
				string query = Server.BuildUserSchemasInfoQuery(catalogName);
				if (query == null)
				{	
					throw Messager.BuildErrorMessage("WRITER_044");
				}
				if (query != "")
				{
					reader = OpenReader(query, 10, null);
				}
			}
			return reader;
		}	
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenCatalogReader()
		{
			// The catalog query takes no parameters; the reader stays null when the server is
			// missing or returns empty text.
			IDataReader reader = null;
			if (Server != null)
			{
				string query = Server.BuildCatalogQuery();
				if (query == null)
				{	
					throw Messager.BuildErrorMessage("WRITER_044");
				}
				if (query != "")
				{
					reader = OpenReader(query, 10,null);
				}
			}
			return reader;
		}
		//--------------------------------------------------------------------
		/// <summary>
		/// Построение комманд для извлечения информации у сервера БД.
		/// </summary>
		//--------------------------------------------------------------------
		public virtual IDataReader OpenTypesReader()
		{
			// Reads the server's data type list under the same null and empty rules as the catalog
			// reader.
			IDataReader reader = null;
			if (Server != null)
			{
				string query = Server.BuildTypesQuery();
				if (query == null)
				{	
					throw Messager.BuildErrorMessage("WRITER_044");
				}
				if (query != "")
				{
					reader = OpenReader(query, 10, null);
				}
			}
			return reader;
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public virtual object GetMaxColumnValue(string storageName, IxField field, int timeOut, object storageInfo)
		{
			// Server is used without a null check here. The storageInfo argument is not passed on,
			// and OpenReader receives null reader info.
			string query = Server.GetMaxColumnValueStatement(storageName, field.Name);
			
			IDataReader reader = null;
			try
			{
				// Every row is read and the first column is kept, so the result is the last row's
				// value. With no rows the result is null.
				object retObject = null;
				reader = OpenReader(query, timeOut, null);
				while(reader.Read())
				{
					retObject = reader.GetValue(0);
				}
				return retObject;
			}
			finally
			{
				if (reader != null)
				{	
					reader.Close();
				}
			}
		}
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Возвращает записей в указанной таблице
		/// </summary>
		//-----------------------------------------------------------------------------------------
		public virtual int GetRecordCount(string storageName, int timeOut, object storageInfo)
		{
			// A null statement from the server returns -1 without touching the database.
			string query = Server.RecordCountStatement(storageName);

			if (query == null)
			{
				return -1;
			}

			IDataReader reader = null;
			try
			{	
				// Only the first row's first column is used. For example, a count returned as the
				// 64-bit value 42 becomes the int 42. With no rows the method returns -1, and the
				// reader is closed in the finally block in both cases.
				reader = OpenReader(query, timeOut, storageInfo);
				while(reader.Read())
				{
					object o = reader.GetValue(0);
					return Convert.ToInt32(o);
				}
				return -1;
			}
			finally
			{
				if (reader != null)
				{	
					reader.Close();
				}
			}
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public virtual CxColumn[] GetSchema(IDataReader reader)
		{
			// Schema row i is paired with GetFieldType(i). The rows must therefore follow the
			// reader's field order, and GetSchemaTable must return a table.
			DataTable schema = reader.GetSchemaTable();
			
			CxColumn[] columns = new CxColumn[schema.Rows.Count];
			for(int i = 0; i < schema.Rows.Count; i++)
			{
				DataRow row = schema.Rows[i];
				columns[i] = CreateColumnByReaderRow(row, reader.GetFieldType(i));
			}
			return columns;
		}
		
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public virtual CxColumn[] GetSchema(string storageName, object storageInfo)
		{
			IDataReader reader = null;
			
			try
			{
				// The structure query is opened with a timeout of 1000. The reader is closed in
				// the finally block even when building the columns throws.
				string query = Server.BuildStorageStructureQuery(storageName);
				reader = OpenReader(query, 1000, storageInfo);				

				CxColumn[] columns = GetSchema(reader);
				
				return columns;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		//-----------------------------------------------------------------------------------------
		protected virtual CxColumn CreateColumnByReaderRow(DataRow row, Type type)
		{
			// Only ColumnName, ColumnSize, NumericPrecision, NumericScale and AllowDBNull are
			// read. Null sizes, precisions and scales become 0, for example a text column with a
			// null NumericPrecision gets precision 0.
			string name = (string)row["ColumnName"];
			NxLogicalDataType logicalType = TypeToLogicalDataType(type);
			int length = row.IsNull("ColumnSize") ? 0 : Convert.ToInt32(row["ColumnSize"]);
			int precision = row.IsNull("NumericPrecision") ? 0 : Convert.ToInt32(row["NumericPrecision"]);
			int scale = row.IsNull("NumericScale") ? 0 : Convert.ToInt32(row["NumericScale"]);
			bool nullable = Convert.ToBoolean(row["AllowDBNull"]);

			// A first column with null type maps is built only so that CxTypeMapper can derive the
			// server-specific type texts from its logical type and sizes.
			CxColumn column = new CxColumn(name, logicalType, length, precision, scale, nullable, 
				(string)null, (string)null);
			
			string baseTypeMap = CxTypeMapper.GetBaseTypeMap(Server, column);
			string fullTypeMap = CxTypeMapper.GetFullTypeMap(Server, column);
			
			// Missing maps become empty strings, so the returned column never carries a null type
			// map.
			if (baseTypeMap == null)
			{
				baseTypeMap = "";
			}
			if (fullTypeMap == null)
			{
				fullTypeMap = "";
			}

			return new CxColumn(name, logicalType, length, precision, scale, nullable, baseTypeMap, fullTypeMap);
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		protected NxLogicalDataType TypeToLogicalDataType(Type type)
		{
			// The first matching CLR type wins. Both floating types and decimal map to Decimal.
			// All signed and unsigned 16-, 32- and 64-bit integers map to Integer. Any type not
			// listed, for example byte or char, falls through to String.
			if (typeof(byte[]) == type)
			{
				return NxLogicalDataType.Binary;
			}
			if (typeof(Boolean) == type)
			{
				return NxLogicalDataType.Boolean;
			}
			if (typeof(DateTime) == type)
			{
				return NxLogicalDataType.Datetime;
			}
			if (typeof(double) == type || typeof(float) == type)
			{
				return NxLogicalDataType.Decimal;
			}
			if (typeof(Guid) == type)
			{
				return NxLogicalDataType.Guid;
			}
			if (typeof(Int16) == type || typeof(Int32) == type || typeof(Int64) == type ||
				typeof(UInt16) == type || typeof(UInt32) == type || typeof(UInt64) == type)
			{
				return NxLogicalDataType.Integer;
			}
			if (typeof(string) == type)
			{
				return NxLogicalDataType.String;
			}
			if (typeof(decimal) == type)
			{
				return NxLogicalDataType.Decimal;
			}

			return NxLogicalDataType.String; 
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		protected Type LogicalDataTypeToType(NxLogicalDataType logicalType)
		{
			// This is not the exact inverse of TypeToLogicalDataType. Decimal always gives double
			// and Integer always gives int. A decimal column round-trips to double, and an Int64
			// round-trips to int; any other logical type gives string.
			if (NxLogicalDataType.Binary == logicalType)
			{
				return typeof(byte[]);
			}
			if (NxLogicalDataType.Boolean == logicalType)
			{
				return typeof(Boolean);
			}
			if (NxLogicalDataType.Datetime == logicalType)
			{
				return typeof(DateTime);
			}
			if (NxLogicalDataType.Decimal == logicalType)
			{
				return typeof(double);
			}
			if (NxLogicalDataType.Guid == logicalType)
			{
				return typeof(Guid);
			}
			if (NxLogicalDataType.Integer == logicalType)
			{
				return typeof(int);
			}
			return typeof(string);
		}

		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public static CxColumn[] ConvertIxFieldToCxColumn(ICollection fields)
		{
			// The array is sized from Count and filled in enumeration order. Each element must be
			// an IxField, or the foreach cast throws.
			CxColumn[] columns = new CxColumn[fields.Count];
			int i = 0;
			foreach(IxField field in fields)
			{
				columns[i++] = new CxColumn(field);
			}
			return columns;
		}
	}
}
