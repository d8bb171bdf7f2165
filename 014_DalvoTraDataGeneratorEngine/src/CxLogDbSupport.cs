/*
 * Database support for the log. Before the first load, insert or update on an instance, it makes
 * sure the __SESSION, __STEP and __DETAILS tables exist, then defers to the base class.
 * CreateLogStructure opens a connection from the connection string and creates only the missing
 * tables, with their columns and keys. Step rows reference a session by SESSIONID and detail rows
 * reference a step by STEPID, so tables are created parent first. An OLE DB failure turns logging
 * off and is rethrown as ExLogError; any other exception is rethrown as it is.
 */
using System;
using System.Data.OleDb;
using System.Collections;

using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxLogDbSupport : CxDbSupport
	{
		public const string SESSION_STORAGE  = "__SESSION";
		public const string STEP_STORAGE     = "__STEP";
		public const string DETAILS_STORAGE  = "__DETAILS";

		bool m_LogStructureExists;

		protected override void AnalizeException ()
		{
			Exception exception = m_Exception;
			// The stored exception is cleared before anything is thrown, so the same failure is
			// not analysed again.
			m_Exception = null;
			if ( ! ( exception is OleDbException ) )
			{
				// Anything other than an OleDbException is passed on and leaves logging switched
				// on.
				throw exception;
			}
			// A database error switches logging off through m_IsOn and is reported as ExLogError
			// carrying the original message.
			m_IsOn = false;
			throw new ExLogError(exception.Message);
		}

        protected override ArrayList InternalLoad(Type type,string filterCondition,string orderCondition)
		{
			// The structure check runs once per instance. After a successful CreateLogStructure
			// the flag skips it; if creation throws, the flag stays false and the next call tries
			// again.
			if ( ! m_LogStructureExists )
			{
				CreateLogStructure();
				m_LogStructureExists = true;
			}
            return base.InternalLoad(type, filterCondition, orderCondition);
		}

		protected override void InternalUpdate (object obj)
		{
			// Same one-time check as in InternalLoad, so whichever of load, update or insert comes
			// first creates the tables.
			if ( ! m_LogStructureExists )
			{
				CreateLogStructure();
				m_LogStructureExists = true;
			}
			base.InternalUpdate(obj);
		}

		protected override void InternalInsert (object obj)
		{
			if ( ! m_LogStructureExists )
			{
				CreateLogStructure();
				m_LogStructureExists = true;
			}
			base.InternalInsert (obj);
		}

		public void CreateLogStructure ()
		{
			CxDbConnectionDescription dbConnDesc  = new CxDbConnectionDescription(ConnectionString);
			string service;
			// When the connection string names no service, the service is derived from the OLE DB
			// connection string itself.
			if ( CxUtils.IsEmpty(dbConnDesc.Service) )
				service = CxConnectionImplDesc.OleDbConnectionStringToService(ConnectionString);
			else
				service = dbConnDesc.Service;
			DalvoTra.Data.CxAbstractConnection conn = CxConnectionImplDesc.CreateByTechnology(new CxSimpleMessager(), service, dbConnDesc.Technology, ConnectionString);
			try
			{
				// A table is created only when absent, so existing log tables and their rows are
				// kept, and their columns are not compared with the definitions below.
				if ( ! conn.IsStorageExists (SESSION_STORAGE) )
				{
					conn.CreateStorage (SESSION_STORAGE, GetSessionStorageColumns(), null);
					conn.CreateStoragePk (SESSION_STORAGE, GetSessionStoragePKColumns(), null);
				}
                if (!conn.IsStorageExists(STEP_STORAGE))
                {
                    CxColumn[] cols = GetStepStorageColumns();
                    conn.CreateStorage(STEP_STORAGE, cols, null);
                    conn.CreateStoragePk(STEP_STORAGE, GetStepStoragePKColumns(), null);
                    // The foreign key refers to the session table's primary key, which is why
                    // __SESSION is handled before __STEP.
                    conn.CreateStorageFk(STEP_STORAGE, SESSION_STORAGE, GetStepStorageFKColumns(), GetSessionStoragePKColumns(), null, null);
                }
                if (!conn.IsStorageExists(DETAILS_STORAGE))
                {
                    CxColumn[] cols = GetDetailsStorageColumns();
                    conn.CreateStorage(DETAILS_STORAGE, cols, null);
                    // __DETAILS gets no primary key; its STEPID references __STEP, so one step can
                    // have many detail rows.
                    conn.CreateStorageFk(DETAILS_STORAGE, STEP_STORAGE, GetDetailsStorageFKColumns(), GetStepStoragePKColumns(), null, null);
                }
			}
			finally
			{
				// Runs whether creation succeeded or threw, and closes the connection only if it
				// is open.
				if ( conn.IsOpened )
					conn.Close();
			}
		}

		private static CxColumn[] GetSessionStorageColumns ()
		{
			// These column names are the ones CxDGSessionData maps its members to, so renaming one
			// needs the same change in FillDbClassInfo.
			return new CxColumn[] { new CxColumn ("SESSIONID",    NxLogicalDataType.Guid,   0, -1, -1, false, null, null),
									new CxColumn ("STATUS",       NxLogicalDataType.String, 20, -1, -1, false, null, null),
									new CxColumn ("STARTTIME",    NxLogicalDataType.DateTime, 0, -1, -1, false, null, null),
									new CxColumn ("STOPTIME",     NxLogicalDataType.DateTime, 0, -1, -1, true, null, null),
									new CxColumn ("PROJECTID",    NxLogicalDataType.Guid,   0, -1, -1, true, null, null),
									new CxColumn ("SESSIONNAME",  NxLogicalDataType.String, 255, -1, -1, true, null, null),
									new CxColumn ("AFFECTEDROWS", NxLogicalDataType.Int,    0, 10, 0, false, null, null),
									new CxColumn ("TOTALROWS",    NxLogicalDataType.Int,    0, 10, 0, false, null, null),
									new CxColumn ("DEBUGMODE",    NxLogicalDataType.Boolean, 0, 0, 0, false, null, null)
				};
		}

		private static CxColumn[] GetSessionStoragePKColumns ()
		{
			// Repeats the SESSIONID definition from GetSessionStorageColumns; the two must stay
			// alike for the key and the foreign keys that reference it.
			return new CxColumn[] { new CxColumn ("SESSIONID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null) };
		}

        private static CxColumn[] GetStepStorageColumns()
        {
            // STEPID is the key that __DETAILS references and SESSIONID the link to __SESSION.
            // PARENTSTEPID holds a step id, but no foreign key is created for it.
            return new CxColumn[] { new CxColumn("STEPID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null),
                                    new CxColumn("SESSIONID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null),
                                    new CxColumn("STEPNAME", NxLogicalDataType.String, 100, -1, -1, false, null, null),
                                    new CxColumn("STATUS", NxLogicalDataType.String, 20, -1, -1, false, null, null),
                                    new CxColumn("STARTTIME", NxLogicalDataType.DateTime, 0, -1, -1, false, null, null),
                                    new CxColumn("STOPTIME", NxLogicalDataType.DateTime, 0, -1, -1, true, null, null),
                                    new CxColumn("INFO", NxLogicalDataType.String, -1, -1, -1, true, null, null),
                                    new CxColumn("PARENTSTEPID", NxLogicalDataType.Guid, 0, -1, -1, true, null, null),
                                    new CxColumn("OBJECTID", NxLogicalDataType.String, 50, -1, -1, true, null, null),
                                    new CxColumn("AFFECTEDROWS", NxLogicalDataType.Int, 0, 10, 0, true, null, null),
                                    new CxColumn("TOTALROWS", NxLogicalDataType.Int, 0, 10, 0, true, null, null)
            };
        }

        private static CxColumn[] GetStepStoragePKColumns()
        {
            // Used both as the primary key of __STEP and as the referenced columns of the
            // __DETAILS foreign key, so it must match the STEPID column above.
            return new CxColumn[] { new CxColumn("STEPID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null) };
        }
        private static CxColumn[] GetStepStorageFKColumns()
        {
            return new CxColumn[] { new CxColumn("SESSIONID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null) };
        }

        private static CxColumn[] GetDetailsStorageColumns()
        {
            return new CxColumn[] { new CxColumn("STEPID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null),
                                    new CxColumn("TIMESTAMP", NxLogicalDataType.DateTime, 0, -1, -1, false, null, null),
                                    new CxColumn("MESSAGE", NxLogicalDataType.String, -1, -1, -1, false, null, null)
            };
        }
        private static CxColumn[] GetDetailsStorageFKColumns()
        {
            return new CxColumn[] { new CxColumn("STEPID", NxLogicalDataType.Guid, 0, -1, -1, false, null, null) };
        }
	}
}
