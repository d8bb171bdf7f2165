using System;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.Oracle
{
    /// <summary>
    /// Oracle implementation of NetDataStorageUpdater
    /// </summary>
    public class CxOracleStorageUpdater : CxAbstractNetStorageUpdater
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="storageName"></param>
        /// <param name="modifiedColumns"></param>
        /// <param name="pkColumns"></param>		
		public CxOracleStorageUpdater(CxOracleConnection connection, 
                      string storageName, ICollection modifiedColumns, 
                      ICollection pkColumns)
              : base(connection, storageName, modifiedColumns, pkColumns)
        {
		}

        /// <summary>
        /// Returns update statement of the following form: 
        /// UPDATE "storageName" SET "col1"=:0, ... , "coln"=:n-1 WHERE "pk1"=:n AND ...
        /// </summary>
        /// <remarks> Every columns name are wrote inside double quotes</remarks>
        /// <param name="storageName">Table name.</param>
        /// <param name="modifiedColumns">ICollection of CxColumn objects, that need to be updated in database.</param>
        /// <param name="pkColumns">ICollection of Primary Key CxColumn objects, that will be used in WHERE clause.</param>
        /// <returns>String</returns>
        protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
        {
            string colNames = "";

            // Parameter numbers run on from the SET list into the WHERE list. With 2 modified
            // columns and 1 key column the names are :0, :1 and :2, so record values must be
            // ordered modified columns first, then key columns.
            int num = 0;
			foreach (CxColumn column in modifiedColumns)
            {
                if (colNames != "")
                {
                    colNames += ", ";
                }                     
                colNames += Connection.Server.WrapColumnName(column.Name) + "=:" + 
                                          num;                          
                num++;
            }
  
            string pkColNames = "";
			foreach (CxColumn column in pkColumns)
            {
                if (pkColNames != "")
                {
                    pkColNames += " AND ";
                }
                // Key columns are joined with AND, so a multi-column key must match on every part.
                pkColNames += Connection.Server.WrapColumnName(column.Name)  +"=:" + 
                    num;                                    
                num++;

            }
            return " UPDATE " + Connection.Server.WrapStorageName(storageName) + 
                          " SET " + colNames + "\r\n" + 
                          " WHERE " + pkColNames;
        }

        /// <summary>
        /// Adjust Oracle Parameters to current record values.
        /// </summary>
        protected override void SetParameterValues()
        {
            // The cast needs a CxOracleConnection, which is the only connection type the
            // constructor accepts.
            var oraclecon = (CxOracleConnection)Connection;
			oraclecon.SetParameterValues(Command, (Object[])CurrentRecord, m_AffectedColumns);
        }

    }
}
