/*
 * Read-only view of one named storage on a connection: columns come from the connection's schema
 * and readers from its OpenReader. Without a connection, or for readers without a storage name, it
 * returns null instead of throwing.
 */
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data
{
    public class CxSimpleReadable : IxReadable
    {
        protected CxAbstractConnection m_Connection;
        protected string m_StorageName;

        public CxSimpleReadable(CxAbstractConnection connection, string storageName)
        {
            m_Connection = connection;
            m_StorageName = storageName;
        }

        public IDataReader OpenReader(int timeOut)
        {
            // With no column list, reads every column of the current schema.
            return OpenReader(GetAvailableColumns(), timeOut);
        }

        public IDataReader OpenReader(ICollection columns, int timeOut)
        {
            if (m_Connection != null &&
                CxUtils.NotEmpty(m_StorageName))
            {
                // The null argument is passed as the reader's storage info.
                return m_Connection.OpenReader(m_StorageName, columns, timeOut, null);
            }
            return null;
        }

        public void Close()
        {
            if (m_Connection != null)
            {
                m_Connection.Close();
            }
        }

        protected int GetRowCount()
        {
            // The row count is never computed; -1 is returned as an unknown count.
            return -1;
        }

        protected ICollection GetAvailableColumns()
        {
            if (m_Connection != null)
            {
                return m_Connection.GetSchema(m_StorageName, null);
            }
            return null;
        }

        #region IxReadable Members

        public string Name
        {
            get { return m_StorageName; }
        }

        public int RowCount
        {
            get { return GetRowCount(); }
        }

        /// <summary>
        /// RegisteredColumns and CurrentSchema both query the schema again on each access.
        /// </summary>
        public ICollection RegisteredColumns
        {
            get { return GetAvailableColumns(); }
        }


        public ICollection CurrentSchema
        {
            get { return GetAvailableColumns(); }
        }

        
        #endregion        
    }
}
