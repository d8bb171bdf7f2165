/*
 * Base class for database access to the repository store: it owns one provider connection built
 * from a connection string and offers helpers that run queries and commands on it, attaching any
 * open transaction. Table reads and record writes are virtual and default to null or 0, so a
 * concrete reader, chosen by Create from the connection type, supplies the real statements. Public
 * lock calls wrap internal hooks in an optional wait-and-retry loop, and those hooks default to
 * reporting every object free and every lock granted. Dispose closes and releases the connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Repository
{
  public abstract class CxAbstractRepositoryReader
  {
    public CxAbstractRepositoryReader()
    {}
    /// <summary>
    /// Keeps the original string for ConnectionString and builds the matching provider connection
    /// from it; the cast throws InvalidCastException if the created object is not a
    /// CxAbstractNetConnection.
    /// </summary>
    public CxAbstractRepositoryReader(string ConnectionString)
    {
      m_FullConnectionString = ConnectionString;
      m_Connection = (CxAbstractNetConnection)CxConnectionImplDesc.CreateByConnectionString(ConnectionString);
    }

    public virtual void Dispose()
    {
      // Clearing the field after closing makes a second Dispose call do nothing.
      if (m_Connection != null)
      {
        m_Connection.Close();
        m_Connection = null;
      }
    }

    public virtual bool CanReadAllObjectChildren()
    {
      return false;
    }

    /// <summary>
    /// Metadata and object reads return null here, and the record writes below return 0 rows, until
    /// a subclass overrides them.
    /// </summary>
    protected internal virtual DataTable ReadClassesTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadClassInheritanceTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadPropertiesTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadLookupLocationTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadActionsTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadClassActionsTable()
    {
      return null;
    }
    protected internal virtual DataTable ReadApplicationActionsTable()
	  {
			return null;
	  }
		protected internal virtual DataTable ReadApplicationsTable()
	  {
	    return null;
	  }
	  protected internal virtual DataTable ReadConsoleAttrTable(string consoleCd)
	  {
      return null;
	  }
    protected internal virtual DataTable ReadConsoleAttrValuesTable(string consoleCd)
	  {
      return null;
	  }
	  protected internal virtual DataTable ReadDomainsTable()
	  {
      return null;
	  }
	  protected internal virtual DataTable ReadObjectsTable(string appCode, string parentObjectId, string objectId, bool loadAllChildren)
	  {
      return null;
	  }
    protected internal virtual int InsertReferenceRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual int UpdateReferenceRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual int DeleteReferenceRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual int InsertObjectRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual int UpdateObjectRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual int DeleteObjectRecord(DataRow row)
	  {
      return 0;
	  }
    protected internal virtual string[] GetObjectPath(string id)
	  {
      return null;
	  }
    protected internal virtual string[] FindReferences(string id)
	  {
      return null;
	  }
    protected internal virtual DataTable FindReferencesAll(IDictionary objects)
	  {
      return null;
	  }
    /// <summary>
    /// The new transaction is stored on the connection, so every helper below attaches it to each
    /// command it creates until commit or rollback.
    /// </summary>
    protected internal virtual void BeginTransaction()
	  {
      m_Connection.Transaction = m_Connection.CreateTransaction();
	  }
    protected internal virtual void CommitTransaction()
	  {
      m_Connection.Commit();
	  }
    protected internal virtual void RollbackTransaction()
	  {
      m_Connection.RollBack();
	  }

    /// <summary>
    /// The default reports no objects using the given id.
    /// </summary>
    public virtual IList GetUsedObjectsNames(string id)
    {
     return  new ArrayList();
    }

    protected internal virtual void UpdateObjectModificationDate(string id, DateTime date)
    {
    }

    /// <summary>
    /// Key and column lists for subclasses: the object key, the three-column reference key, all
    /// four reference columns as written by CxAbstractProperty.WriteValueToDataRow, and the columns
    /// holding object ids.
    /// </summary>
    protected static string[] m_ObjectPkFields = new string[] { "Object_Id" };
    protected static string[] m_ObjRefPkFields = new string[] {
      "Object_Id"
      , "Class_Cd"
      , "Property_Cd"
    };
    protected static string[] m_ObjRefAllFields = new string[] {
      "Object_Id"
      , "Class_Cd"
      , "Property_Cd"
      , "Ref_Object_Id"
    };
    protected static string[] m_IdFields = new string[] {
      "Object_Id"
      , "Parent_Id"
      , "Ref_Object_Id"
      , "Gui_Console_Attr_Value_Id"
    };
    /// <summary>
    /// Exact, case-sensitive lookup in m_IdFields.
    /// </summary>
    protected virtual bool GetIsIdField(string fieldName)
    {
      return Array.IndexOf(m_IdFields, fieldName) >= 0;
    }

    protected const int LOCK_RELEASE_TIMEOUT = 60;
    protected const int LOCK_WAIT_TIMEOUT = 180;//in sedonds
    protected const int LOCK_QUERY_TIMEOUT = 1000;//1 second

    /// <summary>
    /// Checks once; only if unavailable and WaitForUnlock is set does it sleep LOCK_QUERY_TIMEOUT
    /// (1000 ms) and recheck until available or LOCK_WAIT_TIMEOUT (180 s) has passed, so about 180
    /// further checks at most, blocking the calling thread meanwhile. Returns the last check's
    /// result.
    /// </summary>
    public bool GetIsObjectAvailable(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options)
    {
      bool available = InternalGetIsObjectAvailable(objectId, lockInfo, lockedByInfo, options);
      if (!available && (options & NxLockOptions.WaitForUnlock) != 0)
      {
        DateTime start = DateTime.Now;
        while (!available && (DateTime.Now - start).TotalSeconds < LOCK_WAIT_TIMEOUT)
        {
          System.Threading.Thread.Sleep(LOCK_QUERY_TIMEOUT);
          available = InternalGetIsObjectAvailable(objectId, lockInfo, lockedByInfo, options);
        }
      }
      return available;
    }
    /// <summary>
    /// Uses the options carried by the lock object itself.
    /// </summary>
    public bool GetIsObjectAvailable(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo)
    {
      return GetIsObjectAvailable(objectId, lockInfo, lockedByInfo, lockInfo.Options);
    }
    /// <summary>
    /// Same wait-and-retry loop as GetIsObjectAvailable, repeating the lock attempt instead.
    /// </summary>
    public bool LockObject(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options)
    {
      bool locked = InternalLockObject(objectId, lockInfo, lockedByInfo, options);
      if (!locked && (options & NxLockOptions.WaitForUnlock) != 0)
      {
        DateTime start = DateTime.Now;
        while (!locked && (DateTime.Now - start).TotalSeconds < LOCK_WAIT_TIMEOUT)
        {
          System.Threading.Thread.Sleep(LOCK_QUERY_TIMEOUT);
          locked = InternalLockObject(objectId, lockInfo, lockedByInfo, options);
        }
      }
      return locked;
    }
    public bool LockObject(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo)
    {
      return LockObject(objectId, lockInfo, lockedByInfo, lockInfo.Options);
    }
    /// <summary>
    /// Unlocking is a single call with no retry.
    /// </summary>
    public void UnLockObject(string objectId, CxLockAbstract lockInfo, NxLockOptions options)
    {
      InternalUnLockObject(objectId, lockInfo, options);
    }
    public void UnLockObject(string objectId, CxLockAbstract lockInfo)
    {
      UnLockObject(objectId, lockInfo, lockInfo.Options);
    }
    /// <summary>
    /// The defaults report every object available and every lock granted, in line with
    /// GetIsObjectLockSupported returning false.
    /// </summary>
    protected virtual bool InternalGetIsObjectAvailable(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options)
    {
      return true;
    }
    protected virtual bool InternalLockObject(string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options)
    {
      return true;
    }
    protected virtual void InternalUnLockObject(string objectId, CxLockAbstract lockInfo, NxLockOptions options)
    {}

    protected virtual bool GetIsObjectLockSupported()
    {
      return false;
    }
    public bool IsObjectLockSupported { get { return GetIsObjectLockSupported(); } }

    protected internal virtual void DeleteObjectLocks(string objectId)
    { }

    public string ConnectionString { get { return GetConnectionString(); } }
    /// <summary>
    /// Prefers the string set at construction or through FullConnectionString, then the live
    /// connection's own string, and returns empty when neither exists.
    /// </summary>
    protected virtual string GetConnectionString()
    {
      if (!CxUtils.IsEmpty(m_FullConnectionString))
        return m_FullConnectionString;
      if (m_Connection == null)
        return "";
      return m_Connection.ConnectionString;
    }

    /// <summary>
    /// Sql, Access and Oracle get their own readers; any other connection type gets the OLE DB
    /// reader.
    /// </summary>
    public static CxAbstractRepositoryReader Create(string connectionString)
    {
      NxConnectionType cType = CxUtils.GetConnectionType(connectionString);
      switch (cType)
      {
        case NxConnectionType.Sql:
          return new CxSqlRepositoryReader(connectionString);
        case NxConnectionType.Access:
          return new CxAccessRepositoryReader(connectionString);
        case NxConnectionType.Oracle:
          return new CxOracleRepositoryReader(connectionString);
        default:
          return new CxOleDbRepositoryReader(connectionString);
      }
    }

    protected System.Data.DataTable GetQueryResult(string queryText)
    { return GetQueryResult(queryText, null, false); }
    /// <summary>
    /// Null entries in the parameter array are skipped; the table is filled through a
    /// provider-specific adapter, and the adapter and command are disposed even when the query
    /// fails.
    /// </summary>
    protected System.Data.DataTable GetQueryResult(string queryText, DbParameter[] param, bool usePrepare)
    {
      IDbCommand cmd = null;
      DataTable tbl = new DataTable();
      try
      {
        cmd = m_Connection.GetConnection().CreateCommand();
        if (m_Connection.Transaction != null)
          cmd.Transaction = m_Connection.Transaction;
        cmd.CommandText = queryText;
        if (param != null)
        {
          for (int i = 0; i < param.Length; i++)
          {
            if (param[i] != null)
              cmd.Parameters.Add(param[i]);
          }
        }
        DbDataAdapter da = m_Connection.CreateDataAdapter(cmd);
        try
        {
          da.Fill(tbl);
        }
        finally
        {
          da.Dispose();
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        if (cmd != null)
          cmd.Dispose();
      }
      return tbl;
    }

    protected System.Data.DataTable GetQueryResult(string queryText, DbParameter[] paramArray)
    {
      return GetQueryResult(queryText, paramArray, false);
    }

    protected IDataReader GetQueryResultReader(string queryText, DbParameter[] paramArray)
    {
      return GetQueryResultReader(queryText, paramArray, false);
    }

    protected int ExecCommand(string cmdText)
    {
      return ExecCommand(cmdText, null);
    }

    /// <summary>
    /// Command creation runs under a lock on the connection object; the returned reader is still
    /// open after the lock is released, and the caller must close it.
    /// </summary>
    public IDataReader GetQueryResultReader(string queryText, DbParameter[] param, bool usePrepare)
    {
      lock (m_Connection)
      {
        IDbCommand cmd = null;
        IDataReader res;
        try
        {
          cmd = m_Connection.GetConnection().CreateCommand();
          if (m_Connection.Transaction != null)
            cmd.Transaction = m_Connection.Transaction;
          cmd.CommandText = queryText;
          if (param != null)
          {
            for (int i = 0; i < param.Length; i++)
            {
              if (param[i] != null)
                cmd.Parameters.Add(param[i]);
            }
          }
          res = cmd.ExecuteReader();
        }
        catch (Exception ex)
        {
          throw ex;
        }
        finally
        {
          cmd.Dispose();
        }
        return res;
      }
    }

    /// <summary>
    /// Runs a non-query under the same connection lock and returns the provider's affected-row
    /// count.
    /// </summary>
    public int ExecCommand(string cmdText, DbParameter[] param)
    {
      lock (m_Connection)
      {
        int res;
        IDbCommand cmd = null;
        try
        {
          cmd = m_Connection.GetConnection().CreateCommand();
          if (m_Connection.Transaction != null)
            cmd.Transaction = m_Connection.Transaction;
          cmd.CommandText = cmdText;
          if (param != null)
          {
            for (int i = 0; i < param.Length; i++)
            {
              if (param[i] != null)
                cmd.Parameters.Add(param[i]);
            }
          }
          res = cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
          throw ex;
        }
        return res;
      }
    }

    /// <summary>
    /// Setting this changes what ConnectionString reports but does not rebuild m_Connection.
    /// </summary>
    public string FullConnectionString
    {
      get { return this.m_FullConnectionString; }
      set { this.m_FullConnectionString = value; }
    }
    public IDbConnection Connection
    {
      get { return m_Connection.GetConnection(); }
    }

    /// <summary>
    /// Shared by every query helper and used as their lock object.
    /// </summary>
    protected DalvoTra.Data.NetProvider.CxAbstractNetConnection m_Connection;

    protected string m_service;
    protected string m_Technology;
    private string m_FullConnectionString = null;
  }
}
