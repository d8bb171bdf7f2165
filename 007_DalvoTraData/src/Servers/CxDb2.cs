/*
 * Adapts the SQL92 server base to DB2: identifiers are quoted with double quotes and
 * case-sensitive, and catalog, owner and table names are compared after RemoveQuoteOrUpper. It
 * also builds DB2 statements: wrapping a query to select given columns, checking whether a table
 * exists by NAME and CREATOR, appending WITH UR to the base max-value statement, and mapping
 * column definitions to DB2 type names. Truncation is done with a delete statement.
 */
using DalvoTra.Utils;
using System.Collections;

namespace DalvoTra.Data.Servers {
    public abstract class CxDb2 : CxSQL92Server {
        public override string ServerTyperMNE {
            get { return "DB2"; }
        }
        public override char LeftQuote {
            get { return '\"'; }
        }
        public override char RightQuote {
            get { return '\"'; }
        }
        public override bool IsCatalogCaseSensitive {
            get { return true; }
        }
        public override bool IsOwnerCaseSensitive {
            get { return true; }
        }
        public override bool IsTableCaseSensitive {
            get { return true; }
        }
        public override bool IsColumnCaseSensitive {
            get { return true; }
        }

        public CxDb2(CxAbstractConnection connection)
            : base(connection) {

            m_NodeName = "DB2";
        }
        /// <summary>
        /// Only catalog and owner pass through RemoveQuoteOrUpper; the table part is handed to
        /// EncodeComposedName unchanged.
        /// </summary>
        public override string EncodeTableName(string catalog, string owner, string table) {
            if (!CxUtils.IsEmpty(catalog))
                catalog = RemoveQuoteOrUpper(catalog);
            if (!CxUtils.IsEmpty(owner))
                owner = RemoveQuoteOrUpper(owner);
            return CxUtils.EncodeComposedName(catalog, owner, table);
        }
        /// <summary>
        /// An empty name on either side returns false, so two empty owners never count as equal.
        /// </summary>
        public override bool IsEqualOwners(string owner1, string owner2) {
            if (CxUtils.IsEmpty(owner1) || CxUtils.IsEmpty(owner2))
                return false;

            owner1 = RemoveQuoteOrUpper(owner1);
            owner2 = RemoveQuoteOrUpper(owner2);

            return IsEqual(owner1, owner2, false);
        }
        public override bool IsEqualCatalogs(string catalog1, string catalog2) {
            if(CxUtils.IsEmpty(catalog1) ||  CxUtils.IsEmpty(catalog2) )
                return false;

            catalog1 = RemoveQuoteOrUpper(catalog1);
            catalog2 = RemoveQuoteOrUpper(catalog2);

            return IsEqual(catalog1, catalog2, false);
        }
        public override bool IsEqualTables(string table1, string table2) {
            if(CxUtils.IsEmpty(table1) ||  CxUtils.IsEmpty(table2) )
                return false;

            table1 = RemoveQuoteOrUpper(table1);
            table2 = RemoveQuoteOrUpper(table2);

            return IsEqual(table1, table2, false);
        }
        public override string ReduceOwner(string owner) {
            return RemoveQuoteOrUpper(owner);
        }
        public override string WrapColumnName(string columnName) {
            return "\"" + columnName  + "\"";
        }


        public override string WrapStorageName(string storageName) {
            return WrapStorageName(storageName, '"', '"');
        }
        public override bool IsColMapDemanding {
            get { return false; }
        }
        /// <summary>
        /// Uses the given query as a derived table aliased t and selects each fetched column by
        /// quoted name; columns A and B give SELECT "A","B"   FROM ( query) t.
        /// </summary>
        public override string TransformQuery(string query, System.Collections.ICollection fetchedColumns) {
            string fieldsPart = "";
            foreach (CxColumn col in fetchedColumns) {
                if (fieldsPart != "")
                    fieldsPart = fieldsPart + ",";
                fieldsPart = fieldsPart + WrapColumnName(col.Name);
            }
            return "SELECT " + fieldsPart + "   FROM ( "+query + ") t"; ;

        }

        public override string BuildTruncateStatement(string storageName) {
            return BuildDeleteStatement(storageName);
        }

        /// <summary>
        /// The last name part becomes NAME and the one before it, if any, becomes CREATOR, both
        /// upper-cased with single quotes doubled; parts ["app","Orders"] give NAME='ORDERS' AND
        /// CREATOR='APP', which replaces __WHERE_CLAUSE__ in the resource query.
        /// </summary>
        public override string IsStorageExistsStatement(string strorageName) {
            string[] composite = SplitStrorageName(strorageName, '"', '"');

            string whereClause = "NAME='" + composite[composite.Length - 1].ToUpper().Replace("'", "''") + "'";
            if (composite.Length - 2 >= 0)
                whereClause = whereClause + " AND CREATOR='" + composite[composite.Length - 2].ToUpper().Replace("'", "''") + "'";

            string _query = GetQueryFromResource(IS_STORAGE_EXISTS);
            _query = _query.Replace("__WHERE_CLAUSE__", whereClause);
            return _query;
        }

        public override string GetMaxColumnValueStatement(string storageName, string columnName) {
            string _query = base.GetMaxColumnValueStatement(storageName, columnName);
            // WITH UR makes DB2 read the maximum with uncommitted-read isolation.
            return _query + " WITH UR";
        }

        /// <summary>
        /// Booleans bound to string columns are stored as "Y" or "N", Guid columns receive their
        /// text form, and every other case goes to the base conversion.
        /// </summary>
        public override object ToCSharpType(object val, IxField field) {
            if (val is bool && field.LogicalDataType == NxLogicalDataType.String) {
                if (!((bool)val))
                    return "N";
                else 
                    return "Y";
            }
            // A null Guid value is passed on as DBNull.
            if (field.LogicalDataType == NxLogicalDataType.Guid)
                return (val == null || val == System.DBNull.Value) ? (object)System.DBNull.Value : val.ToString();
            return base.ToCSharpType(val, field);
        }


        /// <summary>
        /// Nullable columns get an empty clause; only non-nullable ones get NOT NULL.
        /// </summary>
        protected override string BuildAllowNullStatement(CxColumn column) {
            if (column.AllowNulls)
                return "";
            return "NOT NULL";
        }

        protected override string BuildIntColumnType(CxColumn column) {
            return "INTEGER";
        }

        /// <summary>
        /// Precision 10 and scale 2 give DECIMAL(10,2).
        /// </summary>
        protected override string BuildDecimalColumnType(CxColumn column) {
            return "DECIMAL(" + column.Precision + "," + column.Scale + ")";
        }

        protected override string BuildStringColumnType(CxColumn column) {
            return "VARCHAR(" + column.Length + ")";
        }

        protected override string BuildDateTimeColumnType(CxColumn column) {
            return "TIMESTAMP";
        }

    }
}
