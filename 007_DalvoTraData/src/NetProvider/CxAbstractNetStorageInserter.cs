/*
 * Base for inserters that copy their target columns, size a one-row value buffer to match, and
 * prepare one command from the statement their subclass builds.
 */
using System;
using System.Collections;

using DalvoTra.Data;

namespace DalvoTra.Data.NetProvider {
	/// <summary>
	/// Abstract implementation of a storage inserter
	/// </summary>
	public abstract class CxAbstractNetStorageInserter : CxAbstractNetStorageModifier
	{
        #region Protected members
        protected abstract String BuildStatement(String storageName, ICollection columns);
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CxAbstractNetStorageInserter class.
        /// </summary>
        public CxAbstractNetStorageInserter(CxAbstractNetConnection connection, String storageName, ICollection columns):base(connection, storageName)
        {
            m_AffectedColumns = new CxColumn[columns.Count];
            columns.CopyTo(m_AffectedColumns, 0);
            m_CurrentRecord = new Object[columns.Count];
            
            // BuildStatement runs inside this constructor, so a subclass override executes before
            // the subclass's own constructor body has run.
            String statement = BuildStatement(storageName, columns);

            PrepareCommand(statement);
        }
        #endregion
    }
}
