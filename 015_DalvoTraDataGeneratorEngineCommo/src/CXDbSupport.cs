/*
 * Runs database loads, updates and inserts on one dedicated background thread while the calling
 * thread blocks until each one finishes. A public call stores its request in shared fields under
 * lock(this), resets m_DoneEvent, signals m_TaskEvent and waits on m_DoneEvent. DbMethod then
 * wakes, runs InternalLoad, InternalUpdate or InternalInsert, stores any exception and signals
 * back, and the caller rethrows that exception through AnalizeException. Per-type mapping metadata
 * lives in a static map shared by all instances, filled on demand by the mapped type's own static
 * FillDbClassInfo method. The connection is created lazily from ConnectionString and closed by
 * Stop or DisConnect.
 */
using System;
using System.Collections;
using System.Threading;
using System.Reflection;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine.Common
{

    public class CxDbSupport
    {
        private CxAbstractConnection m_Connection = null;
        /// <summary>
        /// Keyed by the mapped type's ToString() and holding one CxClassDbInfo per type. It is
        /// static, so every instance and every FillDbClassInfo method see the same entries.
        /// </summary>
        private static Hashtable m_DbClassInfoMap = new Hashtable();

        /// <summary>
        /// Request slots written by the calling thread under lock(this) and read by DbMethod after
        /// m_TaskEvent fires; m_LoadRes carries the load result back the other way.
        /// </summary>
        private Type m_TypeName = null;
        private String m_FilterCondition = "";
        private String m_OrderCondition = "";
        private ArrayList m_LoadRes = null;
        private Object m_DbObject = null;
        private NxSqlType m_Sql = NxSqlType.Select;

        private Thread m_DbThread = null;
        /// <summary>
        /// m_TaskEvent wakes the worker for one request and m_DoneEvent wakes the waiting caller.
        /// Both are auto-reset events, so each Set releases a single WaitOne.
        /// </summary>
        private AutoResetEvent m_DoneEvent = new AutoResetEvent(false);
        private AutoResetEvent m_TaskEvent = new AutoResetEvent(false);
        private Mutex m_IsBusyMutex = new Mutex(false);

        private String m_ConnectionString = "";

        public String ConnectionString
        {
            set
            {
                m_ConnectionString = value;
            }
            get
            {
                return m_ConnectionString;
            }
        }
        
		public static Hashtable DbClassInfoMap
		{
			get
			{
				return m_DbClassInfoMap;
			}
		}
        /// <summary>
        /// False until Connection has been read once, since the connection object is only created
        /// inside that getter.
        /// </summary>
        public Boolean Connected
        {
            get
            {
                if (m_Connection == null)
                    return false;
                else
                    return m_Connection.IsOpened;
            }
        }
        public Boolean Stopped
        {
            get
            {
                return !m_IsWork;
            }
        }

        /// <summary>
        /// When m_IsWork is false, DbMethod leaves its loop; when m_IsOn is false, it answers each
        /// request without touching the database.
        /// </summary>
        private Boolean m_IsWork = true;
        protected Boolean m_IsOn = true;

        public Boolean IsOn
        {
            get
            {
                return m_IsOn;
            }
            set
            {
                m_IsOn = value;
            }
        }
        public CxAbstractConnection Connection
        {
            get
            {
                // Created on first access. The service comes from the description's Service part,
                // or is derived from the whole string as an OLE DB connection string when that
                // part is empty.
                if (m_Connection == null)
                {
                    CxDbConnectionDescription conDesc = new CxDbConnectionDescription(this.ConnectionString);
                    String service = null;
                    if (CxUtils.IsEmpty(conDesc.Service))
                    {
                         service = CxConnectionImplDesc.OleDbConnectionStringToService(ConnectionString);
                    }
                    else
                    {
                        service = conDesc.Service;
                    }
                    m_Connection = CxConnectionImplDesc.CreateByTechnology(new CxSimpleMessager(), 
                        service, conDesc.Technology, ConnectionString);
                }
                return m_Connection;
            }
        }

        protected Exception m_Exception = null;

		/// <summary>
		/// The worker is a background thread, so it does not keep the process alive if Stop is
		/// never called.
		/// </summary>
		public CxDbSupport()
		{
			m_DbThread = new Thread(new ThreadStart(DbMethod));
            m_DbThread.IsBackground = true;
            m_DbThread.Name = "DbSupport";
            m_DbThread.Start();
		}

        public void DisConnect()
        {
            if (!Connected)
                return;
            m_Connection.Close();
            // Cleared so that the next read of Connection builds a fresh connection from
            // ConnectionString.
            m_Connection = null;
        }

        public void Stop()
        {
            lock (this)
            {
                if (!m_IsWork)
                    return;
                // Clearing m_IsWork before waking the worker makes DbMethod signal m_DoneEvent and
                // exit its loop. Waiting for that signal means the worker has stopped using the
                // connection before it is closed.
                m_IsWork = false;
                m_TaskEvent.Set();
                m_DoneEvent.WaitOne();
                DisConnect();
            }
        }

        public ArrayList  Load(Type typeName, String filterCondition, String orderCondition)
        {
            lock(this)
            {
                // signaled stays true from the Set call while the wait is pending. If the wait is
                // interrupted, the catch block waits again so the worker finishes with the shared
                // fields before the lock passes to another caller.
                Boolean signaled = false;
                try
                {
                    m_TypeName = typeName;
                    m_FilterCondition = filterCondition;
                    m_OrderCondition = orderCondition;
                    m_Sql = NxSqlType.Select;
                    // Reset first so that a stale signal cannot release the wait before this
                    // request has run.
                    m_DoneEvent.Reset();
                    signaled = m_TaskEvent.Set();
                    // When m_IsOn is false the worker skips the request, so the list returned is
                    // whatever the previous load left in m_LoadRes.
                    signaled = !m_DoneEvent.WaitOne();
                    if (m_Exception != null)
                    {
                        AnalizeException();
                    }
                    return m_LoadRes;
                }
                catch (ThreadInterruptedException e)
                {
                    if (signaled)
                    {
                        m_DoneEvent.WaitOne();
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Uses the same hand-off as Load, with NxSqlType.Update. The object is written by
        /// InternalUpdate on the worker thread, and any worker exception is rethrown here.
        /// </summary>
        public  void Update(Object obj)
        {
            lock(this)
            {
                Boolean signaled = false;
                try
                {
                    m_DbObject = obj;
                    m_Sql = NxSqlType.Update;
                    m_DoneEvent.Reset();
                    signaled = m_TaskEvent.Set();
                    signaled = !m_DoneEvent.WaitOne();
                    if (m_Exception != null)
                    {
                        AnalizeException();
                    }
                }
                catch (ThreadInterruptedException e)
                {
                    if (signaled)
                    {
                        m_DoneEvent.WaitOne();
                    }
                    throw e;
                }
            }
        }
        
        /// <summary>
        /// Uses the same hand-off as Update, but the worker runs InternalInsert.
        /// </summary>
        public  void Insert(Object obj)
        {
            lock(this)
            {
                Boolean signaled = false;
                try
                {
                    m_DbObject = obj;
                    m_Sql = NxSqlType.Insert;
                    m_DoneEvent.Reset();
                    signaled = m_TaskEvent.Set();
                    signaled = !m_DoneEvent.WaitOne();
                    if (m_Exception != null)
                    {
                        AnalizeException();
                    }
                }
                catch (ThreadInterruptedException e)
                {
                    if (signaled)
                    {
                        m_DoneEvent.WaitOne();
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Builds an instance through a possibly non-public parameterless constructor and fills it
        /// from the reader's current row. Each map key is used both as the reader column name and
        /// as the member name. A writable property is preferred; a field is used only when no
        /// property of that name exists, so a read-only property is left unset. DBNull becomes
        /// null, and other values go through Convert.ChangeType when their runtime type differs,
        /// e.g. an Int64 column value into an Int32 property.
        /// </summary>
        private static Object CreateObject(Type objType, Hashtable propertyColMap, System.Data.IDataReader reader)
        {
            Object obj = Activator.CreateInstance(objType, true);
            PropertyInfo prop = null;
            FieldInfo field = null;
            int ordInd = 0;
            foreach (String objKey in propertyColMap.Keys)
            {
                ordInd = reader.GetOrdinal(objKey);
                prop = objType.GetProperty(objKey, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite)
                {
                    if (reader.GetValue(ordInd) is System.DBNull)
                    {
                        prop.SetValue(obj, null, null);
                    }
                    else
                    {
                        Object val = reader.GetValue(ordInd);
                        if (val.GetType() != prop.PropertyType)
                            val = Convert.ChangeType(val, prop.PropertyType);
                        prop.SetValue(obj, val, null);
                    }
                }
                if (prop == null)
                {
                    field = objType.GetField(objKey, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        if (reader.GetValue(ordInd) is System.DBNull)
                        {
                            field.SetValue(obj, null);
                        }
                        else
                        {
                            Object val = reader.GetValue(ordInd);
                            if (val.GetType() != field.FieldType)
                                val = Convert.ChangeType(val, field.FieldType);
                            field.SetValue(obj, val);
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Turns the default DateTime (zero ticks) and Guid.Empty into null, so these default
        /// values are stored as NULL; every other value passes through unchanged.
        /// </summary>
        private static Object CheckNull(Object val)
        {
            if (val is System.DateTime)
            {
                if (((System.DateTime)val).Ticks == 0)
                    val = null;
            }
            if (val is System.Guid)
                if (((System.Guid)val) == System.Guid.Empty)
                    val = null;
            return val;
        }

        /// <summary>
        /// Reads a readable property of that name, including non-public ones, and otherwise a
        /// field; the name must match one of the two.
        /// </summary>
        private static Object GetProperty(Object obj, String key)
        {
            Type objType = obj.GetType();
            Object val = null;
            PropertyInfo prop = null;
            FieldInfo field = null;
            prop = objType.GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            if (prop != null && prop.CanRead)
            {
                val = prop.GetValue(obj, null);
            }
            else
            {
                field = objType.GetField(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                val = field.GetValue(obj);
            }
            return val;
        }

        /// <summary>
        /// Does nothing once the type's key is present. Otherwise it invokes the type's static
        /// FillDbClassInfo, which must add the entry that InternalUpdate and InternalInsert then
        /// cast to CxClassDbInfo.
        /// </summary>
        private static void FillMap(Type objType)
        {
            if (m_DbClassInfoMap.ContainsKey(objType.ToString()))
                return;
            System.Reflection.MethodInfo method = objType.GetMethod("FillDbClassInfo",
                                        BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(null, null);
        }

        /// <summary>
        /// The base load only makes sure the mapping entry exists and returns an empty list; it is
        /// virtual so a derived class can return real rows.
        /// </summary>
        protected virtual  ArrayList InternalLoad(Type type, String filterCondition, String orderCondition)
        {
            FillMap(type);
            return new ArrayList();
        }

        protected virtual void InternalUpdate(Object obj)
        {
            Type objType = obj.GetType();
            FillMap(objType);
            CxClassDbInfo dbInfo = (CxClassDbInfo)m_DbClassInfoMap[objType.ToString()];
            System.String tableName = dbInfo.TableName;
            Hashtable propertyColMap = dbInfo.PropertyColMap;
            Hashtable pkPropertyColMap = dbInfo.PkPropertyColMap;
            IxStorageModifier modifer = null;
            try
            {
                // Value order must match these column arrays. GetPropertyUpdateColumns lists
                // non-key columns in PropertyColMap key order and GetPkPropertyColumns lists key
                // columns in PkPropertyColMap order, and the two loops below repeat that order,
                // non-key values first, then key values.
                CxColumn[] propertyColumns = dbInfo.GetPropertyUpdateColumns(Connection);
                CxColumn[] pkPropertyColumns = dbInfo.GetPkPropertyColumns(Connection);
                
                modifer = Connection.OpenUpdater(tableName, propertyColumns, pkPropertyColumns, dbInfo.StorageInfo);
                Int32 cnt = 0;
                foreach (String objKey in propertyColMap.Keys)
                {
                    if (!pkPropertyColMap.ContainsKey(objKey))
                    {
                        Object val = GetProperty(obj, objKey);
                        val = CheckNull(val);
                        ((Object[])modifer.CurrentRecord)[cnt++] = val;
                    }
                }
                foreach (String objKey in pkPropertyColMap.Keys)
                {
                    Object val = GetProperty(obj, objKey);
                    val = CheckNull(val);
                    ((Object[])modifer.CurrentRecord)[cnt++] = val;
                }
                modifer.Process();
            }
            finally
            {
                // Runs whether Process succeeds or throws, committing and closing any modifier
                // that was opened.
                if (modifer != null)
                {
                    modifer.FinalCommit(null);
                    modifer.Close();
                }
            }
        }
        
        protected virtual  void InternalInsert(Object obj)
        {
            Type objType = obj.GetType();
            FillMap(objType);
            CxClassDbInfo dbInfo = (CxClassDbInfo)m_DbClassInfoMap[objType.ToString()];
            System.String tableName = dbInfo.TableName;
            Hashtable propertyColMap = dbInfo.PropertyColMap;
            Hashtable pkPropertyColMap = dbInfo.PkPropertyColMap;
            IxStorageModifier modifer = null;
            try
            {
                // All mapped columns in PropertyColMap key order, matching the single loop below
                // that fills CurrentRecord.
                CxColumn[] propertyColumns = dbInfo.GetPropertyColumns(Connection);
                modifer = Connection.OpenInserter(tableName, propertyColumns, dbInfo.StorageInfo);
                Int32 cnt = 0;
                foreach (String objKey in propertyColMap.Keys)
                {
                    Object val = GetProperty(obj, objKey);
                    val = CheckNull(val);
                    ((Object[])modifer.CurrentRecord)[cnt++] = val;
                }
                modifer.Process();
            }
            finally
            {
                if (modifer != null)
                {
                    modifer.FinalCommit(null);
                    modifer.Close();
                }
            }
        }

        private void DbMethod()
        {
            while (true)
            {
                // Blocks until a public call or Stop signals a request.
                m_TaskEvent.WaitOne();
                if (!m_IsWork)
                {
                    m_DoneEvent.Set();
                    break;
                }
                // With m_IsOn off the request is answered immediately without running, leaving
                // m_Exception and m_LoadRes as they were.
                if (!m_IsOn)
                {
                    m_DoneEvent.Set();
                    continue;
                }
                // Cleared for each request so a failure from an earlier request is not reported
                // again.
                m_Exception = null;
                try
                {
                    if (m_Sql == NxSqlType.Update)
                    {
                        InternalUpdate(m_DbObject);
                    }
                    else if (m_Sql == NxSqlType.Insert)
                    {
                        InternalInsert(m_DbObject);
                    }
                    else
                    {
                        m_LoadRes = InternalLoad(m_TypeName, m_FilterCondition, m_OrderCondition);
                    }
                }
                catch (Exception e)
                {
                    m_Exception = e;
                }
                m_DoneEvent.Set();
            }
        }

        /// <summary>
        /// Clears the stored exception and rethrows it on the caller's thread. An ExResourceMsg
        /// also switches IsOn off, after which the worker skips every later request until IsOn is
        /// set again.
        /// </summary>
        protected virtual void AnalizeException()
        {
            Exception e = m_Exception;
            m_Exception = null;
            if (e != null && e is ExResourceMsg)
            {
                IsOn = false;
                throw e;
            }
            throw e;
        }
    }

    /// <summary>
    /// Selects the work DbMethod performs. Select is the initial value and also the branch taken
    /// for anything that is not Update or Insert.
    /// </summary>
    internal enum NxSqlType 
    {
        Select, Insert, Update
    };
}
