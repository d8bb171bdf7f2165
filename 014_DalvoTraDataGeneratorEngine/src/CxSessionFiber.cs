using System;
using System.Collections;
using System.Threading;

using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.NativeUtils;
using DalvoTra.Utils;



namespace DalvoTra.DataGenerator.Engine
{
    /// <summary>
    /// Runs a session's work on a thread and registers that thread in the session's fiber list. The
    /// list drives pause, resume, stop, kill and the final session state.
    /// </summary>
    public abstract class CxAbstractSessionFiber : IxCreateStep
	{

		/// <summary>
		/// Milliseconds; the default wait for session control, kill joins and the suspend poll.
		/// </summary>
		public const int STOP_TIME_OUT = 2000;
		
		private ThreadStart m_ThreadFunc;
		private CxContext m_Context;

		protected Thread m_Thread = null;

		protected uint m_ThreadHandle;

		/// <summary>
		/// Static map from thread to its current fiber, shared by all sessions; always accessed
		/// under its own lock.
		/// </summary>
		private static Hashtable m_ThreadMap;

		protected Exception m_FiberStartException;

		protected IxCreateStep m_CreateStep;


		public ThreadStart ThreadFunc
		{
			get {return m_ThreadFunc;}
		}

		public CxContext Context
		{
			get {return m_Context;}
		}

		public CxStep Step
		{
			get {return m_Context.Step;}
		}

		public abstract  bool IsThreadOwner
		{
			get;
		}

		public abstract void Run(string name);

		/// <summary>
		/// Returns session fiber for current thread or null
		/// </summary>
		public static CxAbstractSessionFiber ContextFiber
		{
			get
			{
				CxAbstractSessionFiber retFiber;
				
				// Locked because fibers on other threads add and remove entries concurrently.
				Monitor.Enter(ThreadMap);
				try                
				{
					retFiber = (CxAbstractSessionFiber)ThreadMap[Thread.CurrentThread];
				}
				finally
				{
					Monitor.Exit(ThreadMap);
				}
				
				return retFiber;
			}
		}
		
		/// <summary>
		/// Fiber that owned this thread before this one; a null value means this fiber owns its
		/// thread.
		/// </summary>
		protected virtual CxAbstractSessionFiber PrevSessionThread
		{
			get{return null;}
		}


		/// <summary>
		/// Constructor. Creates new object and initializes as new for new session fiber for
		/// current thread
		/// </summary>
		/// <param name="threadFunc">Function in current thread</param>
		/// <param name="context">Context for fiber. IMPORTANT - If fiber is used in engine class for implementing steps 
		///                       and session supports steps, fiber will manage context in step. In all another cases 
		///                       fiber will not manage  context at all. In order to prevent such thing as total context corruption 
		///                       please, don't pass context in, which steps other than step of fiber is opened.</param>
		public  CxAbstractSessionFiber(ThreadStart threadFunc, CxContext context)
		{
			Init(threadFunc,context, this);
		}


		/// <summary>
		/// Constructor. Creates new object and initializes as new for new session fiber for
		/// current thread
		/// </summary>
		/// <param name="threadFunc">Function in current thread</param>
		/// <param name="context">Context for fiber. IMPORTANT - If fiber is used in engine class for implementing steps 
		///                       and session supports steps, fiber will manage context in step. In all another cases 
		///                       fiber will not manage  context at all. In order to prevent such thing as total context corruption 
		///                       please, don't pass context in, which steps other than step of fiber is opened.</param>
		/// <param name="createStep">Class which should implement onCreateStep event. Event is used to create 
		///                          step which will be seted in context for fiber. Usually in engine this event
		///                          is received by engine object which contruct step.</param>
		public CxAbstractSessionFiber(ThreadStart threadFunc, CxContext context, IxCreateStep createStep)
		{
			Init(threadFunc,context, createStep);
		}


		public void Join()
		{
			m_Thread.Join();
		}


		/// <summary>
		/// Blocks calling thread until fiber terminates or timeout from calling moment elapsed
		/// </summary>
		/// <param name="timeout">Timeout in milliseconds.</param>
		public void Join(int timeout)
		{
			m_Thread.Join(timeout);
		}


		/// <summary>
		/// Calls onCreateStep event, passing in name of step. Creates step.
		/// Calls run afterthat.
		/// </summary>
		/// <param name="name"></param>
		public  void RunStep(string name)
		{
			// The step must be set on the context before Run, because ExceptionSafeFunc marks it
			// opened and done.
			Context.Step = m_CreateStep.CreateStep(name,Context);
			Run(name);
		}


		/// <summary>
		///  If fiber, that called RunStep or Run, couldn't start up correctly,
		///  exception is thrown as from original fiber. For functions in which task is not 
		///  launched on different thread, prevents wrong starting.
		/// </summary>
		protected void RunSuccessCheck()
		{

			// A start failure recorded on the worker is rethrown here, on the caller's thread.
			if (m_FiberStartException != null)	
				throw m_FiberStartException;
			

		}


		/// <summary>
		/// Resume previously paused session
		/// </summary>
		public  void Resume()
		{
			// Only a fiber that owns its thread resumes it; nested fibers only update the step
			// mark.
			if (IsThreadOwner && CxEngineUtils.CanResume(m_Thread))
				m_Thread.Resume();

			
			if (Step != null)
				Step.MarkResumed(Context);
		}

		/// <summary>
		/// Pauses session. If there are top level fibers that use another thread
		/// it is paused all together.
		/// </summary>
		public  void Suspend()
		{            
            		
            // A thread never suspends itself here, because it could not then report the mark.
            if (IsThreadOwner && (Thread.CurrentThread != m_Thread) && CxEngineUtils.CanSuspend(m_Thread))
                m_Thread.Suspend();

            if (Step == null) 
                return;
            
            // Waits up to STOP_TIME_OUT (2000 ms) for the thread to reach a suspended or waiting
            // state, else throws.
            if(IsSuspended)
                 Step.MarkSuspended(Context);
            else
                throw new Exception("Can't pause step "+Step.StepName);
		}


		/// <summary>
		/// Stops thread which is currently runs session fiber using thread of calling object.
		/// If session fiber has it's own thread (StartNewThread) and this thread is inactive then
		/// function return without stopping.
		/// </summary>
		/// <param name="timeout">Timeout in milliseconds in which thread should be stoped. In other case
		/// function returns false.</param>
		/// <returns>True - if thread was stopped, false - if thread couldn't be stoped.</returns>
		public  bool Stop(int timeout)
		{			
			// A nested fiber does not stop the shared thread and reports false.
			if (!IsThreadOwner)
				return false;
		    
			if (!m_Thread.IsAlive)
                return true;
            

			// A thread cannot join itself, so a stop from the fiber's own thread reports false.
			if (Thread.CurrentThread == m_Thread)
                return false;
		    
			// A blocked thread is interrupted first, giving ExceptionSafeFunc a chance to mark it
			// stopped before Abort is used.
			if ((m_Thread.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0)
			{
				Monitor.Enter(this);				
				try
				{

					m_Thread.Interrupt();
				}
				finally
				{
					Monitor.Exit(this);
				}
				// The timeout applies to each join, so the total wait can reach twice the timeout.
				m_Thread.Join(timeout);
				if (!m_Thread.IsAlive)
					return true;
			}

			Monitor.Enter(this);
			try
			{
				m_Thread.Abort();
			}
			finally
			{
				Monitor.Exit(this);
			}
			m_Thread.Join(timeout);
		    

			return (!m_Thread.IsAlive);
		}


		/// <summary>
		/// Kill any thread. Uses native code for thread termination. Can lead to unpredictable
		/// things with threads like DB2,OleDb, session fiber in another sessions etc.
		/// DONT USE IT IF YOU ARE WITHOUT REQUEST.
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public  bool Kill(int timeout, IList sessionFibers)
		{			
			if (!IsThreadOwner)
				return false;
		    
			if (!m_Thread.IsAlive)
                return true;
		    
			// Unlike Stop, a call from its own thread reports true.
			if (Thread.CurrentThread == m_Thread)
				return true;
		    
			if ((m_Thread.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0)
			{
				Monitor.Enter(this);				
				try
				{

					m_Thread.Interrupt();
				}
				finally
				{
					Monitor.Exit(this);
				}
				m_Thread.Join(timeout);
				if (!m_Thread.IsAlive)
					return true;
			}

			Monitor.Enter(this);			
			try
			{
				m_Thread.Abort();
			}
			finally
			{
				Monitor.Exit(this);
			}
			m_Thread.Join(timeout);

			if (m_Thread.IsAlive)
			{
				// From here on, the killed thread's finally blocks and handlers never run.
				CxThreadUtils.KillThread(m_ThreadHandle,-10);

                if (Step != null)
                    Step.MarkKilled(Context);

                UnRegister();

                if (sessionFibers != null)
                {
                    // Nested fibers that shared the killed thread are also marked killed and
                    // removed from the session.
                    foreach(CxAbstractSessionFiber fiber in sessionFibers)
                    {
                        if (IsPrevFiberTo(fiber))
                        {
                            if (fiber.Step != null)
                                fiber.Step.MarkKilled(fiber.Context);

                            fiber.UnRegister();
                        }

                    }

                }
                
				// False tells the caller a native kill was needed.
				return false;
			}
			else
				return true;
		}


		/// <summary>
		/// Polls every 200 ms for up to 2000 ms, so a thread that never pauses costs about 10 joins
		/// before returning false.
		/// </summary>
		public  bool IsSuspended
		{
			get
			{                
                int timeElapsed = 200;   
                int timeout = 0;

				ThreadState thrState = m_Thread.ThreadState;
				ThreadState waitingState = System.Threading.ThreadState.SuspendRequested | System.Threading.ThreadState.WaitSleepJoin;
                // Either fully suspended, or a suspend requested while it sits blocked in a wait.
                bool isWaiting = (thrState & System.Threading.ThreadState.Suspended) == System.Threading.ThreadState.Suspended 
                    || (thrState & waitingState) == waitingState;


                while(!isWaiting && timeout < STOP_TIME_OUT)
                {                    
                    m_Thread.Join(timeElapsed);
                    timeout += timeElapsed;	
                    thrState = m_Thread.ThreadState;
                    isWaiting = (thrState & System.Threading.ThreadState.Suspended) == System.Threading.ThreadState.Suspended || 
                                (thrState & waitingState) == waitingState;
                }

                return isWaiting;
			}
		}


		public virtual  CxStep CreateStep(string stepName, CxContext context)
		{
			return new CxStep(stepName, context);
		}

		
		/// <summary>
		/// Interrupt session fiber and all fibers that use another threads and
		/// wait for their termination. During waiting another thread interrupts calling thread.		
		/// </summary>
		/// <param name="session">Session to interrupt</param>
		/// <param name="timeout">Maximum waiting time in milliseconds. It's waiting time
		/// for each fiber.</param>
		public static  bool StopSession(CxSession session,int timeout)
		{
		    // Names an unnamed calling thread to make it identifiable while it waits.
		    if (Thread.CurrentThread.Name == null)
		        Thread.CurrentThread.Name = "Stopping thread";

			return TerminateSession(session, timeout,false, NxIntermediateState.InStopping);
        }


        /// <summary>
        /// Kill session fiber and all fibers that use another threads and
        /// wait for their termination.
        /// </summary>
        /// <param name="session">Session to interrupt</param>
        public static void KillSession(CxSession session)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Killing thread";

            TerminateSession(session, STOP_TIME_OUT, true,NxIntermediateState.InKilling);
        }

		/// <summary>
		/// Pause session. If there are some fibers that use another threads pause them too.
		/// </summary>
		/// <param name="session">Session to pause</param>
		public static void PauseSession(CxSession session)
		{
			// Session control excludes concurrent pause, stop, kill and failure handling.
			// Acquisition throws if control is not obtained within 2000 ms.
			CxAbstractSessionFiber controlFiber = GetPseudoFiberSessionControl(session, STOP_TIME_OUT);		
			session.IntermediateState = NxIntermediateState.InPausing;
			try
			{     				
				ArrayList sessionFibers;
				ArrayList fibersLock;
				Monitor.Enter(fibersLock =  session.Fibers);
				try
				{
					// A copy of the list is iterated, because fibers may unregister while
					// suspending.
					lock (ThreadMap)
						sessionFibers = new ArrayList(session.Fibers);

					foreach (CxAbstractSessionFiber fiber in sessionFibers)
						fiber.Suspend();

				
					session.MarkSuspended();
				}
				finally
				{
					Monitor.Exit(fibersLock);
				}
			}
			finally
			{
				// The intermediate state is cleared and control released even when a fiber fails
				// to pause.
				session.IntermediateState = NxIntermediateState.Nothing;
				session.ReleaseSessionControl();
			}

		}


		/// <summary>
		/// Resume session fibers and fibers from another threads
		/// </summary>
		/// <param name="session">Session to resume</param>
		public static void ResumeSession(CxSession session)
		{ 
            CxAbstractSessionFiber controlFiber = GetPseudoFiberSessionControl(session, STOP_TIME_OUT);		
			session.IntermediateState = NxIntermediateState.InResuming;

			try
			{     				
				
				Monitor.Enter(session.Fibers);
				try
				{
					ArrayList sessionFibers;
					lock (ThreadMap)
						sessionFibers = new ArrayList(session.Fibers);

					

					
					// Resumes in reverse of the list order, so later-registered fibers go first.
					for(int i = sessionFibers.Count - 1; i >= 0;i--)
					{	
						CxAbstractSessionFiber fiber = (CxAbstractSessionFiber) sessionFibers[i];
						fiber.Resume();
					}

                    session.MarkResumed();
				}
				finally
				{
					Monitor.Exit(session.Fibers);
				}
			}
			finally
			{
				session.IntermediateState = NxIntermediateState.Nothing;                
				session.ReleaseSessionControl();
			}
	    }


        protected virtual void StartFiberActions()
        {
            // The native handle is taken on the fiber's own thread; Kill needs it.
            m_ThreadHandle = CxThreadUtils.GetThreadHandle();            
            Register();
        }
	    
        protected virtual void StopFiberActions()
        {




            // A nested fiber hands the thread back to its outer fiber instead of leaving the
            // session.
            if (PrevSessionThread != null)            
                ReRegister(PrevSessionThread);
            else            
                UnRegister();
        }

		protected virtual void ExceptionSafeFunc()
		{
            try
            {
                try
                {
                    StartFiberActions();
                }
                catch(Exception e)
                {
                    // Saved for RunSuccessCheck. The step is not opened and the fiber is not
                    // registered.
                    m_FiberStartException = e;
                    return;
                }

                if (Step != null)
                    Step.MarkOpened(Context);

                ThreadFunc();
                
                if (Step != null)
                    Step.MarkDone(Context);           
    
                StopFiberActions();

            }
            
            catch(ThreadInterruptedException)
            {
                // Interrupted by another thread.
                HandleStopped();
                // The interrupt is turned into an abort so that outer code on this thread also
                // unwinds.
                Thread.CurrentThread.Abort();
            }
            catch(ThreadAbortException)
            {
                // Aborted by another thread.
                HandleStopped();
            }
            catch(Exception e)
            {            
                // During a stop, kill or failure, an exception is treated as a stop and is not
                // reported as a new failure.
                if ((Context.Session.IntermediateState == NxIntermediateState.InStopping)
                    ||(Context.Session.IntermediateState == NxIntermediateState.InKilling)
                    ||(Context.Session.IntermediateState == NxIntermediateState.InFailing) )
                    
                {
                    // Session master is waiting for inner session to finish.
                    HandleStopped();
                    Thread.CurrentThread.Abort();
                }
                else                
                    HandleFailed(e);                
            }
		}

		
		/// <summary>
		/// Register new thread, simulating fiber for session
		/// </summary>
		protected void Register()
		{						
            ArrayList sessionFibers;
			// Lock order is session fibers, then ThreadMap. UnRegister and ReRegister only take
			// ThreadMap, so the list is copied under it, and code holding ThreadMap must not take
			// the fibers lock.
			Monitor.Enter(sessionFibers = Context.Session.Fibers);
			try
			{
				Monitor.Enter(ThreadMap);
				try
				{					
                    ThreadMap[Thread.CurrentThread] = this;
                    Context.Session.Fibers.Add(this);                    
				}
				finally
				{
					Monitor.Exit(ThreadMap);
				}
			}
			finally
			{
			    Monitor.Exit(sessionFibers);
			}
						
		}

		/// <summary>
		/// Unregister fiber in session. Register fact of session completion is fiber count is 0
		/// Session state is changed
		/// </summary>
		protected void UnRegister()
		{
            CxSession session;

			Monitor.Enter(ThreadMap);
			try
			{                
                ThreadMap.Remove(m_Thread);

				session = Context.Session;
				session.Fibers.Remove(this);                

				// The last fiber to leave sets the final session state from the intermediate
				// state; with none set, the session is done.
				if (session.Fibers.Count == 0)
				{
					try
					{

						if (session.IntermediateState == NxIntermediateState.InFailing)
							session.MarkFailed();
						else if (session.IntermediateState == NxIntermediateState.InKilling)
							session.MarkKilled();
						else if (session.IntermediateState == NxIntermediateState.InStopping)
							session.MarkStopped();
						else
							session.MarkDone();
					}
					catch{} // Session tries to send marking information to device, that unaccessible
				}
			}
			finally
			{
				Monitor.Exit(ThreadMap);
			}
        }


        protected void ReRegister(CxAbstractSessionFiber fiber)
        {
            Monitor.Enter(ThreadMap);
			try
			{                
                // The thread again maps to the outer fiber, which stays in the session list.
                ThreadMap[m_Thread] = fiber;
                                
				Context.Session.Fibers.Remove(this);                
			}
			finally
			{
				Monitor.Exit(ThreadMap);
			}
        }

		
		/// <summary>
		/// Mark step state and unregister thread
		/// </summary>
		protected virtual void HandleStopped()
		{
			// Locked on the fiber, the same lock Stop and Kill hold while interrupting or
			// aborting.
			Monitor.Enter(this);
			try
			{
				if (Step != null)
					Step.MarkStopped(Context);

                if (PrevSessionThread != null)
                    ReRegister(PrevSessionThread);                
                else
                    UnRegister();

			}
			finally
			{
				Monitor.Exit(this);
			}
		}
	
		
        /// <summary>
        /// If Failed - Write to log exception information,
        /// Mark fiber state as 'Fail',
        /// Terminate all fiber's inner sessions
        /// Abort current thread
        /// </summary>
        /// <param name="e">Exception caused fail</param>
		protected virtual void HandleFailed(Exception e)
		{
            try
            {
                 // Failure handling takes session control so it cannot overlap a pause or stop. An
                 // interrupt or abort while waiting is handled as a stop.
                 Context.Session.AcquireSessionControl(this);
            }
			catch(ThreadInterruptedException)
			{
				// Interrupted by another thread.
				HandleStopped();
				Thread.CurrentThread.Abort();
				return;
			}
			catch(ThreadAbortException)
			{
				// Aborted by another thread.
				HandleStopped();
				return;
			}
            
			try
			{
				
                // Set before other fibers are terminated, so their exceptions are treated as stops
                // rather than new failures.
                Context.Session.IntermediateState = NxIntermediateState.InFailing;
                ExResourceMsg resMes = AnalizeException(e);				
                
				CxSession.ErrorMessage(resMes,Context);

                if (Step != null)
                {
                    Step.Info = resMes.Message;
				    Step.MarkFailed(Context);
                }
                else
                    Context.Session.Info = resMes.Message;

                // This fiber leaves the session before the others are terminated, so the last one
                // out marks the session failed.
                if (PrevSessionThread == null)
                    UnRegister();
                else
                    ReRegister(PrevSessionThread);


                // Kills every other fiber, except the control fiber and fibers nested under it.
                TerminateSessionFibers(Context.Session,STOP_TIME_OUT, true);

                
				// A nested fiber aborts so its outer fiber on the same thread also unwinds.
				if (PrevSessionThread != null)
					Thread.CurrentThread.Abort();
				
				
			}
			finally
			{
                Context.Session.ReleaseSessionControl();                
			}
		}
        

		private ExResourceMsg AnalizeException(Exception exception)
		{
			ExResourceMsg resMes = null;
			// Log errors become ENGINE_010 and resource messages pass through unchanged. Anything
			// else becomes ENGINE_009 with the message and stack trace.
			if (exception is ExLogError)
			{								
                string resStr = "ENGINE_010";
                string[] args =new string[] {"ERROR_TEXT", exception.Message};
                resMes = ExResourceMsg.CreateMessage(resStr, args);
				
			}
			else if (exception is ExResourceMsg)
				resMes = (ExResourceMsg)exception;
			else
			{				
                string resStr = "ENGINE_009";
                string[] args =new string[] {"MESSAGE", exception.Message,"STACK",exception.StackTrace};
                resMes = ExResourceMsg.CreateMessage(resStr, args);
			}

			return resMes;
		}


		/// <summary>
		/// Create session control for session. Used when there are no fibers to pause or stop.
		/// Copy context from the first fiber - segment
		/// </summary>
		/// <param name="session">Session object</param>
		/// <returns>Fiber used to create context</returns>
		private static  CxAbstractSessionFiber GetPseudoFiberSessionControl(CxSession session, int timeout)
		{
			CxContext context = new CxContext();
			context.Session = session;

			CxAbstractSessionFiber controlFiber = new CxSyncSessionFiber(null,context);
			if (!session.AcquireSessionControl(controlFiber, timeout))
				throw new Exception("Can't obtain control over session. Most probably session " +
					"is stopping,killing or failing.");
			return controlFiber;		
        }



		/// <summary>
		/// Interrupts session and all fibers that use another threads.
		/// </summary>    
		private static  bool TerminateSession(CxSession session,int timeout,bool useKill,NxIntermediateState intermediateState)
		{
			CxAbstractSessionFiber controlFiber = GetPseudoFiberSessionControl(session, timeout);		
			try
			{     				
				// Set under session control so fibers that end now report stopped or killed, not
				// failed.
				session.IntermediateState = intermediateState;

				return TerminateSessionFibers(session,timeout,useKill);
			}
			finally
			{
				session.ReleaseSessionControl();
			}
		}


        /// <summary>
        /// Terminate unstopped session  fibers
        /// </summary>    
        protected static  bool TerminateSessionFibers(CxSession session,int timeout,bool useKill)
        {            
            bool res = true;
            
            ArrayList sessionFibers;
            ArrayList fibersLock;

            Monitor.Enter(fibersLock = session.Fibers);
            try
            {                
                // A copy is iterated because Kill unregisters fibers from the session list.
                lock (ThreadMap)
                    sessionFibers = new ArrayList(session.Fibers);			

                CxAbstractSessionFiber controlFiber = session.ControlFiber;
				
                foreach (CxAbstractSessionFiber fiber in sessionFibers)
                    if ((fiber != controlFiber) && (!fiber.IsPrevFiberTo(controlFiber)))
                    {
                        if (useKill)
                            fiber.Kill(timeout, sessionFibers);
                        else
                        {							
                            if (!fiber.Stop(timeout))
                                res = false;
                        }
                    }
			}
			finally
			{
				Monitor.Exit(fibersLock);
			}

		    return res;
        }
       

		
		
		/// <summary>
		/// True when this fiber is an outer fiber of the given one, at any depth.
		/// </summary>
		public bool IsPrevFiberTo(CxAbstractSessionFiber fiber)
		{
			if (fiber.PrevSessionThread == null)
				return false;

			if (fiber.PrevSessionThread == this)
				return true;

			return IsPrevFiberTo(fiber.PrevSessionThread);
	    }

		private void Init(ThreadStart threadFunc, CxContext context, IxCreateStep createStep)
		{
			m_ThreadFunc = threadFunc;
			// The context is copied so steps set on this fiber do not change the caller's context.
			m_Context = new CxContext(context);
			m_CreateStep =  createStep;
		}

		protected static Hashtable ThreadMap
		{
			get 
			{
				// Lazy creation is not locked, so the first access must not race.
				if (m_ThreadMap == null)
				{
                    m_ThreadMap = new Hashtable();
				}
				
				return m_ThreadMap;
			}
		}
	}   
  

	/// <summary>
	/// Runs the work inline on the calling thread. When that thread already has a fiber, this one
	/// nests under it and does not own the thread.
	/// </summary>
	public class CxSyncSessionFiber : CxAbstractSessionFiber
	{		
		private CxAbstractSessionFiber m_PrevSessionThread;

		public CxSyncSessionFiber(ThreadStart threadFunc, CxContext context) : base(threadFunc,context)
		{
            m_PrevSessionThread = null;
		}

        public CxSyncSessionFiber(ThreadStart threadFunc, CxContext context, IxCreateStep createStep) : 
            base(threadFunc, context, createStep)
        {
        }

		public override bool IsThreadOwner
		{
			get
			{
				return (m_PrevSessionThread == null);
			}
		}
		
		protected override CxAbstractSessionFiber PrevSessionThread
		{
			get { return m_PrevSessionThread; }
		}

		public override void Run(String name)
		{
            m_Thread = Thread.CurrentThread; 

			// An existing mapping makes this a nested fiber; Stop and Kill then leave the thread
			// to the outer fiber.
			if  (ThreadMap.ContainsKey(m_Thread))
                m_PrevSessionThread = (CxAbstractSessionFiber)ThreadMap[m_Thread];
            
			this.ExceptionSafeFunc();
            base.RunSuccessCheck();
        }        
	}    
}
