/*
 * Runs and tracks an engine session. Run builds a workflow and its session, then Start runs the
 * workflow's main function on a sync or async fiber. The status methods stamp the stop time and
 * status and notify subscribers. For final states they also close the repository, stop log support
 * and release WaitFor. Subscriber lists are static and shared by every session, and the first
 * session built puts the shared logger at the front of each list. Database logging reads its
 * connection string from the repository the first time it is needed. CxDGSession adds row counts
 * and passes generator progress up the step chain.
 */
using System;
using System.Collections;
using System.Threading;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxSession
	{ 
		#region Data members

		protected CxSessionData m_SessionData;

        private ArrayList m_Fibers;

		private NxIntermediateState m_IntermediateState;

		private CxAbstractSessionFiber m_ControlFiber;
		
		private CxAbstractSessionWorkFlow	m_SessionWorkFlow;

		/// <summary>
		/// Session control belongs to whichever fiber holds this mutex; a Mutex is owned by a
		/// thread, so it must be released on the thread that acquired it.
		/// </summary>
		private Mutex m_SessionControlMutex				= new Mutex(false);
		/// <summary>
		/// An auto-reset event: each Set in FinalizeSession releases one WaitFor, and later WaitFor
		/// calls block again until the next Set.
		/// </summary>
		private AutoResetEvent m_FinishedEvent			= new AutoResetEvent(false);

		#region Subsribers

		/// <summary>
		/// Static, so the shared logger is created and subscribed only once, by the first session
		/// constructed.
		/// </summary>
		static private CxLoger m_SessionLoger	= null;

		/// <summary>
		/// Each list is also the lock that guards it. Adding to a list affects every session in the
		/// process.
		/// </summary>
		static private ArrayList m_OnDetailMessage		= new ArrayList();
		static private ArrayList m_OnErrorMessage		= new ArrayList();
		static private ArrayList m_OnSessionMessage		= new ArrayList();
		static private ArrayList m_StepMessage			= new ArrayList();  

		#endregion

		private CxLogDbSupport				m_LogDbSupport;

		#endregion

		#region Db mapping

		/// <summary>
		/// Maps the private CxSession field names to columns of the __SESSION table, with SessionId
		/// as the primary key. The early return keeps repeated calls from registering the mapping
		/// twice.
		/// </summary>
		static public void FillDbClassInfo()
		{
			if (CxDbSupport.DbClassInfoMap.Contains(typeof(CxSession).ToString()))
				return;

			CxClassDbInfo sessionInfo = new CxClassDbInfo("__SESSION");

			sessionInfo.PropertyColMap.Add("m_SessionId",   "SessionId");
			sessionInfo.PropertyColMap.Add("m_Status",      "Status");
			sessionInfo.PropertyColMap.Add("m_StartTime",   "StartTime");
			sessionInfo.PropertyColMap.Add("m_StopTime",    "StopTime");
			sessionInfo.PropertyColMap.Add("m_ProjectId",	"ProjectId");
			sessionInfo.PropertyColMap.Add("m_Name",	    "SessionName");

			sessionInfo.PkPropertyColMap.Add("m_SessionId", "SessionId");

			CxDbSupport.DbClassInfoMap.Add(typeof(CxSession).ToString(), sessionInfo);
		}
		#endregion

		#region Public Property

		public CxSessionData Data
		{
			get{return m_SessionData;}
		}

		public Guid SessionId
		{
			get{return Data.SessionId;}
		}

		public NxStatus Status
		{
			get{return Data.Status;}
			set{Data.Status = value;}
		}

		public string Info
		{
			get{return Data.Info;}
			set{Data.Info = value;}
		}        

		public DateTime StartTime
		{
			get{return Data.StartTime;}
		}

		public DateTime StopTime
		{
			get{return Data.StopTime;}

		}


		public string ProjectId
		{
			get{return Data.ProjectId;}
			set{Data.ProjectId = value;}
		}

		public string Name
		{
			get{return Data.Name;}
			set{Data.Name = value;}
		}

		public CxAbstractSessionWorkFlow WorkFlow
		{
			get {return m_SessionWorkFlow;}
		}

		#endregion

		#region Internal properties

		internal NxIntermediateState IntermediateState
		{
			get{return m_IntermediateState;}
			set{m_IntermediateState = value;}
		}

        internal ArrayList Fibers
        {
            get
            {
                if (m_Fibers == null)
                {
                    m_Fibers = new ArrayList();
                }
                return m_Fibers;
            }
        }

		internal CxAbstractSessionFiber ControlFiber
		{
			get{return m_ControlFiber;}
		}

		/// <summary>
		/// Reads the context of CxAbstractSessionFiber.ContextFiber, so the result depends on the
		/// fiber that property reports for the caller.
		/// </summary>
		internal static CxContext Context
		{
			get
			{
				CxAbstractSessionFiber fiber = CxAbstractSessionFiber.ContextFiber;
				return fiber.Context;
			}
		}


		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// The shared logger is inserted at index 0 of each list, so it is notified before any
		/// subscriber added with the public Subsribe methods.
		/// </summary>
		internal CxSession(CxAbstractSessionWorkFlow workFlow) 
		{ 
			m_SessionData = new CxSessionData(this);
			m_SessionWorkFlow = workFlow;

			if (m_SessionLoger == null)
			{
				m_SessionLoger = CxLoger.GetInstance();
				SubsribeOnSessionFirst(m_SessionLoger);
				SubsribeOnStepFirst(m_SessionLoger);
				SubsribeOnDetailMessageFirst(m_SessionLoger);
				SubsribeOnErrorMessageFirst(m_SessionLoger);
			}

			m_LogDbSupport = new CxLogDbSupport();
		}

	    #endregion

		#region Executors

		// This is main entrance to engine
		public static CxSession Run(CxSessionRunInfo runInfo)
		{
			CxSessionWorkFlow workFlow = new CxSessionWorkFlow(runInfo);
			CxSession session = workFlow.CreateSessionObject();

			// Async is a bit flag in the options; any other set bits do not affect this choice.
			bool isAsync = ((runInfo.Options & NxSessionOption.Async) != 0);
			session.Start(isAsync);
			
			return session;
		}

		// This is main entrance to engine
		public void Start(bool isAsync)
		{
			CxContext context = new CxContext();
			context.Session = this;

			try
			{
				// The opening Insert message is sent with exceptions allowed before any fiber
				// starts. A logging failure of type ExLogError is rethrown as ENGINE_010, and
				// other exceptions pass through unchanged.
				MarkOpened();
			}
			catch (ExLogError e)
			{
				throw ExResourceMsg.CreateMessage("ENGINE_010","ERROR_TEXT", e.Message);
			}

			CxAbstractSessionFiber fiber = null;
			ThreadStart mainFun = new ThreadStart(m_SessionWorkFlow.MainSessionFunc);
			if (isAsync == true)
				fiber = new CxAsyncSessionFiber(mainFun, context);
			else
				fiber = new CxSyncSessionFiber(mainFun, context);

			fiber.Run("MainSessionFunction");
		}

		#endregion

		#region Session commands

		/// <summary>
		/// Holds the session-subscriber lock, then the step-subscriber lock, then the log-support
		/// lock while the fiber is paused. Code that takes these locks cannot run during the pause.
		/// Other code that nests these locks should use the same order.
		/// </summary>
		public bool Pause()
		{
			// Lock here in order to avoid 
			// doing any action (ex: notifying)
			// in detached and stopped regimes !!!!
			lock (m_OnSessionMessage) {
				lock (m_StepMessage) {
					lock (m_LogDbSupport) {
						CxAbstractSessionFiber.PauseSession(this);
					}
				}
			}

			return true;
		}
		
		public bool Resume()
		{
			CxAbstractSessionFiber.ResumeSession(this);

			return true;
		}

		public bool Stop()
		{
			// Passes 2000 as the wait given to StopSession and returns whatever that call reports.
			bool returnCode = CxAbstractSessionFiber.StopSession(this, 2000);
			return returnCode;
		}

		public void Kill()
		{
			CxAbstractSessionFiber.KillSession(this);
		}

		public void WaitFor(int time)
		{
			m_FinishedEvent.WaitOne(time, false);
		}

		public void WaitFor()
		{
			m_FinishedEvent.WaitOne();
		}
		#endregion

		#region Session status methods
		/// <summary>
		/// Failed, Stopped, Killed and Done are final states: each stamps the stop time, sends an
		/// Update without allowing exceptions, and then finalizes the session.
		/// </summary>
		internal void MarkFailed()
		{
			Data.StopTime = DateTime.Now;
			Data.Status = NxStatus.Failed;
			Notify(false);
			FinalizeSession();
		}

		internal void MarkStopped()
		{
			Data.StopTime = DateTime.Now;
			Data.Status = NxStatus.Stopped;
			Notify(false);
			FinalizeSession();
		}

		internal void MarkKilled()
		{
			Data.StopTime = DateTime.Now;
			Data.Status = NxStatus.Killed;
			Notify(false);
			FinalizeSession();
		}

		/// <summary>
		/// Pause and resume only change the status and notify; they leave the stop time and the
		/// repository as they are.
		/// </summary>
		internal void MarkSuspended()
		{
			Data.Status = NxStatus.Paused;
			Notify(false);
		}

		internal void MarkResumed()
		{
			Data.Status = NxStatus.Active;
			Notify(false);
		}

		internal void MarkOpened()
		{
			Data.Status = NxStatus.Active;
			ExSessionMessage mes = new ExSessionMessage(Data, NxMessageType.Insert);
			// Unlike the other Mark methods this sends an Insert message and allows exceptions, so
			// a failing session subscriber stops Start.
			SessionMessage(mes, true);
		}

		internal void MarkDone()
		{
			Data.StopTime = DateTime.Now;
			Data.Status = NxStatus.Done;
			// Info is cleared so the Done notification does not carry the last progress text.
			Data.Info = "";

			// To remove white texts
			Notify(false);
			FinalizeSession();
		}

		#endregion

		#region Control

		public bool AcquireSessionControl(CxAbstractSessionFiber fiber, int timeout)
		{
			// The true argument exits the synchronization context before waiting. On timeout the
			// method returns false and ControlFiber is left unchanged.
			bool result = m_SessionControlMutex.WaitOne(timeout, true);
			if (! result)
				return false;

			m_ControlFiber = fiber;
			return true;
		}

		public bool AcquireSessionControl(CxAbstractSessionFiber fiber)
		{
			m_SessionControlMutex.WaitOne();

			m_ControlFiber = fiber;
			return true;
		}

		public void ReleaseSessionControl()
		{
			// ReleaseMutex throws if the calling thread does not own the mutex, and in that case
			// ControlFiber is not cleared.
			m_SessionControlMutex.ReleaseMutex();
			m_ControlFiber = null;
		}

		#endregion

		#region Message methods

		// New subsribers can be added to this collection
		public static void SessionMessage(ExSessionMessage mes, bool allowException)
		{
			lock (m_OnSessionMessage) 
			{
				// The list is copied before the loop. The lock can be taken again on the same
				// thread, so a subscriber that subscribes or unsubscribes during its callback
				// would otherwise break the loop.
				ArrayList list = new ArrayList(m_OnSessionMessage);
				foreach (IxSessionSubscriber subscriber in list)
				{
					// When allowException is true the first failure stops the remaining
					// subscribers and reaches the caller; otherwise every failure is ignored.
					try{subscriber.SessionEvent(mes);} 
					catch {if (allowException) throw;}
				}
			}
		}

		public static void StepMessage(CxContext context, ExStepMessage mes, bool allowException)
		{
			lock (m_StepMessage)
			{
				// The live list is enumerated here, so a StepEvent callback must not change the
				// step subscriptions.
				foreach (IxStepSubscriber subscriber in m_StepMessage)
				{
					try{subscriber.StepEvent(context.ContextData, mes);} 
					catch (Exception e){if (allowException) throw e;}
				}
			}
		}

		public static void DetailMessage(ExResourceMsg mes, bool notifyStep){
			DetailMessage(mes,notifyStep,true);
		}


		/// <summary>
		/// This methods notify subscribers with mes
		/// </summary>
		/// <param name="mes">Message, which will be passed on subscribers</param>
		/// <param name="notifyStep">Determines if current step will be notified with mes<br/> </param>
		public static void DetailMessage(ExResourceMsg mes, bool notifyStep, bool cleanable)
		{
			// The first line has to be executed to ensure that failed session throw exception.
			CxContext context = CxAbstractSessionFiber.ContextFiber.Context;

			lock (m_OnDetailMessage)
			{
				foreach (IxMessageSubscriber subscriber in m_OnDetailMessage)
				{
					// Exceptions from detail subscribers are not caught and stop both the loop and
					// the step notification.
					subscriber.MessageEvent(context.ContextData, mes);
				}
			}

			if (notifyStep)
			{
				// Setting Info before Notify lets the step's subscribers see this message as the
				// step's current text.
				context.Step.Info = mes.Message;
				context.Step.Notify(context, true,cleanable);
			}
		}

		public static void ErrorMessage(ExResourceMsg mes)
		{
			// The first line has to be executed to ensure that failed session throw exception.
			CxContext context = CxAbstractSessionFiber.ContextFiber.Context;
			CxSession.ErrorMessage(mes,context);
		}
		public static void ErrorMessage(ExResourceMsg mes, CxContext context)
		{
			lock (m_OnErrorMessage)
			{
				foreach (IxErrorSubscriber subscriber in m_OnErrorMessage)
				{
					// Every error-subscriber exception is ignored, so reporting an error never
					// throws from here.
					try{subscriber.ErrorEvent(context.ContextData, mes);} catch {}
				}
			}
		}

		private static void SubsribeOnSessionFirst(IxSessionSubscriber subsriber)
		{
			lock (m_OnSessionMessage)
			{
				m_OnSessionMessage.Insert(0, subsriber);
			}
		}

		// User callable session messages
		public static void SubsribeOnSession(IxSessionSubscriber subsriber)
		{
			lock (m_OnSessionMessage)
			{
				m_OnSessionMessage.Add(subsriber);
			}
		}

		private static void SubsribeOnStepFirst(IxSessionSubscriber subsriber)
		{
			lock (m_StepMessage)
			{
				m_StepMessage.Insert(0, subsriber);
			}
		}

		public static void SubsribeOnStep(IxStepSubscriber subsriber)
		{
			lock (m_StepMessage)
			{
				m_StepMessage.Add(subsriber);
			}
		}

		private static void SubsribeOnDetailMessageFirst(IxMessageSubscriber subsriber)
		{
			lock (m_OnDetailMessage)
			{
				m_OnDetailMessage.Insert(0, subsriber);
			}
		}

		public static void SubsribeOnErrorMessageFirst(IxErrorSubscriber subsriber)
		{
			lock (m_OnErrorMessage)
			{
				m_OnErrorMessage.Insert(0, subsriber);
			}
		}

		public static void SubsribeOnDetailMessage(IxMessageSubscriber subsriber)
		{
			lock (m_OnDetailMessage)
			{
				m_OnDetailMessage.Add(subsriber);
			}
		}

		public static void SubsribeOnErrorMessage(IxErrorSubscriber subsriber)
		{
			lock (m_OnErrorMessage)
			{
				m_OnErrorMessage.Add(subsriber);
			}
		}

		public static void UnSubsribeOnSession(IxSessionSubscriber subsriber)
		{
			lock (m_OnSessionMessage)
			{
				m_OnSessionMessage.Remove(subsriber);
			}
		}

		public static void UnSubsribeOnStep(IxStepSubscriber subsriber)
		{
			lock (m_StepMessage)
			{
				m_StepMessage.Remove(subsriber);
			}
		}

		public static void UnSubsribeOnDetailMessage(IxMessageSubscriber subsriber)
		{
			lock (m_OnDetailMessage)
			{
				m_OnDetailMessage.Remove(subsriber);
			}
		}

		public static void UnSubsribeOnErrorMessage(IxErrorSubscriber subsriber)
		{
			lock (m_OnErrorMessage)
			{
				m_OnErrorMessage.Remove(subsriber);
			}
		}

		#endregion		

		#region Log parameters

		/// <summary>
		/// A CxSessionData is logged under its own session, so the session's first record can be
		/// written before the session has a context. Any other object is logged under the current
		/// context's session.
		/// </summary>
		static internal void Insert(object obj)
		{
			CxLogDbSupport logSupport = null;
			CxSession session = null;

			// Insert is used for creating session, and other types of contexts
			if (obj is CxSessionData)
				session = ((CxSessionData)obj).RealSession;
			else
				session = Context.Session;

			logSupport = session.m_LogDbSupport;

			InitializeLog(session);

			logSupport.Insert(obj);
		}

		static internal void Update(object obj)
		{
			CxLogDbSupport logSupport = null;
			CxSession session = null;

			if (obj is CxSessionData)
				session = ((CxSessionData)obj).RealSession;
			else
				session = Context.Session;

			logSupport = session.m_LogDbSupport;

			InitializeLog(session);

			logSupport.Update(obj);
		}

		/// <summary>
		/// Returns at once if logging is off or already has a connection string. Otherwise it opens
		/// the repository if needed and copies the log connection string. A failure, or a missing
		/// or empty string, turns logging off and throws ExLogError (ENGINE_012 or ENGINE_011).
		/// Because IsOn is then false, later calls return without error.
		/// </summary>
		static private void InitializeLog(CxSession session)
		{
			CxLogDbSupport logSupport = session.m_LogDbSupport;

			if (! logSupport.IsOn)
				return;

			if(logSupport.ConnectionString != "")
				return;

			string connectionString = null;
			try 
			{
				CxRALRepository repository = session.WorkFlow.Repository;

				if(! repository.Connected)
					repository.Open();
				
				if(repository.LogConnection != null 
					&& repository.LogConnection.ConnectionString != null 
					&& repository.LogConnection.ConnectionString != "")
				{
					connectionString = repository.LogConnection.ConnectionString;	
				}
			}
			catch (Exception ex)
			{
				logSupport.IsOn = false;
				ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_012","ERROR_TEXT",ex.Message);
				throw new ExLogError(mes.Message);
			}

			if (connectionString == null)
			{
				logSupport.IsOn = false;
				ExResourceMsg mes = ExResourceMsg.CreateMessage("ENGINE_011");
				throw new ExLogError(mes.Message);
			}

			logSupport.ConnectionString = connectionString;
		}

		static internal ArrayList Load(System.Type type, string filterCondition, string orderCondition, CxDbSupport parent, CxContext context)
		{
			InitializeLog(context.Session);
			CxLogDbSupport logSupport = context.Session.m_LogDbSupport;
			return logSupport.Load(type, filterCondition, orderCondition);
		}


		#endregion

		#region Context data log methods

		/// <summary>
		/// These overloads find the session through the context data passed in, not through the
		/// current fiber.
		/// </summary>
		static internal void Insert(object obj, CxContextData context)
		{
			CxSession sess = context.Session.RealSession;
			InitializeLog(sess);
			CxLogDbSupport support = sess.m_LogDbSupport;
			support.Insert(obj);
		}

		static internal void Update(object obj, CxContextData context)
		{
			CxSession sess = context.Session.RealSession;
			InitializeLog(sess);
			CxLogDbSupport support = sess.m_LogDbSupport;
			support.Update(obj);
		}

		#endregion

		private void FinalizeSession()
		{
            // The repository and log support are shut down before the event is set, so a caller
            // woken by WaitFor sees both already stopped.
            m_SessionWorkFlow.Repository.Close();
			m_LogDbSupport.Stop();

			m_FinishedEvent.Set();
		}

		public void Notify(bool allowException)
		{
			ExSessionMessage mes = new ExSessionMessage(Data, NxMessageType.Update);
			SessionMessage(mes, allowException);
		}

	}

    /// <summary>
    /// This session class extends CxSession with properties, which are specific for 
    /// data generator application and do not used by another engine applications.
    /// </summary>
    public class CxDGSession : CxSession
    {
        #region properties

        public CxDGSessionData DGData
        {
            // The cast works because the CxDGSession constructor replaces the base CxSessionData
            // with a CxDGSessionData.
            get { return (CxDGSessionData)Data; }
        }

        /// <summary>
        /// Represents the number of affected rows.
        /// </summary>
        public int AffectedRows
        {
            get { return DGData.AffectedRows; }
            set { DGData.AffectedRows = value; }
        }

        /// <summary>
        /// Represents the number of rows, which must be affected.
        /// </summary>
        public int TotalRows
        {
            get { return DGData.TotalRows; }
            set { DGData.TotalRows = value; }
        }

        /// <summary>
        /// True when Data Generator run in demo mode.
        /// </summary>
        public bool DebugMode
        {
            get { return DGData.DebugMode; }
            set { DGData.DebugMode = value; }
        }

        #endregion

        #region constructor
        internal CxDGSession(CxSessionWorkFlow workflow)
            : base(workflow)
        {
            // The base constructor has already created a plain CxSessionData; it is replaced here
            // so that DGData and the row counts are available. DebugMode is set from the DemoMode
            // option.
            m_SessionData = new CxDGSessionData(this);
            DGData.DebugMode = 
                CxSessionWorkFlow.IsDGOption(
                workflow.RunInfo.DataGeneratorOptions,
                NxDataGeneratorSessionOption.DemoMode);

        }

        #endregion

        /// <summary>
        /// Example: a step holding 100 rows that gets FetchedRows 250 has dif 150. The step is set
        /// to 250 and ENGINE_038 is sent. Each CxFlowObjectStep ancestor gains 150 and is notified,
        /// and the walk stops at the first ancestor of another type. The session also gains 150.
        /// The cast throws if the session is not a CxDGSession.
        /// </summary>
        public static void StepProgressMessage(CxWriterProgress progress)
        {
            CxContext context = CxSession.Context;

            // session must be a CxDGSession
            CxDGSession session = (CxDGSession)context.Session;

            // Progress sent from any other kind of step is ignored, so no counts change.
            if (!(context.Step is CxFlowObjectStep))
                return;

            CxFlowObjectStep stepGenerate = (CxFlowObjectStep)context.Step;

            // count the affected rows on the step level
            int dif = progress.FetchedRows - stepGenerate.AffectedRows;
            stepGenerate.AffectedRows = progress.FetchedRows;

            // notify that the new rows are generated
            ExResourceMsg notifyProgress = ExResourceMsg.CreateMessage(
                    "ENGINE_038",
                    "GENERATED_ROWS", progress.FetchedRows.ToString(),
                    "COMMITTED_ROWS", progress.CommitedRows.ToString()
                );

            CxSession.DetailMessage(notifyProgress, true);

            // notify the affected rows up to the top level
            for (CxStep currentStep = stepGenerate.ParentStep;
                currentStep != null;
                currentStep = currentStep.ParentStep)
            {
                if (!(currentStep is CxFlowObjectStep))
                    break;
                ((CxFlowObjectStep)currentStep).AffectedRows += dif;
                currentStep.Notify(context, true);
            }

            // notify the session level
            session.AffectedRows += dif;

            ExDGSessionProgressMessage mesDGSession =
                new ExDGSessionProgressMessage(session.DGData, NxMessageType.Update);

            // Exceptions are allowed, so a failing session subscriber ends the progress report.
            CxSession.SessionMessage(mesDGSession, true);
        }
    }

    /// <summary>
    /// This class only used by CxRunLoger, in order 
    /// to correct print object name after generation.
    /// The last details of generation must be form 
    /// like as Generator: "generatorName"; Project: "projectName"; Batch:"batchName"
    /// In other words CxRunLoger must know the order of objects.
    /// </summary>
	internal class StepParameters
	{
		private string m_ParentStepId;
		private string m_Name;

		public string Name
		{
            get { return m_Name; }
		}

		public string ParentStepId
		{
			get{return m_ParentStepId;}
		}

		public StepParameters(string name, string parentStepGuid)
		{
            m_Name = name;
			m_ParentStepId = parentStepGuid;
		}
	}


}
