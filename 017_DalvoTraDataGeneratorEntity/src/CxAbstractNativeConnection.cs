using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.DataGenerator.Entity {
  /// <summary>
  /// Base class for database connection
  /// </summary>
  public abstract class CxAbstractNativeConnection : CxAbstractConnection{
    /// <summary>
    /// Cached writer connection, created on first use in GetWriterConnection and shared afterwards.
    /// CxDbConnection sets it to null when connection parameters change, so the next call builds a
    /// new one.
    /// </summary>
    protected DalvoTra.Data.CxAbstractConnection m_WriterConnection;

    public CxAbstractNativeConnection(CxRepositoryObjectDesc objDesc) : base(objDesc) {
    }

    /// <summary>
    /// Writer Connection
    /// </summary>
    /// <param name="messager">Messager</param>
    /// <returns>Connection implementation</returns>
    public DalvoTra.Data.CxAbstractConnection GetFinalWriterConnection(IxMessager messager) {
      // The cached connection is wrapped rather than replaced, so debug mode and normal mode share
      // the same underlying writer.
      DalvoTra.Data.CxAbstractConnection r = GetWriterConnection(messager);

      if( ((CxDataGeneratorApplication)Application).DebugMode ) {
        return new DalvoTra.Data.DemoProvider.CxDemoConnection(Id, r);
      } else {
        return r;
      }
    }

    /// <summary>
    /// Gets writer connection
    /// </summary>
    /// <param name="messager"></param>
    /// <returns></returns>
    public DalvoTra.Data.CxAbstractConnection GetWriterConnection(IxMessager messager) {
      // The lock makes sure concurrent callers get one shared writer connection instead of each
      // creating its own.
      lock (this) {
        if (m_WriterConnection != null) {
          return m_WriterConnection;
        }
        m_WriterConnection = CreateWriterConnection(messager);
        return m_WriterConnection;
      }
    }

    /// <summary>
    /// Creates an implementation of the Writer Connection
    /// </summary>
    /// <param name="messager">Messager</param>
    /// <returns>Connection implementation</returns>
    public DalvoTra.Data.CxAbstractConnection CreateFinalWriterConnection(IxMessager messager) {
      // Unlike GetFinalWriterConnection, this always builds a new connection and never reads or
      // updates the cache.
      DalvoTra.Data.CxAbstractConnection r = CreateWriterConnection(messager);

      if (((CxDataGeneratorApplication)Application).DebugMode) {
        return new DalvoTra.Data.DemoProvider.CxDemoConnection(Id, r);
      }
      else {
        return r;
      }
    }

    /// <summary>
    /// It generates full name for given physical name
    /// </summary>
    /// <param name="physicalName">Physical name</param>
    /// <returns>Composed name</returns>
    public virtual string GetDefaultFullName(string physicalName) {
      return physicalName;
    }

    /// <summary>
    /// It generates full PHYSICAL name for given physical name
    /// </summary>
    /// <param name="physicalName">Physical name</param>
    /// <returns>Encoded name</returns>
    public virtual string GetDefaultPhysicalFullName(string physicalName) {
      return physicalName;
    }

    /// <summary>
    /// Gets an object by a DB object description
    /// </summary>
    /// <param name="obj">DB object description</param>
    /// <returns>Returns an object</returns>
    public virtual CxAbstractNativeRecordSet GetObject(CxDbObjectDescription obj) {
      CxAbstractNativeRecordSet result = null;

      if (obj != null) {
        // The lookup is by EncodedName. Init runs only when an object is found; a null or unknown
        // description gives null.
        result = (CxAbstractNativeRecordSet) base.GetObject(obj.EncodedName);
        if (result != null) {
          result.Init(obj);
        }
      }
      return result;
    }

    /// <summary>
    /// It gets objects for a list of DB object descriptions
    /// </summary>
    /// <param name="objDescs">List of DB object descriptions</param>
    /// <returns>Returns list of objects</returns>
    public virtual IList GetObjects(IList objDescs) {
      ArrayList result = new ArrayList();
      CxAbstractNativeRecordSet o;

      // Result positions match objDescs one to one, and null entries are kept, so callers can
      // index both lists together.
      foreach (CxDbObjectDescription objDesc in objDescs) {
        o = GetObject(objDesc);
        result.Add(o);
      }
      return result;
    }

    /// <summary>
    /// It gets templates for searching by the encoded name
    /// </summary>
    /// <param name="fullName">Object's encoded name</param>
    /// <returns>template's list</returns>
    public virtual string[] GetSearchTemplate(string fullName) {
      // Three slots are filled as in CxDbConnection.GetSearchTemplate. Only the last slot, the
      // object name, is set here.
      string[] r = new string[3];
      r[2] = fullName;
      return r;
    }

    /// <summary>
    /// It resynchronizes the information (properties, child objects) about the object in the repository 
    /// with the real data in the underlying meta data file.
    /// </summary>
    /// <param name="fullName"></param>
    public void SynchronizeObject(string fullName) {
      ArrayList syncResult = new ArrayList();
      SynchronizeObject(fullName, syncResult);
    }

    /// <summary>
    /// It resynchronizes the information (properties, child objects) about the object in the repository 
    /// with the real data in the underlying meta data file.
    /// </summary>
    /// <param name="fullName">Full name of object</param>
    /// <param name="syncResult">result list of the synchronization operation</param>
    /// <returns>returns true if synchronization is succesful, false otherwise</returns>
    public virtual bool SynchronizeObject(string fullName, IList syncResult) {
      CxAbstractNativeRecordSet initObject = (CxAbstractNativeRecordSet) GetObject(fullName);
      if (initObject == null) {
        return false;
      }
      return SynchronizeObject(initObject, syncResult);
    }

    /// <summary>
    /// It resynchronizes the information (properties, child objects) about the object in the repository 
    /// with the real data in the underlying meta data file.
    /// </summary>
    /// <param name="recordSet"></param>
    public void SynchronizeObject(CxAbstractNativeRecordSet recordSet) {
      ArrayList syncResult = new ArrayList();
      SynchronizeObject(recordSet, syncResult);
    }

    /// <summary>
    /// It resynchronizes the information (properties, child objects) about the object in the repository 
    /// with the real data in the underlying meta data file.
    /// </summary>
    /// <param name="recordSet">Object to synchronize</param>
    /// <param name="syncResult">result list of the synchronization operation</param>
    /// <returns>returns true if synchronization is succesful, false otherwise</returns>
    public virtual bool SynchronizeObject(CxAbstractNativeRecordSet recordSet, IList syncResult) {
      string[] template;
      CxDbObjectDescription objDesc = null;

      if (recordSet == null) {
        return false;
      }
      // The first encoded name that matches in the schema wins, and the names after it are not
      // tried.
      foreach (string fullName in recordSet.SearchEncodedNames) {
        template = this.GetSearchTemplate(fullName);
        objDesc = (CxDbObjectDescription) SchemaDescription.SearchObject(template);
        if (objDesc != null) {
          break;
        }
      }
      if (objDesc != null) {
        // The description is marked not loaded before its Childs are read, which is meant to make
        // the schema fetch them again from the database.
        UnLoadObject(objDesc);
        // An object found with no children counts as invalid, the same as one that was not found
        // at all.
        if (objDesc.Childs.Count > 0) {
          recordSet.Init(objDesc);
          recordSet.IsValid = true;
          return true;
        }
        else {
          recordSet.IsValid = false;
          syncResult.Add(new CxValidationResultRecord(recordSet, 
                        ExResourceMsg.CreateMessage("DG_ENTITY_006").Message, ""));
        }
      }
      else {
        recordSet.IsValid = false;
        syncResult.Add(new CxValidationResultRecord(
                       recordSet, ExResourceMsg.CreateMessage("DG_ENTITY_007").Message, ""));
      }
      // Only the path that finds an object with children returns true. Both failure paths add a
      // record to syncResult.
      return false;
    }

    /// <summary>
    /// It marks. Object description as not "loaded".
    /// </summary>
    /// <param name="objDesc">Object description</param>
    protected virtual void UnLoadObject(CxDbObjectDescription objDesc) {
      objDesc.IsLoaded = false;
    }

    /// <summary>
    /// Schema Description of the DB Connection.
    /// </summary>
    public CxSchemaDescription SchemaDescription {
      get {
        return GetSchemaDescription();
      }
    }

    /// <summary>
    /// Gets the writer connection
    /// </summary>
    /// <param name="messager">Messager</param>
    /// <returns>Connection implementation</returns>
    protected abstract DalvoTra.Data.CxAbstractConnection CreateWriterConnection(IxMessager messager);

    /// <summary>
    /// Gets schema description
    /// </summary>
    /// <returns>Schema Description</returns>
    protected abstract CxSchemaDescription GetSchemaDescription();

    /// <summary>
    /// Resets schema description
    /// </summary>
    public abstract void ResetSchemaDescription();

    /// <summary>
    /// Is it Bulk mode.
    /// </summary>
    public virtual bool IsBulk {
      get {
        return ((CxDataGeneratorApplication)Application).IsBulkMode;
      }
    }

    /// <summary>
    /// Is it Constraint supported
    /// </summary>
    public virtual bool IsConstraintSupported {
      get {
        return true;
      }
    }

    /// <summary>
    /// Validation of Connection
    /// </summary>
    /// <returns>Array of validation errors</returns>
    public virtual IList ValidateConnection() {
      return new ArrayList();
    }

  }
}
