namespace DalvoTra.Utils
{
	/// <summary>
	/// Kind of database a connection string points at. Callers name the kinds in several ways;
	/// names that mean the same kind share one value.
	/// </summary>
	public enum NxConnectionType
	{
		OleDB = 0, OleDb = OleDB, OLEDB = OleDB, ADO = OleDB, OLEDBConnection = OleDB,
		Text = 1, TEXT = Text, TextFile = Text, conTextFile = Text,
		Access = 2, MSAccess = Access, conMicosoftAccess = Access, ACCESS_MDB = Access, MSACCESS2000 = Access,
		Access2007 = 3, MSAccess2007 = Access2007, conMicosoftAccessBiff12 = Access2007,
		MSACCESS97 = 4,
		Oracle = 5, ORACLE = Oracle, MSOracle = Oracle, conOracle = Oracle,
		MSSQL = 6, Sql = MSSQL, SqlServer = MSSQL, MsSql = MSSQL, MSSQLServer = MSSQL, SQL_SERVER = MSSQL, conMicrosoftSQLServer = MSSQL,
		DB2 = 7, IBMDB2 = DB2, conIBMDB2 = DB2,
		Informix = 8, INFORMIX = Informix, conIBMInformix = Informix,
		Sybase = 9, SYBASE = Sybase, conSYBASE = Sybase,
		FoxPro = 10, FOX_PRO = FoxPro, conFoxPro = FoxPro,
		ODBC = 11, Odbc = ODBC, ODBCConnection = ODBC,
		EXCEL = 12,
		Dummy = 13,
		LocalConnection = 14
	}
}
