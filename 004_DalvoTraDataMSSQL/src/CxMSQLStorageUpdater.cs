/*
 * Builds the parameterized UPDATE statement that the base statement updater runs for MSSQL, and
 * skips the base Close when no row was processed.
 */
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSQLStorageUpdater.
	/// </summary>
	public class CxMSQLStorageUpdater : CxAbstractNetStorageUpdater
	{
		public CxMSQLStorageUpdater(CxMSQLConnection connection, string storageName, System.Collections.ICollection modifiedColumns, System.Collections.ICollection pkColumns) : 
			base(connection,storageName,modifiedColumns, pkColumns)
		{			
		}

		public override void Close()
		{
			if(m_ProcessedRows == 0)
				return;
			base.Close ();
		}
		
		#region Implemetation of virtual members
		protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			string modCols = "";
			
			// One counter numbers both lists, so modified columns A and B with key ID give "SET
			// A=@0, B=@1 WHERE ID=@2". Parameter values must therefore come as all modified values
			// followed by the key values.
			int i = 0;
			foreach(CxColumn column in modifiedColumns)
			{
				if(modCols != "")
				{
					modCols += ", ";
				}				
				modCols += Connection.Server.WrapColumnName(column.Name) + "=@" + i.ToString();
				i++;
			}

			string idCols = "";
			foreach(CxColumn column in pkColumns)
			{
				if(idCols != "")
				{
					idCols += " AND ";
				}				
				idCols += Connection.Server.WrapColumnName(column.Name) + "=@" + i.ToString();
				i++;
			}

			return " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET "
				+ modCols + "\r\n WHERE " + idCols;
		}		
		#endregion
	}
}
