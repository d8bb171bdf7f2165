using System;
using System.IO;

namespace DalvoTra.Utils
{
	/// <summary>
	/// OLE DB connection strings.
	/// </summary>
	public class CxOleDbUtils
	{
		public static string GetAccessConnectionString(string fileName, string password)
		{
			string s = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";";
			return CxUtils.IsEmpty(password) ? s : s + "Jet OLEDB:Database Password=" + password + ";";
		}

		/// <summary>
		/// Oracle OLE DB connection string with user name and password.
		/// </summary>
		public static string GetConnectionString(string database, string user, string password)
		{
			return GetConnectionString(database, user, password, null, NxDataProvider.Oracle, NxSqlAuthMode.Sql, NxConnectStringOptions.None);
		}

		/// <summary>
		/// Oracle OLE DB connection string, ending with ";". The DotNet provider is Oracle's own,
		/// set up to be used from .NET.
		/// </summary>
		public static string GetConnectionString(string database, string user, string password, string catalog,
			NxDataProvider provider, NxSqlAuthMode authMode, NxConnectStringOptions options)
		{
			return CxSqlUtils.BuildConnectionString(provider == NxDataProvider.DotNet ? "OraOLEDB.Oracle;OLEDB.NET=True" : "MSDAORA",
				database, catalog, user, password, authMode, options);
		}

		/// <summary>
		/// Name proposed for a connection: the file name of an Access database, otherwise the
		/// data source and the catalog.
		/// </summary>
		public static string GetDefaultConnectionName(string connectionString)
		{
			string dataSource = CxUtils.GetKeyValue(connectionString, "Data Source");
			NxConnectionType type = CxUtils.GetConnectionType(connectionString);
			if (type == NxConnectionType.Access || type == NxConnectionType.Access2007)
			{
				return Path.GetFileNameWithoutExtension(dataSource);
			}
			string catalog = CxUtils.GetKeyValue(connectionString, "Initial Catalog");
			return CxUtils.IsEmpty(catalog) ? dataSource : dataSource + "." + catalog;
		}

		/// <summary>
		/// Whether a connection can be opened with the string; the error text otherwise.
		/// </summary>
		public static bool IsValidConnection(string connectionString, out string errorMessage)
		{
			errorMessage = "";
			try
			{
				return CxUtils.ValidateConnectionString(connectionString, false, true);
			}
			catch (Exception e)
			{
				errorMessage = e.Message;
				return false;
			}
		}
	}
}
