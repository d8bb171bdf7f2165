/*
 * Abstract root of a schema tree: it has no parent and an empty description, and it parses the
 * connection string into ConnectionDescription at construction.
 */
namespace DalvoTra.Data.DbSchemaDescription {
  public abstract class CxSchemaDescription : CxDbObjectDescription {
    protected NxSchemaDescriptionType m_SchemaType;
    protected CxDbConnectionDescription m_ConnectionDescription;
    protected CxAbstractConnection m_WriterConnection;

    public CxSchemaDescription(NxSchemaDescriptionType schemaType, string connectionString)
      : base(null, "", NxDbSchemaObjectType.DBSchema, null) {
      m_SchemaType = schemaType;
      m_ConnectionDescription = new CxDbConnectionDescription(connectionString);
    }

    public NxSchemaDescriptionType SchemaType {
      get {
        return m_SchemaType;
      }
    }

    public CxDbConnectionDescription ConnectionDescription {
      get {
        return m_ConnectionDescription;
      }
    }

    /// <summary>
    /// Caches the first non-null result of GetWriterConnection. A null result is not kept, so the
    /// next access asks again.
    /// </summary>
    public CxAbstractConnection WriterConnection {
      get {
        if (m_WriterConnection != null) {
          return m_WriterConnection;
        }
        m_WriterConnection = GetWriterConnection();
        return m_WriterConnection;
      }
    }

    protected abstract CxAbstractConnection GetWriterConnection();
  }
}
