using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace DalvoTra.MSSqlDirect;

public partial class CxMSQLConnection
{
    const short SQL_HANDLE_ENV = 1;
    const short SQL_HANDLE_DBC = 2;
    const short SQL_NTS = -3;
    const int SQL_ATTR_ODBC_VERSION = 200;
    const int SQL_OV_ODBC3 = 3;
    const int SQL_COPT_SS_BCP = 1219;
    const int SQL_BCP_ON = 1;
    const int SQL_IS_INTEGER = -6;
    const ushort SQL_DRIVER_NOPROMPT = 0;
    static int m_LastConnectionId = 0;
    /// <summary>
    /// The slot of the ODBC environment handle that every connection shares.
    /// </summary>
    unsafe static void** m_SharedODBCHenv;

    /// <summary> True for SQL_SUCCESS and SQL_SUCCESS_WITH_INFO. </summary>
    static bool Succeeded(short result)
    {
        return result == 0 || result == 1;
    }

    /// <summary>
    /// Allocates the ODBC environment for the first connection, and registers this connection
    /// under a new id.
    /// </summary>
    unsafe private int Init()
    {
        if (m_Connections == null)
        {
            m_Connections = new Hashtable();
        }
        if (m_InitCount <= 0)
        {
            void** henv = (void**)Module1.@new((uint)sizeof(void*));
            *henv = null;
            if (!Succeeded(Module1.SQLAllocHandle(SQL_HANDLE_ENV, null, henv)))
            {
                Module1.delete(henv);
                throw new ExMSSqlDirectError("The ODBC environment cannot be allocated.");
            }
            Module1.SQLSetEnvAttr(*henv, SQL_ATTR_ODBC_VERSION, (void*)SQL_OV_ODBC3, 0);
            m_SharedODBCHenv = henv;
        }
        m_ODBCHenv = m_SharedODBCHenv;
        m_InitCount++;
        m_Connections[++m_LastConnectionId] = this;
        return m_LastConnectionId;
    }

    /// <summary>
    /// Connects through the SQL Server ODBC driver with bulk copy switched on; SQL Server
    /// authentication when a user is given, Windows authentication otherwise.
    /// </summary>
    unsafe public void Open()
    {
        if (m_DbProc != null)
        {
            return;
        }
        void** hdbc = (void**)Module1.@new((uint)sizeof(void*));
        *hdbc = null;
        if (!Succeeded(Module1.SQLAllocHandle(SQL_HANDLE_DBC, *m_ODBCHenv, hdbc)))
        {
            Module1.delete(hdbc);
            throw new ExMSSqlDirectError(BuildErrorMessage(SQL_HANDLE_ENV, *m_ODBCHenv, 1));
        }
        Module1.SQLSetConnectAttr(*hdbc, SQL_COPT_SS_BCP, (void*)SQL_BCP_ON, SQL_IS_INTEGER);
        string connectionString = "DRIVER={SQL Server};SERVER=" + m_Server + ";" +
            (String.IsNullOrEmpty(m_User) ? "Trusted_Connection=yes;" : "UID=" + m_User + ";PWD=" + m_Pasword + ";") +
            (String.IsNullOrEmpty(m_Catalog) ? "" : "DATABASE=" + m_Catalog + ";");
        byte[] text = Encoding.Default.GetBytes(connectionString + "\0");
        short outLength;
        fixed (byte* p = text)
        {
            if (!Succeeded(Module1.SQLDriverConnect(*hdbc, null, p, SQL_NTS, null, 0, &outLength, SQL_DRIVER_NOPROMPT)))
            {
                string message = BuildErrorMessage(SQL_HANDLE_DBC, *hdbc, 1);
                Module1.SQLFreeHandle(SQL_HANDLE_DBC, *hdbc);
                Module1.delete(hdbc);
                throw new ExMSSqlDirectError(message);
            }
        }
        m_DbProc = hdbc;
    }

    /// <summary>
    /// The ODBC diagnostic records of the handle from the given record on, one "[state] text"
    /// line each.
    /// </summary>
    unsafe public static string BuildErrorMessage(short handleType, void* handle, int record)
    {
        StringBuilder result = new StringBuilder();
        byte* state = stackalloc byte[6];
        byte* text = stackalloc byte[1024];
        int nativeError;
        short length;
        for (short i = (short)record; Succeeded(Module1.SQLGetDiagRec(handleType, handle, i, state, &nativeError, text, 1024, &length)); i++)
        {
            result.Append("[" + Marshal.PtrToStringAnsi((IntPtr)state, 5) + "] " +
                Marshal.PtrToStringAnsi((IntPtr)text, Math.Min((int)length, 1023)) + "\r\n");
        }
        return result.Length > 0 ? result.ToString().TrimEnd() : "SQL Server bulk copy failed.";
    }
}
