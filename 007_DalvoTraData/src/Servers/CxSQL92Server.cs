/*
 * Produces SQL text, name quoting and type mappings for a generic SQL-92 dialect; nearly every
 * member is virtual, so these act as defaults. Metadata queries come from attributes of one XML
 * element in an embedded resource (Queries.xml). Each Build...InfoQuery method takes a base query,
 * appends optional filter fragments, fills placeholders with quote-escaped values, then adds
 * ordering or fetch-only tails. DDL and DML statements are concatenated directly, using
 * WrapStorageName and WrapColumnName for quoting. Shared state consists of the connection, the
 * version server (created lazily) and the XML element (loaded lazily, under a lock).
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using DalvoTra.Utils;

namespace DalvoTra.Data.Servers
{
  public class CxSQL92Server : IxServer
  {
    /// <summary>
    /// Each constant is an attribute name looked up in the queries resource by
    /// GetQueryFromResource, not SQL text itself.
    /// </summary>
    public const string TEST_QUERY                             = "TestQuery";
    public const string BULK_CATALOG_FK_INFO                   = "BulkCatalogForeignKeyConstraintInfoQuery";
    public const string BULK_FK_INFO                           = "BulkForeignKeyConstraintInfoQuery";
    public const string FK_INFO                                = "ForeignKeyConstraintInfoQuery";
    public const string BULK_CATALOG_CONSTR_INFO               = "BulkCatalogConstraintsInfoQuery";
    public const string BULK_CONSTR_INFO                       = "BulkConstraintsInfoQuery";
    public const string CONSTR_INFO                            = "ConstraintsInfoQuery";
    public const string BULK_CATALOG_CONSTR_COL_INFO           = "BulkCatalogConstraintColumnInfoQuery";
    public const string BULK_CONSTR_COL_INFO                   = "BulkConstraintColumnInfoQuery";
    public const string CONSTR_COL_INFO                        = "ConstraintColumnInfoQuery";
    public const string CHECK_CONSTR_INFO                      = "CheckConstraintsInfoQuery";
    public const string BULK_CATALOG_COLUMN_INFO               = "BulkCatalogColumnInfoQuery";
    public const string BULK_COLUMN_INFO                       = "BulkColumnInfoQuery";
    public const string COLUMN_INFO                            = "ColumnInfoQuery";
    public const string TABLES_INFO                            = "TablesInfoQuery";
    public const string SCHEMAS_INFO                           = "UserSchemasInfoQuery";
    public const string CATALOG_INFO                           = "CatalogQuery";
    public const string DEFAULT_USER                           = "DefaultUserQuery";
    public const string STORAGE_STRUCTURE                      = "StorageStructureQuery";
    public const string STORAGE_COL_INFO                       = "StorageColumnInfoQuery";
    public const string IS_STORAGE_EXISTS                      = "IsStorageExistsStatement";

    protected CxAbstractConnection m_Connection;
    /// <summary>
    /// Stays null until the VersionServer getter first runs; after that the cached value is
    /// returned.
    /// </summary>
    private IxServer m_VersionServer = null;          //** version information provider
    public IxServer VersionServer {
      get {
        if (m_VersionServer != null) {                //** given explicitly
          return m_VersionServer;
        }
        // The base GetVersionServer returns this, so unless it is overridden the server reports
        // its own version.
        m_VersionServer = GetVersionServer(m_Connection);
        return m_VersionServer;
      }
    }

    public CxSQL92Server(CxAbstractConnection connection) {
      m_Connection = connection;
      // The executing assembly is the one searched for m_QueriesFileName when the first query is
      // loaded.
      m_Assembly = Assembly.GetExecutingAssembly();
    }

    public virtual string ServerType {
      get {
        return "SQL92";
      }
    }
    public virtual string ServerTyperMNE {
      get {
        // ServerType is already a string, so ToString returns the same text.
        return ServerType.ToString();
      }
    }
    public virtual string ServerVersion {
      get {
        return null;
      }
    }

    public virtual Char LeftQuote {
      get {
        return '[';
      }
    }
    public virtual Char RightQuote {
      get {
        return ']';
      }
    }
    public virtual Char Separator {
      get {
        return '.';
      }
    }

    public virtual bool IsValidServerVersion() {
      return true;
    }
    public virtual bool IsCatalogCaseSensitive {
      get {
        return false;
      }
    }
    public virtual bool IsOwnerCaseSensitive {
      get {
        return false;
      }
    }
    public virtual bool IsTableCaseSensitive {
      get {
        return false;
      }
    }
    public virtual bool IsColumnCaseSensitive {
      get {
        return false;
      }
    }

    public virtual string[] AlternativeOwners {
      get {
        return new string[0];
      }
    }

    /// <summary>
    /// Upper-cases each non-empty part unless its case-sensitivity flag is set; with the base flags
    /// all false, ("db", "dbo", "Orders") is upper-cased to ("DB", "DBO", "ORDERS") before being
    /// composed by CxUtils.EncodeComposedName.
    /// </summary>
    public virtual string EncodeTableName(string catalog, string owner, string table) {
      
      if (!CxUtils.IsEmpty(catalog) && !IsCatalogCaseSensitive) {
        catalog = catalog.ToUpper();
      }

      if (!CxUtils.IsEmpty(owner) && !IsOwnerCaseSensitive) {
        owner = owner.ToUpper();
      }

      if (!CxUtils.IsEmpty(table) && !IsTableCaseSensitive) {
        table = table.ToUpper();
      }

      return CxUtils.EncodeComposedName(
        new string[] { catalog, owner, table }
      );
    }

    /// <summary>
    /// Reverses EncodeTableName's composition, then quotes each part with this dialect's quote and
    /// separator characters.
    /// </summary>
    public virtual string EncodedToPhysicalName(string encodedName) {

      string[] parts = CxUtils.DecodeComposedName(encodedName);

      return WrapStorageName(parts, LeftQuote, RightQuote, Separator);
    }
    
    public virtual bool IsEqualOwners(string owner1, string owner2) {
     // Two empty or null owners compare as unequal, because IsEqual returns false when either side
     // is empty.
     return IsEqual(owner1, owner2, IsOwnerCaseSensitive);
    }

    public virtual bool IsEqualCatalogs(string catalog1, string catalog2) {
      return IsEqual(catalog1, catalog2, IsCatalogCaseSensitive);
    }

    public virtual bool IsEqualTables(string table1, string table2) {
      return IsEqual(table1, table2, IsTableCaseSensitive);
    }

    public virtual string ReduceOwner(string owner) {
      // Throws on a null owner when case-insensitive, because ToUpper is called on it; the same
      // holds for the two Reduce methods below.
      return (IsOwnerCaseSensitive ? owner : owner.ToUpper());
    }

    public virtual string ReduceCatalog(string catalog) {
      return (IsCatalogCaseSensitive ? catalog : catalog.ToUpper());
    }

    public virtual string ReduceTables(string table) {
      return (IsCatalogCaseSensitive ? table : table.ToUpper());
    }
    
    public virtual string WrapColumnName(string columnName) {
      // Example: "Name" becomes "[Name]"; the name itself is not escaped.
      return LeftQuote.ToString() + columnName + RightQuote.ToString();
    }

    public virtual string WrapStorageName(string storageName) {
      // In the base class storage names pass through unchanged, so every statement built with this
      // method uses the name exactly as given.
      return storageName;
    }

    public virtual string UnWrapStorageName(string storageName) {
      return storageName;
    }

    //========================== BUILD QUERIES =====================================================
    public virtual string BuildTestQuery() {
      return GetQueryFromResource(TEST_QUERY);
    }

    /// <summary>
    /// Returns a filter fragment for one optional parameter: "" when the parameter is empty or the
    /// fragment resource is missing. Otherwise it returns the fragment with its placeholder
    /// replaced by the escaped value, e.g. "O'Brien" becomes "O''Brien". A fragment is returned
    /// unchanged when no placeholder text is given.
    /// </summary>
    protected string ParamValueToSql(string param, string resourceName, string replacedText) {
      if (!CxUtils.IsEmpty(param)) {
        string resValue = GetQueryFromResource(resourceName);
        if (!CxUtils.IsEmpty(resValue)) {
          if (!CxUtils.IsEmpty(replacedText)) {
            return resValue.Replace(replacedText, PrepareSQLStr(param));
          }
          return resValue;
        }
      }
      return "";
    }

    public virtual string BuildBulkForeignKeyConstraintInfoQuery(string[] pkTableCatalogs, string[] pkTableSchemas, string[] pkTableNames, string[] fkTableCatalogs, string[] fkTableSchemas, string[] fkTableNames) {
      // The bulk variants return "" here, so callers get no bulk query from the base dialect.
      return "";
    }
    
    public virtual string BuildForeignKeyConstraintInfoQuery(string pkTableCatalog, string pkTableSchema, string pkTableName, string fkTableCatalog, string fkTableSchema, string fkTableName) {
      string fkInfo = GetQueryFromResource(FK_INFO);
      // When the base query resource is missing, "" is returned without appending any fragments.
      if (fkInfo == "") {
        return fkInfo;
      }
      // Fragments are appended only for non-empty arguments, so each supplied value narrows the
      // result and an omitted one adds no condition.
      fkInfo += ParamValueToSql(pkTableCatalog, "ForeignKeyConstraintInfoQuery_pkTableCatalog", "__PK_TABLE_CATALOG__");
      fkInfo += ParamValueToSql(pkTableSchema, "ForeignKeyConstraintInfoQuery_pkTableSchema", "__PK_TABLE_SCHEMA__");
      fkInfo += ParamValueToSql(pkTableName, "ForeignKeyConstraintInfoQuery_pkTableName", "__PK_TABLE_NAME__");
      fkInfo += ParamValueToSql(fkTableCatalog, "ForeignKeyConstraintInfoQuery_fkTableCatalog", "__FK_TABLE_CATALOG__");
      fkInfo += ParamValueToSql(fkTableSchema, "ForeignKeyConstraintInfoQuery_fkTableSchema", "__FK_TABLE_SCHEMA__");
      fkInfo += ParamValueToSql(fkTableName, "ForeignKeyConstraintInfoQuery_fkTableName", "__FK_TABLE_NAME__");

      string orderBy = GetQueryFromResource("ForeignKeyConstraintInfoQuery_OrderBy");
      if (orderBy != "") {
        fkInfo += orderBy;
      }
      // The <_CATALOG> placeholder is filled after ordering is appended, so it covers the base
      // query and every fragment. The primary-key catalog takes precedence over the foreign-key
      // catalog; when both are empty the placeholder is removed.
      if (CxUtils.NotEmpty(pkTableCatalog)) {
        fkInfo = fkInfo.Replace("<_CATALOG>", LeftQuote + PrepareSQLStr(pkTableCatalog) + RightQuote + Separator);
      }
      else if (CxUtils.NotEmpty(fkTableCatalog)) {
        fkInfo = fkInfo.Replace("<_CATALOG>", LeftQuote + PrepareSQLStr(fkTableCatalog) + RightQuote + Separator);
      }
      else {
        fkInfo = fkInfo.Replace("<_CATALOG>", "");
      }
      return fkInfo;
    }

    public virtual string BuildBulkConstraintsInfoQuery(string[] constraintCatalogs, string[] constraintSchemas, string[] tableCatalogs, string[] tableSchemas, string[] tableNames, string[] constraintNames, string[] constraintTypes) {
      return "";
    }
    
    public virtual string BuildConstraintsInfoQuery(string constraintCatalog, string constraintSchema, string tableCatalog, string tableSchema, string tableName, string constraintName, string constraintType) {
      string constr = GetQueryFromResource(CONSTR_INFO);
      if (constr == "") {
        return constr;
      }
      // The type is first looked up as its own resource, with spaces turned into underscores, e.g.
      // "PRIMARY KEY" becomes "ConstraintsInfoQuery_PRIMARY_KEY". If found, the resource value
      // replaces the type text that is later inserted into the filter.
      if (constraintType != null) {
        string sConstraintType = GetQueryFromResource("ConstraintsInfoQuery_" + constraintType.Replace(" ", "_"));
        if (sConstraintType != "") {
          constraintType = sConstraintType;
        }
      }
      // This replacement runs before fragments are appended, so __TABLE_CATALOG__ is filled only
      // in the base query. PrepareSQLStr(null) yields null, which string.Replace treats as an
      // empty replacement.
      constr = constr.Replace("__TABLE_CATALOG__", PrepareSQLStr(tableCatalog));
      constr += ParamValueToSql(constraintSchema, "ConstraintsInfoQuery_constraintSchema", "__CONSTRAINT_SCHEMA__");
      constr += ParamValueToSql(tableSchema, "ConstraintsInfoQuery_tableSchema", "__TABLE_SCHEMA__");
      constr += ParamValueToSql(tableName, "ConstraintsInfoQuery_tableName", "__TABLE_NAME__");
      constr += ParamValueToSql(constraintName, "ConstraintsInfoQuery_constraintName", "__CONSTRAINT_NAME__");
      constr += ParamValueToSql(constraintType, "ConstraintsInfoQuery_constraintType", "__CONSTRAINT_TYPE__");
      // Unlike the catalog placeholder above, <_CATALOG> is replaced after the fragments are
      // added, so it is also filled inside them.
      if (CxUtils.IsEmpty(tableCatalog)) {
        constr = constr.Replace("<_CATALOG>", "");
      }
      else {
        constr = constr.Replace("<_CATALOG>", LeftQuote + PrepareSQLStr(tableCatalog) + RightQuote + Separator);
      }

      string constrForFetchOnly = GetQueryFromResource("ConstraintsInfoQuery_ForFetchOnly");
      if (constrForFetchOnly != "") {
        constr += constrForFetchOnly;
      }
      return constr;
    }

    public virtual string BuildCheckConstraintsInfoQuery(string constraintCatalog, string constraintSchema, string constraintName) {
      string chk = GetQueryFromResource(CHECK_CONSTR_INFO);
      if (chk == "") {
        return chk;
      }

      // Fragment order fixes the order of conditions in the query text: catalog, then schema, then
      // name.
      chk += ParamValueToSql(constraintCatalog, "CheckConstraintsInfoQuery_constraintCatalog", "__CONSTRAINT_CATALOG__");
      chk += ParamValueToSql(constraintSchema, "CheckConstraintsInfoQuery_constraintSchema", "__CONSTRAINT_SCHEMA__");
      chk += ParamValueToSql(constraintName, "CheckConstraintsInfoQuery_constraintName", "__CONSTRAINT_NAME__");

      // The fetch-only tail is appended before ORDER BY here, while
      // BuildForeignKeyConstraintInfoQuery appends ordering only.
      string constrForFetchOnly = GetQueryFromResource("CheckConstraintsInfoQuery_ForFetchOnly");
      if (constrForFetchOnly != "") {
        chk += constrForFetchOnly;
      }
      string orderBy = GetQueryFromResource("CheckConstraintsInfoQuery_OrderBy");
      if (orderBy != "") {
        chk += orderBy;
      }
      return chk;
    }

    public virtual string BuildBulkConstraintColumnInfoQuery(string[] tableCatalogs, string[] tableSchemas, string[] tableNames, string[] constraintCatalog, string[] constraintSchema, string[] constraintName) {
      return "";
    }

    public virtual string BuildConstraintColumnInfoQuery(string tableCatalog, string tableSchema, string tableName, string columnName, string constraintCatalog, string constraintSchema, string constraintName) {
      string constrColumn = GetQueryFromResource(CONSTR_COL_INFO);
      if (constrColumn == "") {
        return constrColumn;
      }
      // As in BuildConstraintsInfoQuery, this placeholder is filled in the base query alone,
      // before the fragments are appended.
      constrColumn = constrColumn.Replace("__TABLE_CATALOG__", PrepareSQLStr(tableCatalog));

      constrColumn += ParamValueToSql(tableCatalog, "ConstraintColumnInfoQuery_tableCatalog", "_TABLE_CATALOG_");
      constrColumn += ParamValueToSql(tableSchema, "ConstraintColumnInfoQuery_tableSchema", "__TABLE_SCHEMA__");
      constrColumn += ParamValueToSql(tableName, "ConstraintColumnInfoQuery_tableName", "__TABLE_NAME__");
      constrColumn += ParamValueToSql(columnName, "ConstraintColumnInfoQuery_columnName", "__COLUMN_NAME__");
      constrColumn += ParamValueToSql(constraintName, "ConstraintColumnInfoQuery_constraintName", "__CONSTRAINT_NAME__");

      string constrForFetchOnly = GetQueryFromResource("ConstraintColumnInfoQuery_ForFetchOnly");
      if (constrForFetchOnly != "") {
        constrColumn += constrForFetchOnly;
      }
      string orderBy = GetQueryFromResource("ConstraintColumnInfoQuery_OrderBy");
      if (orderBy != "") {
        constrColumn += orderBy;
      }
      return constrColumn;
    }

    public virtual string BuildBulkColumnInfoQuery(string[] tableCatalogs, string[] tableSchemas, string[] tableNames) {
      return "";
    }

    public virtual string BuildColumnInfoQuery(string tableCatalog, string tableSchema, string tableName, string columnName) {
      // Unlike most builders here, a missing base resource yields null rather than "".
      string constrColumn = GetQueryFromResource(COLUMN_INFO);
      if (constrColumn == "") {
        return null;
      }
      // Only null takes this branch; an empty catalog takes the other branch and produces "''" and
      // "[]." in the query.
      if (tableCatalog == null) {
        constrColumn = constrColumn.Replace("<__CATALOG_STR>", "NULL");
        constrColumn = constrColumn.Replace("<__CATALOG_>", "");
      }
      else {
        // The same catalog is inserted twice: once as a quoted string literal and once as a
        // bracketed name prefix followed by the separator, e.g. "[Sales]." for "Sales".
        constrColumn = constrColumn.Replace("<__CATALOG_STR>", "'" + PrepareSQLStr(tableCatalog) + "'");
        constrColumn = constrColumn.Replace("<__CATALOG_>", LeftQuote + PrepareSQLStr(tableCatalog) + RightQuote + Separator);
      }
      // Inserts the dialect's character-length column name, which subclasses can override through
      // CharLengthColumnName.
      constrColumn = constrColumn.Replace("<__LEN_COLUMN>", CharLengthColumnName);

      constrColumn += ParamValueToSql(tableSchema, "ColumnInfoQuery_tableSchema", "__TABLE_SCHEMA__");
      constrColumn += ParamValueToSql(tableName, "ColumnInfoQuery_tableName", "__TABLE_NAME__");
      constrColumn += ParamValueToSql(columnName, "ColumnInfoQuery_columnName", "__COLUMN_NAME__");

      string orderBy = GetQueryFromResource("ColumnInfoQuery_OrderBy");
      if (orderBy != "") {
        constrColumn += orderBy;
      }
      return constrColumn;
    }

    public virtual string BuildTablesInfoQuery(string tableCatalog, string userSchemaName) {
      string tabInfo = GetQueryFromResource(TABLES_INFO);
      if (tabInfo == "") {
        return null;
      }
      // Both filter fragments are always appended, unlike the other builders, so their
      // placeholders are filled even for null arguments, which end up replaced by empty text.
      tabInfo += GetQueryFromResource("TablesInfoQuery_tableCatalog");
      tabInfo += GetQueryFromResource("TablesInfoQuery_userSchemaName");

      tabInfo = tabInfo.Replace("__TABLE_CATALOG__", PrepareSQLStr(tableCatalog));
      tabInfo = tabInfo.Replace("__USER_SCHEMA_NAME__", PrepareSQLStr(userSchemaName));

      // Ordering is appended before the fetch-only tail here, the reverse of the constraint
      // builders.
      string orderBy = GetQueryFromResource("TablesInfoQuery_OrderBy");
      if (orderBy != "") {
        tabInfo += orderBy;
      }
      string tabForFetchOnly = GetQueryFromResource("TablesInfoQuery_ForFetchOnly");
      if (tabForFetchOnly != "") {
        tabInfo += tabForFetchOnly;
      }
      return tabInfo;
    }

    public virtual string BuildUserSchemasInfoQuery(string catalogName) {
      string schemasInfo = GetQueryFromResource(SCHEMAS_INFO);
      if (schemasInfo == "") {
        return schemasInfo;
      }
      // The placeholder token is "__CATALOG_", with a single trailing underscore.
      schemasInfo = schemasInfo.Replace("__CATALOG_", PrepareSQLStr(catalogName));
      return schemasInfo;
    }

    public virtual string BuildTypesQuery() {
      return "";
    }

    public virtual string BuildCatalogQuery() {
      return GetQueryFromResource(CATALOG_INFO);
    }

    public virtual string BuildDefaultUserQuery() {
      return GetQueryFromResource(DEFAULT_USER);
    }

    public virtual string BuildWholeStorageQuery(string storageName) {
      // Returns every row and column; BuildStorageStructureQuery uses the same text when its
      // resource is missing.
      return "SELECT * FROM " + WrapStorageName(storageName);
    }

    public virtual string BuildStorageStructureQuery(string storageName) {
      string storStruct = GetQueryFromResource(STORAGE_STRUCTURE);
      if (storStruct == "") {
        return "SELECT * FROM " + WrapStorageName(storageName);
      }
      else {
        // The wrapped storage name replaces __STORAGE_NAME__ wherever it occurs in the resource
        // query.
        storStruct = storStruct.Replace("__STORAGE_NAME__", WrapStorageName(storageName));
      }
      return storStruct;
    }

    public virtual string BuildStorageColumnInfoQuery(string storageName) {
      return null;
    }

    public virtual string BuildDeleteStatement(string storageName) {
      return "DELETE FROM " + WrapStorageName(storageName);
    }

    public virtual string BuildTruncateStatement(string storageName) {
      return "TRUNCATE TABLE " + WrapStorageName(storageName);
    }

    public virtual string BuildColumnType(CxColumn column) {
      // Dispatches on the logical type to the per-type builders below; any unlisted type is
      // treated as a string.
      switch (column.LogicalDataType) {
        case NxLogicalDataType.Integer:
          return BuildIntColumnType(column);
        case NxLogicalDataType.String:
          return BuildStringColumnType(column);
        case NxLogicalDataType.Decimal:
          return BuildDecimalColumnType(column);
        case NxLogicalDataType.Datetime:
          return BuildDateTimeColumnType(column);
        case NxLogicalDataType.Binary:
          return BuildBinaryColumnType(column);
        case NxLogicalDataType.Boolean:
          return BuildBolleanColumnType(column);
        case NxLogicalDataType.Guid:
          return BuildGuidColumnType(column);
        default:
          return BuildStringColumnType(column);
      }
    }

    public virtual string BuildCreateStorage(string storageName, ICollection columns) {
      string columnsDef = "";
      // Each column is converted to this server's native type for its type text, while the name
      // and the NULL/NOT NULL clause come from the original column. Example: a non-nullable column
      // A gives "[A] <native type> NOT NULL", with entries joined by ", ".
      foreach (CxColumn column in columns) {
        if (columnsDef != "") {
          columnsDef += ", ";
        }

        CxColumn nativeColumn = ConvertToNativeColumn((IxField)column);

        columnsDef += WrapColumnName(column.Name) + " " + nativeColumn.NativeDataType + " " + BuildAllowNullStatement(column);
      }
      return "CREATE TABLE " + WrapStorageName(storageName) + " ( " + columnsDef + " )";
    }


    public virtual string BuildCreateStorage(string storageName, ICollection columns, ICollection servers) {
      // The servers collection is read in step with columns, one entry per column in the same
      // order; MoveNext's result is not checked, so the collection must have at least as many
      // entries as there are columns.
      IEnumerator serversEmr = servers.GetEnumerator();
      string columnsDef = "";
      foreach (CxColumn column in columns) {
        if (columnsDef != "") {
          columnsDef += ", ";
        }
        serversEmr.MoveNext();
        IxServer server = (IxServer)serversEmr.Current;
        CxColumn nativeColumn = null;
        // A null server entry falls back to the single-argument conversion, which maps from the
        // logical type alone.
        if (server != null) {
          nativeColumn = ConvertToNativeColumn((IxField)column, server);
        }
        else {
          nativeColumn = ConvertToNativeColumn((IxField)column);
        }
        columnsDef += WrapColumnName(column.Name) + " " + nativeColumn.NativeDataType + " " + BuildAllowNullStatement(column);
      }
      return "CREATE TABLE " + WrapStorageName(storageName) + " ( " + columnsDef + " )";
    }


    public virtual string BuildDropStorage(string storageName) {
      return "DROP TABLE " + WrapStorageName(storageName);
    }


    /// <summary>
    /// Example: columns Id and Code give "ALTER TABLE &lt;storage&gt; ADD PRIMARY KEY
    /// ([Id],[Code])". An empty collection yields empty parentheses.
    /// </summary>
    public virtual string BuildCreateStoragePk(string storageName, ICollection pkColumns) {
      string pk = "";
      foreach (CxColumn column in pkColumns) {
        if (pk != "") {
          pk += ",";
        }
        pk += WrapColumnName(column.Name);
      }
      return "ALTER TABLE " + WrapStorageName(storageName) + " ADD PRIMARY KEY (" + pk + ")";
    }

    public virtual string BuildCreateStorageUnique(string storageName, ICollection uniqueColumns) {
      string uq = "";
      foreach (CxColumn column in uniqueColumns) {
        if (uq != "") {
          uq += ",";
        }
        uq += WrapColumnName(column.Name);
      }
      return "ALTER TABLE " + WrapStorageName(storageName) + " ADD UNIQUE (" + uq + ")";
    }


    /// <summary>
    /// The foreign-key and primary-key column lists are matched by position, so both collections
    /// must list columns in corresponding order.
    /// </summary>
    public virtual string BuildCreateStorageFk(string fkStorageName,
                                               string pkStorageName,
                                               ICollection fkColumns,
                                               ICollection pkColumns) {

      string fk = "";
      foreach (CxColumn column in fkColumns) {
        if (fk != "") {
          fk += ",";
        }
        fk += WrapColumnName(column.Name);
      }
      string pk = "";
      foreach (CxColumn column in pkColumns) {
        if (pk != "") {
          pk += ",";
        }
        pk += WrapColumnName(column.Name);
      }

      return "ALTER TABLE " + WrapStorageName(fkStorageName) + " ADD FOREIGN KEY (" + fk + ")" +
        " REFERENCES " + WrapStorageName(pkStorageName) + "(" + pk + ")";
    }

    public virtual bool IsColMapDemanding {
      get {
        return true;
      }
    }

    public virtual string TransformQuery(string query, ICollection fetchedColumns) {
      return query;
    }

    public virtual string IsStorageExistsStatement(string strorageName) {
     return null;
    }

    public virtual string GetMaxColumnValueStatement(string storageName, string columnName) {
      // The column name is quoted with WrapColumnName, while the storage name goes through
      // WrapStorageName, which in the base class leaves it unchanged.
      return "SELECT MAX(" + WrapColumnName(columnName) + ") FROM " + WrapStorageName(storageName);
    }

    public virtual string RecordCountStatement(string storageName) {
      return "SELECT COUNT(*) FROM " + WrapStorageName(storageName);
    }

    /// <summary>
    /// Matching ignores case, so "integer" and "INT" both map to Integer. Any unlisted name, such
    /// as "VARCHAR" or "BIT", maps to String; a null argument throws at ToUpper.
    /// </summary>
    public virtual NxLogicalDataType ToLogicalDataType(string strType) {
      strType = strType.ToUpper();
      if (strType == "INT" || strType == "INTEGER") {
        return NxLogicalDataType.Integer;
      }
      else if (strType == "DATE" || strType == "DATETIME" || strType == "TIMESTAMP") {
        return NxLogicalDataType.Datetime;
      }
      else if (strType == "REAL" || strType == "NUMERIC" || strType == "NUMBER" || strType == "DECIMAL" || strType == "DEC") {
        return NxLogicalDataType.Decimal;
      }
      return NxLogicalDataType.String;
    }

    //== data conversion methods:
    //
    public virtual DbType ToDbType(IxField field) {
      switch (field.LogicalDataType) {
        case NxLogicalDataType.String:
          return DbType.String;
        case NxLogicalDataType.Datetime:
          return DbType.DateTime;
        case NxLogicalDataType.Decimal:
          // Decimal values are mapped to Double rather than DbType.Decimal, consistent with
          // ToCShartType below.
          return DbType.Double;
        case NxLogicalDataType.Integer:
          return DbType.Int64;
        case NxLogicalDataType.Boolean:
          return DbType.Boolean;
        case NxLogicalDataType.Guid:
          return DbType.Guid;
        case NxLogicalDataType.Binary:
          return DbType.Binary;
        default:
          return DbType.String;
      }
    }

    public virtual object ToCSharpType(object val, IxField field) {
      NxLogicalDataType type = field.LogicalDataType;
      // Null and DBNull both come back as DBNull.Value, so callers can store the result straight
      // into a data row.
      if (val == null || val == DBNull.Value) {
        return DBNull.Value;
      }
      if (type == NxLogicalDataType.String ||
          type == NxLogicalDataType.Unknown) {
        return val.ToString();
      }
      if (type == NxLogicalDataType.Guid) {
        if (val is Guid) {
          return val;
        }
        // Non-Guid values are parsed from their string form; text that is not a valid Guid format
        // throws from the Guid constructor.
        return new Guid(val.ToString());
      }
      // A TimeSpan for a Datetime field is added to 1900-01-01, e.g. 01:30:00 becomes 1900-01-01
      // 01:30. Other Datetime values fall through and are returned unchanged.
      if (type == NxLogicalDataType.Datetime && (val is TimeSpan)) {
        return new DateTime(1900, 1, 1).Add((TimeSpan)val);
      }
      if (type == NxLogicalDataType.Binary) {
        if (val is byte[]) {
          return val;
        }
        else {
          // Each character becomes one byte through Convert.ToByte(char), so "AB" gives {65, 66};
          // a character above 255 throws OverflowException.
          string str = val.ToString();
          byte[] res = new byte[str.Length];
          for (int i = 0; i != res.Length; ++i) {
            res[i] = Convert.ToByte(str[i]);
          }
          return res;
        }
      }
      return val;
    }

    public virtual Type ToCShartType(IxField field) {
      switch (field.LogicalDataType) {
        case NxLogicalDataType.Binary:
          return typeof(byte[]);
        case NxLogicalDataType.Boolean:
          return typeof(bool);
        case NxLogicalDataType.Datetime:
          return typeof(DateTime);
        case NxLogicalDataType.Decimal:
          return typeof(Double);
        case NxLogicalDataType.Guid:
          return typeof(Guid);
        case NxLogicalDataType.Integer:
          return typeof(long);
        case NxLogicalDataType.String:
          return typeof(string);
        default:
          return typeof(string);
      }
    }

    //========================== NON PUBLIC: =====================================================

    protected virtual IxServer GetVersionServer(CxAbstractConnection connection) {
      return this;
    }

    protected virtual string BuildAllowNullStatement(CxColumn column) {
      return column.AllowNulls ? "NULL" : "NOT NULL";
    }

    protected virtual string BuildIntColumnType(CxColumn column) {
      return "integer";
    }

    protected virtual string BuildStringColumnType(CxColumn column) {
      // A positive length gives VarChar(n), e.g. length 50 gives "VarChar(50)"; zero or a negative
      // length gives the unbounded "Text" type.
      if (column.Length > 0) {
        return "VarChar(" + column.Length + ")";
      }
      return "Text";
    }

    protected virtual string BuildDecimalColumnType(CxColumn column) {
      // Example: precision 10 and scale 2 give "Dec(10,2)".
      return "Dec(" + column.Precision + "," + column.Scale + ")";
    }

    protected virtual string BuildDateTimeColumnType(CxColumn column) {
      return "DateTime";
    }

    protected virtual string BuildBinaryColumnType(CxColumn column) {
      return "binary";
    }
    protected virtual string BuildBolleanColumnType(CxColumn column) {
      return "char(1)";
    }
    protected virtual string BuildGuidColumnType(CxColumn column) {
      return "char(32)";
    }

    /// <summary>
    /// Both the base and full native type strings are supplied by CxTypeMapper for this server.
    /// Length, precision, scale and nullability are carried over unchanged.
    /// </summary>
    public virtual CxColumn ConvertToNativeColumn(IxField column) {
      string baseType = CxTypeMapper.GetBaseTypeMap(this, column);
      string fullType = CxTypeMapper.GetFullTypeMap(this, column);
      return new CxColumn(
        column.Name,
        column.LogicalDataType,
        column.Length,
        column.Precision,
        column.Scale,
        column.AllowNulls,
        baseType,
        fullType);
    }

    public virtual CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer) {
      CxColumn newColumn = new CxColumn(column);
      string fullNativeType;
      // When the column already comes from the same kind of server and carries both native types,
      // they are kept. The full type passes through GetCorrectedNativeType, which subclasses can
      // override.
      if (fromServer.ServerType == ServerType &&
          column.NativeDataType != null &&
          column.BaseNativeDataType != null) {
        fullNativeType = GetCorrectedNativeType(column);
        return new CxColumn(
            column.Name,
            column.LogicalDataType,
            column.Length,
            column.Precision,
            column.Scale,
            column.AllowNulls,
            column.BaseNativeDataType,
            fullNativeType);
      }
      else {
        string newBaseType = null;
        string newFullType = null;
        // Cross-server mapping is tried only when both native types are known. If it yields null
        // for either type, both are recomputed from this server's own logical mapping, so the two
        // values always come from the same source.
        if (column.NativeDataType != null &&
            column.BaseNativeDataType != null) {
          newBaseType = CxTypeMapper.GetBaseTypeMap(fromServer, this, column);
          newFullType = CxTypeMapper.GetFullTypeMap(fromServer, this, column);
        }
        if (newFullType == null ||
            newBaseType == null) {
          newBaseType = CxTypeMapper.GetBaseTypeMap(this, column);
          newFullType = CxTypeMapper.GetFullTypeMap(this, column);
        }
        return new CxColumn(
            column.Name,
            column.LogicalDataType,
            column.Length,
            column.Precision,
            column.Scale,
            column.AllowNulls,
            newBaseType,
            newFullType);
      }
    }

    //========================== PROTECTED: =====================================================

    protected string WrapStorageName(string storageName, char leftWrapChar, char rightWrapChar) {

      // The name is split with SplitStrorageName, and each part is re-quoted and joined with a
      // literal ".". Example: "dbo.T1" and "[dbo].[T1]" both become "[dbo].[T1]".
      string[] names = SplitStrorageName(storageName, leftWrapChar, rightWrapChar);

      string res = "";
      foreach (string name in names) {
        if (res != "") {
          res += ".";
        }
        res += leftWrapChar + name + rightWrapChar;
      }
      return res;
    }

    protected string WrapStorageName(string[] parts, char leftWrapChar, char rightWrapChar, char separator) {
      // Empty parts are not quoted, but the separator is still added after any earlier output.
      // Example: {"C", "", "T"} becomes "[C]..[T]". Leading empty parts vanish entirely, so {"",
      // "DBO", "T"} becomes "[DBO].[T]".
      string res = "";
      foreach (string part in parts) {
        if (res != "") {
          res += separator;
        }
        if (!CxUtils.IsEmpty(part)) {
          res += leftWrapChar + part + rightWrapChar;
        }
      }
      return res;
    }

    /// <summary>
    /// Splits on "." outside quotes and strips quote characters around a part. Trace for
    /// "[dbo].[T1]": the first ']' is found at 4, giving "dbo"; scanning resumes at 6 and the next
    /// ']' at 9 gives "T1", and the end is reached. Null or empty input returns a one-element array
    /// holding that value.
    /// </summary>
    protected string[] SplitStrorageName(string storageName, char leftWrapChar, char rightWrapChar) {
      ArrayList arts = new ArrayList();

      if ((storageName == null) || (storageName.Length == 0)) {
        arts.Add(storageName);
        return (string[])arts.ToArray(typeof(string));
      }
      int pos = 0;
      int oldPos = 0;
      while (pos != -1) {

        // A part that starts with the left quote is scanned to its closing quote, and oldPos moves
        // past the opening quote so the quote is excluded from the part.
        if (storageName[oldPos] == leftWrapChar) {
          pos = storageName.IndexOf(rightWrapChar, oldPos + 1);
          ++oldPos;
        }
        else {
          pos = storageName.IndexOf(".", oldPos + 1);
        }
        if (pos == -1) {
          arts.Add(storageName.Substring(oldPos, storageName.Length - oldPos));
          break;
        }
        arts.Add(storageName.Substring(oldPos, pos - oldPos));
        // Steps over the closing quote so that the following character, normally the ".", is
        // skipped when oldPos is set.
        if (storageName[pos] == rightWrapChar) {
          ++pos;
        }
        // Stops once the scan position reaches the last character, so a trailing closing quote
        // does not produce an extra empty part.
        if (pos >= (storageName.Length - 1)) {
          pos = -1;
        }
        else {
          oldPos = pos + 1;
        }
      }
      return (string[])arts.ToArray(typeof(string));
    }

    protected bool IsEqual(string str1, string str2, bool caseSensitive) {

      // Either side being empty makes the result false, even if both are empty.
      if (CxUtils.IsEmpty(str1) || CxUtils.IsEmpty(str2)) {
        return false;
      }
      if (caseSensitive) {
        return str1 == str2;
      }
      return str1.ToUpper() == str2.ToUpper();
    }

    protected virtual string GetCorrectedNativeType(IxField column) {
      return column.NativeDataType;
    }

    public virtual string PrepareSQLStr(string str) {
      // Doubles single quotes so the value can sit inside a '...' SQL literal, e.g. "it's" becomes
      // "it''s". Null is returned as null.
      return str == null ? null : str.Replace("'", "''");
    }

    protected string RemoveQuoteOrUpper(string str) {
      // Example: "[Name]" becomes "Name" and "name" becomes "NAME". The argument must be
      // non-empty, because str[0] is read first.
      if (str[0] == LeftQuote && str[str.Length - 1] == RightQuote) {
        return str.Substring(1, str.Length - 2);
      }
      return str.ToUpper();
    }

    /// <summary>
    /// The lock is on the instance, so concurrent first calls cannot load the XML twice or see a
    /// half-set m_Node.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    protected string GetQueryFromResource(string queryName) {
      // The resource is parsed only on first use. If no element with m_NodeName exists, m_Node
      // stays null, "" is returned, and the next call loads the resource again.
      if (m_Node == null) {
        m_XmlDoc = new XmlDocument();
        m_XmlDoc.Load(CxUtils.LoadStreamFromResource(m_Assembly, m_QueriesFileName));
        m_Node = m_XmlDoc.GetElementsByTagName(m_NodeName)[0];
        if (m_Node == null) {
          return "";
        }
      }
      // A query missing from the element yields "", which the Build methods treat as "not
      // supported here".
      if (m_Node.Attributes.GetNamedItem(queryName) != null) {
        return m_Node.Attributes.GetNamedItem(queryName).Value;
      }
      return "";
    }

    //========================== PROTECTED: =====================================================
    protected virtual string CharLengthColumnName {
      get {
        // Substituted for <__LEN_COLUMN> in BuildColumnInfoQuery.
        return "data_length"; /* ORACLE */
      }
    }

    protected string m_QueriesFileName = "Queries.xml";
    /// <summary>
    /// Tag name of the element whose attributes hold the queries; GetQueryFromResource uses the
    /// first matching element.
    /// </summary>
    protected string m_NodeName = "";

    protected Assembly m_Assembly;        //** storing assembly
    private XmlNode m_Node;
    private XmlDocument m_XmlDoc;


    #region AddToJoinTableData
    /// <summary>
    /// Appends one value from paramArray at row inx to a row being built, preceded by a comma
    /// unless it is the first column. On the first row the column alias follows the value. Returns
    /// the updated isFirstColumn flag; a null array leaves the text unchanged and returns the flag
    /// as passed in. Example: {"a'b"} at 0 on the first row with alias " X" appends "'a''b' X".
    /// </summary>
    protected bool AddToJoinTableQuery(ref string joinTable, ref string[] paramArray, int inx, bool isFirstRow, string paramName, bool isFirstColumn) {
      if (paramArray != null) {
        joinTable += isFirstColumn ? "" : ",";
        joinTable += paramArray[inx] == null ? "NULL" : "'" + PrepareSQLStr(paramArray[inx]) + "'";
        joinTable += isFirstRow ? paramName : "";
        isFirstColumn = false;
      }
      return isFirstColumn;
    }
    #endregion

    #region BuildJoinTable
    /// <summary>
    /// Builds an inline table from values indexed [column][row]; the row count comes from the first
    /// column, so every column array must be at least that long. Aliases are written only on the
    /// first row. Example: names {"A","B"}, values {{"x","y"},{null,"z"}} give "SELECT 'x' A,NULL B
    /// &lt;pseudo&gt; UNION ALL SELECT 'y','z' &lt;pseudo&gt;".
    /// </summary>
    protected string BuildJoinTable(string[] columnNames, string pseudoTable, params string[][] columnValues) {
      string joinTableQuery = "SELECT ";
      int recordCount = columnValues[0].Length;
      for (int rowInx = 0; rowInx != recordCount; ++rowInx) {
        if (rowInx != 0) {
          joinTableQuery += " UNION ALL\r\n SELECT ";
        }
        for (int columnInx = 0; columnInx != columnNames.Length; ++columnInx) {
          string val = columnValues[columnInx][rowInx];
          joinTableQuery += val == null ? "NULL" : "'" + PrepareSQLStr(val) + "'";
          if (rowInx == 0) {
            joinTableQuery += " " + columnNames[columnInx];
          }
          if (columnInx < (columnNames.Length - 1)) {
            joinTableQuery += ",";
          }
        }
        // The pseudo table, or "" when null, ends every row's SELECT, so a dialect that needs a
        // FROM clause for constant selects can supply it.
        joinTableQuery += " " + CxUtils.Nvl(pseudoTable, "");
      }
      return joinTableQuery;
    }
    #endregion

    public virtual string BuildBulkMetaInfoQuery(string catalogName, string[] ownerNames, string[] tableNames) {
      return "";
    }


    #region GetVersionServerStr

    /// <summary>
    /// Runs the "VersionServer" resource query and keeps the first column of the last row read.
    /// Returns null when no row comes back; the reader is closed even when reading throws.
    /// </summary>
    protected string GetVersionServerStr() {
      string strSQL = GetQueryFromResource("VersionServer");
      IDataReader rdr = null;
      string strVerQuery = null;
      try {
        rdr = m_Connection.OpenReader(strSQL);
        while (rdr.Read()) {
          strVerQuery = rdr.GetString(0);
        }
      }
      finally {
        if (rdr != null) {
          rdr.Close();
        }
      }
      return strVerQuery;
    }
    #endregion
  }
}
