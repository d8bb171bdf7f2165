using System;
using System.Collections;

using DalvoTra.Data;

namespace DalvoTra.Data.NetProvider {
	/// <summary>
	/// Abstract implementation of a storage updater
	/// </summary>
	public abstract class CxAbstractNetStorageUpdater : CxAbstractNetStorageModifier
	{
        #region Protected members
        protected abstract String BuildStatement(String storageName, ICollection modifiedColumns, ICollection pkColumns);
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CxAbstractNetStorageUpdater class.
        /// </summary>
        public CxAbstractNetStorageUpdater(CxAbstractNetConnection connection, String storageName, ICollection modifiedColumns, ICollection pkColumns):base(connection, storageName)
        {
            // Modified columns come first and key columns after them, so the values of a record
            // follow the order of the SET list and then the WHERE list.
            m_AffectedColumns = new CxColumn[modifiedColumns.Count + pkColumns.Count];
            modifiedColumns.CopyTo(m_AffectedColumns, 0);
            pkColumns.CopyTo(m_AffectedColumns, modifiedColumns.Count);
            m_CurrentRecord = new Object[m_AffectedColumns.Length];

            String statement = BuildStatement(storageName, modifiedColumns, pkColumns);

            PrepareCommand(statement);
        }
        #endregion
    }
}
