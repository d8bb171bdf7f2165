using System;
using System.Data;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.Data.Servers {
	/// <summary>
	/// Provides a means of connecting to a Sybase data source
	/// </summary>
	public class CxSyBase : CxSQL92Server {
		/// <summary>
		/// Gets a server name
		/// </summary>
		public override string ServerType {
			get {
				return "SYBASE";
			}
		}
		/// <summary>
		/// The symbol that should be put in the beginning of object name in order to encode it from forbidden symbols
		/// </summary>
		public override char LeftQuote {
			get {
				return '"';
			}
		}
		/// <summary>
		/// The symbol that should be put in the end of object name in order to encode it from forbidden symbols
		/// </summary>
		public override char RightQuote {
			get {
				return '"';
			}
		}
		///<summary>Public constructor. Initializes the connectionstring for the SqlConnection.
		/// 
		/// Parse parameters from the connection string, stores them in the hash table (within
		///	CxAbstractServer class. Construct object to store connection specific info if it
		/// is needed or report error if some required object is missing
		///</summary> 
		/// <param name="connection">The connection that contains pama etry of thos particular connection</param>
		public CxSyBase(CxAbstractConnection connection) : base(connection) {
			this.m_NodeName=this.ServerType;
		}
		/// <summary>
		/// Method allows wrap particular column name in appropriate way so that it can be safely
		/// used in queries (without conflicts if the name is keyword, or contains some invalied symbols in it).
		/// </summary>
		/// <param name="columnName">A name to encode</param>
		/// <returns>Encoded name of the column</returns>
		public override string WrapColumnName(string columnName) {
			// The name is not escaped; an embedded double quote would end the identifier early.
			return "\""+columnName+"\"";
		}
		/// <summary>
		/// This method splits full specification of the storage into particular levels,
		/// unwrapps each (read from) and than puts all level together to gain the real name of the storage
		/// on the Database
		/// </summary>
		/// <param name="storageName">Full specified name of the storage that contains levels separated by LeftQuote and RightQuote</param>
		/// <returns>Unwrapped name of the stogare that doesn't contains wraps</returns>
		public override string UnWrapStorageName(string storageName) {
			string[] storageParts=SplitStrorageName(storageName,'"','"');
			// Only the last part, the object name, is returned; schema and owner parts are
			// dropped.
			return storageParts[storageParts.Length-1];
		}
		/// <summary>
		/// Method wraps full name of the database storage, such as Table/DataBaseView/StoredProcedure/etc.
		/// into the form, that contains the information about this particular storage
		/// </summary>
		/// <param name="storageName">Storage name (name to wrap)</param>
		/// <returns>Wrapped storage name</returns>
		public override string WrapStorageName(string storageName) {
			return WrapStorageName(storageName,'"','"');
		}
		/// <summary>
		/// Method builds query to get from database the information about the structure of the specified
		/// storage (columns, their types, etc.)
		/// </summary>
		/// <param name="storageName">Storage name to get info about</param>
		/// <returns>The query to get info about structure of the storage</returns>
		public override string BuildStorageColumnInfoQuery(string storageName){
			string query=GetQueryFromResource(STORAGE_COL_INFO);
			string[] storages=this.SplitStrorageName(storageName,LeftQuote,RightQuote);
			string tableName=storages[storages.Length-1];
			string tableSchema=null;
			if(storages.Length>=2) {
				// With two or more parts, the one before the name is taken as the schema.
				tableSchema=storages[storages.Length-2];
			}
			if(tableSchema!=null) {
				// The values are passed through PrepareSQLStr before being put into the
				// single-quoted literals.
				query+=" AND TABLE_SCHEMA = '"+PrepareSQLStr(tableSchema)+"' \r\n";
			}
			if(tableName!=null) {
				query+=" AND TABLE_NAME = '"+PrepareSQLStr(tableName)+"' \r\n";
			}
			// The resource query must end in a WHERE clause so that the appended AND conditions
			// form valid SQL.
			query+=" ORDER BY TABLE_SCHEMA,TABLE_NAME,ORDINAL_POSITION";
			return query;
		}
		/// <summary>
		/// Method returns <c>true</c> if the column map is required so that data for that columns 
		/// can be retrieved, otherwise false
		/// </summary>
		public override bool IsColMapDemanding {
			get {
				return false;
			}
		}
		/// <summary>
		/// Transforms simple query into wrapped one
		/// </summary>
		/// <param name="query">The simple query to convert</param>
		/// <param name="fetchedColumns">Provide a subset of columns only to be fetched from the result of the query</param>
		/// <returns>Converted query</returns>
		public override string TransformQuery(string query,ICollection fetchedColumns) {
			string strFields="";
			// fetchedColumns must not be null and must hold CxColumn items; if it is empty, the
			// SELECT list is left empty.
			foreach(CxColumn theColumn in fetchedColumns) {
				if(strFields!="")
					strFields+=",";
				strFields+=WrapColumnName(theColumn.Name);
			}
			return 
				"SELECT "+strFields+" \r\n"
				+"  FROM ( \r\n"
				+query+"\r\n"
				+") t";
		}
		/// <summary>
		/// Sybase doesn't supports this type of query
		/// </summary>
		/// <param name="storageName">Table to check</param>
		/// <returns><c>null</c></returns>
		public override string IsStorageExistsStatement(string storageName){
			// A null result signals that no existence-check statement is available for this
			// server.
			return null;
		}
		/// <summary>
		/// Method returns the ADO.NET type in correspondence to the type of the column.
		/// The type of the column by default is one of the types mentioned above
		/// by default.
		/// </summary>
		/// <param name="field">The column to return the type for</param>
		/// <returns>.NET DbType value</returns>
		public override DbType ToDbType(IxField field) {
			if(field.LogicalDataType==NxLogicalDataType.String)
				return DbType.AnsiString;
			return base.ToDbType(field);
		}
		/// <summary>
		/// This method resolves the column type for integer logical type
		/// </summary>
		/// <param name="column">Object to resolve</param>
		/// <returns>The text bit of column type for integer</returns>
		protected override string BuildIntColumnType(CxColumn column) {
			return "int";
		}
		/// <summary>
		/// This method resolves the decimal type for the column
		/// </summary>
		/// <param name="column">Object to resolve</param>
		/// <returns>The text bit of column type for decimal</returns>
		protected override string BuildDecimalColumnType(CxColumn column) {
			return "decimal("+column.Precision+","+column.Scale+")";
		}
		/// <summary>
		/// This method resolves the string type for the column
		/// </summary>
		/// <param name="column">Object to resolve</param>
		/// <returns>The text bit of column type for string</returns>
		protected override string BuildStringColumnType(CxColumn column) {
			return "varchar("+column.Length+")";
		}
		/// <summary>
		/// This method resolves the DateTime type for the column
		/// </summary>
		/// <param name="column">Object to resolve</param>
		/// <returns>The text bit of column type for date</returns>
		protected override string BuildDateTimeColumnType(CxColumn column) {
			// Datetime columns are created as "datetime".
			return "datetime";
		}
	}
}
