/*
 * Writes records through an ADO.NET command inside a transaction kept on the connection.
 * PrepareCommand must run first: it commits any open transaction, opens a new one, and builds and
 * prepares the command. Each Process call binds CurrentRecord to the command parameters and
 * executes it. Commit commits, records the committed row count and starts a fresh transaction for
 * further rows, while FinalCommit and Close commit without starting another.
 */
using System.Data;
using DalvoTra.Utils;


namespace DalvoTra.Data.NetProvider {
    public abstract class CxAbstractNetStorageModifier : CxAbstractStorageModifier {
        IDbCommand m_Command;
        CxAbstractNetConnection m_NetConnection;

        public IDbCommand Command {
            get { return m_Command; }
            set { m_Command = value; }
        }

        /// <summary>
        /// Reads and writes the connection's own transaction, so it is shared with anything else
        /// using the same connection object.
        /// </summary>
        public IDbTransaction Transaction {
            get { return m_NetConnection.Transaction; }
            set { m_NetConnection.Transaction = value; }
        }

        public CxAbstractNetConnection NetConnection{
            get { return m_NetConnection; }
            set { m_NetConnection = value; }
        }



        public CxAbstractNetStorageModifier(CxAbstractNetConnection connection, string storageName)
            : base(connection, storageName) {
            m_Command = null;
            m_NetConnection = connection;
        }

        /// <summary>
        /// Commits whatever is still open on the connection and on the command, then clears both
        /// even if a commit throws.
        /// </summary>
        public override void Close() {
                try {
                    if (Transaction != null && Transaction.Connection != null)
                        Transaction.Commit();
                    if (m_Command != null && m_Command.Transaction != null && m_Command.Transaction.Connection != null)
                        m_Command.Transaction.Commit();
                } finally {
                    Transaction = null;
                    m_Command = null;
                }
            
        }
        protected virtual void SetParameterValues() {
            // On the first call there are no parameters yet, so one input parameter is created per
            // record value, named "@0", "@1" and so on, with type and value converted by the
            // server; later calls only refresh values by position, which relies on the record
            // keeping the same column count and order.
            if (Command.Parameters.Count == 0) {
                Command.Parameters.Clear();
                for (int i = 0; i < CurrentRecord.Length; i++) {
                    CxColumn col = m_AffectedColumns[i];
                    IDbDataParameter param = Command.CreateParameter();
                    param.DbType = Connection.Server.ToDbType(col);
                    param.Direction = ParameterDirection.Input;
                    param.ParameterName = "@" + i.ToString();
                    param.Value = Connection.Server.ToCSharpType(CurrentRecord[i], col);
                    Command.Parameters.Add(param);
                }
            } else {
                int u = 0;
                foreach (IDbDataParameter i in Command.Parameters) {
                    i.Value =
                     Connection.Server.ToCSharpType(CurrentRecord[u], m_AffectedColumns[u]);
                    u++;
                }
            }
        }
        /// <summary>
        /// Builds a parameter dump for the error: a null value adds "NULL;" with no line break, any
        /// other value adds its text in single quotes and a line break, so [5, null] gives
        /// "\r\n'5';\r\nNULL;". The method ends in a throw, so callers never continue past it.
        /// </summary>
        protected void HandleStatementError(System.Exception error) {
            string parameters = "";
            for (int i = 0; i < this.CurrentRecord.Length; i++) {
                if (CurrentRecord[i] == null)
                    parameters = parameters + "NULL;";
                else
                    parameters = parameters + "\'" + this.CurrentRecord[i].ToString() + "\';\r\n";
            }
            parameters = "\r\n" + parameters;
            throw Connection.Messager.BuildErrorMessage("WRITER_009",
                                                            "SQL",
                                                            m_Command.CommandText,
                                                            "PARAMETERS",
                                                            parameters,
                                                            "ERROR_TEXT",
                                                            error.Message);
        }
        public override void Process() {
            SetParameterValues();
            try {
                m_Command.ExecuteNonQuery();
            } catch (System.Exception exp) {
                // When the exception has an empty message, the inner exception is reported
                // instead.
                if (exp.Message == "" && exp.InnerException != null)
                    HandleStatementError(exp.InnerException);
                else
                    HandleStatementError(exp);
            }
            // Reached only when the statement succeeded, since the error handler throws.
            m_ProcessedRows = m_ProcessedRows + 1;
        }
        /// <summary>
        /// Needs Command already set by PrepareCommand, because the new transaction is attached to
        /// it at the end. The finally clears the old transaction even when its commit fails.
        /// </summary>
        public override void Commit(CxWriterProgress progress) {
            try {
                if (Transaction != null && Transaction.Connection != null)
                    Transaction.Commit();
            } finally {
                Transaction = null;
            }
            m_CommitedRows = m_ProcessedRows;
            if (progress != null)
                progress.CommitedRows = m_CommitedRows;
            Transaction = NetConnection.CreateTransaction();
            Command.Transaction = Transaction;
        }
        /// <summary>
        /// Same as Commit but leaves no transaction open, for the last batch.
        /// </summary>
        public override void FinalCommit(CxWriterProgress progress) {
            try {
                if (Transaction != null && Transaction.Connection != null)
                    Transaction.Commit();
            } finally {
                Transaction = null;
            }
            m_CommitedRows = m_ProcessedRows;
            if (progress != null)
                progress.CommitedRows = m_CommitedRows;
        }
        /// <summary>
        /// Commit runs synchronously here, so there is nothing to wait for.
        /// </summary>
        public override void  WaitCommit() {
        }
        public override void  WaitCommit(int timeOut) {
        }

        /// <summary>
        /// Rolls back the command's transaction when it has one, and falls back to the connection's
        /// otherwise.
        /// </summary>
        public override void RollBack() {
            IDbTransaction tr = m_Command.Transaction;
            if (tr != null)
                tr.Rollback();
            else if (Transaction != null)
                Transaction.Rollback();
        }
        /// <summary>
        /// The previous transaction is committed before the new one is created, so rows written
        /// under an earlier command are made permanent before a new statement is prepared.
        /// </summary>
        protected virtual void PrepareCommand(string statement) {
            if (Transaction != null && Transaction.Connection != null)
                Transaction.Commit();
            IDbTransaction transaction = NetConnection.CreateTransaction();
            Command = NetConnection.GetConnection().CreateCommand();
            Command.CommandText = statement;
            Command.CommandTimeout = Timeout;
            Transaction = transaction;
            Command.Transaction = Transaction;
            Command.Prepare();
        }
    }
}
