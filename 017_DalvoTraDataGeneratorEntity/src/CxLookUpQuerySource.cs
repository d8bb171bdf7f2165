/*
 * Lookup source defined by query text on a database connection instead of by a record set. It
 * builds its own writer connection from the database connection's server, technology and
 * connection string, and discards it whenever the query or connection string changes. Reads wrap
 * the query's reader in a remapping reader matched to the requested fields. Synchronize caches the
 * query's schema columns in m_QueryFields, which GetSourceFieldForSynchronize then searches, so
 * Synchronize must run first.
 */
using System;
using System.Collections;
using System.Data;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Repository;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxLookUpQuerySource : CxLookUpBaseSource {
	/// <summary>
	/// Holds the connection string seen on the last GetFinalConnection call. It starts as null, so
	/// the first call resets the writer connection.
	/// </summary>
	private string m_PreviousConnectionString;
    /// <summary>
    /// Filled only by Synchronize and empty until it runs.
    /// </summary>
    protected ArrayList m_QueryFields = new ArrayList();

	public CxLookUpQuerySource( CxRepositoryObjectDesc objDesc ):base(objDesc){ 
		m_PreviousConnectionString = null;
	}
	/// <summary>
	/// Record-set initialisation is refused; query sources are set up through the
	/// connection-and-query overload.
	/// </summary>
	public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options) {
		throw new DalvoTra.Utils.ExException( DalvoTra.Utils.ExResourceMsg.CreateMessage("DG_ENTITY_019").Message );
	}
   /// <summary>
   /// Order matters here. Children are created before fields are added, and the connection and
   /// query are stored before LoadQueryFields opens the query. SourceRecordSet is cleared because a
   /// query source has none.
   /// </summary>
   public void Init(CxAbstractConnection connection, string queryText) {
		CreatePredefinedChildren();
      SourceConnection = connection;
      Query = queryText;
		SourceRecordSet = null;
		InitFields( LoadQueryFields() );
   }
   protected override ICollection GetRecordSetSchema() {
      return GetCurrentQueryFields();
   }
   /// <summary>
   /// Opens the query only to read its schema. The reader is closed even if schema reading throws,
   /// and without a writer connection the list is empty.
   /// </summary>
   protected IList LoadQueryFields() {
      ArrayList fields = new ArrayList();
		DalvoTra.Data.CxAbstractConnection conn = WriterConnection;
		if( conn != null ) {
			IDataReader reader = null;
			try {
				reader = conn.OpenReader( Query, 0, null );
				CxColumn[] fieldsArray = conn.GetSchema( reader );
				fields.AddRange( fieldsArray );
			} finally {
				if(reader != null) {
					reader.Close();
				}
			}
		}
      return fields;
   }
   protected override DalvoTra.Data.CxAbstractConnection GetWriterConnection() {
		// Only database connections can run the query. Any other connection gives null, which
		// makes GetReader return null and leaves LoadQueryFields empty.
		if( SourceConnection is CxDbConnection ) {
         return CxConnectionImplDesc.CreateByTechnology(
            new CxSimpleMessager(), 
            ((CxDbConnection)SourceConnection).Server, 
            ((CxDbConnection)SourceConnection).Technology, 
            ((CxDbConnection)SourceConnection).ConnectionString);
		}
		return null;
   }
	public override int GetRowCount() {
		return -1;
	}
	protected override IDataReader GetReader(int timeOut) {
		return GetReader(Fields,timeOut);
	}
	protected override IDataReader GetReader(ICollection columns, int timeOut) {
		// Column names are read from the reader by ordinal. The remapping reader then presents the
		// requested columns through that name mapping.
		if( WriterConnection == null || CxUtils.IsEmpty(Query) ) {
			return null;
		}
		IDataReader reader = WriterConnection.OpenReader(Query, timeOut, null);
		IxField[] cols = new IxField[reader.FieldCount];
		int i;
		for(i=0; i!=reader.FieldCount; i++) {
			cols[i] = new CxColumn(reader.GetName(i));
		}
		CxColumnMapper colsMapper = new CxColumnMapper(cols,columns,WriterConnection.Messager);
		CxRemappingReader res = new CxRemappingReader(reader,colsMapper,WriterConnection.Messager);
		return res;
	}
	public string Query {
		get {
			return (string )base["Query"];
		}
		set {
			// Changing the query disposes the writer connection, just as changing SourceConnection
			// does.
			DisposeWriterConnection();
			base["Query"] = value;
		}
	}
	public override bool IsPropertyIdentical(CxLookUpBaseSource source) {
		return base.IsPropertyIdentical (source) 
			&& source is CxLookUpQuerySource 
			&& ( (CxLookUpQuerySource )source).Query == this.Query;
	}
	protected override string GetSourceName() {
		return Query;
	}
	protected override NxLookUpSourceType GetSourceType() {
		return NxLookUpSourceType.Query;
	}
	/// <summary>
	/// When the connection string differs from the last one seen, the stored writer connection is
	/// dropped, so the base builds a fresh one for the edited string.
	/// </summary>
	protected override DalvoTra.Data.CxAbstractConnection GetFinalConnection() {
		string connStr = ((CxDbConnection)SourceConnection).ConnectionString;
		if( connStr != m_PreviousConnectionString ) {
			m_WriterConnection = null;
			m_PreviousConnectionString = connStr;
		}
		return base.GetFinalConnection();
	}
    /// <summary>
    /// Builds schema columns from the fields currently defined. This serves as the record set
    /// schema and as a fallback when the query cannot be loaded.
    /// </summary>
    protected IList GetCurrentQueryFields() {
        ArrayList fields = new ArrayList();
        if (Fields != null) {
            foreach (IxField fld in Fields) {
                fields.Add(new CxColumn(fld));
            }
        }
        return fields;
    }
    /// <summary>
    /// Clears the cache first. If the result list already has error records for the connection, the
    /// method returns true with the cache empty. If the connection fails its own validation, its
    /// records are copied over and the current fields are cached instead. If loading the query
    /// throws, the error goes against the lookup, the current fields are cached, and the result is
    /// false.
    /// </summary>
    public override bool Synchronize(IList validationResult) {
        m_QueryFields.Clear();
        if( SourceConnection == null ) {
            validationResult.Add(new CxValidationResultRecord(LookUp, DalvoTra.Utils.ExResourceMsg.CreateMessage(
               "DG_ENTITY_015").Message, ""));
            return false;
        }
        IList srcConnValidationMessages = CxRepositoryObject.FindValidationMessages(validationResult, SourceConnection, NxValidationMessageFilter.ErrorsOnly);
		if( srcConnValidationMessages.Count == 0 ) {
            if (!SourceConnection.Validate()) {
                IEnumerator enumerator = SourceConnection.ValidateResult.GetEnumerator();
                while (enumerator.MoveNext()) {
                    CxValidationResultRecord rec = (CxValidationResultRecord)enumerator.Current;
                    validationResult.Add(rec);
                }
                m_QueryFields.AddRange(GetCurrentQueryFields());
			} else {
				try {
					m_QueryFields.AddRange(LoadQueryFields());
				} catch(Exception exc) {
					validationResult.Add(new CxValidationResultRecord(LookUp, exc.Message, ""));
                    m_QueryFields.AddRange(GetCurrentQueryFields());
					return false;
				}
			}
		}
		return true;
    }
    public override IxField GetSourceFieldForSynchronize(CxLookUpSourceField field) {
        foreach (IxField qf in m_QueryFields) {
            // Names match case-insensitively, so a field "id" matches query column "ID". No match
            // gives null.
            if (qf.Name.ToUpper() == field.Name.ToUpper()) {
                return qf;
            }
        }
        return null;
    }
}}
