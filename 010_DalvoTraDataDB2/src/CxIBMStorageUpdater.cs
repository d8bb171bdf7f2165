/*
 * Builds a parameterised DB2 UPDATE that sets the modified columns and matches rows on the primary
 * key columns. Close skips the base close when no row was processed.
 */
using System.Collections;

using DalvoTra.Utils;


namespace DalvoTra.Data.DB2
{
	public class CxIBMStorageUpdater : DalvoTra.Data.NetProvider.CxAbstractNetStorageUpdater
	{
        public CxIBMStorageUpdater(CxIBMConnection connection, string storageName, ICollection modifiedColumns, ICollection pkColumns)
            : base(connection, storageName, modifiedColumns, pkColumns)
        {
        }

        // -- public IxStorageModifier methods

        public override void Close()
        {
            if (m_ProcessedRows == 0)
                return;

            base.Close();
        }

        /// <summary>
        /// Parameter markers come first for the modified columns, then for the key columns, and
        /// values must be bound in that order. Example: modified A and B with key ID on table T
        /// give " UPDATE T SET A=?, B=? WHERE ID=?", with names wrapped by the dialect. Several key
        /// columns are joined with AND.
        /// </summary>
        protected override string BuildStatement(string storageName, ICollection modifiedColumns, ICollection pkColumns)
        {
            string columns = "";
            int count = 0;

            foreach (CxColumn column in modifiedColumns)
            {
                if (columns != "")
                    columns += ", ";

                columns += Connection.Server.WrapColumnName(column.Name) + "=?";
                count++;
            }

            string predicate = "";

            foreach (CxColumn column in pkColumns)
            {
                if (predicate != "")
                    predicate += " AND ";

                predicate += Connection.Server.WrapColumnName(column.Name) + "=?";
                count++;
            }



            return " UPDATE " + Connection.Server.WrapStorageName(storageName) + " SET " + columns + " WHERE " + predicate;
        }


	}
}
