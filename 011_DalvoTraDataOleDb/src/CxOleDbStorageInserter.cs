/*
 * Inserts rows into one storage through OLE DB. BuildStatement makes an INSERT with one positional
 * ? marker per column. On first use, SetParameterValues creates the matching parameters, typing
 * each through SetParameterType or the server's ToDbType and converting each value with
 * ToCSharpType; once parameters exist, it defers to the base class.
 */
using System.Data;
using System.Collections;
using System.Data.OleDb;

using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.OleDb
{
    /// <summary>
    /// Класс вставки строк 
    /// </summary>
    public class CxOleDbStorageInserter : CxAbstractNetStorageInserter
    {
        public CxOleDbStorageInserter(CxOleDbConnection connection, string storageName,
            ICollection columns)
            : base(connection, storageName, columns)
        {
        }
        /// <summary>
        /// For example, columns A and B of storage T give " INSERT INTO T (A, B)\r\n VALUES (?,
        /// ?)", with names wrapped by the server. OLE DB binds ? markers by position, so the
        /// parameters must follow the column order.
        /// </summary>
        protected override string BuildStatement(string storageName, ICollection columns)
        {
            string colStr = "";
            string paramStr = "";
            foreach (CxColumn column in columns)
            {
                if (colStr != "")
                {
                    colStr += ", ";
                    paramStr += ", ";
                }
                colStr += Connection.Server.WrapColumnName(column.Name);
                paramStr += "?";
            }
            return " INSERT INTO " + Connection.Server.WrapStorageName(storageName) + " (" + colStr +
                ")\r\n VALUES (" + paramStr + ")";
        }
        protected override void SetParameterValues()
        {
            // Parameters are built only while the collection is empty, so the first record creates
            // them. CurrentRecord[i] pairs with m_AffectedColumns[i], and the "@i" names are only
            // labels because binding is by position.
            if (Command.Parameters.Count == 0)
            {
                Command.Parameters.Clear();
                for (int i = 0; i < CurrentRecord.Length; i++)
                {
                    CxColumn column = m_AffectedColumns[i];
                    IDbDataParameter par = Command.CreateParameter();
                    if (!CxOleDbConnection.SetParameterType(Connection.Server, (OleDbParameter)par, column))
                        par.DbType = (Connection.Server.ToDbType(column));

                    par.Direction = ParameterDirection.Input;
                    par.ParameterName = "@" + i.ToString();
                    par.Value = (Connection.Server.ToCSharpType(CurrentRecord[i], column));
                Command.Parameters.Add(par);
            }
            }
            else
                base.SetParameterValues();
        }
    }
}
