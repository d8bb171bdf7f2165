/*
 * Wraps an OLE DB connection for the DalvoTra data layer. The connection-string constructor splits
 * the string into provider, catalog, source and credentials, and maps its connection type to a
 * server-type string that GetServer turns into a server object. Each Open*Reader method first asks
 * that server object to build a metadata query. If one comes back, the call goes to the base
 * class; otherwise the method reads the matching OLE DB schema rowset through GetOleDbSchemaTable
 * and wraps the DataTable in a CxDataTableReader. Column metadata from Access sources is reworked
 * to fill missing numeric scale and precision, value ranges and open-ended text lengths, and the
 * static SetParameterType helper is shared with the inserter and updater classes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using DalvoTra.Data;
using DalvoTra.Data.Servers;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.DemoProvider;
using DalvoTra.Utils;

namespace DalvoTra.Data.OleDb
{
    public class CxOleDbConnection : CxAbstractNetConnection
    {
        /// <summary>
        /// Creates a connection without a connection string: "SQL92" is passed to the base, and
        /// none of the provider, catalog, source, credential or server-type fields are set here.
        /// </summary>
        public CxOleDbConnection(IxMessager messager)
            : base(messager, "SQL92")
        {
        }

        /// <summary>
        /// Parses the connection string once with CxDbConnectionDescription and copies its parts
        /// into the fields. The connection type becomes a server-type string through ToServerType;
        /// for example, an Access type gives "ACCESS", which GetServer later maps to
        /// CxAccessServer.
        /// </summary>
        public CxOleDbConnection(IxMessager messager, string connectionString)
            : base(messager, "SQL92", connectionString)
        {
            DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription conDesc = 
                new DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription(connectionString);
            m_Provider = conDesc.Provider;
            m_InitialCatalog = conDesc.Catalog;
            m_DataSource = conDesc.DataSource;
            m_User = conDesc.User;
            m_Password = conDesc.Password;
            // Достаём тип сервера
            m_ServerType = ToServerType(conDesc.ConnectionType);
        }
        /// <summary>
        /// Validation is delegated to CxOleDbUtils using the stored connection string, and its
        /// message comes back through the out parameter.
        /// </summary>
        public override bool IsValidConnection(out string mes)
        {
            return CxOleDbUtils.IsValidConnection(ConnectionString, out mes);
        }
        /// <summary>
        /// Выполнить запрос по PKConstraintInfo с кучей ограничений на выбора
        /// </summary>
        public override IDataReader OpenForeignKeyConstraintInfoReader(string pkTableCatalog,
            string pkTableSchema,
            string pkTableName,
            string fkTableCatalog,
            string fkTableSchema,
            string fkTableName)
        {
            // If a server object exists and its Build call returns a non-null query, the base
            // class handles the request; otherwise the Foreign_Keys schema rowset is read. The
            // query built here is discarded, because only whether it is null decides the path.
            if ((Server != null) &&
                Server.BuildForeignKeyConstraintInfoQuery(pkTableCatalog,
                pkTableSchema,
                pkTableName,
                fkTableCatalog,
                fkTableSchema,
                fkTableName) != null)
            {
                return base.OpenForeignKeyConstraintInfoReader(pkTableCatalog,
                        pkTableSchema,
                        pkTableName,
                        fkTableCatalog,
                        fkTableSchema,
                        fkTableName);
            }

            // The cast assumes GetConnection hands back the OleDbConnection made by
            // CreateConnection. The restriction array follows the Foreign_Keys rowset order
            // (primary-key catalog, schema and table, then foreign-key catalog, schema and table),
            // and a null entry leaves that position unrestricted.
            OleDbConnection conn = (OleDbConnection)GetConnection();
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, 
                new object[] { 
                    CxUtils.Nvl(pkTableCatalog, null),
                    CxUtils.Nvl(pkTableSchema, null),
                    CxUtils.Nvl(pkTableName, null),
                    CxUtils.Nvl(fkTableCatalog, null),
                    CxUtils.Nvl(fkTableSchema, null), 
                    CxUtils.Nvl(fkTableName, null)
                                   });
            // GetOleDbSchemaTable loads the whole rowset into memory, and the wrapper only exposes
            // that table as an IDataReader.
            return new CxDataTableReader(tbl);
        }

        /// <summary>
        /// Выполнить запрос по ConstraintInfo с кучей ограничений на выбора
        /// </summary>
        public override IDataReader OpenConstraintsInfoReader(string constraintCatalog, 
                string constraintSchema,
                string tableCatalog,
                string tableSchema,
                string tableName,
                string constraintName,
                string constraintType)
        {
            // Same dispatch as for foreign keys: a non-null server query sends the call to the
            // base class, otherwise the Table_Constraints rowset is used.
            if ((Server != null) &&
                Server.BuildConstraintsInfoQuery(constraintCatalog, 
                                constraintSchema, 
                                tableCatalog, 
                                tableSchema, 
                                tableName, 
                                constraintName, 
                                constraintType) != null)
            {
                return base.OpenConstraintsInfoReader(constraintCatalog, 
                                constraintSchema, 
                                tableCatalog, 
                                tableSchema, 
                                tableName, 
                                constraintName, 
                                constraintType);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // The array order differs from the parameter order. Table_Constraints restricts by
            // constraint catalog, schema and name first, then table catalog, schema and name, then
            // constraint type, so constraintName has to sit third.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Table_Constraints, new object[] {
                      CxUtils.Nvl(constraintCatalog, null),
                      CxUtils.Nvl(constraintSchema, null),
                      CxUtils.Nvl(constraintName, null),
                      CxUtils.Nvl(tableCatalog, null),
                      CxUtils.Nvl(tableSchema, null),
                      CxUtils.Nvl(tableName, null),
                      CxUtils.Nvl(constraintType, null)
                                   });
            return new CxDataTableReader(tbl);
        }

        /// <summary>
        /// Выполнить запрос по Check Constraint с кучей ограничений на выбора
        /// </summary>
        public override IDataReader OpenCheckConstraintsInfoReader(string constraintCatalog,
                                        string constraintSchema,
                                        string constraintName)
        {
            // A non-null server query goes to the base class; otherwise the Check_Constraints
            // rowset is read.
            if ((Server != null) &&
                Server.BuildCheckConstraintsInfoQuery(constraintCatalog, constraintSchema, constraintName) != null)
            {
                return base.OpenCheckConstraintsInfoReader(constraintCatalog, constraintSchema, constraintName);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // Check_Constraints takes three restrictions in this order: constraint catalog, schema
            // and name.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Check_Constraints, new object[] {
                      CxUtils.Nvl(constraintCatalog, null),
                      CxUtils.Nvl(constraintSchema, null),
                      CxUtils.Nvl(constraintName, null)
                                   });
            return new CxDataTableReader(tbl);
        }

        // Информация об атрибутах полей таблиц - ограничения, участвующие в ограничении
        /// <summary>
        /// Выполнить запрос по колонкам, принадлежащим ограничениям
        /// </summary>
        public override IDataReader OpenConstraintColumnInfoReader(string tableCatalog, 
                        string tableSchema,
                        string tableName,
                        string columnName, 
                        string constraintCatalog,
                        string constraintSchema,
                        string constraintName)
        {
            // A non-null server query goes to the base class; otherwise the
            // Constraint_Column_Usage rowset lists the columns that each constraint covers.
            if ((Server != null) &&
                Server.BuildConstraintColumnInfoQuery(tableCatalog,
                                    tableSchema,
                                    tableName,
                                    columnName,
                                    constraintCatalog,
                                    constraintSchema,
                                    constraintName) != null)
            {
                return base.OpenConstraintColumnInfoReader(tableCatalog,
                                    tableSchema,
                                    tableName,
                                    columnName,
                                    constraintCatalog,
                                    constraintSchema,
                                    constraintName);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // The seven restrictions follow the rowset order: table catalog, schema and name,
            // column name, then constraint catalog, schema and name.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Constraint_Column_Usage, new object[] {
                      CxUtils.Nvl(tableCatalog, null),
                      CxUtils.Nvl(tableSchema, null),
                      CxUtils.Nvl(tableName, null),
                      CxUtils.Nvl(columnName, null),
                      CxUtils.Nvl(constraintCatalog, null),
                      CxUtils.Nvl(constraintSchema, null),
                      CxUtils.Nvl(constraintName, null)
                                   });
            return new CxDataTableReader(tbl);
        }

        /// <summary>
        /// Описание колонок в таблицах из указанной схемы.
        /// </summary>
        public override IDataReader OpenColumnInfoReader(string tableCatalog, string tableSchema, 
            string tableName, string columnName)
        {
            if ((Server != null) && 
                Server.BuildColumnInfoQuery(tableCatalog, tableSchema, tableName, columnName) != null)
            {
                return base.OpenColumnInfoReader(tableCatalog, tableSchema, tableName, columnName);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            DataTable tbl = null;
            // Both Access connection types go through GetAccessColumnsInfo, which adds derived
            // scale, precision, ranges and lengths. Every other provider gets the raw Columns
            // rowset plus the extra columns added by GetOleDbColumnsInfo.
            if ((CxUtils.GetConnectionType(conn) == NxConnectionType.conMicosoftAccess) ||
                (CxUtils.GetConnectionType(conn) == NxConnectionType.conMicosoftAccessBiff12))
            {
                tbl = GetAccessColumnsInfo(conn, tableCatalog, tableSchema, tableName, columnName);
            }
            else
            {
                tbl = GetOleDbColumnsInfo(conn, tableCatalog, tableSchema, tableName, columnName);
            }

            // Renames the standard OLE DB length column so that callers always read
            // CHAR_MAX_LENGTH, and the null check covers rowsets that lack it. For Access, this
            // runs after zero text lengths have already been turned into -1.
            if (tbl.Columns["CHARACTER_MAXIMUM_LENGTH"] != null)
                tbl.Columns["CHARACTER_MAXIMUM_LENGTH"].ColumnName = "CHAR_MAX_LENGTH";

            return new CxDataTableReader(tbl);
        }
        /// <summary>
        /// Выполнить запрос по информации о Таблицах
        /// </summary>
        public override IDataReader OpenTablesInfoReader(string tableCatalog, string userSchemaName)
        {
            // A non-null server query goes to the base class; otherwise the Tables rowset is read.
            if ((Server != null) &&
                Server.BuildTablesInfoQuery(tableCatalog, userSchemaName) != null)
            {
                return base.OpenTablesInfoReader(tableCatalog, userSchemaName);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // Tables restricts by catalog, schema, table name and table type. The last two are
            // null here, so every object the provider lists in that schema is returned, not only
            // base tables.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {
                      CxUtils.Nvl(tableCatalog, null),
                      CxUtils.Nvl(userSchemaName, null),
                      null,
                      null
                                });
            return new CxDataTableReader(tbl);
        }
        /// <summary>
        /// Выполнить запрос по информации о пользовательских схемах
        /// </summary>
        public override IDataReader OpenUserSchemasInfoReader(string catalogName)
        {
            // A non-null server query goes to the base class; otherwise the Schemata rowset is
            // read.
            if ((Server != null) &&
                Server.BuildUserSchemasInfoQuery(catalogName) != null)
            {
                return base.OpenUserSchemasInfoReader(catalogName);
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // Schemata restricts by catalog, schema name and owner; only the catalog is given
            // here.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[] {
                      CxUtils.Nvl(catalogName, null), null, null });
            return new CxDataTableReader(tbl);
        }
        /// <summary>
        /// Выполнить запрос по информации о каталогах
        /// </summary>
        public override IDataReader OpenCatalogReader()
        {
            if ((Server != null) &&
                Server.BuildCatalogQuery() != null)
            {
                return base.OpenCatalogReader();
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // Catalogs has a single catalog-name restriction, and null returns every catalog.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Catalogs, new object[] { null });
            return new CxDataTableReader(tbl);
        }

        public override IDataReader OpenTypesReader()
        {
            if ((Server != null) &&
                Server.BuildTypesQuery() != null)
            {
                return base.OpenTypesReader();
            }

            OleDbConnection conn = (OleDbConnection)GetConnection();
            // Provider_Types restricts by data type and best-match flag, and both null return
            // every type the provider reports.
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Provider_Types, new object[] { null, null });
            return new CxDataTableReader(tbl);
        }

        /// <summary>
        /// Insert and update use the OLE DB classes below, which build statements with positional ?
        /// markers.
        /// </summary>
        protected override CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns)
        {
            CxOleDbStorageInserter ins = new CxOleDbStorageInserter(this, storageName, columns);
            return ins;
        }
        protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName,
            ICollection modifiedColumns, ICollection pkColumns)
        {
            CxOleDbStorageUpdater upd = new CxOleDbStorageUpdater(this, storageName, modifiedColumns, pkColumns);
            return upd;
        }

        /// <summary>
        /// The clone is a new instance built from the same messager and connection string, so the
        /// constructor parses the string again and derives its own server type.
        /// </summary>
        public override CxAbstractConnection Clone()
        {
            return new CxOleDbConnection(Messager, ConnectionString);
        }

        /// <summary>
        /// Подключится к источнику данных
        /// </summary>
        protected override IDbConnection CreateConnection()
        {
            // Each call creates a new, unopened OleDbConnection, with an OLE DB Services setting
            // placed in front of the stored connection string.
            OleDbConnection conn = new OleDbConnection("OLE DB Services=-4;" + ConnectionString);
            return conn;
        }

        /// <summary>
        /// Создать выбернутое множество
        /// </summary>
        protected override IDataReader CreateReader(IDbCommand select, bool forUpdate,
            out IDbTransaction transaction)
        {
            // Plain reads run without a transaction, and transaction stays null. With forUpdate, a
            // ReadUncommitted transaction is started on the command's connection and returned
            // through the out parameter for the caller to end. BeginTransaction requires that
            // connection to be open already.
            transaction = null;
            if (!forUpdate)
                return select.ExecuteReader();
            else
            {
                IDbConnection conn = select.Connection;
                transaction = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                select.Transaction = transaction;
                return select.ExecuteReader();
            }
        }

        //Проверка существования для определенного типа хранилища
        /// <summary>
        /// return true if storage with specific name exists
        /// </summary>
        protected override bool IsSpecificStorageExists(string storageName)
        {
            // The server object unwraps the name when one exists; otherwise the name is used as
            // given. The lookup upper-cases the name and restricts the type to "TABLE", so
            // "orders" is searched as "ORDERS" and a view with that name does not count.
            string str = (Server != null) ? Server.UnWrapStorageName(storageName) : storageName;
            bool exists = false;

            OleDbConnection conn = (OleDbConnection)GetConnection();
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {
                      null, null, str.ToUpper(), "TABLE"});
            if (tbl.Rows.Count != 0)
            {
                exists = true;
            }
            tbl.Dispose();
            return exists;
        }

        /// <summary>
        /// Reads the Columns rowset, restricted by catalog, schema, table and column, and adds
        /// columns so that every result has the same shape. IS_COMPUTED is added as the string
        /// "False" only when the provider lacks it. MAX_VALUE and MIN_VALUE start null and are
        /// filled only by GetAccessColumnsInfo.
        /// </summary>
        public static DataTable GetOleDbColumnsInfo(OleDbConnection conn, string catalog, string schema,
            string tableName, string columnName)
        {
            DataTable tbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[]{ 
                      CxUtils.Nvl(catalog, null),
                      CxUtils.Nvl(schema, null),
                      CxUtils.Nvl(tableName, null),
                      CxUtils.Nvl(columnName, null)});

            if (!tbl.Columns.Contains("IS_COMPUTED"))
            {
                DataColumn isComputedCol = new DataColumn();
                isComputedCol.ColumnName = "IS_COMPUTED";
                isComputedCol.DataType = typeof(System.String);
                isComputedCol.DefaultValue = "False";
                isComputedCol.ReadOnly = false;
                tbl.Columns.Add(isComputedCol);
            }

            DataColumn sysTypeCol = new DataColumn();
            sysTypeCol.ColumnName = "MAX_VALUE";
            sysTypeCol.DataType = typeof(System.String);
            sysTypeCol.DefaultValue = null;
            sysTypeCol.ReadOnly = false;
            tbl.Columns.Add(sysTypeCol);

            DataColumn minValueCol = new DataColumn();
            minValueCol.ColumnName = "MIN_VALUE";
            minValueCol.DataType = typeof(System.String);
            minValueCol.DefaultValue = null;
            minValueCol.ReadOnly = false;
            tbl.Columns.Add(minValueCol);

            return tbl;
        }
        /// <summary>
        /// Starts from the generic column table and works row by row, filling the gaps listed
        /// below, then returns the same table with its rows changed in place.
        /// </summary>
        public static DataTable GetAccessColumnsInfo(OleDbConnection conn, string catalog, string schema,
            string tableName, string columnName)
        {
            DataTable tbl = GetOleDbColumnsInfo(conn, catalog, schema, tableName, columnName);
            foreach (DataRow row in tbl.Rows)
            {
                // Достаём и преобрузем
                int dataType = Convert.ToInt32(row["DATA_TYPE"]);
                int precision = 0;
                int scale = 0;
                OleDbType type = (OleDbType)dataType;
                if (!(row["NUMERIC_PRECISION"] is DBNull))
                    precision = Convert.ToInt32(row["NUMERIC_PRECISION"]);
                if (!(row["NUMERIC_SCALE"] is DBNull))
                    scale = Convert.ToInt32(row["NUMERIC_SCALE"]);
                // Анализируем кой как и заполняем типа
                else
                {
                    // The else above belongs to the NUMERIC_SCALE check, so these defaults apply
                    // only when NUMERIC_SCALE is null, and a stored scale is kept. Integer types
                    // get scale 0, Currency gets scale 4, and Single and Double get precision 63
                    // and 126 with scale -1; these values are written both to the locals and to
                    // the row.
                    if ((type == OleDbType.Integer) ||
                        (type == OleDbType.BigInt) ||
                        (type == OleDbType.SmallInt) ||
                        (type == OleDbType.TinyInt) ||
                        (type == OleDbType.UnsignedBigInt) ||
                        (type == OleDbType.UnsignedInt) ||
                        (type == OleDbType.UnsignedSmallInt) ||
                        (type == OleDbType.UnsignedTinyInt))
                    {
                        // Целочисленный тип
                        scale = 0;
                        row["NUMERIC_SCALE"] = 0;
                    }
                    else if (type == OleDbType.Currency)
                    {
                        // Денежная единица
                        scale = 4;
                        row["NUMERIC_SCALE"] = 4;
                    }
                    else if (type == OleDbType.Single)
                    {
                        // Single - плавающий тип (4 байта)
                        precision = 63;
                        scale = -1;
                        row["NUMERIC_PRECISION"] = 63;
                        row["NUMERIC_SCALE"] = -1;
                    }
                    else if (type == OleDbType.Double)
                    {
                        // Double - плавающий тип (8 байта)
                        precision = 126;
                        scale = -1;
                        row["NUMERIC_PRECISION"] = 126;
                        row["NUMERIC_SCALE"] = -1;
                    }
                }
                string maxValue = null;
                string minValue = null;
                OleDbType type1 = (OleDbType)dataType;
                // For example, a Decimal column with precision 10 and scale 2 gets MAX_VALUE
                // "99999999.99" and MIN_VALUE "-99999999.99". For Single, Double and unlisted
                // types the helper returns false, and both columns stay null.
                if (GetOleDbTypeRange(type1, precision, scale, out maxValue, out minValue))
                {
                    row["MAX_VALUE"] = maxValue;
                    row["MIN_VALUE"] = minValue;
                }
                // Пofправим длину
                object lgth = row["CHARACTER_MAXIMUM_LENGTH"];
                // Only a stored length of exactly 0 is rewritten, and only for long, wide or
                // variable wide text types, to -1. For example, LongVarWChar with length 0 becomes
                // -1, while VarChar with 0 keeps 0.
                if ((lgth != DBNull.Value) && (lgth!=null))
                {
                    int length = Convert.ToInt32(lgth);
                    if (length == 0)
                    {
                        if ((type1 == OleDbType.LongVarChar) ||
                            (type1 == OleDbType.LongVarWChar) ||
                            (type1 == OleDbType.WChar) ||
                            (type1 == OleDbType.VarWChar))
                            row["CHARACTER_MAXIMUM_LENGTH"] = -1;
                    }
                }
            }
            return tbl;
        }
        /// <summary>
        /// Returns false when neither bound was set, which happens for Single, Double and any type
        /// not listed. Integer types get the fixed limits of their width and signedness.
        /// </summary>
        private static bool GetOleDbTypeRange(OleDbType type, int precision, int scale, out string maxValue, out string minValue)
        {
            maxValue = null;
            minValue = null;
            switch (type)
            {
                case OleDbType.BigInt: //(20)
                    maxValue = "9223372036854775807";
                    minValue = "-9223372036854775808";
                    break;
                case OleDbType.Integer: //(3)
                    maxValue = "2147483647";
                    minValue = "-2147483648";
                    break;
                case OleDbType.SmallInt: //(2)
                    maxValue = "32767";
                    minValue = "-32768";
                    break;
                case OleDbType.TinyInt: //(16)
                    maxValue = "127";
                    minValue = "-128";
                    break;

                case OleDbType.UnsignedBigInt: //(21)
                    maxValue = "18446744073709551615";
                    minValue = "0";
                    break;
                case OleDbType.UnsignedInt: //(19)
                    maxValue = "4294967295";
                    minValue = "0";
                    break;
                case OleDbType.UnsignedSmallInt: //(18)
                    maxValue = "65535";
                    minValue = "0";
                    break;
                case OleDbType.UnsignedTinyInt: //(17)
                    maxValue = "255";
                    minValue = "0";
                    break;
                case OleDbType.Decimal: //(14)
                case OleDbType.Numeric: //(131)
                    // Decimal and Numeric get (precision minus scale) nines before the point, plus
                    // scale nines after it when scale is above 0, and the minimum is the same text
                    // negated. For example, precision 5 with scale 0 gives "99999" and "-99999". A
                    // precision smaller than the scale makes PadRight throw
                    // ArgumentOutOfRangeException.
                    maxValue = "";
                    maxValue = maxValue.PadRight(precision - scale, '9');
                    minValue = "";
                    if (scale > 0)
                        minValue = "." + minValue.PadRight(scale, '9');
                    maxValue = maxValue + minValue;
                    minValue = "-" + maxValue;
                    break;
                case OleDbType.Currency: //(6)
                    maxValue = "922337203685477.5808";
                    minValue = "-922337203685477.5807";
                    break;
                case OleDbType.Single: //(4)
                case OleDbType.Double: //(5)
                    break;
            }
            if ((maxValue == null) && (minValue == null))
                return false;
            return true;
        }
        /// <summary>
        /// Connection types not listed fall back to "SQL92". Of the strings produced here, "MSSQL"
        /// and "ORACLE8" have no branch in GetServer, and neither does "SQL92".
        /// </summary>
        public static string ToServerType(NxConnectionType connType)
        {
            if (connType == NxConnectionType.conMicosoftAccess)
                return "ACCESS";
            else if (connType == NxConnectionType.conMicosoftAccessBiff12)
                return "ACCESS2007";
            else if (connType == NxConnectionType.conIBMDB2)
                return "DB2_UDB";
            else if (connType == NxConnectionType.conIBMInformix)
                return "INFORMIX";
            else if (connType == NxConnectionType.conMicrosoftSQLServer)
                return "MSSQL";
            else if (connType == NxConnectionType.conOracle)
                return "ORACLE8";
            else if (connType == NxConnectionType.conSYBASE)
                return "SYBASE";
            else if (connType == NxConnectionType.conTextFile)
                return "CSV";
            else if (connType == NxConnectionType.conFoxPro)
                return "FOXPRO";
            return "SQL92";
        }

        /// <summary>
        /// Only an ldDateTime field on an Access server gets an explicit OleDbType.Date. Returning
        /// true tells the inserter and updater to skip ToDbType for that parameter, while false
        /// leaves the parameter untyped here.
        /// </summary>
        public static bool SetParameterType(IxServer server, OleDbParameter parameter, IxField field)
        {
            if ((field.LogicalDataType == NxLogicalDataType.ldDateTime) 
                    && (server is CxAccessServer))
            {
                parameter.OleDbType = OleDbType.Date;
                return true;
            }
            return false;
        }

        /// <summary>
        /// "ACCESS" and "ACCESS2007" share CxAccessServer, and "CSV" uses CxSQL92Server. Any other
        /// value, including "MSSQL", "ORACLE8" and "SQL92", gives null.
        /// </summary>
        protected override IxServer GetServer()
        {
            if (m_ServerType == "SYBASE")
                return new CxSyBase(this);
            else if (m_ServerType == "ACCESS")
                return new CxAccessServer(this);
            else if (m_ServerType == "ACCESS2007")
                return new CxAccessServer(this);
            else if (m_ServerType == "CSV")
                return new CxSQL92Server(this);
            else if (m_ServerType == "DB2_UDB")
                return new CxDb2_UDB(this);
            else if (m_ServerType == "DB2_ZOS")
                return new CxDb2_ZOS(this);
            else if (m_ServerType == "INFORMIX")
                return new CxInformixServer(this);
            else if (m_ServerType == "FOXPRO")
                return new CxFoxProServer(this);
            return null;
        }
        /// <summary>
        /// Создает новый объект , производного класса от IDataParametr компонента.Net который 
        /// является провайдером
        /// создает объект каторый можно добавить в список параметров команды
        /// </summary>
        /// <param name="prm">Пара имя ,значение -тип которую надо добавить</param>
        /// <param name="UsePref">Используется префикс([Name]) или нет(Name)</param>
        /// <returns>Возвращает созданный объект</returns>
        protected override System.Data.Common.DbParameter CreateParameters(CxParam prm, bool UsePref)
        {
            // A null value is sent as DBNull.Value. Only five DbType values get their own
            // OleDbType; String and every other type, such as DbType.Int32, is typed as VarChar.
            OleDbParameter res = new OleDbParameter(prm.ParamName, prm.Value == null ? DBNull.Value : prm.Value);
            switch (prm.ParamType)
            {
                case DbType.String:
                    res.OleDbType = OleDbType.VarChar;
                    break;
                case DbType.DateTime:
                    res.OleDbType = OleDbType.Date;
                    break;
                case DbType.Guid:
                    res.OleDbType = OleDbType.Guid;
                    break;
                case DbType.StringFixedLength:
                    res.OleDbType = OleDbType.Char;
                    break;
                case DbType.Decimal:
                    res.OleDbType = OleDbType.Decimal;
                    break;
                case DbType.Binary:
                    res.OleDbType = OleDbType.Binary;
                    break;
                default:
                    res.OleDbType = OleDbType.VarChar;
                    break;
            }
            return res;
        }
        public override System.Data.Common.DbDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // The command must be an OleDbCommand; anything else makes the cast throw
            // InvalidCastException.
            return new OleDbDataAdapter((OleDbCommand)cmd);
        }
    }
}
