/*
 * Adapts the Sybase server layer to ASE. Double quotes are the quote characters, and table and
 * owner names are case sensitive. Metadata queries come from stored resource texts whose
 * placeholders are filled in. The bulk builders turn parallel arrays of schema and object names
 * into a join table through BuildJoinTable. When the resource text is empty, it is returned
 * unchanged and no join table is built.
 */
namespace DalvoTra.Data.Servers
{
	using System;
	using DalvoTra.Utils;
		
	/// <summary>
	/// Summary description for CxSyBaseASEServer.
	/// </summary>
	public class CxSyBaseASEServer : CxSyBase
	{
      protected string m_ServerVersion;

	 
      public override string ServerType { get{ return "SYBASEASE";} }
      /// <summary>
      /// ServerTyperMNE reports "SYBASE" while ServerType names the ASE variant.
      /// </summary>
      public override string ServerTyperMNE { get{ return "SYBASE";} }

      public override char LeftQuote { get{ return '"';} }
      public override char RightQuote { get{ return '"';} }
      public override bool IsTableCaseSensitive { get{ return true; } }
      public override bool IsOwnerCaseSensitive { get{ return true; } }

      public override string WrapStorageName(string storageName)
      {
         string[] levels = SplitStrorageName(storageName, '"', '"');
         // Keeps only the last two dot-separated levels, owner and name, so a leading catalog
         // level is dropped; a single-level name is returned on its own.
         if(levels.Length < 2) return levels[levels.Length-1];
         // The two levels are joined with a dot as SplitStrorageName returns them, without adding
         // quote characters.
         return levels[levels.Length-2] + "." + levels[levels.Length-1];
      }
      public override string WrapColumnName(string columnName)
      {
         // Column names are returned unchanged, with no quoting.
         return columnName;
      }	

      public override string IsStorageExistsStatement(string storageName)
      {
         string[] levels = SplitStrorageName(storageName, '\"', '\"');
         // Single quotes are doubled for the SQL literal; a name a'b with owner dbo gives
         // name='a''b' AND user_name(uid)='dbo'.
         string whereClause  = "name='" + levels[levels.Length-1].Replace("'", "''")+"'";
         // The owner condition is added only when the split yields at least two levels.
         if(levels.Length-2>=0)
            whereClause  = whereClause + " AND user_name(uid)='"+levels[levels.Length-2].Replace("'", "''")+"'";
         
         string select = GetQueryFromResource(IS_STORAGE_EXISTS);
         select = select.Replace("__WHERE_CLAUSE__", whereClause);
         return select;
      }


    //---------------------------------------------------------
	public CxSyBaseASEServer(CxAbstractConnection connection) : base(connection)
	{
      m_NodeName = "SYBASEASE";
	}


    //---------------------------------------------------------
    public override string BuildBulkForeignKeyConstraintInfoQuery(string[] pkTableCatalogs, string[] pkTableSchemas, string[] pkTableNames, string[] fkTableCatalogs, string[] fkTableSchemas, string[] fkTableNames)
    {
      string select = GetQueryFromResource(BULK_FK_INFO);
      if(select=="") return select;
      // Catalog arrays are not passed, so only schema and name values are used; the four arrays
      // follow the order of the four column names, joined with a space separator.
      string jt = BuildJoinTable(new string[]{"PK_TABLE_SCHEMA","PK_TABLE_NAME","FK_TABLE_SCHEMA","FK_TABLE_NAME"}," ", new string[][] {pkTableSchemas, pkTableNames, fkTableSchemas, fkTableNames});
      select = select.Replace("__JOIN_TABLE__", jt);
      return select;
    }
    
    //---------------------------------------------------------
    public override string BuildBulkConstraintsInfoQuery(string[] constraintCatalogs, string[] constraintSchemas, string[] tableCatalogs, string[] tableSchemas, string[] tableNames, string[] constraintNames, string[] constraintTypes)
    {
      string select = GetQueryFromResource(BULK_CONSTR_INFO);
      if(select=="") return select;
      // Catalogs are left out here too, and the five name columns are paired with the five arrays
      // in order.
      string jt = BuildJoinTable(new string[]{"CONSTRAINT_SCHEMA","TABLE_SCHEMA","TABLE_NAME","CONSTRAINT_NAME","CONSTRAINT_TYPE"}," ", new string[][]{constraintSchemas, tableSchemas, tableNames, constraintNames, constraintTypes});
      select = select.Replace("__JOIN_TABLE__", jt);
      return select;
    }

    //---------------------------------------------------------
    public override string BuildBulkConstraintColumnInfoQuery(string[] tableCatalogs, string[] tableSchemas, string[] tableNames, string[] constraintCatalogs, string[] constraintSchemas, string[] constraintNames)
    {
      string select = GetQueryFromResource(BULK_CONSTR_COL_INFO);
      if(select=="") return select;
      string jt = BuildJoinTable(new string[]{"TABLE_SCHEMA","TABLE_NAME","CONSTRAINT_SCHEMA","CONSTRAINT_NAME"}," ", new string[][]{tableSchemas, tableNames, constraintSchemas, constraintNames});
      select = select.Replace("__JOIN_TABLE__", jt);
      return select;
    }

    //---------------------------------------------------------
    public override string BuildBulkColumnInfoQuery(string[] tableCatalogs, string[] tableSchemas, string[] tableNames)
    {
      string select = GetQueryFromResource(BULK_COLUMN_INFO);
      if(select=="") return select;
      string jt = BuildJoinTable(new string[]{"TABLE_SCHEMA","TABLE_NAME"}," ", new string[][]{tableSchemas, tableNames});
      select = select.Replace("__JOIN_TABLE__", jt);
      // Besides the join table, the column query has a length-column placeholder that is replaced
      // with CharLengthColumnName.
      select = select.Replace("<__LEN_COLUMN>", CharLengthColumnName);

      return select;
    }

	}
}
