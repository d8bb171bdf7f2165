/*
 * Adapts the SQL-92 server layer to Access. Names are wrapped in square brackets and column types
 * are generated in Access SQL. Access's own type names are mapped to general SQL names. Date
 * values are parsed from text when they do not arrive as DateTime. Each catalog metadata query
 * builder returns null instead of SQL text.
 */
namespace DalvoTra.Data.Servers
{
	using System;
	using System.Data.OleDb;

	using DalvoTra.Utils;


	/// <summary>
	/// Summary description for CxAccessServer.
	/// </summary>
	public class CxAccessServer : CxSQL92Server
	{

      public override string ServerType { get{ return "ACCESS";} }


   
      public CxAccessServer(CxAbstractConnection connection) : base(connection)
      {
         m_NodeName = "ACCESS";
      }


      //---------------------------------------------
      public override string WrapColumnName(string columnName)
      {
         // For example Order Date becomes [Order Date], which lets names with spaces be used in
         // statements.
         return "["+columnName+"]";
      }

      //---------------------------------------------
      public override string WrapStorageName(string storageName)
      {
         return WrapStorageName(storageName, '[', ']');
      }

      //---------------------------------------------
      public override string UnWrapStorageName(string storageName)
      {
         // Only the last level is returned, so a qualified name yields just its final part.
         string[] levels = SplitStrorageName(storageName, '[', ']');
         return levels[levels.Length-1];
      }


      //---------------------------------------------
      public override object ToCSharpType(object val, IxField field)
      {
         NxLogicalDataType l = field.LogicalDataType;
         // Null and DBNull both come back as DBNull.Value before the logical type is considered.
         if(val==null || val==DBNull.Value) 
            return DBNull.Value;
         if(l==NxLogicalDataType.Datetime)
         {
            // Non-DateTime values are parsed from their text with DateTime.Parse, which follows
            // the current culture.
            if(!(val is DateTime))
               return DateTime.Parse(val.ToString());
            else
               return val;
         }
         else
            return base.ToCSharpType(val, field);
      }


      //---------------------------------------------
      protected override string BuildIntColumnType(CxColumn column)
      {
         // Every integer column is created as long, whatever its declared length.
         return "long";
      }

      //---------------------------------------------
      protected override string BuildDecimalColumnType(CxColumn column)
      {
         return "decimal("+column.Precision+","+column.Scale +")";
      }
      //---------------------------------------------
      protected override string BuildStringColumnType(CxColumn column)
      {
         // Lengths over 255 give text and the rest varchar, so 300 gives "text" and 50 gives
         // "varchar(50)".
         if(column.Length>255) return "text";
         else return "varchar(" + column.Length + ")";   
      }
      //---------------------------------------------
      protected override string BuildDateTimeColumnType(CxColumn column)
      {
         return "datetime";
      }




		//-----------------------------------------------------------------
      protected override string GetCorrectedNativeType(IxField column)
      {

         // Compares the upper-cased base type name against Access type names; any other name falls
         // back to the upper-cased NativeDataType.
         if(column.BaseNativeDataType.ToUpper()=="YES/NO")
            return "BIT";
         else if(column.BaseNativeDataType.ToUpper()=="NUMBER")
         {
            // A NUMBER with positive scale becomes DECIMAL, e.g. precision 10 and scale 2 give
            // "DECIMAL(10,2)"; scale 0 or less gives INTEGER.
            if(column.Scale > 0)
               return "DECIMAL("+column.Precision.ToString()+","+column.Scale.ToString()+")";
            else
               return "INTEGER";
         }
         else if(column.BaseNativeDataType.ToUpper()=="DATE/TIME")
            return "DATETIME";
         else if(column.BaseNativeDataType.ToUpper()=="OLE OBJECT")
            return "IMAGE";
         else if(column.BaseNativeDataType.ToUpper()=="REPLICATION_ID")
            return "UNIQUEIDENTIFIER";
         else  
            return column.NativeDataType.ToUpper();
      }

  		//-----------------------------------------------------------------
      public override string BuildForeignKeyConstraintInfoQuery(string pkTableCatalog, string pkTableSchema, string pkTableName, string fkTableCatalog, string fkTableSchema, string fkTableName)
	   {
         // This builder and those below return null, so no metadata query text is produced for
         // this server.
         return null;
      }

      public override string BuildConstraintsInfoQuery(string constraintCatalog, string constraintSchema, string tableCatalog, string tableSchema, string tableName, string constraintName, string constraintType)
      {
         return null;
      }
    	
      public override string BuildCheckConstraintsInfoQuery(string constraintCatalog, string constraintSchema, string constraintName)
      {
         return null;
      }

      public override string BuildConstraintColumnInfoQuery(string tableCatalog, string tablerSchema, string tableName, string columnName, string constraintCatalog, string constraintSchema, string constraintName)
      { 
         return null;
      }

      public override string BuildColumnInfoQuery(string tableCatalog, string tableSchema, string tableName, string columnName)
      {
         return null;
      }

      public override string BuildTablesInfoQuery(string tableCatalog, string userSchemaName)
      {
         return null;
      }
      public override string BuildStorageColumnInfoQuery(string storageName)
      {
         return null;
      }
	}
}
