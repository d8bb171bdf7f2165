/*
 * Builds a parameterised DB2 INSERT with one ? marker per column, using column and table names
 * wrapped by the connection's server dialect. Close skips the base close when no row was
 * processed.
 */
using System.Collections;

using DalvoTra.Utils;


namespace DalvoTra.Data.DB2
{
	public class CxIBMStorageInserter : DalvoTra.Data.NetProvider.CxAbstractNetStorageInserter
	{
        public CxIBMStorageInserter(CxIBMConnection connection, string storageName, ICollection columns)
            : base(connection, storageName, columns)
        {
        }

        public override void Close()
        {
            if (m_ProcessedRows == 0)
                return;

            base.Close();
        }

        /// <summary>
        /// Example: columns A and B into T give " INSERT INTO T(A, B) VALUES (?, ?)". The names are
        /// wrapped as the dialect requires, and the markers follow column order.
        /// </summary>
        protected override string BuildStatement(string storageName, ICollection columns)
        {
            string names = "";
            string values = "";

            int count = 0;

            foreach (CxColumn column in columns)
            {
                if (names != "")
                {
                    names += ", ";
                    values += ", ";
                }

                names += Connection.Server.WrapColumnName(column.Name);
                values += "?";

                count++;

            }

            return " INSERT INTO " + Connection.Server.WrapStorageName(storageName)
                + "(" + names + ") VALUES (" + values + ")";
        }

    }


}
