using System;
using System.Collections;
using System.Data.OracleClient;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.Oracle
{
	/// <summary>
	/// Oracle implementation of CxAbstractNetStorageInserter
	/// </summary>
	public class CxOracleStorageInserter : CxAbstractNetStorageInserter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connection"></param>		
		/// <param name="storageName"></param>
		/// <param name="columns"></param>		
		public CxOracleStorageInserter(CxOracleConnection connection, 
		              string storageName, ICollection columns)
			:base(connection, storageName, columns)
		{
		}

		#region Implementation

		/// <summary>
		/// Returns insert statement of the following form: 
		/// INSERT INTO    "storageName"("col1", "col2", ... , "coln") VALUES (:0, :1, ... , :n-1)
		/// </summary>
		/// <remarks> Every column name is wrote inside double quotes
		/// </remarks>
		/// <param name="storageName"></param>
		/// <param name="columns"></param>
		/// <returns>String</returns>
		protected override string BuildStatement(string storageName, ICollection columns)
		{
			string colNames = "";
			string values = "";

			// Placeholder :n stands for the n-th column in enumeration order. Three columns give
			// VALUES (:0, :1, :2), which matches the ":"+i names that SetParameterValues binds by
			// index.
			int num = 0;
			foreach (CxColumn column in columns)
			{
				if (colNames != "")
				{
					colNames += ", ";
					values += ", ";
				}					  
				colNames += Connection.Server.WrapColumnName(column.Name);
				values += ":" + num;                          
				num++;
			}
			return " INSERT INTO " + Connection.Server.WrapStorageName(storageName) 
				+ "(" + colNames + ")\r\n" + " VALUES (" + values + ")";
		}

		/// <summary>
		/// Adjust OracleParameters to CurrentRecord values.
		/// </summary>
		protected override void SetParameterValues()
		{
            // The cast needs a CxOracleConnection, which is the only connection type the
            // constructor accepts.
            var oraclecon = (CxOracleConnection) Connection;
            oraclecon.SetParameterValues(Command, (Object[])CurrentRecord, m_AffectedColumns);
		}
		
		#endregion
	}
}
