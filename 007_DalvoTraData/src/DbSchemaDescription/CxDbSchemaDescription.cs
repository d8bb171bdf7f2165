/*
 * Root of a database schema tree that holds its own connection. Its children are catalogs read
 * through the connection's catalog reader. Data types are loaded on first request into a cached
 * list. The default owner is resolved once in the constructor, from a server query where the
 * connection type allows it. The compare method used for searches follows the server's table case
 * sensitivity, and Dispose closes the connection when the instance owns it.
 */
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription {
  public class CxDbSchemaDescription : CxSchemaDescription {
    protected bool m_ConnectionShouldBeDisposed = false;
    ArrayList m_Types = null;
    protected string m_Owner;
    protected CxAbstractConnection m_Connection;

    public override DxDbSchemaStringCompareMethod DefaultCompareMethod {
      get {
        if (GetWriterConnection().Server.IsTableCaseSensitive) {
          return CxDbStringCompareType.SimpleCaseSensitive;
        }
        return CxDbStringCompareType.SimpleCaseUnsensitive;
      }
    }

    public CxDbSchemaDescription(CxAbstractConnection connection, string connectionString)
      : base(NxSchemaDescriptionType.Db, connectionString) {
      // Must be set before GetDefaultOwner runs, because that method reaches the connection
      // through WriterConnection, which returns m_Connection. With the order reversed, the owner
      // would fall back to ConnectionDescription.User.
      m_Connection = connection;
      m_Owner = GetDefaultOwner();
      m_ConnectionShouldBeDisposed = true;
    }

    public override void Dispose() {
      if ((WriterConnection != null) && (m_ConnectionShouldBeDisposed)) {
        WriterConnection.Close();
      }
      base.Dispose();
    }

    protected override ArrayList LoadChilds() {
      ArrayList resultChilds = new ArrayList();
      IDataReader dataReader = WriterConnection.OpenCatalogReader();
      // Without a catalog reader the tree still gets one catalog node, with null name and
      // description.
      if (dataReader == null) {
        resultChilds.Add(new CxDbCatalogDescription(null, null, this));
        return resultChilds;
      }
      try {
        while (dataReader.Read()) {
          // The as-casts turn DBNull into null, and rows without a catalog name are skipped.
          string catalogName = dataReader["CATALOG_NAME"] as string;
          string catalogDescription = dataReader["DESCRIPTION"] as string;
          CxDbObjectDescription parent = this;
          if (catalogName != null) {
            resultChilds.Add(new CxDbCatalogDescription(catalogName, catalogDescription, parent));
          }
        }
      } finally {
        dataReader.Close();
      }
      return resultChilds;
    }

    public CxDbCatalogDescription GetCatalog(string catalogName) {
      return (CxDbCatalogDescription) SearchObject(new string[] {catalogName});
    }

    protected void LoadTypes() {
      IDataReader dataReader = WriterConnection.OpenTypesReader();
      // With no types reader m_Types stays null, so Types returns null and retries the load on
      // each access.
      if (dataReader == null) {
        return;
      }
      m_Types = new ArrayList();
      try {
        while (dataReader.Read()) {
          string typeName = dataReader["TYPE_NAME"] as string;
          // ToString turns DBNull into an empty string, while the two as-cast fields become null
          // instead.
          string dataType = dataReader["DATA_TYPE"].ToString();
          string columnSize = dataReader["COLUMN_SIZE"].ToString();
          string isNullable = dataReader["IS_NULLABLE"].ToString();
          string caseSensitive = dataReader["CASE_SENSITIVE"].ToString();
          string unsignedAttribute = dataReader["UNSIGNED_ATTRIBUTE"].ToString();
          string fixedPrecScale = dataReader["FIXED_PREC_SCALE"].ToString();
          string autoUniqueValue = dataReader["AUTO_UNIQUE_VALUE"].ToString();
          string localTypeName = dataReader["LOCAL_TYPE_NAME"] as string;
          string minimumScale = dataReader["MINIMUM_SCALE"].ToString();
          string maximumScale = dataReader["MAXIMUM_SCALE"].ToString();
          string isLong = dataReader["IS_LONG"].ToString();
          string bestMatch = dataReader["BEST_MATCH"].ToString();
          string isFixedLength = dataReader["IS_FIXEDLENGTH"].ToString();
          string searchable = dataReader["SEARCHABLE"].ToString();
          if (typeName != null) {
            m_Types.Add(new CxDbTypeDescription(typeName, dataType, columnSize, isNullable, caseSensitive,
              unsignedAttribute, fixedPrecScale, autoUniqueValue, localTypeName, minimumScale, maximumScale,
              isLong, bestMatch, isFixedLength, searchable));
          }
        }
      } finally {
        dataReader.Close();
      }
    }

    protected string GetDefaultOwner() {
      // OleDb, Odbc and Dummy connections have no default owner. Otherwise the server's
      // default-user query runs with a timeout of 10, and the first column of its first row is
      // used. With no connection, no server, an empty query or no rows, the configured user name
      // is returned.
      if ((ConnectionDescription.ConnectionType == NxConnectionType.OleDb) ||
        (ConnectionDescription.ConnectionType == NxConnectionType.Odbc) ||
        (ConnectionDescription.ConnectionType == NxConnectionType.Dummy)) {
        return null;
      }
      if (WriterConnection == null) {
        return ConnectionDescription.User;
      }
      if (WriterConnection.Server == null) {
        return ConnectionDescription.User;
      }
      string queryString = WriterConnection.Server.BuildDefaultUserQuery();
      if (CxUtils.IsEmpty(queryString)) {
        return ConnectionDescription.User;
      }
      IDataReader dbReader =  null;
      try {
        dbReader = WriterConnection.OpenReader(queryString, 10, null);
        if (dbReader.Read()) {
          return dbReader[0].ToString();
        }
      } finally {
        if (dbReader != null) {
          dbReader.Close();
        }
      }
      return ConnectionDescription.User;
    }

    public IList Types {
      get {
        if (m_Types == null) {
          LoadTypes();
        }
        return m_Types;
      }
    }

    public IList Catalogs {
      get {
        return GetChilds();
      }
    }

    public string DefaultOwner {
      get {
        return m_Owner;
      }
    }

    protected override CxAbstractConnection GetWriterConnection() {
      return m_Connection;
    }
  }
}
