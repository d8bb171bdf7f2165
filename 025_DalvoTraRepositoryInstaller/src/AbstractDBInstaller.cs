/*
 * Base installer that keeps server, user, password, database, authentication mode and version
 * settings plus two cached connections, one for the target database and one for the server. Its
 * virtual operations do nothing and return empty strings, null, false or 0 until a derived
 * installer overrides them. The connection properties always go through the virtual getters, and
 * Dispose releases and clears both cached connections. The file also defines the message exception
 * types.
 */
using System;
using System.Data.SqlClient;

using DalvoTra.Utils;


namespace DalvoTra.RepositoryInstaller
{
    class CxAbstractDBInstaller:IDisposable
    {
        /// <summary>
        /// Cached connection to the target database, filled by a derived getter; set back to null
        /// when disposed.
        /// </summary>
        protected System.Data.Common.DbConnection m_TargetSqlConnection;
        /// <summary>
        /// Cached server-level connection, handled the same way as the target connection.
        /// </summary>
        protected System.Data.Common.DbConnection m_ServerSqlConnection;
        protected string m_ServerName;
        protected string m_UserName;
        protected string m_Password;
        protected string m_Database;
        protected NxSqlAuthMode m_AuthMode;
        protected string m_Version;


		/// <summary>
		/// Leaves every setting null and the authentication mode at its default value.
		/// </summary>
		public CxAbstractDBInstaller()
		{
		}
		public CxAbstractDBInstaller(string ServerName, string UserName, string Password, string DataBase, NxSqlAuthMode AuthMode, string Version)
		{
            m_ServerName = ServerName;
            m_UserName = UserName;
            m_Password = Password;
            m_Database = DataBase;
            m_AuthMode = AuthMode;
            m_Version = Version;
		}
        /// <summary>
        /// Disposes the target connection first, then the server one; calling it twice is harmless
        /// because each field is nulled.
        /// </summary>
        public void Dispose()
        {
            DisposeTargetConnection();
            DisposeServerConnection();
        }
        public void DisposeTargetConnection()
        {
            if (m_TargetSqlConnection != null)
            {
                m_TargetSqlConnection.Dispose();
                // Clearing the field lets a derived getter that checks for null open a fresh
                // connection on the next access.
                m_TargetSqlConnection = null;
            }
        }
        public void DisposeServerConnection()
        {
            if (m_ServerSqlConnection != null)
            {
                m_ServerSqlConnection.Dispose();
                m_ServerSqlConnection = null;
            }
        }
        public virtual void BackupDB(string UniqueName)
        {
        }
        public virtual void RestoreDB(string UniqueName)
        {
        }
        public virtual void DropBackupDevice(string UniqueName)
        {
        }
        /// <summary>
        /// The base returns an empty string; derived installers supply the real statement text.
        /// </summary>
        public virtual string CreateDbStr(string dbName)
        {
            return "";
        }
        public virtual string DropDbStr(string dbName)
        {
            return "";
        }
        public virtual string GetTableCountStr(string dbName)
        {
            return "";
        }
        public virtual void KillSessions(string dbName)
        {
        }

        /// <summary>
        /// The base opens nothing and returns null, so every connection property is null unless
        /// overridden.
        /// </summary>
        public virtual System.Data.Common.DbConnection CreateSqlConnection(string dbName)
        {
            return null;
        }
        public virtual System.Data.Common.DbConnection GetTargetSqlConnection()
        {
            return null;
        }
        public virtual System.Data.Common.DbConnection GetServerSqlConnection()
        {
            return null;
        }
        public virtual string GetTargetOleDbConnectionString()
        {
            return "";
        }
        public virtual bool GetIsTargetDatabaseExist()
        {
            return false;
        }
        public virtual bool GetIsDatabaseExist(string dbName)
        {
            return false;
        }
        
        /// <summary>
        /// The base runs nothing and reports 0 executed commands.
        /// </summary>
        public virtual int ExecuteCommand(System.Data.Common.DbConnection connection, string commandText, bool UseTransaction)
        {
            return 0;
        }
        /// <summary>
        /// In the Oracle override this is the exact separator that its ExecuteCommand splits
        /// scripts on.
        /// </summary>
        public virtual string GetGoReplaceText()
        {
            return "";
        }

        /// <summary>
        /// Reads through the virtual getter every time, so any caching depends on the override.
        /// </summary>
        public System.Data.Common.DbConnection TargetSqlConnection
        {
            get
            {
                return GetTargetSqlConnection();
            }
        }
        public System.Data.Common.DbConnection ServerSqlConnection
        {
            get
            {
                return GetServerSqlConnection();
            }
        }
        public string Server
        {
            get
            {
                return m_ServerName;
            }
        }
        public string User
        {
            get
            {
                return m_UserName;
            }
        }
        public string Password
        {
            get
            {
                return m_Password;
            }
        }
        public string Database
        {
            get
            {
                return m_Database;
            }
        }
        public NxSqlAuthMode AuthMode
        {
			get
			{
				return m_AuthMode;
			}
		}
        public string Version
        {
            get
            {
                return m_Version;
            }
        }
    }

	/// <summary>
	/// Exception carrying a message and, optionally, an inner exception; catching it also catches
	/// ExWarningMessageException.
	/// </summary>
	public class ExMessageException:ExException
	{
		public ExMessageException(String message)
			: base(message)
		{
		}
		public ExMessageException(String message, Exception e)
			: base(message , e)
		{
		}
	}
	public class ExWarningMessageException:ExMessageException
	{
		public ExWarningMessageException(String message)
			: base(message)
		{
		}
		public ExWarningMessageException(String message, Exception e)
			: base(message, e)
		{
		}
	}
}
