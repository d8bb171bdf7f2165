using System;
using System.Collections;
using System.Reflection;

namespace DalvoTra.MSSqlDirect;

/// <summary> Uma Conección com o banco de dados direta nativa. </summary>
public partial class CxMSQLConnection : IDisposable
{
    /// <summary>
    /// Shared by every instance, so the environment handle is freed only when the last connection
    /// is released.
    /// </summary>
    static int m_InitCount = 0;
    unsafe private void** m_ODBCHenv;
    unsafe private void** m_DbProc;
    private string m_Server;
    private string m_User;
    private string m_Pasword;
    private string m_Catalog;
    private int m_ConnectionId;
    private bool m_Released;
    static Hashtable m_Connections;
    /// <summary> Create a new Connection </summary>
    unsafe public CxMSQLConnection()
    {
        m_Server=null;
        m_User=null;
        m_Pasword=null;
        m_Catalog=null;
        // Init supplies the id under which this instance can later be fetched with GetConnection.
        m_ConnectionId=Init();
        m_DbProc=null;
    }
    /// <summary> Check if the connection is Opened. </summary>
    public bool IsOpened
    {
        get
        {
            unsafe
            {
                return m_DbProc!=null;
            }
        }
    }
    /// <summary> SQL Server http Name or IP. </summary>
    public string Server
    {
        get
        {
            return m_Server;
        }
        set
        {
            m_Server=value;
        }
    }
    /// <summary> SQL Server User Name. </summary>
    public string User
    {
        get
        {
            return m_User;
        }
        set
        {
            m_User=value;
        }
    }
    /// <summary> SQL Server Password </summary>
    public string Password
    {
        get
        {
            return m_Pasword;
        }
        set
        {
            m_Pasword=value;
        }
    }
    /// <summary> SQL Server Catalog </summary>
    public string Catalog
    {
        get
        {
            return m_Catalog;
        }
        set
        {
            m_Catalog=value;
        }
    }
    /// <summary> Close Connection to SQL Server </summary>
    unsafe public void Close()
    {
        if (m_DbProc!=null)
        {
            // Per-connection bulk copy state stored as user data has to be deleted while the
            // handle still exists.
            void *bcpProc=(void *)Module1.dbgetuserdata(*m_DbProc);
            if (bcpProc!=null)
            {
                Module1.delete(bcpProc);
            }
            // The order is disconnect, then free handle type 2, then delete the slot that held the
            // handle.
            Module1.SQLDisconnect(*m_DbProc);
            Module1.SQLFreeHandle((short)2,*m_DbProc);
            Module1.delete(m_DbProc);
            // Clearing the slot makes IsOpened false and lets Close run again without freeing
            // twice.
            m_DbProc=null;            
        }        
    }
    /// <summary> Return a Pointer to the Connetion Internal Structure. </summary>
    unsafe public void *Process()
    {
        // Returns null when closed rather than dereferencing a null slot.
        return m_DbProc==null?null:*m_DbProc;
    }
    /// <summary> Return Environment </summary>
    unsafe public void* ENV()
    {
        return *m_ODBCHenv;
    }
    /// <summary> Dispose </summary>
    virtual public void Dispose()
    {
        // Close has to run before Release, so the connection is freed before the shared
        // environment.
        Close();
        Release();
    }
    /// <summary> Return a SQLConnetion byu its id. </summary>
    static public CxMSQLConnection GetConnection(Int32 connectionId)
    {
        // For an unknown id the Hashtable returns null, so the result is null rather than an
        // exception.
        return (CxMSQLConnection)m_Connections[connectionId];
    }
    unsafe private void Release()
    {
        // The shared count is lowered only once per instance, so repeated calls do not free the
        // environment early.
        if (m_Released)
        {
            return;
        }
        m_Released=true;
        m_InitCount--;
        m_Connections.Remove(m_ConnectionId);
        if (m_InitCount<=0)
        {
            if (m_ODBCHenv!=null)
            {
                // Handle type 1 is the environment; it is freed only after the count reaches zero.
                Module1.SQLFreeHandle((short)1, *m_ODBCHenv);
                Module1.delete(m_ODBCHenv);
                m_ODBCHenv=null;
            }
        }
    }
    /// <summary> Suppress finalization and run the finalizer now. </summary>
    public void ReleaseAndSuppressFinalize()
    {
        GC.SuppressFinalize(this);
        // Finalize is protected, so it is reached through reflection.
        typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
    }
}
