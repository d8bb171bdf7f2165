/*
 * Provides the SQL Server version of the database installer. It builds T-SQL text for creating and
 * dropping a database and for counting its tables. It passes backup, restore, backup-device
 * removal, session killing and existence checks to CxSqlUtils over the server connection. It opens
 * connections on demand, keeping one connection to the target database and one to master for
 * reuse. ExecuteCommand runs a statement, wrapping it in a transaction only when asked.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;

using DalvoTra.Utils;

namespace DalvoTra.RepositoryInstaller
{
  internal class CxMSSQLInstaller:
		CxAbstractDBInstaller
	{
	#region Constructors and destructors
		public CxMSSQLInstaller():
			base()
		{
		}

		public CxMSSQLInstaller(string ServerName, string UserName, string Password,
			string DataBase, NxSqlAuthMode AuthMode, string Version):
			base(ServerName, UserName, Password, DataBase, AuthMode, Version)
		{
		}
	#endregion Constructors and destructors

		// Backup installation
		public override void BackupDB(string UniqueName)
		{
			CxSqlUtils.BackupDb((SqlConnection)ServerSqlConnection, m_Database, UniqueName);
		}

		// Restore installation from backup
		public override void RestoreDB(string UniqueName)
		{
			CxSqlUtils.RestoreDb((SqlConnection)ServerSqlConnection, m_Database, UniqueName);
		}

		// Destroy backup device
		public override void DropBackupDevice(string UniqueName)
		{
			CxSqlUtils.DropBackupDevice((SqlConnection)ServerSqlConnection, UniqueName);
		}

		// Escapes a value for use inside a SQL string literal
		private static string QuoteLiteral(string value)
		{
			// A null value becomes an empty string, and each single quote is doubled so it stays
			// inside the literal, e.g. O'Brien becomes O''Brien.
			return value == null ? "" : value.Replace("'", "''");
		}

		// Quotes a value as a SQL identifier
		private static string QuoteIdentifier(string value)
		{
			// Each closing bracket is doubled so it cannot end the identifier early, e.g. a]b
			// becomes [a]]b].
			return "[" + (value == null ? "" : value.Replace("]", "]]")) + "]";
		}

		// Create database SQL command
    public override string CreateDbStr(string dbName)
    {
      // The name appears twice: quoted as a literal for the sysdatabases lookup and as a bracketed
      // identifier for CREATE. For example, Repo gives "... WHERE name = 'Repo') CREATE DATABASE
      // [Repo]".
      return "IF NOT EXISTS (SELECT * FROM sysdatabases "
        + "WHERE name = '" + QuoteLiteral(dbName) + "') CREATE DATABASE " + QuoteIdentifier(dbName);
    }

		// Drop database SQL command
    public override string DropDbStr(string dbName)
    {
      return "IF EXISTS (SELECT * FROM sysdatabases "
        + "WHERE name = '" + QuoteLiteral(dbName) + "') DROP DATABASE " + QuoteIdentifier(dbName);
    }

		// Tables count SQL command
    public override string GetTableCountStr(string dbName)
    {
      // The three-part name with an empty schema reads sysobjects inside the named database, and
      // type 'U' counts only user tables.
      return "SELECT COUNT(*) FROM " + QuoteIdentifier(dbName) + "..sysobjects WHERE type = 'U'";
    }

		// Kill sessions on DB
    public override void KillSessions(string dbName)
    {
      CxSqlUtils.KillSessions((SqlConnection)ServerSqlConnection, dbName);
    }

		// Execute a SQL command
		public override int ExecuteCommand(DbConnection connection, string commandText, bool UseTransaction)
		{
			int RowsNum = 0;
			SqlTransaction transaction = null;

			// With no transaction requested, the null transaction passed to SqlCommand runs the
			// statement on its own.
			if (UseTransaction)
			{
				transaction = ((SqlConnection)connection).BeginTransaction();
			}

			try
			{
				using (SqlCommand command = new SqlCommand(commandText, (SqlConnection)connection, transaction))
				{
					try
					{
						// The commit runs only after ExecuteNonQuery succeeds. Any exception rolls
						// back and then rethrows the original error.
						RowsNum = command.ExecuteNonQuery();
						if (transaction != null)
							transaction.Commit();
					}
					catch
					{
						if (transaction != null)
							transaction.Rollback();
						throw;
					}

				}
			}
			finally
			{
				// Disposing in finally releases the transaction even when Rollback itself throws.
				if (transaction != null)
					transaction.Dispose();
			}

            return RowsNum;
		}

		// Create connection
    public override DbConnection CreateSqlConnection(string dbName)
		{
      string connectionString = CxSqlUtils.GetConnectionString(
				Server, User, Password, dbName, AuthMode, NxConnectStringOptions.NoProvider);
			try
			{
				SqlConnection sqlConnection = new SqlConnection(connectionString);
				// The connection is opened before it is returned, so callers get a ready
				// connection. Any failure is wrapped together with the connection string.
				sqlConnection.Open();
				return sqlConnection;
			}
			catch(Exception e)
			{
				throw new ExConnectException(e, connectionString);
			}
		}

		// Get installation connection
		public override DbConnection GetTargetSqlConnection()
		{
			// The connection is created on first use and cached, so later calls return the same
			// instance.
			if (m_TargetSqlConnection == null)
			{
				m_TargetSqlConnection = CreateSqlConnection(Database);
			}
			return m_TargetSqlConnection;
		}

		// Get server connection
		public override DbConnection GetServerSqlConnection()
		{
			if (m_ServerSqlConnection == null)
			{
				// Server-level work runs against master, because the target database may not exist
				// yet.
				m_ServerSqlConnection = CreateSqlConnection("master");
			}
			return m_ServerSqlConnection;
		}

		// Get installation OLEDB connection string
		public override string GetTargetOleDbConnectionString()
		{
      // Version is appended as a Service entry.
      return CxSqlUtils.GetConnectionString(
				Server, User, Password, Database, AuthMode)
				+ "Service=" + Version + ";";
		}

		// Check DB Exist
		public override bool GetIsTargetDatabaseExist()
		{
      return CxSqlUtils.IsDatabaseExist((SqlConnection)ServerSqlConnection, Database);
		}

		// Check DB Exist
		public override bool GetIsDatabaseExist(string dbName)
		{
      return CxSqlUtils.IsDatabaseExist((SqlConnection)ServerSqlConnection, dbName);
		}
	}
}
