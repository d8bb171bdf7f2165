/*
 * Updates rows in one storage through OLE DB. BuildStatement emits UPDATE ... SET with a ? for
 * each modified column and a WHERE clause with a ? for each key column, joined by AND.
 * SetParameterValues creates and fills the parameters for the first record and defers to the base
 * class once they exist.
 */
using System.Data;
using System.Collections;
using System.Data.OleDb;

using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.OleDb
{
    /// <summary>
    /// Класс обновления строк 
    /// </summary>
    public class CxOleDbStorageUpdater : CxAbstractNetStorageUpdater
    {
        public CxOleDbStorageUpdater(CxOleDbConnection connection, string storageName,
            ICollection modifiedColumns, ICollection pkColumns)
            : base(connection, storageName, modifiedColumns, pkColumns)
        {
        }
        /// <summary>
        /// For example, modified columns A and B with key ID give " UPDATE T SET A=?, B=?\r\n WHERE
        /// ID=?". Because the markers are positional, values must come in the same order: modified
        /// columns first, then key columns.
        /// </summary>
        protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
        {
            string modifiedStr = "";
            foreach (CxColumn column in modifiedColumns)
            {
                if (modifiedStr != "")
                    modifiedStr += ", ";
                modifiedStr += Connection.Server.WrapColumnName(column.Name) + "=?";
            }
            string pkStr = "";
            foreach (CxColumn column in pkColumns)
            {
                if (pkStr != "")
                    pkStr += " AND ";
                pkStr += Connection.Server.WrapColumnName(column.Name) + "=?";
            }
            return " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET " +
                modifiedStr + "\r\n WHERE " + pkStr;
        }
        protected override void SetParameterValues()
        {
            // Parameters are built once, while the collection is empty. CurrentRecord[i] is
            // matched with m_AffectedColumns[i], and Access date fields are typed OleDbType.Date
            // through SetParameterType instead of ToDbType.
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
