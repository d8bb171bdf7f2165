/*
 * FoxPro connection over OleDb that opens a plain OleDbConnection on its stored connection string.
 * Its constraint-column, user-schema and catalog reader methods return null instead of a reader,
 * so code calling them on this connection gets no metadata for those queries and must handle the
 * null.
 */
using System.Data;
using System.Data.OleDb;

namespace DalvoTra.Data.OleDb.FoxPro
{
	/// <summary>
	/// Summary description for CxOleDbFoxProConnection.
	/// </summary>
	public class CxOleDbFoxProConnection : CxOleDbConnection
	{
		public CxOleDbFoxProConnection(IxMessager messager) : base(messager)
		{
		}

		public CxOleDbFoxProConnection(IxMessager messager, string connectionString) : base(messager,connectionString)
		{
		}

		protected override IDbConnection CreateConnection()
		{
			return new OleDbConnection(ConnectionString);
		}
		
		public override IDataReader OpenConstraintColumnInfoReader(string tableCatalog, string tableSchema, string tableName, string columnName, string constraintCatalog, string constraintSchema, string constraintName)
		{
			return null;
		}
		
		public override IDataReader OpenUserSchemasInfoReader(string catalogName)
		{
			return null;
		}
				
		public override IDataReader OpenCatalogReader()
		{
			return null;
		}

	}
}
