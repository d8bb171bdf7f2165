/*
 * Builds a parameterized INSERT for one storage and prepares it on the connection. The columns are
 * copied into m_AffectedColumns and the per-column value buffers are created before PrepareCommand
 * runs.
 */
using System;
using System.Collections;
using System.Data.Common;
using CoreLab.Oracle;


namespace DalvoTra.Data.CoreLabOracle
{
	public class CxCoreLabOracleStorageInserter : CxCoreLabOracleStorageModifier
	{
		public CxCoreLabOracleStorageInserter( CxCoreLabOracleConnection connection, string storageName, ICollection columns ):base(connection, storageName)
		{
			m_AffectedColumns = new CxColumn[columns.Count];
			columns.CopyTo(m_AffectedColumns,0);
			m_CurrentRecord = new object[columns.Count];
			InitializeParameterValues(m_AffectedColumns.Length);

			string insertStatement = BuildStatement(storageName, columns);

			PrepareCommand(insertStatement);
		}

		/// <summary>
		/// Placeholders are numbered from zero in column order. For example, columns a and b give
		/// INSERT INTO t(a, b) VALUES (:0, :1), matching the parameter names the binding code
		/// assigns.
		/// </summary>
		protected virtual string BuildStatement( string storageName, ICollection columns )
		{
			string fld = "";
			string fld2 = "";
			int num = 0 ;
			foreach (CxColumn column in columns)
			{
				if (fld != "")
				{
					fld +=", ";
					fld2 +=", ";
				}	
				fld += Connection.Server.WrapColumnName( column.Name);
				fld2 +=":"+num.ToString();
				num ++;
			}
			
			string insertStatement =" INSERT INTO "+Connection.Server.WrapStorageName(storageName)+"("+fld+")\r\n VALUES ("+fld2+")";
			return insertStatement;
		}
	}
}
