/*
 * Holds the state shared by writers that send records into one named storage: the affected
 * columns, the record being written, counts of processed and committed rows, and a command
 * timeout. Subclasses supply Process, Commit, RollBack, WaitCommit and Close, and FinalCommit only
 * delegates to Commit unless a subclass overrides it.
 */
using DalvoTra.Utils;

namespace DalvoTra.Data {
    public abstract class CxAbstractStorageModifier : IxStorageModifier {
        protected CxColumn[] m_AffectedColumns;
        protected object[] m_CurrentRecord;
        protected CxAbstractConnection m_Connection;
        protected string m_StorageName;
        /// <summary>
        /// Subclasses raise ProcessedRows for each written row and copy it into CommitedRows on
        /// commit, so the difference between the two is the rows still pending.
        /// </summary>
        protected int m_ProcessedRows;
        protected int m_CommitedRows;
        protected int m_Timeout;

        public string StorageName {
            get { return m_StorageName; }
        }

        public CxColumn[] AffectedColumns {
            get { return m_AffectedColumns; }
        }

        public object[] CurrentRecord {
            get { return m_CurrentRecord; }
        }

        public int ProcessedRows {
            get { return m_ProcessedRows; }
        }

        public int CommitedRows  {
            get { return m_CommitedRows; }
        }

        public int Timeout {
            get { return m_Timeout; }
            set { m_Timeout = value; }
        }

        public CxAbstractConnection Connection {
            get { return m_Connection; }
        }

        public abstract void Close();

        public abstract void Process();
        public virtual void FinalCommit(CxWriterProgress progress) {
            Commit(progress);
        }

        public abstract void Commit(CxWriterProgress progress);

        public abstract void WaitCommit();
        public abstract void WaitCommit(int timeOut);

        public abstract void RollBack();


        public CxAbstractStorageModifier(CxAbstractConnection connection, string storageName) {
            m_Connection = connection;
            m_StorageName = storageName;
            // Default timeout is 3000; the net subclass passes Timeout to CommandTimeout when it
            // prepares a command, so a change must come before that.
            m_Timeout = 3000; 
        }
    }
}
