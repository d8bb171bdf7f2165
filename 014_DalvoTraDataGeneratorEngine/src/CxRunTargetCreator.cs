/*
 * Prepares the target storage of a run. CreateStorage uses the force flag, the run's create and
 * drop settings and whether the storage exists to decide whether to drop it and whether to create
 * it. It takes the field definitions from the target, logical or source fields depending on the
 * operation, and notifies the client that the run's physical table changed. CreateConstraints then
 * adds the primary-key, unique and foreign-key constraints collected by Constraints, logging each
 * ExResourceMsg failure and going on. CloseConnections closes the connections that CreateStorage
 * opened.
 */
using System;
using System.Collections;

using DalvoTra.Data;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Engine.RemotingSupport;

namespace DalvoTra.DataGenerator.Engine
{
    public class CxRunTargetCreator
    {
        private CxRALRun m_Run;
        private bool m_Force;        
        private IxMessager m_Messager;

        private DalvoTra.Data.CxAbstractConnection m_TargetConnection;
        private DalvoTra.Data.CxAbstractConnection m_SourceConnection;

        public bool Force { get { return m_Force; } }

        public CxRALRun Run { get { return m_Run; } }

        private IxMessager Messager { get { return m_Messager; } }

        /// <summary>
        /// For operations other than Unload, constraints come from the target record set, or there
        /// are none if it is absent. For Unload they come from the source when the target is
        /// dropped or undefined, otherwise from the target. Field-level constraints are listed
        /// before record-set ones, and other constraint kinds are skipped.
        /// </summary>
        public ICollection Constraints
        {
            get
            {
                ArrayList retStr = new ArrayList();                
                CxAbstractNativeRecordSet tbl;

                if (Run.Operation != NxRALRunOperation.Unload)
                {
                    if (Run.TargetRecordSet != null)
                        tbl = Run.TargetRecordSet;
                    else
                        tbl = null;
                }
                else
                {
                    if (Run.DropTargetIfExists || (Run.TargetRecordSet == null))
                        tbl = Run.SourceRecordSet;
                    else
                        tbl = Run.TargetRecordSet;
                }
                    
                if (tbl == null)
                    return new ArrayList();

                foreach (CxAbstractNativeField nField in tbl.Fields)
                    foreach (CxAbstractConstraint cons in nField.Constraints)
                        if ((cons.ConstraintType == NxConstraintType.ForeignKey) ||
                            (cons.ConstraintType == NxConstraintType.PrimaryKey) ||
                            (cons.ConstraintType == NxConstraintType.Unique) )
                            retStr.Add(cons);

                foreach (CxAbstractConstraint cons in tbl.Constraints)
                    if ((cons.ConstraintType == NxConstraintType.ForeignKey) ||
                        (cons.ConstraintType == NxConstraintType.PrimaryKey) ||
                        (cons.ConstraintType == NxConstraintType.Unique) )
                        retStr.Add(cons);

                return retStr;
            }
        }

        public CxRunTargetCreator(CxRALRun run, bool force)
        {
            m_Run = run;
            m_Force = force;
            m_Messager = new CxMessager();
        }

        public bool CreateStorage()
        {
            // With no force and neither create nor drop set, nothing is touched and no connection
            // is opened.
            if (!(Force || Run.CreateTargetIfNotExists || Run.DropTargetIfExists))
                return false;

            m_TargetConnection = Run.GetTargetWriterConnection(new CxMessager());            
            bool exists = m_TargetConnection.IsStorageExists(Run.TargetStorageName);
            
            if (exists)
            {
                // Dropping also reports ENGINE_060 as a detail message and marks the storage as
                // absent for the decision below.
                if (Force || Run.DropTargetIfExists)
                {
                    m_TargetConnection.DropStorage(Run.TargetStorageName);
                    ExResourceMsg exception = 
                        ExResourceMsg.CreateMessage("ENGINE_060", 
                                                    "RUN_NAME",   Run.Name,
                                                    "TARGET_NAME", Run.TargetStorageName);
                    CxSession.DetailMessage(exception, false);
                    exists = false;
                }
            }

            // Without force, creation happens only when the storage is absent or was just dropped
            // and CreateTargetIfNotExists is set. For example, DropTargetIfExists alone drops an
            // existing table and returns false without recreating it.
            if ( !Force )                                   // force always creates
            {
                if ( exists || (!Run.CreateTargetIfNotExists) )
                {
                    if ( exists && (Run.TargetRecordSet == null) )
                    {   // storage exists but does not define in a project
                        NotifyClientGUI(Run.ObjectId);
                    }
                    return false;
                }
            }

            ArrayList fieldNames = new ArrayList();
            // fieldNames and servers are filled in step, one server entry per field; logical
            // fields get a null server.
            IList servers = new ArrayList();             // collection of strings (db servers)

            object myData = null;
            // A non-Unload run uses the target's fields and writer data when a target record set
            // exists, otherwise the run's logical fields.
            if (Run.Operation != NxRALRunOperation.Unload)
            {
                if (Run.TargetRecordSet != null)
                {
                    myData = Run.TargetRecordSet.WriterAdditionalData;
                    foreach (CxRALField tField in Run.TargetFields)
                    {
                        fieldNames.Add(tField.GetTargetIxField());
                        servers.Add(m_TargetConnection.Server);
                    }
                }
                else
                {
                    foreach (CxRALField lField in Run.Fields)
                    {
                        fieldNames.Add(lField.GetLogicalIxField());
                        servers.Add(null);
                    }
                }
            }
            else if (Run.DropTargetIfExists || (Run.TargetRecordSet == null))
            {
                if (m_TargetConnection is DalvoTra.Data.File.CxFileConnection)
                    throw ExResourceMsg.CreateMessage("ENGINE_063");
                m_SourceConnection = Run.GetSourceWriterConnection(new CxMessager());
                foreach (CxRALField sField in Run.SourceFields)
                {
                    fieldNames.Add(sField.GetSourceIxField());
                    servers.Add(m_SourceConnection.Server);
                }
            }
            else
            {
                // Unload onto a target that is defined and not dropped keeps the target's own
                // fields and writer data.
                myData = Run.TargetRecordSet.WriterAdditionalData;
                foreach (CxRALField tField in Run.TargetFields)
                {
                    fieldNames.Add(tField.GetTargetIxField());
                    servers.Add(m_TargetConnection.Server);
                }
            }

            // Only this path returns true, after the storage has been created and the client
            // notified.
            m_TargetConnection.CreateStorage(Run.TargetStorageName, fieldNames, servers, myData);
            NotifyClientGUI(Run.ObjectId);
            return true;
        }

        public void CreateConstraints()
        {
            // This is a separate writer connection from the run, not m_TargetConnection, and
            // CloseConnections does not close it.
            DalvoTra.Data.CxAbstractConnection targetConnection = Run.GetTargetWriterConnection(Messager);

            IList myFields = new ArrayList();

            foreach (CxAbstractConstraint cons in Constraints)
            {
                // myFields is reused for every constraint and cleared first. A field constraint
                // contributes its single field; a record-set constraint contributes all of its
                // fields.
                myFields.Clear();
                if (cons is CxAbstractFieldConstraint)
                {
                    CxAbstractFieldConstraint fCons = (CxAbstractFieldConstraint)cons;
                    myFields.Add(fCons.Field);
                }
                else
                {
                    CxAbstractRecordSetConstraint tCons = (CxAbstractRecordSetConstraint)cons;
                    foreach (object field in tCons.Fields)
                        myFields.Add(field);
                }

                try 
                {
                    if ( cons.ConstraintType == NxConstraintType.PrimaryKey )
                    {
                        targetConnection.CreateStoragePk(Run.TargetStorageName, myFields, null);
                    }
                    else if ( cons.ConstraintType == NxConstraintType.Unique )
                    {
                        targetConnection.CreateUnique(Run.TargetStorageName, myFields, null);
                    }
                    else
                        if ( cons.ConstraintType == NxConstraintType.ForeignKey )
                        {
                            CxForeignKeyConstraint fCons = (CxForeignKeyConstraint)cons;
                            CxAbstractNativeRecordSet tbl = (CxAbstractNativeRecordSet) fCons.ReferencedTable;
                            IList refFields               = fCons.ReferencedFields;
                            
                            string encoded = tbl.EncodedName;
                            CxAbstractNativeConnection tblConn = ((CxAbstractNativeConnection)tbl.Connection);
                            // The referenced table's name is its physical name unless the
                            // connection returns a non-empty search template for its encoded name.
                            // In that case the template's last entry is used; for example, a
                            // two-entry template gives the second entry. The run then turns the
                            // name into a full target name.
                            string[] templ = tblConn.GetSearchTemplate(encoded);
                            string storNam = tbl.PhysicalName;
                            if ( ( templ != null ) && ( templ.Length > 0 ) )
                                storNam    = templ[templ.Length - 1];
                            storNam        = Run.GetFullTargetName(storNam); 

                            targetConnection.CreateStorageFk(Run.TargetStorageName, storNam, myFields, refFields, null, null);
                        }
                }
                catch (ExResourceMsg e)
                {
                    CxSession.DetailMessage(e, false);
                }
            }
        }

        public void CloseConnections()
        {
            // Either connection may be null when CreateStorage returned early or took a branch
            // that opens none, and each is closed only if open.
            if (m_TargetConnection != null && m_TargetConnection.IsOpened)
                m_TargetConnection.Close();

            if (m_SourceConnection != null && m_SourceConnection.IsOpened)
                m_SourceConnection.Close();
        }

        private void NotifyClientGUI(string runId)
        {
            // Finds the session's remoting object by the current session id and has its notifier
            // report that the run's physical table changed.
            Guid sessionId       = CxSession.Context.Session.SessionId;
            CxSessionBOA sBoa    = CxSessionBOA.GetSessionBOA(sessionId);
            CxNotifier se = sBoa.Notifier;
            
            se.NotifyRunPhysicalTableChange(runId);
        }
    }
}
