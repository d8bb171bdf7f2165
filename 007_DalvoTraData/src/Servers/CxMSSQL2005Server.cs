/*
 * Adapts the MSSQL server class for major version 9 and later, with its own storage-existence
 * query that filters on TABLE_CATALOG, TABLE_SCHEMA and TABLE_NAME.
 */
using System;

namespace DalvoTra.Data.Servers
{
	public class CxMSSQL2005Server : CxMSSQLServer
	{
		public override string ServerType
		{
			get{return "MSSQL2005";}
		}

		public override string ServerTyperMNE
		{
			get	{return ("MSSQL").ToString();}
		}

		public CxMSSQL2005Server (CxAbstractConnection connection):base(connection)
		{
			m_NodeName = ServerType;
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
			// The <__CATALOG_> placeholder becomes a bracketed prefix such as [Sales]., or is
			// removed when the name has no catalog part.
			if (catalog != null)
				query = query.Replace("<__CATALOG_>","["+catalog+"].");
			else
				query = query.Replace("<__CATALOG_>","");
			if (catalog != null)
				query += " AND TABLE_CATALOG = '"+catalog.Replace("'","''")+"'";
			if (owner != null)
				query += " AND TABLE_SCHEMA = '"+owner.Replace("'","''")+"'";
			if (tableName != null)
				query += " AND TABLE_NAME = '"+tableName.Replace("'","''")+"'";
			return query;
		}

		#region Overrides
		public override bool IsValidServerVersion()
		{
			int val = GetVersionServer();
			// Accepts major version 9 and above, where the base class accepts only 1 to 8; an
			// unparsable version string gives 0 and is rejected.
			return val >= 9;
		}
		#endregion
	}
}
