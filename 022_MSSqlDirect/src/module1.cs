/*
 * Declares the native entry points the connection code calls: C and C++ runtime allocation and
 * string assignment, ODBC handle, connect and diagnostic calls, ODBC bulk-copy calls, user-data
 * calls from ntwdblib.dll, and a kernel32 Sleep. CxMSQLConnection uses them in a fixed order.
 * Close reads the user-data pointer stored on the connection handle and deletes it if set. It then
 * disconnects, frees the connection handle as ODBC handle type 2 and deletes the pointer cell that
 * held it. Release frees the environment as handle type 1 only when the last live connection goes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

internal class Module1
{
  /// <summary>
  /// The entry point is an exact exported C++ symbol, so it must match the DLL's export byte for
  /// byte; with ThisCall, p0 is the target object.
  /// </summary>
  [DllImport("msvcp71.dll", EntryPoint = "?assign@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe NativeStd.NativeBufferA* AssignBufferA(NativeStd.NativeBufferA* p0, NativeStd.NativeBufferA* p1);

  [DllImport("msvcp71.dll", EntryPoint = "?assign@?$basic_string@GU?$char_traits@G@std@@V?$allocator@G@2@@std@@QAEAAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe NativeStd.NativeBufferB* AssignBufferB(NativeStd.NativeBufferB* p0, NativeStd.NativeBufferB* p1);

  /// <summary>
  /// ODBC bulk-copy binding: p1 is the data address, p2 the prefix length, p3 the data length, p4
  /// and p5 the terminator and its length, p6 the type and p7 the server column number.
  /// </summary>
  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short bcp_bind(
    void* p0,
    byte* p1,
    int p2,
    int p3,
    byte* p4,
    int p5,
    int p6,
    int p7);

  /// <summary>
  /// Sends one row from the bound or bcp_colptr-set addresses and returns an ODBC-style status
  /// code.
  /// </summary>
  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short bcp_sendrow(void* p0);

  /// <summary>
  /// Ends the bulk copy and returns the number of rows committed, or -1 on failure.
  /// </summary>
  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int bcp_done(void* p0);

  /// <summary>
  /// In Close this frees the user-data buffer and the pointer cell for the connection, after ODBC
  /// has released the handle stored in it.
  /// </summary>
  [DllImport("msvcr71.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void delete(void* p0);

  /// <summary>
  /// Pairs with AllocateArray; memory from one allocator must go back through its own release call.
  /// </summary>
  [DllImport("msvcr71.dll", EntryPoint = "??_V@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void FreeArray(void* p0);

  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short bcp_colptr(void* p0, byte* p1, int p2);

  /// <summary>
  /// p0 must be a connection handle; p1 to p3 are the table, data-file and error-file names, and p4
  /// the direction.
  /// </summary>
  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short bcp_initA(
    void* p0,
    sbyte* p1,
    sbyte* p2,
    sbyte* p3,
    int p4);

  [DllImport("msvcr71.dll", EntryPoint = "??_U@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* AllocateArray(uint p0);

  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short bcp_collen(void* p0, int p1, int p2);

  /// <summary>
  /// Commits the rows sent since the last batch and returns their count, or -1 on failure.
  /// </summary>
  [DllImport("odbcbcp.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int bcp_batch(void* p0);

  [DllImport("msvcr71.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* @new(uint p0);

  /// <summary>
  /// Allocates a value buffer; release with delete.
  /// </summary>
  [DllImport("msvcr71.dll", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* mf(uint p0);

  /// <summary>
  /// ODBC needs the connection disconnected before its handle is freed, which is why Close calls
  /// this first.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLDisconnect(void* p0);

  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLSetConnectAttr(void* p0, int p1, void* p2, int p3);

  [DllImport("ntwdblib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void dbsetuserdata(void* p0, void* p1);

  /// <summary>
  /// Close passes the ODBC connection handle here and treats a non-null result as a buffer it owns.
  /// </summary>
  [DllImport("ntwdblib.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* dbgetuserdata(void* p0);

  /// <summary>
  /// p0 is the handle type; Close passes 2 for a connection and Release passes 1 for the
  /// environment.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLFreeHandle(short p0, void* p1);

  /// <summary>
  /// p2 receives the new handle. An environment is allocated from a null input handle, and a
  /// connection from an environment handle.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLAllocHandle(short p0, void* p1, void** p2);

  /// <summary>
  /// p7 selects the driver-completion mode, and p6 receives the length of the completed connection
  /// string written to p4.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLDriverConnect(
    void* p0,
    HWND__* p1,
    byte* p2,
    short p3,
    byte* p4,
    short p5,
    short* p6,
    ushort p7);

  /// <summary>
  /// Records are numbered from 1. p3 gets the SQLSTATE, p4 the native error, and p5 the message,
  /// limited to p6 bytes.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLGetDiagRec(
    short p0,
    void* p1,
    short p2,
    byte* p3,
    int* p4,
    byte* p5,
    short p6,
    short* p7);

  /// <summary>
  /// ODBC requires the environment's version attribute before a connection handle is allocated from
  /// it.
  /// </summary>
  [DllImport("odbc32.dll")]
  [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe short SQLSetEnvAttr(void* p0, int p1, void* p2, int p3);

  /// <summary>
  /// Blocks the calling thread for p0 milliseconds.
  /// </summary>
  [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void Sleep(uint p0);
}
