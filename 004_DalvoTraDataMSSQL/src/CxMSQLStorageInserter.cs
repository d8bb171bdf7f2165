/*
 * Builds the parameterized INSERT statement that the base statement inserter runs for MSSQL, and
 * skips the base Close when no row was processed.
 */
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSQLStorageInserter.
	/// </summary>
	public class CxMSQLStorageInserter : CxAbstractNetStorageInserter
	{
		public CxMSQLStorageInserter(CxMSQLConnection connection, string storageName, System.Collections.ICollection columns) : 
			base(connection,storageName,columns)
		{			
		}

		public override void Close()
		{
			if(m_ProcessedRows == 0)
				return;
			base.Close ();
		}
		
		#region Implemetation of virtual members
		protected override string BuildStatement(string storageName, System.Collections.ICollection columns)
		{
			string cols = "";
			string prms = "";
			
			// Parameters are numbered by column position, so columns A and B give "(A, B) VALUES
			// (@0, @1)", with the names wrapped by the server object.
			int i = 0;
			foreach(CxColumn column in columns)
			{
				if(cols != "")
				{
					cols += ", ";
					prms += ", ";
				}				
				cols += Connection.Server.WrapColumnName(column.Name);
				prms += "@" + i.ToString();
				i++;
			}

			return " INSERT INTO " + Connection.Server.WrapStorageName(storageName) + "("
					+ cols + ")\r\n VALUES (" + prms + ")";
		}
		#endregion
	}
}
