/*
 * Supplies MSSQL-specific SQL for a SQL-92 base server: bracket quoting, column type names,
 * storage lookups and bulk metadata queries. The four bulk builders all feed one private
 * BuildBulkQuery, passing null for the arrays a query type does not use. BuildBulkQuery expands a
 * resource template once for each run of entries that share a catalog. GetVersionServer reads the
 * major version from the server's version string, and IsValidServerVersion uses it to accept only
 * versions 1 to 8.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Data.Servers
{
	public class CxMSSQLServer : CxSQL92Server
	{

		#region Overrides
		/// <summary>
		/// All four name levels (catalog, owner, table, column) are treated as case sensitive.
		/// </summary>
		public override bool IsCatalogCaseSensitive	{get	{return true;}	}

		public override bool IsOwnerCaseSensitive {	get	{return true;}	}

		public override bool IsTableCaseSensitive {get{return true;}}

		public override bool IsColumnCaseSensitive {get		{return true;}}

		public override string ServerType
		{
			get{return "MSSQL";}
		}
		/// <summary>
		/// Returns a new one-element array holding dbo on each call.
		/// </summary>
		public override string[] AlternativeOwners { get {return new string[]{"dbo"};}}
		#endregion

		public CxMSSQLServer (CxAbstractConnection connection):base(connection)
		{
			m_NodeName = ServerType;
		}

		#region Overrides
		public override string WrapColumnName (string columnName)
		{
			// E.g. Order Date becomes [Order Date].
			return "["+columnName+"]";
		}

		public override string WrapStorageName(string storageName)
		{
			return WrapStorageName(storageName,'[',']');
		}

		#endregion

		#region Bulk queries
		public override string BuildBulkConstraintsInfoQuery(string[] constraintCatalogs,string[] constraintSchemas,string[] tableCatalogs,string[] tableSchemas,string[] tableNames,
									string[] constraintNames,string[] constraintTypes)
		{
			// Uses only the constraint and table arrays; the six pk and fk array slots are passed
			// as null.
			return BuildBulkQuery(constraintCatalogs,constraintSchemas,tableCatalogs,tableSchemas,tableNames,
				constraintNames,constraintTypes,null,null,null,null,null,null,BulkQueryType.ConstraintsInfo
				);
		}

		public override string BuildBulkForeignKeyConstraintInfoQuery(
											string[] pkTableCatalogs,string[] pkTableSchemas,string[] pkTableNames,
											string[] fkTableCatalogs,string[] fkTableSchemas,string[] fkTableNames)
		{
			// Fills only the pk and fk arrays, and the entry count comes from pkTableNames.
			return BuildBulkQuery(null,null,null,null,null,null,null,
							pkTableCatalogs,pkTableSchemas,pkTableNames,
							fkTableCatalogs,fkTableSchemas,fkTableNames,
							BulkQueryType.ForeignKeyConstraintInfo
						);
		}

		public override string BuildBulkConstraintColumnInfoQuery(string[] tableCatalogs,string[] tableSchemas,string[] tableNames,								string[] constraintCatalogs,string[] constraintSchemas,string[] constraintNames)
		{
			// The arguments are reordered here: BuildBulkQuery takes the constraint catalogs and
			// schemas before the table arrays.
			return BuildBulkQuery(constraintCatalogs,constraintSchemas,tableCatalogs,tableSchemas,
				tableNames,constraintNames,null,
				null,null,null,null,null,null,
				BulkQueryType.ConstraintColumnInfo);
		}

		public override string BuildBulkColumnInfoQuery(string[] tableCatalogs,string[] tableSchemas,string[] tableNames)
		{
			// The per-catalog column query is embedded into the outer BULK_COLUMN_INFO template
			// through its <__BulkCatalogColumnInfoQuery_> placeholder.
			string queryPart = BuildBulkQuery(null,null,tableCatalogs,tableSchemas,
				tableNames,null,null,
				null,null,null,null,null,null,
				BulkQueryType.ColumnInfo);

			string query =  GetQueryFromResource(BULK_COLUMN_INFO);
			query = query.Replace("<__BulkCatalogColumnInfoQuery_>",queryPart);
			return query;
		}

		public override string BuildCheckConstraintsInfoQuery(string constraintCatalog,string constraintSchema,string constraintName)
		{
			string query = GetQueryFromResource(CHECK_CONSTR_INFO);
			// Each token is replaced wherever it occurs, in this order, including inside values
			// inserted by an earlier call.
			query  = query.Replace("CATALOG_",constraintCatalog);
			query  = query.Replace("SCHEMA_",constraintSchema);
			query  = query.Replace("NAME_",constraintName);
			return query;
		}
		#endregion

		#region Overrides
		public override string BuildStorageColumnInfoQuery( string storageName )
		{
			// Splits the name the same way as the other name-based builders; missing parts stay
			// null for BuildColumnInfoQuery.
			string[] parts = SplitStrorageName( storageName,LeftQuote,RightQuote );
			string catalog = null, owner = null,tableName = null;
			tableName = parts[parts.Length - 1];
			if ( parts.Length >= 2 )
				owner = parts[parts.Length - 2];
			if (parts.Length >= 3 )
				catalog = parts[parts.Length - 3];
			return BuildColumnInfoQuery(catalog,owner,tableName,null);
		}

		public override bool IsColMapDemanding{get	{return false;}	}

		public override string TransformQuery(string query, ICollection fetchedColumns)
		{
			string columnList = "";
			foreach (CxColumn col in fetchedColumns)
			{
				if (columnList != "")
					columnList += ",";
				columnList += WrapColumnName(col.Name);
			}
			// Wraps the original query as derived table t and selects only the fetched columns,
			// e.g. Id and Name give SELECT [Id],[Name] FROM ( query ) t.
			return "SELECT "+columnList+" \r\n  FROM ( \r\n"+query+"\r\n) t";
		}

		public override string IsStorageExistsStatement(string storageName)
		{
			string[] parts = SplitStrorageName(storageName,LeftQuote,RightQuote);
			string catalog = null, owner = null,tableName = null;
			tableName = parts[parts.Length - 1];
			if ( parts.Length >= 2 )
				owner = parts[parts.Length - 2];
			if (parts.Length >= 3 )
				catalog = parts[parts.Length - 3];
			string query = GetQueryFromResource(IS_STORAGE_EXISTS);
			if (catalog != null)
				query = query.Replace("<__CATALOG_>","["+catalog+"].");
			else
				query = query.Replace("<__CATALOG_>","");
			// Owner and table filters use u.name and obj.name from the template, with single
			// quotes doubled.
			if (owner != null)
				query += " and u.name = '"+owner.Replace("'","''")+"' \r\n ";
			if (tableName != null)
				query += " and obj.name = '"+tableName.Replace("'","''")+"'";
			return query;
		}

		/// <summary>
		/// Integer columns always map to bigint, whatever the column's size.
		/// </summary>
		protected override string BuildIntColumnType( CxColumn column ){return "bigint";}

		protected override string BuildStringColumnType( CxColumn column )
		{
			// Lengths up to 8000 map to varchar(n), e.g. 255 gives varchar(255); longer or
			// negative lengths map to Text.
			if ( column.Length > 8000 || column.Length < 0 )
				return "Text";
			else
				return "varchar("+column.Length+")";
		}

		protected override string BuildDecimalColumnType( CxColumn column )
		{
			// E.g. precision 18 and scale 2 give decimal(18,2).
			return "decimal("+column.Precision+","+column.Scale+")";
		}

		protected override string BuildDateTimeColumnType( CxColumn column ){ return "datetime"; 	}

		protected override string BuildBinaryColumnType( CxColumn column )
		{
			// Same 8000 limit as strings; shorter binary columns keep an exact binary size.
			if ( column.Length > 8000 || column.Length < 0 )
				return "image";
			else 
				return "binary("+column.Length+")";
		}

		protected override string BuildBolleanColumnType( CxColumn column ){	return "bit";}

		protected override string BuildGuidColumnType( CxColumn column ){return "uniqueidentifier";}
		#endregion

		#region Utils
		/// <summary>
		/// Builds one UNION ALL query covering all entries, where the query type selects the
		/// resource template and the array whose length is the entry count. Consecutive entries
		/// with the same catalog share one copy of the template, whose __JOIN_TABLE__ receives a
		/// UNION ALL of one SELECT per entry. Copies for different catalogs are joined by UNION
		/// ALL. Grouping only joins neighbours: catalogs A, A, B, A give three template copies,
		/// while the same entries sorted by catalog give two.
		/// </summary>
		private string BuildBulkQuery(string[] constraintCatalogs,string[] constraintSchemas,string[] tableCatalogs,
									string[] tableSchemas,string[] tableNames,
									string[] constraintNames,string[] constraintTypes,
									string[] pkTableCatalogs,string[] pkTableSchemas,string[] pkTableNames,
									string[] fkTableCatalogs,string[] fkTableSchemas,string[] fkTableNames,
									BulkQueryType queryType)
		{
			string resultQuery = "";
			int tableCount = 0;
			switch(queryType)
			{
				case BulkQueryType.ConstraintsInfo : 
						resultQuery = GetQueryFromResource(BULK_CATALOG_CONSTR_INFO);
						tableCount = constraintNames.Length;
						break;
				case BulkQueryType.ForeignKeyConstraintInfo : 
						resultQuery = GetQueryFromResource(BULK_CATALOG_FK_INFO);
						tableCount = pkTableNames.Length;
						break;
				case BulkQueryType.ConstraintColumnInfo :
						resultQuery = GetQueryFromResource(BULK_CATALOG_CONSTR_COL_INFO);
						tableCount = tableNames.Length;
						break;
				case BulkQueryType.ColumnInfo :
						resultQuery = GetQueryFromResource(BULK_CATALOG_COLUMN_INFO);
						tableCount = tableNames.Length;
						break;
			}
			// A query type not handled above leaves the template empty, and an empty string is
			// returned.
			if (resultQuery == "")
				return resultQuery;

			string returnQuery = "";
			int tableIndx = 0;
			do
			{
				string catalogName = "";
				switch(queryType)
				{
					// Constraint and foreign key queries take the catalog from Nvl over the
					// constraint or pk catalog and the table or fk catalog; the other two types
					// use the table catalog directly.
					case BulkQueryType.ConstraintsInfo  :catalogName = CxUtils.Nvl(constraintCatalogs[tableIndx],tableCatalogs[tableIndx]);
												break;
					case BulkQueryType.ForeignKeyConstraintInfo : 
												catalogName = CxUtils.Nvl(pkTableCatalogs[tableIndx],fkTableCatalogs[tableIndx]);
												break;
					case BulkQueryType.ConstraintColumnInfo:
					case BulkQueryType.ColumnInfo : 
												catalogName = tableCatalogs[tableIndx];	
												break;
				}

				string queryPart = resultQuery;
				// The Nvl fallback for __TABLE_CATALOG_STR__ is the text NULL, while
				// __TABLE_CATALOG__ falls back to an empty string.
				queryPart = queryPart.Replace("__TABLE_CATALOG_STR__",CxUtils.Nvl(catalogName,"NULL"));
				queryPart = queryPart.Replace("__TABLE_CATALOG__",CxUtils.Nvl(catalogName,""));

				string joinTables_constraintInfo = "";
				bool isFirstTable = true;
				bool IsEqual = true;
				// The loop exits before the next entry when its catalog differs.
				do //Collect all records for the current catalog
				{

					if (joinTables_constraintInfo != "")
						joinTables_constraintInfo += " union all\r\n";

					bool isPrevColumnNULL = true;
					//BEGIN SELECT
					joinTables_constraintInfo += "SELECT ";
					// All nine calls run for every query type in the same order, and each returned
					// flag is passed into the next call.
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref constraintSchemas,tableIndx,isFirstTable," as CONSTRAINT_SCHEMA",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref tableSchemas,tableIndx,isFirstTable," as TABLE_SCHEMA",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref tableNames,tableIndx,isFirstTable," as TABLE_NAME",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref constraintNames,tableIndx,isFirstTable," as CONSTRAINT_NAME",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref constraintTypes,tableIndx,isFirstTable," as CONSTRAINT_TYPE",isPrevColumnNULL);

					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref pkTableSchemas,tableIndx,isFirstTable," as PK_TABLE_SCHEMA",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref pkTableNames,tableIndx,isFirstTable," as PK_TABLE_NAME",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref fkTableSchemas,tableIndx,isFirstTable," as FK_TABLE_SCHEMA",isPrevColumnNULL);
					isPrevColumnNULL = AddToJoinTableQuery(ref joinTables_constraintInfo,ref fkTableNames,tableIndx,isFirstTable," as FK_TABLE_NAME",isPrevColumnNULL);
					//END SELECT

						//MAIN CYCLE
					tableIndx++;
					isFirstTable = false;
					IsEqual = true;
					// After the index advances, the next entry's catalog is compared using the
					// rule that chose catalogName; past the last entry no comparison is made.
					if (tableIndx < tableCount)
					switch(queryType)
					{
						case BulkQueryType.ConstraintsInfo:
							IsEqual = (catalogName == CxUtils.Nvl(constraintCatalogs[tableIndx],tableCatalogs[tableIndx]));
							break;
						case BulkQueryType.ForeignKeyConstraintInfo:
							IsEqual = (catalogName == CxUtils.Nvl(pkTableCatalogs[tableIndx],fkTableCatalogs[tableIndx]));
							break;
						case BulkQueryType.ConstraintColumnInfo:
						case BulkQueryType.ColumnInfo : 
							IsEqual = (catalogName == tableCatalogs[tableIndx]);	
							break;
					}
					//END OF MAIN CYCLE
				}
				while(tableIndx < tableCount && IsEqual != false);
			
				// The separator goes only between template copies, never before the first.
				if (returnQuery != "" && queryPart != "")
					returnQuery += "\r\n union all \r\n";

				queryPart = queryPart.Replace("__JOIN_TABLE__", joinTables_constraintInfo);

				if (queryPart != "")
					returnQuery += queryPart;
			}
			while(tableIndx < tableCount);
			return returnQuery;
		}

		protected int GetVersionServer()
		{
			string version = GetVersionServerStr();
			// Takes the text between " - " and the next dot, e.g. "Server - 9.00.1399" gives "9"
			// and so 9. A string missing either marker, or with a non-numeric major, gives 0.
			int pos1 = version.IndexOf(" - ",0);
			if (pos1 == -1)
				return 0;
			int pos2 = version.IndexOf(".",pos1+1);
			if (pos2 == -1)
				return 0;
			version = version.Substring(pos1+3,pos2-pos1-3);
			int result = 0;
			if (int.TryParse(version,out result) == true)
				return result;
			return 0;
		}

		public override bool IsValidServerVersion()
		{
			int val = GetVersionServer();
			// Accepts majors 1 to 8; 0 from an unparsable string is rejected, and the 2005
			// subclass overrides this check to accept 9 and above.
			return val <= 8 && val > 0;
		}
		#endregion
	}
}
