/*
 * Builds a parameterized INSERT for one storage and hands value binding to
 * CxSyBaseASEConnection.SetParameterValues, so the statement's placeholders and the created
 * parameters share one numbering. The connection's server object wraps the column and storage
 * names.
 */
using System.Collections;

using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.SyBaseASE
{
	public class CxSyBaseASEStorageInserter : CxAbstractNetStorageInserter
	{
		public CxSyBaseASEStorageInserter(CxSyBaseASEConnection connection, string storageName, ICollection columns) : 
            base (connection, storageName, columns)
		{

		}

		protected override string BuildStatement(string storageName, ICollection columns)
		{
			// sample:
			// INSERT INTO city(city, city_area) VALUES (@0, @1)

			string columnList = "";
			string typedPlaceholderList = "";
			int i = 0;
			foreach (CxColumn column in columns)
			{
				if (columnList != "")
				{
					columnList += ", ";
					typedPlaceholderList += ", ";
				}

				columnList += Connection.Server.WrapColumnName(column.Name);
				// Numbering starts at @0 in column order, the same names that SetParameterValues
				// gives the parameters built from affectedColumns[i].
				typedPlaceholderList += "@" + i.ToString();
				i++;
			}

			string statement = " INSERT INTO " + Connection.Server.WrapStorageName(storageName) + "(" + columnList + ")" + "\r\n VALUES (" + typedPlaceholderList + ")";
			return statement;
		}

		protected override void SetParameterValues()
		{
			CxSyBaseASEConnection connection = (CxSyBaseASEConnection)Connection;
			connection.SetParameterValues(Command, (object[])CurrentRecord, m_AffectedColumns);
		}
	}
}
