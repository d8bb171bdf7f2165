/*
 * Adapts the SQL92 server base to Oracle: double-quoted, case-sensitive identifiers compared after
 * RemoveQuoteOrUpper, Oracle column type names, and value and DbType conversions for string,
 * ROWID, interval and Guid columns. Single-table and bulk metadata queries are built from resource
 * text by appending filters or filling placeholders. The server version is read with a query, and
 * its major number decides whether an Oracle 9 server object replaces this one and whether the
 * version counts as valid.
 */
using DalvoTra.Utils;
using System;
using System.Data;

namespace DalvoTra.Data.Servers {
    public class CxOracleServer : CxSQL92Server {
        /// <summary>
        /// Major version as text, such as "9", set by either version-parsing method.
        /// </summary>
        protected string m_ServerVersion;

        public override string ServerType {
            get { return "ORACLE8"; }
        }
        public override string ServerTyperMNE {
            get { return "ORACLE"; }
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
        public CxOracleServer(CxAbstractConnection connection)
            : base(connection) {

            m_NodeName = "ORACLE8";
        }
        /// <summary>
        /// Only catalog and owner pass through RemoveQuoteOrUpper; the table part goes to
        /// EncodeComposedName as given.
        /// </summary>
        public override string EncodeTableName(string catalog, string owner, string table) {
            if (!CxUtils.IsEmpty( catalog) )
                catalog = RemoveQuoteOrUpper(catalog);
            if (!CxUtils.IsEmpty(owner) )
                owner = RemoveQuoteOrUpper(owner);
            return CxUtils.EncodeComposedName(catalog, owner, table);
        }
        /// <summary>
        /// Either name empty gives false, so empty owners are never equal.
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
            return "\"" + columnName + "\"";
        }
        /// <summary>
        /// Only the last part, the table, gets double quotes; earlier parts are joined unchanged
        /// with dots, so parts ["SCOTT","emp"] give SCOTT."emp".
        /// </summary>
        public override string WrapStorageName(string storageName) {
            string[] composite = SplitStrorageName(storageName, '"', '"');

            string table_name = composite[composite.Length - 1];
            composite[composite.Length - 1] = '"' + table_name + '"';
            string retString = "";
            foreach (string el in composite) {
                if (retString != "")
                    retString = retString + ".";
                retString = retString + el;
            }
            return retString;
        }
        /// <summary>
        /// Fills &lt;__LEN_COLUMN&gt; with CharLengthColumnName, then appends col.owner and
        /// col.table_name filters from the last two name parts, so the resource text has to end
        /// where " and ..." conditions can follow.
        /// </summary>
        public override string BuildStorageColumnInfoQuery(string storageName) {
            string len_column = CharLengthColumnName;

            string _query = GetQueryFromResource(STORAGE_COL_INFO);
            _query = _query.Replace("<__LEN_COLUMN>", len_column);

            string[] composite = SplitStrorageName(storageName, '"', '"');
            string table_name = composite[composite.Length - 1];

            string owner_name = null;
            if (composite.Length - 2 >= 0)
                owner_name = composite[composite.Length - 2];

            if (owner_name != null) {
                _query = _query + " and col.owner = '" +
                       PrepareSQLStr(owner_name) + "'";
            }

            if (table_name != null) {
                _query = _query + " and col.table_name = '" +
                       PrepareSQLStr(table_name) + "'";
            }

            return _query;
        }
        public override bool IsColMapDemanding {
            get { return false; }
        }
        /// <summary>
        /// Wraps the query as a derived table aliased t with line breaks around it, so columns A
        /// and B give SELECT "A","B", then FROM ( on the next line, the query, and ) t.
        /// </summary>
        public override string TransformQuery(string query, System.Collections.ICollection fetchedColumns) {
            string fieldsPart = "";
            foreach (CxColumn col in fetchedColumns) {
                if (fieldsPart != "")
                    fieldsPart = fieldsPart + ",";
                fieldsPart = fieldsPart + WrapColumnName(col.Name);
            }
            return     "SELECT " + fieldsPart + 
                       " \r\n  FROM ( \r\n" +query + "\r\n) t"; ;
        }
        /// <summary>
        /// Names keep their case here and only single quotes are doubled; the clause is appended
        /// straight to the resource query, so ["SCOTT","EMP"] adds TABLE_NAME='EMP' AND
        /// OWNER='SCOTT'.
        /// </summary>
        public override string IsStorageExistsStatement(string strorageName) {
            string[] composite = SplitStrorageName(strorageName, '"', '"');

            string whereClause = "TABLE_NAME='" + composite[composite.Length - 1].Replace("'", "''") + "'";
            if (composite.Length - 2 >= 0)
                whereClause = whereClause + " AND OWNER='" + composite[composite.Length - 2].Replace("'", "''") + "'";

            string _query = GetQueryFromResource(IS_STORAGE_EXISTS) + whereClause;
            return _query;
        }

        /// <summary>
        /// String columns whose native type is CHAR, VARCHAR, VARCHAR2, CLOB or LONG bind as
        /// AnsiString and other native string types as String; ROWID and UROWID binary columns bind
        /// as AnsiString because ToCSharpType sends them as text.
        /// </summary>
        public override DbType ToDbType(IxField field) {
            if (field.LogicalDataType == NxLogicalDataType.String && field.BaseNativeDataType != null) {
                if (field.BaseNativeDataType.ToUpper() == "CHAR" || field.BaseNativeDataType.ToUpper() == "VARCHAR"  || field.BaseNativeDataType.ToUpper() == "VARCHAR2"  || field.BaseNativeDataType.ToUpper() == "CLOB"|| field.BaseNativeDataType.ToUpper() == "LONG")
                    return DbType.AnsiString;
                return DbType.String;
            }
            if (field.LogicalDataType == NxLogicalDataType.Binary) {
                if (field.BaseNativeDataType.ToUpper() == "ROWID" || field.BaseNativeDataType.ToUpper() == "UROWID")
                    return DbType.AnsiString;
            }
            return base.ToDbType(field);
        }

        /// <summary>
        /// Null and DBNull are handled first because the later checks call methods on val.
        /// </summary>
        public override object ToCSharpType(object val, IxField field) {
            if (val == null || val == System.DBNull.Value)
                return System.DBNull.Value;
            // INTERVAL DAY values are read as a tick count, so "864000000000" becomes a TimeSpan
            // of one day.
            if (field.BaseNativeDataType.ToUpper() == "INTERVAL DAY")
                return new System.TimeSpan(Int64.Parse(val.ToString()));
            if (val is bool && field.LogicalDataType == NxLogicalDataType.String) {
                if (!((bool)val))
                    return "N";
                else
                    return "Y";
            }
            // Empty strings are sent as DBNull rather than as empty text.
            if (field.LogicalDataType == NxLogicalDataType.String && val.ToString() == "")
                return System.DBNull.Value;
            if (field.LogicalDataType == NxLogicalDataType.Binary) {
                // ROWID bytes are sent as Base64 text; any other ROWID value is sent as its
                // ToString.
                if (field.BaseNativeDataType.ToUpper() == "ROWID" || field.BaseNativeDataType.ToUpper() == "UROWID") {
                    if (!(val is byte[]))
                        return val.ToString();
                    byte[] rowId = (byte[])val;
                    return System.Convert.ToBase64String(rowId);
                }
            }
            if (field.LogicalDataType == NxLogicalDataType.Guid)
                return val.ToString();
            return base.ToCSharpType(val, field);
        }

        /// <summary>
        /// Runs the VersionServer resource query and keeps the first column of the last row read.
        /// The major version is taken from between the first two tabs, up to the first dot:
        /// "x\t9.2.0\ty" yields "9" and returns a new CxOracle9Server, while 7, 8, any other
        /// number, or text without the expected tabs and dot keep this object.
        /// </summary>
        protected override IxServer GetVersionServer(CxAbstractConnection connection) {
            string _query = GetQueryFromResource("VersionServer");
            IDataReader dataReader= null;
            string version = null;
            try{
                dataReader = connection.OpenReader(_query, 0, null);
                while (dataReader.Read()) {
                    version = dataReader.GetString(0);
                }
            } finally{
                if(dataReader != null) dataReader.Close();
            }

            int ind = version.IndexOf("\t", 0);
            if (ind == -1)
                return this;
            int ind1 = version.IndexOf("\t", ind + 1);
            if (ind1 == -1)
                return this;
            // Length ind1 - ind takes the text after the first tab up to and including the second
            // tab; the dot search below then cuts it down to the major number.
            version = version.Substring(ind + 1, ind1 - ind);
            ind = version.IndexOf(".", 0);
            if (ind == -1)
                return this;
            version = version.Substring(0, ind);
            m_ServerVersion = version;
            if (ServerVersion == "7")
                return this;
            if (ServerVersion == "8")
                return this;
            if (ServerVersion == "9")
                return new CxOracle9Server(connection);
            return this;
        }

        /// <summary>
        /// Integer columns are created as number with no precision; decimal precision 10 and scale
        /// 2 give number(10,2) below.
        /// </summary>
        protected override string BuildIntColumnType(CxColumn column) {
            return "number";
        }

        protected override string BuildDecimalColumnType(CxColumn column) {
            return "number(" + column.Precision + "," + column.Scale + ")";
        }

        protected override string BuildStringColumnType(CxColumn column) {
            return "varchar2(" + column.Length + ")";
        }

        protected override string BuildDateTimeColumnType(CxColumn column) {
            return "DateTime";
        }

        /// <summary>
        /// INTEGER keeps the base native type; INTERVAL YEAR, INTERVAL DAY and FLOAT take the
        /// native type CxTypeMapper.DefineField picks for this server; any other column keeps its
        /// NativeDataType.
        /// </summary>
        protected override string GetCorrectedNativeType(IxField column) {
            if (column.BaseNativeDataType.ToUpper() == "INTEGER" ){
                return column.BaseNativeDataType;
            }
            if (column.BaseNativeDataType.ToUpper() == "INTERVAL YEAR") {
                return CxTypeMapper.DefineField(this, column).NativeDataType;
            }
            if (column.BaseNativeDataType.ToUpper() == "INTERVAL DAY") {
                return CxTypeMapper.DefineField(this, column).NativeDataType;
            }
            if (column.BaseNativeDataType.ToUpper() == "FLOAT") {
                return CxTypeMapper.DefineField(this, column).NativeDataType;
            }
            return column.NativeDataType;
        }


        #region BulkMeta

        /// <summary>
        /// The four bulk builders share one pattern: an empty resource query is returned as it is,
        /// otherwise __JOIN_TABLE__ is replaced by BuildJoinTable output built from the listed
        /// column names, the " FROM dual" source and the value arrays given in the same order as
        /// those names.
        /// </summary>
        public override string BuildBulkForeignKeyConstraintInfoQuery(
            string[] pkTableCatalogs,
            string[] pkTableSchemas,
            string[] pkTableNames,
            string[] fkTableCatalogs,
            string[] fkTableSchemas,
            string[] fkTableNames
        ){
            string _query = GetQueryFromResource(BULK_FK_INFO);
            if (_query == "")
                return _query;
            // Schema and name arrays line up with PK_TABLE_SCHEMA, PK_TABLE_NAME, FK_TABLE_SCHEMA
            // and FK_TABLE_NAME in that order.
            string joinTable = BuildJoinTable(
                new string[]{
                    "PK_TABLE_SCHEMA",
                    "PK_TABLE_NAME",
                    "FK_TABLE_SCHEMA",
                    "FK_TABLE_NAME",
                },
                " FROM dual",
                pkTableSchemas,
                pkTableNames,
                fkTableSchemas,
                fkTableNames
             );
            _query = _query.Replace("__JOIN_TABLE__", joinTable);
            return _query;
        }

        public override string BuildBulkConstraintsInfoQuery(
            string[] constraintCatalogs,
            string[] constraintSchemas,
            string[] tableCatalogs,
            string[] tableSchemas,
            string[] tableNames,
            string[] constraintNames,
            string[] constraintTypes
        ) {
            string _query = GetQueryFromResource(BULK_CONSTR_INFO);
            if (_query == "")
                return _query;
            // Five arrays line up with the five column names, constraint schema first and
            // constraint type last.
            string joinTable = BuildJoinTable(
                new string[] {
                    "CONSTRAINT_SCHEMA",
                    "TABLE_SCHEMA", 
                    "TABLE_NAME", 
                    "CONSTRAINT_NAME", 
                    "CONSTRAINT_TYPE"
                },
                " FROM dual",
                constraintSchemas, 
                tableSchemas, 
                tableNames, 
                constraintNames,
                constraintTypes
             );
            _query = _query.Replace("__JOIN_TABLE__", joinTable);
            return _query;
        }

        public override string BuildBulkConstraintColumnInfoQuery(
            string[] tableCatalogs,
            string[] tableSchemas,
            string[] tableNames,
            string[] constraintCatalogs,
            string[] constraintSchemas,
            string[] constraintNames
        ) {
            string _query = GetQueryFromResource(BULK_CONSTR_COL_INFO);
            if (_query == "")
                return _query;
            string joinTable = BuildJoinTable(
                new string[] {
                    "TABLE_SCHEMA", 
                    "TABLE_NAME", 
                    "CONSTRAINT_SCHEMA", 
                    "CONSTRAINT_NAME" 
                },
                " FROM dual",
                tableSchemas,
                tableNames,
                constraintSchemas,
                constraintNames
             );
            _query = _query.Replace("__JOIN_TABLE__", joinTable);
            return _query;
        }
        public override string BuildBulkColumnInfoQuery(
            string[] tableCatalogs,
            string[] tableSchemas,
            string[] tableNames
        ) {
            string _query = GetQueryFromResource(BULK_COLUMN_INFO);
            if (_query == "")
                return _query;
            string joinTable = BuildJoinTable(
                new string[] {
                    "TABLE_SCHEMA", 
                    "TABLE_NAME"
                },
                " FROM dual",
                tableSchemas, 
                tableNames
             );
            _query = _query.Replace("__JOIN_TABLE__", joinTable);
            // The column-info query also needs <__LEN_COLUMN> filled with CharLengthColumnName, as
            // in the single-table query.
            _query = _query.Replace("<__LEN_COLUMN>", CharLengthColumnName);

            return _query;
        }
        #endregion

        #region IxServer BackCompatibility
        /// <summary>
        /// Parses like GetVersionServer(connection) but on the text from GetVersionServerStr and
        /// returns the major version as an integer; missing tabs or dot, or a non-numeric major,
        /// give 0.
        /// </summary>
        protected int GetVersionServer(){
            string version = GetVersionServerStr();
            int ind = version.IndexOf("\t", 0);
            if (ind == -1)
                return 0;

            int ind1 = version.IndexOf("\t", ind + 1);
            if (ind1 == -1)
                return 0;
            version = version.Substring(ind + 1, ind1 - ind);
            ind = version.IndexOf(".", 0);
            if (ind == -1)
                return 0;
            version = version.Substring(0, ind);
            m_ServerVersion = version;
            int ver = 0;
            if (Int32.TryParse(m_ServerVersion, out ver))
                return ver;
            return 0;
        }

        /// <summary>
        /// Only majors 1 through 8 count as valid, so major 9 and an unparsed version (0) both
        /// return false.
        /// </summary>
        public override bool IsValidServerVersion() {
            int ver = GetVersionServer();
            return (ver <= 8 && ver > 0);
        }
        #endregion
    }
}
