/*
 * Updates DB2 rows by writing the values as text into the SQL statement rather than binding them
 * as parameters.
 */
using System;
using System.Collections;
using DalvoTra.Data;

namespace DalvoTra.Data.OleDb.Db2
{
	public class CxOleDbDb2StorageUpdater : CxOleDbStorageUpdater
	{
        /// <summary>
        /// Holds the UPDATE text with numbered {n} slots. BuildStatement sets it and
        /// SetParameterValues reads it, so BuildStatement must run first.
        /// </summary>
        private string m_StatementTemplate;
        public CxOleDbDb2StorageUpdater(CxOleDbConnection connection, 
			string storageName, 
			ICollection modifiedColumns,
			ICollection pkColumns)
            : base(connection, storageName, modifiedColumns, pkColumns)
        {
		}
		/// <summary>
		/// Builds both forms in one pass: the ? form returned to the base class, and the template,
		/// which uses one running index across modified columns and then key columns. For example,
		/// A, B and key ID give "SET A={0}, B={1} WHERE ID={2}".
		/// </summary>
		protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			string vals = "";
			string valsT = "";
			int i = 0;
            foreach (CxColumn column in modifiedColumns)
			{
				if (vals != "")
				{
					vals += ", ";
					valsT += ", ";
				}
                vals += Connection.Server.WrapColumnName(column.Name) + "=?";
				valsT += Connection.Server.WrapColumnName(column.Name) + "={"+i.ToString()+"}";
				++i;
			}
			string pk = "";
			string pkT = "";
            foreach (CxColumn column in pkColumns)
			{
				if (pk != "")
				{
					pk += " AND ";
					pkT += " AND ";
				}
                pk += Connection.Server.WrapColumnName(column.Name) + "=?";
				pkT += Connection.Server.WrapColumnName(column.Name) + "={"+i.ToString()+"}";
				++i;
			}
            m_StatementTemplate = " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET " +
				valsT + "\r\n WHERE " + pkT;
			return " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET " +
				vals + "\r\n WHERE " + pk;
		}
		/// <summary>
		/// Each current value becomes text through ValueToStr and fills slot n from
		/// CurrentRecord[n]. CommandText is replaced for every record, and no parameters are added.
		/// </summary>
		protected override void SetParameterValues()
		{
			string[] values = new string[CurrentRecord.Length];
			for( int i = 0, max = CurrentRecord.Length; i < max; ++i )
			{
				CxColumn column = m_AffectedColumns[i];
                values[i] = CxOleDbDb2Connection.ValueToStr(
                    column, CurrentRecord[i], Connection.Messager);
			}
            Command.CommandText = CxOleDbDb2Connection.FillPlaceholders(m_StatementTemplate, values);
		}
	}
}
