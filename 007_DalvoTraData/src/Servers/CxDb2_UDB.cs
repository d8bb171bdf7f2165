/*
 * Builds the DB2 UDB forms of the column-info and storage-existence queries from a storage name
 * split into at most catalog, schema and table parts.
 */
using System;

namespace DalvoTra.Data.Servers
{
	public	class CxDb2_UDB : CxDb2
	{
		public override string ServerType {	get {return "DB2_UDB";}}

		public CxDb2_UDB( CxAbstractConnection connection ):base(connection)
		{
			m_NodeName = "DB2_UDB";
		}

		public override string BuildStorageColumnInfoQuery( string storageName )
		{
			string[] parts = SplitStrorageName( storageName,LeftQuote,RightQuote );
			string catalog = null, owner = null,tableName = null;
			tableName = parts[parts.Length - 1];
			// The last part is the table, the one before it is the schema and the one before that
			// is the catalog, so a two-part name gives only schema and table filters.
			if ( parts.Length >= 2 )
				owner = parts[parts.Length - 2];
			if (parts.Length >= 3 )
				catalog = parts[parts.Length - 3];
			string query = GetQueryFromResource(STORAGE_COL_INFO);
			if (catalog != null)
				query += " AND TABLE_CATALOG = '" + PrepareSQLStr(catalog)+"' ";
			if (owner != null)
				query += " AND TABLE_SCHEMA = '"+PrepareSQLStr(owner)+"' ";
			if (tableName != null)
				query += " AND TABLE_NAME = '"+PrepareSQLStr(tableName)+"' ";
			query += " ORDER BY TABLE_SCHEMA,TABLE_NAME,ORDINAL_POSITION  FOR FETCH ONLY";
			return query;
		}

		public override string IsStorageExistsStatement(string strorageName)
		{
			// Splits with the double quote as both quote characters instead of LeftQuote and
			// RightQuote, and filters on NAME and CREATOR.
			string[] parts = SplitStrorageName(strorageName,'"','"');
			string whereClause = "NAME='"+PrepareSQLStr(parts[parts.Length - 1])+"'";
			if (parts.Length - 2 >= 0)
				whereClause += " AND CREATOR='"+PrepareSQLStr(parts[parts.Length - 2])+"'";
			string query = GetQueryFromResource(IS_STORAGE_EXISTS);
			// The built condition replaces the __WHERE_CLAUSE__ placeholder in the resource query.
			query = query.Replace("__WHERE_CLAUSE__",whereClause);
			return query;
		}

	}
}
