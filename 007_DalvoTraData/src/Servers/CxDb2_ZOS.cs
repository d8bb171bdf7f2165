/*
 * Specializes DB2 for z/OS with its own type name and a column-info query filtered by catalog,
 * schema and table.
 */
using DalvoTra.Utils;

namespace DalvoTra.Data.Servers {
    public class CxDb2_ZOS : CxDb2 {
        public override string ServerType {
            get { return "DB2_ZOS"; }
        }

        public CxDb2_ZOS(CxAbstractConnection connection)
            : base(connection) {

            m_NodeName = "DB2_ZOS";
        }

        /// <summary>
        /// Reads the split name from the right: the last part is the table, the one before it the
        /// schema, and a third from the end the catalog; ["DB","APP","T"] adds TABLE_CATALOG,
        /// TABLE_SCHEMA and TABLE_NAME filters quoted by PrepareSQLStr, then orders by schema,
        /// table and ordinal position and ends with FOR FETCH ONLY.
        /// </summary>
        public override string BuildStorageColumnInfoQuery(string storageName) {

            string[] composite = SplitStrorageName(storageName, LeftQuote, RightQuote);

            string ownerName = null;
            string catalogName = null;
            string tableName = null;
            tableName = composite[composite.Length - 1];
            if (composite.Length >= 2)
                ownerName = composite[composite.Length - 2];
            if (composite.Length >= 3)
                catalogName = composite[composite.Length - 3];

            string _query= GetQueryFromResource(STORAGE_COL_INFO);
            if (catalogName != null)
                _query = _query + " AND TABLE_CATALOG = '" + PrepareSQLStr(catalogName) + "' ";
            if (ownerName != null)
                _query = _query + " AND TABLE_SCHEMA = '" + PrepareSQLStr(ownerName) + "' ";
            if (tableName != null)
                _query = _query + " AND TABLE_NAME = '" + PrepareSQLStr(tableName) + "' ";
            _query = _query + " ORDER BY TABLE_SCHEMA,TABLE_NAME,ORDINAL_POSITION "; 
            _query += " FOR FETCH ONLY";
            return _query;
        }
    }
}
