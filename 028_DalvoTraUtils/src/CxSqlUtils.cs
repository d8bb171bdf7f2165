using System;
using System.Data;
using System.Data.SqlClient;

namespace DalvoTra.Utils
{
	/// <summary>
	/// SQL Server connection strings and server-level operations.
	/// </summary>
	public class CxSqlUtils
	{
		public const string DEFAULT_SERVER_NAME = "(local)";

		public static string NvlServerName(string serverName)
		{
			return CxUtils.IsEmpty(serverName) ? DEFAULT_SERVER_NAME : serverName;
		}

		/// <summary>
		/// OLE DB connection string of the SQL Server database.
		/// </summary>
		public static string GetConnectionString(string server, string user, string password, string database, NxSqlAuthMode authMode)
		{
			return GetConnectionString(server, user, password, database, authMode, NxConnectStringOptions.None);
		}

		/// <summary>
		/// Connection string of the SQL Server database, ending with ";". With NoProvider it has no
		/// Provider key, as SqlClient wants it.
		/// </summary>
		public static string GetConnectionString(string server, string user, string password, string database,
			NxSqlAuthMode authMode, NxConnectStringOptions options)
		{
			return BuildConnectionString("SQLOLEDB", NvlServerName(server), database, user, password, authMode, options);
		}

		/// <summary>
		/// Provider (unless NoProvider), data source, catalog (when given or WithCatalog) and security keys.
		/// </summary>
		internal static string BuildConnectionString(string provider, string dataSource, string catalog,
			string user, string password, NxSqlAuthMode authMode, NxConnectStringOptions options)
		{
			string s = (options & NxConnectStringOptions.NoProvider) != 0 ? "" : "Provider=" + provider + ";";
			s += "Data Source=" + CxUtils.Nvl(dataSource) + ";";
			if (CxUtils.NotEmpty(catalog) || (options & NxConnectStringOptions.WithCatalog) != 0)
			{
				s += "Initial Catalog=" + CxUtils.Nvl(catalog) + ";";
			}
			if (authMode == NxSqlAuthMode.Windows)
			{
				return s + "Integrated Security=SSPI;";
			}
			return s + "User ID=" + CxUtils.Nvl(user) + ";Password=" + CxUtils.Nvl(password) + ";Persist Security Info=True;";
		}

		private static object ExecuteScalar(SqlConnection connection, string sql, params string[] nameValuePairs)
		{
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
				{
					command.Parameters.AddWithValue(nameValuePairs[i], nameValuePairs[i + 1]);
				}
				return command.ExecuteScalar();
			}
		}

		public static bool IsDatabaseExist(SqlConnection connection, string database)
		{
			return (int)ExecuteScalar(connection, "SELECT COUNT(*) FROM master..sysdatabases WHERE name = @name", "@name", database) > 0;
		}

		/// <summary>
		/// Ends the other sessions connected to the database.
		/// </summary>
		public static void KillSessions(SqlConnection connection, string database)
		{
			DataTable sessions = new DataTable();
			using (SqlCommand command = new SqlCommand("SELECT spid FROM master..sysprocesses WHERE dbid = DB_ID(@name) AND spid <> @@SPID", connection))
			{
				command.Parameters.AddWithValue("@name", database);
				new SqlDataAdapter(command).Fill(sessions);
			}
			foreach (DataRow row in sessions.Rows)
			{
				ExecuteScalar(connection, "KILL " + Convert.ToInt32(row[0]));
			}
		}

		/// <summary>
		/// Backs the database up to a new backup device of the given name.
		/// </summary>
		public static void BackupDb(SqlConnection connection, string database, string deviceName)
		{
			ExecuteScalar(connection, "EXEC sp_addumpdevice 'disk', @device, @file", "@device", deviceName, "@file", deviceName + ".bak");
			ExecuteScalar(connection, "BACKUP DATABASE @name TO @device WITH INIT", "@name", database, "@device", deviceName);
		}

		public static void RestoreDb(SqlConnection connection, string database, string deviceName)
		{
			ExecuteScalar(connection, "RESTORE DATABASE @name FROM @device WITH REPLACE", "@name", database, "@device", deviceName);
		}

		/// <summary>
		/// Drops the backup device and deletes its file.
		/// </summary>
		public static void DropBackupDevice(SqlConnection connection, string deviceName)
		{
			ExecuteScalar(connection, "EXEC sp_dropdevice @device, 'delfile'", "@device", deviceName);
		}
	}
}
