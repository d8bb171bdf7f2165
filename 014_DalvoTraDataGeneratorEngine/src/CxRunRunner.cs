/*
 * Executes one flow object on the current fiber and, for flows, drives its child objects. Run
 * takes the step and session from the fiber context, reports the precomputed row total, subscribes
 * to step messages and calls RunFlowObject. A run object goes to Generate, which runs pre-SQL,
 * then the insert, update or scramble algorithm, then post-SQL. A flow runs its active children
 * either one after another or each in its own CxRunRunner on a separate thread. Concurrent
 * children are tracked in two tables guarded by one lock, and StepEvent wakes the waiting flow
 * through a manual-reset event. CalculateTotalRow fills the row counts that Run later reports.
 */
using System;
using System.Collections;
using System.Threading;

using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Data;
using DalvoTra.Utils;

using DalvoTra.NativeUtils;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// <see cref="CxRunRunner"/> represents logic of the parallel execution
	/// of the <see cref="CxRALFlowObject"/> instance.
	/// </summary>
	internal class CxRunRunner:IxStepSubscriber
	{
		private const string SQL_QUERY_EXEC_EXCEPTION_MESS = "Query {0} in {1}SQl multiple statement generate the exception. Line {2}, position {3}, exception message: {4}";
		#region Fields
		private CxRALFlowObject m_Obj;
		private CxAbstractSessionWorkFlow m_WorkFlow;
		/// <summary>
		/// Maps each run object to the runnable that produces its rows; the same table is handed to
		/// every child runner.
		/// </summary>
		private Hashtable m_RunsRunnables;
		private CxFlowObjectStep m_CurrentStep;
		private CxDGSession m_CurrentSession;
		private CxContext m_Context;
		/// <summary>
		/// Child object id to its CxRunRunner; also the lock object shared with StepEvent.
		/// </summary>
		private Hashtable m_SubSteps;
		/// <summary>
		/// Child step id to object id, so StepEvent reacts only to steps this runner started.
		/// </summary>
		private Hashtable m_StepToObjectId;
		/// <summary>
		/// Signalled when a tracked child step finishes; RunFlowObject resets it after each wake.
		/// </summary>
		private ManualResetEvent m_StepFinishedEvent;
		/// <summary>
		/// True only when RunFlowObject returned without an exception; a finished but unsuccessful
		/// runner means the child failed.
		/// </summary>
		private bool m_IsSuccessfullyFinished;
		/// <summary>
		/// Set in the finally block on success and failure alike, after unsubscribing.
		/// </summary>
		private bool m_IsFinished;
		#endregion

		#region Properties
		public CxFlowObjectStep CurrentStep
		{
			get
			{
				return m_CurrentStep;
			}
		}
		public CxDGSession CurrentSession
		{
			get
			{
				return m_CurrentSession;
			}
		}
		public bool IsSuccessfullyFinished
		{
			get
			{
				return m_IsSuccessfullyFinished;
			}
		}
		public bool IsFinished
		{
			get
			{
				return m_IsFinished;
			}
		}
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="runnables">Runnables of the runs.</param>
		/// <param name="obj"><see cref="CxRALFlowObject"/> instance.</param>
		/// <param name="workFlow"><see cref="CxAbstractSessionWorkFlow"/> instance.</param>
		public CxRunRunner(Hashtable runnables, CxRALFlowObject obj, CxAbstractSessionWorkFlow workFlow)
		{

			m_RunsRunnables = runnables;
			m_Obj = obj;
			m_WorkFlow = workFlow;
			m_CurrentStep = null;
			m_CurrentSession = null;
			m_SubSteps = new Hashtable();
			m_StepToObjectId = new Hashtable();
			m_StepFinishedEvent = new ManualResetEvent(false);
			m_IsSuccessfullyFinished = false;
			m_IsFinished = false;
		}
		/// <summary>
		/// Must run inside a session fiber whose context step is a CxFlowObjectStep and whose
		/// session is a CxDGSession, or the casts throw.
		/// </summary>
		public void Run()
		{
			m_Context = CxAbstractSessionFiber.ContextFiber.Context;
			m_CurrentStep = (CxFlowObjectStep)m_Context.Step;			
			m_CurrentSession	= (CxDGSession)m_Context.Session;

			// TotalRecordCount is expected to have been filled by CalculateTotalRow beforehand.
			m_CurrentStep.TotalRows = m_Obj.TotalRecordCount;
			m_CurrentStep.Notify( m_Context, true );

			// Subscribing before running children lets StepEvent see their finish messages; the
			// finally block always unsubscribes.
			CxSession.SubsribeOnStep( this );
			try 
			{
				RunFlowObject( m_Obj, m_CurrentStep );
				m_IsSuccessfullyFinished = true;
			}
			finally
			{
				CxSession.UnSubsribeOnStep( this );
				m_IsFinished = true;
			}
		}
        /// <summary>
        /// Run runnable and genrate the data.
        /// </summary>
        /// <param name="runnable">Runnable object.</param>
        private void Generate(CxAbstractRunnable runnable)
		{
			CxRALRun ralRun = runnable.Run;   

			IList preSQList = ralRun.PreSQLList; 
			IList postSQList = ralRun.PostSQLList;
           
			IxMessager localMessager  = new CxMessager();
			// Both connections share one local messager; the source connection may be null and is
			// only used by the scramble path.
			DalvoTra.Data.CxAbstractConnection sourceConnection = ralRun.GetSourceWriterConnection(localMessager);
			DalvoTra.Data.CxAbstractConnection targetConnection = ralRun.GetTargetWriterConnection(localMessager);

			try
			{
                // Execute pre sql query list
				if (preSQList.Count>0)
				{
					// A statement returning false is only logged and the loop continues; an
					// exception aborts the run with ENGINE_066 naming the statement's index, line
					// and position. IndexOf returns the first matching position, e.g. 0 for the
					// first statement.
					foreach(CxSQLQuery sqlCmd in preSQList)
					{
						try
						{
							if (!targetConnection.ExecuteNonQuery(sqlCmd.Query))
							{
								int index = preSQList.IndexOf(sqlCmd);
								CxSession.DetailMessage(ExResourceMsg.CreateMessage("ENGINE_035", "SQL_NUM", Convert.ToString(index),"LINE_NUM", Convert.ToString(sqlCmd.Line),"POS_NUM", Convert.ToString(sqlCmd.LinePos),"MESS", "result is false"), false);
							}
						}
						catch(Exception exc)
						{
							int index = preSQList.IndexOf(sqlCmd);
							throw ExResourceMsg.CreateMessage("ENGINE_066", "SQL_NUM", Convert.ToString(index),"LINE_NUM", Convert.ToString(sqlCmd.Line),"POS_NUM", Convert.ToString(sqlCmd.LinePos),"MESS", exc.Message);
						}
					}
				}

                // Execute sql query list
				if (ralRun.Operation == NxRALRunOperation.Insert)
				{
					RunInsertGenerate(runnable, targetConnection, localMessager);
                }
                else if (ralRun.Operation == NxRALRunOperation.Update)
                {
                    RunUpdateGenerate(runnable, targetConnection, localMessager);
                }
                else if (ralRun.Operation == NxRALRunOperation.Scramble)
                {
                    RunScrambleGenerate(runnable, sourceConnection, targetConnection, localMessager);
                }

                // Execute post sql query list
				if (postSQList.Count>0)
				{
					// Post-SQL follows the same rule as pre-SQL: a false result is reported, an
					// exception throws ENGINE_067.
					foreach(CxSQLQuery sqlCmd in postSQList)
					{
						try
						{
							if (!targetConnection.ExecuteNonQuery(sqlCmd.Query))
							{
								int index = postSQList.IndexOf(sqlCmd);
								CxSession.DetailMessage(ExResourceMsg.CreateMessage("ENGINE_037", "SQL_NUM", Convert.ToString(index),"LINE_NUM", Convert.ToString(sqlCmd.Line),"POS_NUM", Convert.ToString(sqlCmd.LinePos),"MESS", "result is false"), false);
							}
						}
						catch(Exception exc)
						{
							int index = postSQList.IndexOf(sqlCmd);
							throw ExResourceMsg.CreateMessage("ENGINE_067", "SQL_NUM", Convert.ToString(index),"LINE_NUM", Convert.ToString(sqlCmd.Line),"POS_NUM", Convert.ToString(sqlCmd.LinePos),"MESS", exc.Message);
						}
					}
				}

				// Reached only when nothing threw; the operation methods also close the target
				// connection in their own finally blocks.
				if (targetConnection.IsOpened)
				{
					targetConnection.Close();
				}
				if (sourceConnection!=null && sourceConnection.IsOpened)
				{
					sourceConnection.Close();
				}

			}
			finally
			{
				// Runnable resources are released on both success and failure.
				runnable.ReleaseResources();
			}
		}

        /// <summary>
        /// Run or wait a flow object.
        /// </summary>
        /// <param name="obj">Flow object.</param>
        /// <param name="currentStep">Step for the current flow object.</param>
		private void RunFlowObject( CxRALFlowObject obj, CxFlowObjectStep currentStep )
		{
			if (obj is CxRALRun) // run
			{
				// Runnables are looked up by the flow object itself, not by its id.
				CxAbstractRunnable runnable = (CxAbstractRunnable)m_RunsRunnables[obj];
				Generate( runnable );
				return;
			}

			CxRALFlow flow = (CxRALFlow)obj;
			// serial runnables
			if ( false == flow.IsConcurrent )
			{
				// Non-concurrent flows block here until every active child has run.
				StartSubFlowsInARow( flow, currentStep );
				return;
			}
			// Each pass starts every child whose forerunners succeeded, then blocks until some
			// child step leaves the Active or Paused state. The loop ends when no active child is
			// still running or can still start.
			while( StartSubFlowsInParallel( flow, currentStep ) )
			{
				// Resetting after each wake makes the next pass block again. Several finishes
				// before the reset collapse into one wake, which the next pass still handles
				// because it rescans every child.
				m_StepFinishedEvent.WaitOne();
				m_StepFinishedEvent.Reset();
			}
		}

        /// <summary>
        /// Start runables in parallel in threads.
        /// </summary>
        /// <param name="flow">Flow object.</param>
        /// <param name="currentStep">Step for the current flow object.</param>
        /// <returns>true - there is some running object.</returns>
        private bool StartSubFlowsInParallel(CxRALFlow flow, CxFlowObjectStep currentStep)
		{
			CxCreateFlowObjectStep step = null;
			CxRunRunner runRunner = null;
			// Becomes true if any child is running, was just started, or waits on a forerunner
			// that is still running.
			bool isWork = false;
			foreach(CxRALFlowObject obj in flow.FlowObjects ) 
			{
				if (false == obj.IsActive )
				{
					continue;
				}

				// A child with a runner was already started in an earlier pass; only a
				// still-running one keeps the loop going.
				runRunner = (CxRunRunner)m_SubSteps[obj.ObjectId];
				if (runRunner != null)
				{
					if ( runRunner.IsFinished )
					{
						continue;
					}
					isWork = true;
					continue;
				}
				// An unstarted active child keeps the loop alive only while a forerunner it waits
				// on is still running; if a forerunner fails, IsSuccessfullyFinished stays false
				// and the child never starts.
				bool isForerunnersFinished = true;
				// Only runners started by this runner are found in m_SubSteps, so an inactive or
				// foreign forerunner leaves the child unstarted. Example: B waits on A; A
				// unstarted gives no work from B, A running sets isWork, A failed leaves B
				// unstarted for good. A child with no forerunners starts on the first pass.
				foreach( CxRALFlowObject forerunner in obj.Forerunners )
				{
					runRunner = (CxRunRunner)m_SubSteps[forerunner.ObjectId];
					if ( null == runRunner || !runRunner.IsSuccessfullyFinished )
					{
						if ( null != runRunner && !runRunner.IsFinished )
						{
							isWork = true;
						}
						isForerunnersFinished = false;
						break;
					}
				}

				if ( !isForerunnersFinished )
				{
					continue;
				}

				isWork = true;
				// The child step is created under the current step so its progress nests beneath
				// this flow.
				step = new CxCreateFlowObjectStep( obj, currentStep ); 
				runRunner = new CxRunRunner( m_RunsRunnables, obj, m_WorkFlow );
				CxSession.DetailMessage(ExResourceMsg.CreateMessage("ENGINE_029", "OBJECT_NAME", obj.Name), true);
				// RunStepMT returns without waiting; the fiber's step id is what later appears in
				// StepEvent messages.
				CxAbstractSessionFiber fiber = m_WorkFlow.RunStepMT( new ThreadStart( runRunner.Run), "Generate " + obj.Name + " ...", step ); 
				// StepEvent reads both tables from another thread under the same lock, so they are
				// filled together. A child that finished before this had its finish ignored there;
				// its Run sets IsFinished before its last step message, so it is caught here.
				lock( m_SubSteps )
				{
					m_SubSteps.Add( obj.ObjectId, runRunner );
					m_StepToObjectId.Add( fiber.Step.StepId, obj.ObjectId );
					if ( runRunner.IsFinished )
					{
						m_StepFinishedEvent.Set();
					}
				}
			}
			// False ends the wait loop in RunFlowObject.
			return isWork;
		}

        /// <summary>
        /// Start runnables in a sequence in the current thread, blocking current thread.
        /// </summary>
        /// <param name="flow">Flow object.</param>
        /// <param name="currentStep">Step for the current flow object.</param>
        private void StartSubFlowsInARow(CxRALFlow flow, CxFlowObjectStep currentStep)
		{
			CxCreateFlowObjectStep step = null;
			CxRunRunner runRunner = null;
			
			foreach(CxRALFlowObject obj in flow.FlowObjects) 
			{
				if (false == obj.IsActive)
				{
					continue;
				}

				// Each child gets its own step and runner, and a failure in one is not caught
				// here.
				step = new CxCreateFlowObjectStep(obj, currentStep);
				runRunner = new CxRunRunner(m_RunsRunnables, obj, m_WorkFlow );
				CxSession.DetailMessage(ExResourceMsg.CreateMessage("ENGINE_029", "OBJECT_NAME", obj.Name), true);
				// RunStepST runs the child on the calling thread, so ENGINE_030 is logged only
				// after it returns.
				m_WorkFlow.RunStepST(new ThreadStart(runRunner.Run), "Generate " + obj.Name + " ...", step);
				CxSession.DetailMessage(ExResourceMsg.CreateMessage("ENGINE_030", "OBJECT_NAME", obj.Name), true);
			}
		}

        /// <summary>
        /// Handle on step event.
        /// </summary>
        /// <param name="context">Execution context.</param>
        /// <param name="mes">Step message.</param>
        public void StepEvent( CxContextData context, ExStepMessage mes )
		{
			// Called from other threads for steps of the whole session, so it takes the same lock
			// as the code that fills the tables.
			lock( m_SubSteps )
			{
				// Active and Paused are not terminal, so they do not count as a finish.
				if ( NxStatus.Active == mes.Step.Status || NxStatus.Paused == mes.Step.Status )
				{
					return;
				}
				if ( !m_StepToObjectId.Contains( mes.Step.StepId ) )
				{
					return;
				}
				m_StepFinishedEvent.Set();
			}
		}

        private DalvoTra.Data.CxAbstractConnection CreateTargetConnection(CxRALRun run, IxMessager messager)
		{
			return run.GetTargetWriterConnection(messager);
		}

        /// <summary>
        /// With insert data generation mode, insert rows into the target storage.
        /// </summary>
        /// <param name="runnable">Runnable with generated data.</param>
        /// <param name="targetConnection">Connection to the target storage.</param>
        /// <param name="messager">Asnc messanger interface.</param>
        private void RunInsertGenerate(CxAbstractRunnable runnable, DalvoTra.Data.CxAbstractConnection targetConnection, IxMessager messager)
		{
			// Rows come from the runnable through an enumerator wrapped in a reader that the
			// inserter consumes.
			CxRunResultEnumerator runEnumerator = new CxRunResultEnumerator(runnable);
			CxResultReader reader = new CxResultReader(runEnumerator);
			CxRALRun ralrun = runnable.Run;

			CxReaderInserterAlgorithm inserterAlgorithm = new CxReaderInserterAlgorithm(messager);
            inserterAlgorithm.UseParallelism = ralrun.UseParallelism;
			inserterAlgorithm.TargetConnection = targetConnection;
			inserterAlgorithm.TargetConnection.Messager = messager;
			inserterAlgorithm.DropIfExists = false;
			inserterAlgorithm.CreateIfNotExists = ralrun.CreateTargetIfNotExists;
			inserterAlgorithm.ResultType = NxResultType.RecordSet;
            // Progress is reported at the same interval as commits.
            inserterAlgorithm.ReportProgressCount = ralrun.CommitCount;
            inserterAlgorithm.CommitCount = ralrun.CommitCount;
			inserterAlgorithm.TargetStorageName = ralrun.TargetStorageName;
			CxRunInsertRowFunction handler = new CxRunInsertRowFunction(runnable);
			// The row function fills each inserted row from the runnable.
			inserterAlgorithm.RowFunction = handler.TheFunction;
			
			NxInsertType insertType;
			// TruncateOnStart maps one to one onto the insert type; None or any other value means
			// InsertOnly.
			if ( ralrun.TruncateOnStart == NxDeleteDataOnStart.TruncateThenInsert )
			{
				insertType = NxInsertType.TruncateThenInsert;
			}
			else if ( ralrun.TruncateOnStart == NxDeleteDataOnStart.DeleteThenInsert )
			{
				insertType = NxInsertType.DeleteThenInsert;
			}
			else
			{
				insertType = NxInsertType.InsertOnly;
			}

			ArrayList sourceColumns = new ArrayList();
			ArrayList destColumns = new ArrayList();
			// destColumns gets every field and sourceColumns only the active ones, sharing the
			// same CxColumn objects. Example: A active and B inactive give dest [A, B] and source
			// [A]. A column comes from the target field when one is set, otherwise from the
			// server's native conversion of the field.
			foreach(CxRALField field in ralrun.Fields)
			{
				CxColumn destColumn = null;
				if (field.GetTargetIxField() != null)
				{
					destColumn = new CxColumn(field.GetTargetIxField());
				}
				else
				{
					destColumn = targetConnection.Server.ConvertToNativeColumn(field.GetIxField());
				}
				destColumns.Add(destColumn);
				if (field.IsActive)
				{
					sourceColumns.Add(destColumn);
				}
			}

			try
			{
				inserterAlgorithm.InsertFromReader(
				  reader, 
					destColumns, 
					sourceColumns, 
					insertType, 
					ralrun.GetTargetStorageInfo()
					);
			}
			finally
			{
				if (targetConnection.IsOpened)
				{
					targetConnection.Close();
				}
			}
		}

        /// <summary>
        /// With update data generation mode, update rows in the target storage.
        /// </summary>
        /// <param name="runnable">Runnable with generated data.</param>
        /// <param name="targetConnection">Connection to the target storage.</param>
        /// <param name="messager">Asnc messanger interface.</param>
        private void RunUpdateGenerate(CxAbstractRunnable runnable, DalvoTra.Data.CxAbstractConnection targetConnection, IxMessager messager)
		{
			CxRALRun ralrun = runnable.Run;

			CxStorageUpdateAlgorithm updaterAlgorithm = new CxStorageUpdateAlgorithm(messager);
            updaterAlgorithm.UseParallelism = ralrun.UseParallelism;
			updaterAlgorithm.StorageConnection = targetConnection;
			updaterAlgorithm.StorageConnection.Messager = messager;
			updaterAlgorithm.CommitCount = ralrun.CommitCount;
            updaterAlgorithm.ReportProgressCount = ralrun.CommitCount;
			ArrayList destColumns = new ArrayList();
			ArrayList pkColumns = new ArrayList();
			ArrayList sourceColumns = new ArrayList();
			ICollection fields = null;
			// An existing target record set supplies the columns; otherwise the run's own fields
			// are used.
			if (ralrun.TargetRecordSet != null)
			{
				fields = ralrun.TargetFields;
			}
			else
			{
				fields = ralrun.Fields;
			}
			foreach(CxRALField field in fields)
			{
				CxColumn destColumn = null;
				if (field.GetTargetIxField() != null)
				{
					destColumn = new CxColumn(field.GetTargetIxField());
				}
				else
				{
					destColumn = targetConnection.Server.ConvertToNativeColumn(field.GetIxField());
				}
				destColumns.Add(destColumn);
				if (field.IsPkField)
				{
					pkColumns.Add(destColumn);
				}
				if (field.IsActive)
				{
					sourceColumns.Add(destColumn);
				}
			}

			// Rows can't be matched without a key, so a run with no primary key field fails with
			// ENGINE_033 before any update.
			if (pkColumns.Count == 0)
			{
				throw ExResourceMsg.CreateMessage("ENGINE_033","RUN_NAME", ralrun.Name);
			}
			
			CxRunUpdateRowFunction handler = new CxRunUpdateRowFunction(runnable);
			try
			{
				updaterAlgorithm.UpdateStorage(
					ralrun.TargetStorageName, 
					destColumns, pkColumns, sourceColumns,
					handler.TheFunction,
					ralrun.GetTargetStorageInfo()
					);
			}
			finally
			{
				if (targetConnection.IsOpened)
				{
					targetConnection.Close();
				}
			}
		}

        /// <summary>
        /// With scramble data generation mode, transform source data and stors it in the target storage.
        /// </summary>
        /// <param name="runnable">Runnable with generated data.</param>
        /// <param name="sourceConnection">Connection to the source data.</param>
        /// <param name="targetConnection">Connection to the target storage.</param>
        /// <param name="messager">Asnc messanger interface.</param>
        private void RunScrambleGenerate(CxAbstractRunnable runnable, DalvoTra.Data.CxAbstractConnection sourceConnection, DalvoTra.Data.CxAbstractConnection targetConnection, IxMessager messager)
		{
			// create and run the scramble algorithm

			CxScramblingAlgorithm scrambler = new CxScramblingAlgorithm(messager);
            scrambler.UseParallelism = runnable.Run.UseParallelism;
			scrambler.SourceStorageConnection = sourceConnection;
			scrambler.TargetStorageConnection = targetConnection;
            scrambler.CommitCount = runnable.Run.CommitCount;
            scrambler.ReportProgressCount = runnable.Run.CommitCount;
			scrambler.DropIfExists = false;
			scrambler.CreateIfNotExists = runnable.Run.CreateTargetIfNotExists;
			// RecordCount is passed on as the scrambler's random count.
			scrambler.RandomCount = runnable.Run.RecordCount;
			scrambler.Random = runnable.Random;

            // destination and source columns lists.
			ArrayList sourceColumns = new ArrayList();
			ArrayList pkdestColumns = new ArrayList();
			ArrayList destColumns = new ArrayList();
			// Source columns come from Fields and the second list from SourceFields, built through
			// GetSourceIxField.
			foreach(CxRALField field in runnable.Run.Fields)
			{
				CxColumn destColumn = new CxColumn(field.GetIxField());
				sourceColumns.Add(destColumn);
			}
            foreach (CxRALField field in runnable.Run.SourceFields)
            {
                CxColumn destColumn = new CxColumn(field.GetSourceIxField());
                pkdestColumns.Add(destColumn);
            }

			ICollection fields = null;
			// Source field definitions describe the target when it is dropped or has no record
			// set; otherwise the target's own fields are used. In both cases only active fields
			// are added.
			if (runnable.Run.DropTargetIfExists || runnable.Run.TargetRecordSet == null)
			{
				fields = runnable.Run.SourceFields;
			}
			else
			{
				fields = runnable.Run.TargetFields;
			}

			foreach(CxRALField field in fields)
			{
				CxColumn destColumn = new CxColumn(field.GetIxField());
				if (field.IsActive)
				{
					destColumns.Add(destColumn);
				}
			}

			// set parameters and run the scrambling algorithm

			CxAbstractNativeRecordSet sourceRecordSet = (CxAbstractNativeRecordSet)runnable.Run.SourceRecordSet;
			
			CxRunUpdateRowFunction handler = new CxRunUpdateRowFunction(runnable);
			// Scramble reuses the update row function, wrapped in a DxRowFunction delegate.
			DxRowFunction rowFunction = new DxRowFunction(handler.TheFunction.Invoke);

            try
            {
    			scrambler.ScrambleStorage(
				    sourceRecordSet.PhysicalStorageFullName,
				    runnable.Run.TargetStorageName,
                    sourceColumns,
				    pkdestColumns, destColumns,
				    rowFunction,
				    sourceRecordSet.WriterAdditionalData,
				    runnable.Run.GetTargetStorageInfo()
				    );
            }
            finally
            {
                if (sourceConnection.IsOpened)
                {
                    sourceConnection.Close();
                }
                if (targetConnection.IsOpened)
                {
                    targetConnection.Close();
                }
            }
		}

        /// <summary>
        /// Calculate count of row to be generated.
        /// </summary>
        /// <param name="obj">Flow object.</param>
        /// <param name="cleanAllRuns">Clean all storages</param>
        /// <returns>Count of rows.</returns>
        public static int CalculateTotalRow(CxRALFlowObject obj, bool cleanAllRuns) 
		{
			int sum = 0;
			// A flow adds up its active children recursively and stores each child's total on the
			// child. Example: an active insert run of 100 and an inactive run of 50 give 100. The
			// flow's own TotalRecordCount is left for the caller to set.
			if (obj is CxRALFlow)
			{
				CxRALFlow flow = (CxRALFlow)obj;
				foreach(CxRALFlowObject o in flow.FlowObjects)
				{
					if (o.IsActive)
					{
						o.TotalRecordCount = CalculateTotalRow(o, cleanAllRuns);
						sum += o.TotalRecordCount;
					}
				}
			}
			else
			{
                CxRALRun run = (CxRALRun)obj;
				if (run.Operation == NxRALRunOperation.Insert)
				{
					// Insert runs produce exactly their configured RecordCount.
					return ((CxRALRun)obj).RecordCount;
				}
				else if (run.Operation != NxRALRunOperation.Scramble)
				{
                    CxRALRun ralrun = (CxRALRun)obj;
					// An update target that is cleared first, or when all runs are cleaned, is
					// counted as having no rows to process.
					if (cleanAllRuns || ralrun.TruncateOnStart != NxDeleteDataOnStart.None)
					{
						return 0;
					}
					string tableName = ralrun.TargetStorageName;
					DalvoTra.Data.CxAbstractConnection connection = ralrun.GetTargetWriterConnection(new CxMessager());
                    object additionalInfo = ralrun.GetTargetStorageInfo();
					try
					{
                        // A missing target that won't be created counts as 0 rows.
                        if (!ralrun.CreateTargetIfNotExists && !connection.IsStorageExists(tableName))
						{
							return 0;
						}
                        sum = connection.GetRecordCount(tableName, 0, additionalInfo);						
						// A negative count from the connection falls back to the run's
						// RecordCount.
						if (sum >= 0)
						{
							return sum;
						}
						return ((CxRALRun)obj).RecordCount;
					}
					catch (Exception) 
					{
						// Any failure while counting yields 0 rather than aborting; the connection
						// is still closed.
						return 0;
					}
					finally
					{
						if (connection.IsOpened)
						{
							connection.Close();
						}
					}
					
				}
				else
				{
					CxRALRun ralrun = (CxRALRun)obj;
					// Scramble runs count the rows of their source storage; a negative count or an
					// error yields 0.
					string storageName = ralrun.SourceRecordSet.PhysicalStorageFullName;
					DalvoTra.Data.CxAbstractConnection connection = 
                        ralrun.SourceRecordSet.WriterConnection;                  
					object additionalInfo = ralrun.SourceRecordSet.WriterAdditionalData;
					try
					{
						sum = connection.GetRecordCount(storageName, 0, additionalInfo);
						if (sum >= 0)
						{
							return sum;
						}
						return 0;
					}
					catch(Exception)
					{
						return 0;
					}
					finally
					{
						if (connection.IsOpened)
						{
							connection.Close();
						}
					}
				}
			}
		
			return sum;
		}
	}
}
