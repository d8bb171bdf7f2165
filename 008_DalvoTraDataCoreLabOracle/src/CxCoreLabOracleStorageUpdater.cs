/*
 * Builds a parameterized UPDATE for one storage and prepares it on the connection. The affected
 * columns are the modified columns followed by the key columns, so each record must be laid out in
 * that same order.
 */
using System;
using System.Collections;
using CoreLab.Oracle;

namespace DalvoTra.Data.CoreLabOracle
{
	public class CxCoreLabOracleStorageUpdater : CxCoreLabOracleStorageModifier
	{
		public CxCoreLabOracleStorageUpdater( CxCoreLabOracleConnection connection, string storageName, ICollection modifiedColumns, ICollection pkColumns ):base(connection, storageName)
		{
			m_AffectedColumns = new CxColumn[modifiedColumns.Count + pkColumns.Count];
			modifiedColumns.CopyTo(m_AffectedColumns, 0 );
			pkColumns.CopyTo(m_AffectedColumns, modifiedColumns.Count );
			InitializeParameterValues(m_AffectedColumns.Length);
			m_CurrentRecord = new object[m_AffectedColumns.Length];

			string updateStatement = BuildStatement(storageName, modifiedColumns, pkColumns);

			PrepareCommand(updateStatement);
		}

		/// <summary>
		/// Numbering runs on from SET into WHERE. For example, modified columns a and b with key id
		/// give SET a=:0, b=:1 WHERE id=:2, matching the parameter positions.
		/// </summary>
		protected virtual string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns )
		{
			string fld = "";
			int num = 0 ;
			foreach (CxColumn column in modifiedColumns)
			{
				if (fld != "")
					fld +=", ";
				fld += Connection.Server.WrapColumnName( column.Name);
				fld += "=:"+num.ToString();
				num ++;
			}

			string fld2 = "";
			foreach (CxColumn column in pkColumns)
			{
				if (fld2 != "")
					fld2 +=" AND ";
				fld2 += Connection.Server.WrapColumnName( column.Name);
				fld2 += "=:"+num.ToString();
				num ++;
			}
			
			string updateStatement =" UPDATE "+Connection.Server.WrapStorageName(storageName)+
			                        " SET "+fld+"\r\n WHERE "+fld2;
			return updateStatement;
		}
	}
}
