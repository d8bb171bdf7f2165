/*
 * Builds a parameterized UPDATE that sets the modified columns and matches rows on the primary key
 * columns, then passes value binding to CxSyBaseASEConnection.SetParameterValues.
 */
using System.Collections;

using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.SyBaseASE
{
	public class CxSyBaseASEStorageUpdater : CxAbstractNetStorageUpdater
	{
		public CxSyBaseASEStorageUpdater(CxSyBaseASEConnection connection, string storageName, ICollection modifiedColumns, ICollection pkColumns): 
            base(connection, storageName, modifiedColumns, pkColumns)
		{
		}

		protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			string columnList = "";
			int i = 0;
			foreach (CxColumn column in modifiedColumns)
			{
				if (columnList != "")
					columnList += ", ";
				columnList += Connection.Server.WrapColumnName(column.Name) + "=@" + i.ToString();
				i++;
			}

			string pkList = "";
			foreach (CxColumn column in pkColumns)
			{
				if (pkList != "")
					pkList += " AND ";
				// The counter carries on from the SET loop, so with three modified and two key
				// columns the WHERE clause uses @3 and @4. Record values must therefore come with
				// modified columns first, then key columns.
				pkList += Connection.Server.WrapColumnName(column.Name) + "=@" + i.ToString();
				i++;
			}

			// Sample:
			// UPDATE mine SET mine_id=@0, mine_name=@1
			// WHERE mine_id=@2

			return " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET " + columnList + "\r\n WHERE " + pkList;
		}

		protected override void SetParameterValues()
		{
            CxSyBaseASEConnection connection = (CxSyBaseASEConnection)Connection;
            connection.SetParameterValues(Command, (object[])CurrentRecord, m_AffectedColumns);
		}
    }
}
