/*
 * Oracle installer that opens connections from the Database, User and Password settings. Failures
 * are wrapped in ExConnectException together with the connection string. Target and server
 * connections are opened separately and cached. Database-existence checks always report true.
 * ExecuteCommand splits a script on the separator returned by GetGoReplaceText and runs each
 * piece, optionally inside one transaction that is committed at the end.
 */
using System;
using System.Data.SqlClient;
using DalvoTra.Utils;

using System.Data.OracleClient;
using System.Data.Common;

namespace DalvoTra.RepositoryInstaller
{
    class CxOracleInstaller : CxAbstractDBInstaller
    {
        public CxOracleInstaller()
        {
        }
        public CxOracleInstaller(string ServerName, string UserName, string Password, string DataBase, NxSqlAuthMode AuthMode, string Version)
            : base(ServerName, UserName, Password, DataBase, AuthMode, Version)
        {
        }

        public override void KillSessions(string dbName)
        {
        }
        /// <summary>
        /// Database is used as the Data Source, and User and Password are added only when not
        /// empty; e.g. Database "X", User "u" and an empty Password give "Data Source=X;User
        /// ID=u;".
        /// </summary>
        public override DbConnection CreateSqlConnection(string dbName)
        {
            string connectString = "Data Source=" + Database + ";";
            if (CxUtils.NotEmpty(User))
            {
                connectString += "User ID=" + User + ";";
            }
            if (CxUtils.NotEmpty(Password))
            {
                connectString += "Password=" + Password + ";";
            }

            try
            {
                OracleConnection result = new OracleConnection(connectString);
                result.Open();
                return result;
            }
            catch (Exception e)
            {
                // Any failure while constructing or opening the connection is rethrown with the
                // connection string it used.
                throw new ExConnectException(e, connectString);
            }
        }
        public override DbConnection GetTargetSqlConnection()
        {
            if (m_TargetSqlConnection == null)
            {
                m_TargetSqlConnection = CreateSqlConnection(Database);
            }
            return m_TargetSqlConnection;
        }
        public override DbConnection GetServerSqlConnection()
        {
            if (m_ServerSqlConnection == null)
            {
                // Opens a second, separate connection to the same Database rather than reusing the
                // target one.
                m_ServerSqlConnection = CreateSqlConnection(Database);
            }
            return m_ServerSqlConnection;
        }
        public override string GetTargetOleDbConnectionString()
        {
            // Appends "Service=" followed by the Version setting to the user-mode connection
            // string.
            return CxOleDbUtils.GetConnectionString(Database, User, Password, null, NxDataProvider.DotNet, NxSqlAuthMode.UserMode, NxConnectStringOptions.Group_None) + "Service=" + Version + ";";
        }
        public override bool GetIsTargetDatabaseExist()
        {
            return true;
        }
        public override bool GetIsDatabaseExist(string dbName)
        {
            return true;
        }
        public override int ExecuteCommand(DbConnection connection, string commandText, bool UseTransaction)
        {
            int result = 0;

            // Empty pieces between separators are dropped.
            string[] commands = commandText.Split(new string[] { ";/ /*SplitSeparator*/" }, StringSplitOptions.RemoveEmptyEntries);
            OracleTransaction transaction = null;

            if (UseTransaction)
            {
                transaction = ((OracleConnection)connection).BeginTransaction();
            }
            try
            {
                foreach (string cmdText in commands)
                {

                    // Removes tabs and carriage returns but keeps newlines inside the statement.
                    string cmdText1 = cmdText.Replace("\t", "").Replace("\r", "");
                    // Pieces of five or fewer characters, newlines excluded, are skipped; e.g.
                    // "END" is not run, while "COMMIT" is.
                    if (cmdText1.Replace("\n", "").Length > 5)
                    {
                        using (OracleCommand cmd = new OracleCommand(cmdText1, (OracleConnection)connection, transaction))
                        {
                            try
                            {
                                cmd.ExecuteNonQuery();
                                // Counts only statements that executed successfully.
                                result++;
                            }
                            catch
                            {
                                // On the first failure the whole transaction is rolled back and
                                // the error propagates, so later pieces never run.
                                if (transaction != null)
                                {
                                    transaction.Rollback();
                                }
                                throw;
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally block commits only while transaction.Connection is still set, then
                // always disposes the transaction.
                if (transaction != null)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Commit();
                    }
                    transaction.Dispose();
                    transaction = null;
                }
            }
            return result;
        }
        public override string GetGoReplaceText()
        {
            return ";/ /*SplitSeparator*/";
        }
    }
}
