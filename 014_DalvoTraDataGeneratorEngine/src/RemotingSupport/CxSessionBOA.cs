/*
 * Carries a CxSession across a remoting connection. On the calling side, the instance methods and
 * static helpers build a CxRequestMessage naming a session method and send it through the
 * communicator. On the serving side, LocalInvoke matches the same names and calls the real
 * CxSession or its static subscription methods. GetMethodInfo gives the remoting layer each
 * method's parameter and result types. Both Run paths record the session BOA in a static map by
 * session id, which DoBeforeDispose clears. Subscriber objects are wrapped in their own BOAs and
 * kept in a second static table, so an unsubscribe can send the same reference that the subscribe
 * sent.
 */
using System;
using System.Collections;
using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport {

	/// <summary>
	/// This class is good for just one connectionId
	/// Do not share instances between connectionId's
	/// </summary>
	public class CxSessionBOA : DalvoTra.Remoting.CxAbstractBOA
	{
		/// <summary>
		/// These names are what travels on the wire and are matched by string in GetMethodInfo and
		/// LocalInvoke, so the caller side and the serving side must use identical spellings,
		/// including the "Subsribe" ones.
		/// </summary>
		private const string RUN_METHOD_NAME                     = "Run";
		private const string GETSTATUS_METHOD_NAME               = "get_Status";
		private const string START_METHOD_NAME                   = "Start";
		private const string PAUSE_METHOD_NAME                   = "Pause";
		private const string RESUME_METHOD_NAME                  = "Resume";
		private const string STOP_METHOD_NAME                    = "Stop";
		private const string KILL_METHOD_NAME                    = "Kill";
		private const string WAITFOR1_METHOD_NAME                = "WaitFor1";
		private const string WAITFOR2_METHOD_NAME                = "WaitFor2";
		private const string SUBSRIBE_ON_SESSION_METHOD_NAME     = "SubsribeOnSession";
		private const string SUBSRIBE_ON_STEP_METHOD_NAME        = "SubsribeOnStep";
		private const string SUBSRIBE_ON_DETAIL_METHOD_NAME      = "SubsribeOnDetailMessage";
		private const string SUBSRIBE_ON_ERROR_METHOD_NAME       = "SubsribeOnErrorMessage";
		private const string UNSUBSRIBE_ON_SESSION_METHOD_NAME   = "UnSubsribeOnSession";
		private const string UNSUBSRIBE_ON_STEP_METHOD_NAME      = "UnSubsribeOnStep";
		private const string UNSUBSRIBE_ON_DETAIL_METHOD_NAME    = "UnSubsribeOnDetailMessage";
		private const string UNSUBSRIBE_ON_ERROR_METHOD_NAME     = "UnSubsribeOnErrorMessage";

		/// <summary>
		/// Assigned only by the client-side Run and by the Run branch of LocalInvoke; it is the key
		/// DoBeforeDispose removes from the registry.
		/// </summary>
		private System.Guid m_SessionId;
		private CxNotifier  m_Notifier;

		/// <summary>
		/// Shared by every instance, created on the first AddSessionBOA, and treated as "not found"
		/// by the lookups while still null.
		/// </summary>
		private static Hashtable m_SessionToConnectionMap;

		public CxNotifier Notifier
		{
			get{ return m_Notifier; }
		}

		public System.Guid SessionId
		{
			get{ return m_SessionId; }
		}

		protected override Type TargetClass 
		{
			get { return typeof(CxSession); }
		}

		private CxSession Session
		{
			// Only usable where the reference points at a real CxSession, that is, on the side
			// that runs LocalInvoke.
			get{ return (CxSession)(this.Reference.TargetObject); }
		}

		public CxSessionBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, String connectionId):
			base(communicator, reference, isProxy, connectionId)
		{
			// Each BOA owns a notifier bound to the same communicator and connection it was
			// created with.
			m_Notifier = new CxNotifier(communicator, connectionId);
		}

		/// <summary>
		/// Static because no session object exists yet; the request carries no target object id,
		/// and the call passes -1 where the status query passes 2000.
		/// </summary>
		public static CxSessionBOA Run(CxAbstractCommunicator communicator, System.String connectionId, CxSessionRunInfo runInfo)
		{
			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), RUN_METHOD_NAME);
			request.Parameters.Add(runInfo);
			CxResponseMessage response = communicator.Invoke(request, connectionId, -1);

			// Reads output slot 0 as the session BOA and slot 1 as its id, matching the order in
			// which the Run branch of LocalInvoke adds them.
			CxSessionBOA sessionBOA = (CxSessionBOA)(response.OutParameters[0]);
			System.Guid sessionId = (System.Guid)(response.OutParameters[1]);
			sessionBOA.m_SessionId = sessionId;

			CxSessionBOA.AddSessionBOA(sessionBOA, sessionId);
			return sessionBOA;
		}

		public NxStatus Status
		{
			get
			{
				CxRequestMessage request = new CxRequestMessage(this.TargetClass, GETSTATUS_METHOD_NAME, this.Reference.TargetObjectId);
				// Unlike the control calls, which pass -1, the status query passes 2000 to Invoke.
				CxResponseMessage response = this.Communicator.Invoke(request, this.ConnectionId, 2000);

				return (NxStatus)(response.OutParameters[0]);
			}
		}

		public void Start(bool isAsync)
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, START_METHOD_NAME, this.Reference.TargetObjectId);
			// The flag travels as parameter 0, which LocalInvoke casts back to bool.
			request.Parameters.Add(isAsync);
			this.Communicator.Invoke(request, this.ConnectionId, -1);
		}

		public bool Pause()
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, PAUSE_METHOD_NAME, this.Reference.TargetObjectId);
			CxResponseMessage response = this.Communicator.Invoke(request, this.ConnectionId, -1);

			// Pause, Resume and Stop each return the bool placed in output slot 0 by the matching
			// LocalInvoke branch.
			return (bool)(response.OutParameters[0]);
		}

		public bool Resume()
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, RESUME_METHOD_NAME, this.Reference.TargetObjectId);
			CxResponseMessage response = this.Communicator.Invoke(request, this.ConnectionId, -1);

			return (bool)(response.OutParameters[0]);
		}

		public bool Stop()
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, STOP_METHOD_NAME, this.Reference.TargetObjectId);
			CxResponseMessage response = this.Communicator.Invoke(request, this.ConnectionId, -1);

			return (bool)(response.OutParameters[0]);
		}

		public void Kill()
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, KILL_METHOD_NAME, this.Reference.TargetObjectId);
			this.Communicator.Invoke(request, this.ConnectionId, -1);
		}

		public void WaitFor()
		{
			// The two overloads are sent under different names, WaitFor1 and WaitFor2, because
			// dispatch matches on the name alone and never inspects parameter counts.
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, WAITFOR1_METHOD_NAME, this.Reference.TargetObjectId);
			this.Communicator.Invoke(request, this.ConnectionId, -1);
		}

		public void WaitFor(int time)
		{
			CxRequestMessage request = new CxRequestMessage(this.TargetClass, WAITFOR2_METHOD_NAME, this.Reference.TargetObjectId);
			request.Parameters.Add(time);
			this.Communicator.Invoke(request, this.ConnectionId, -1);
		}

		/// <summary>
		/// The BOA each subscriber was subscribed through, by connection and interface, so that an
		/// unsubscribe sends the reference the session holds.
		/// </summary>
		private static Hashtable m_SubscriberBOAs = new Hashtable();

		/// <summary>
		/// Returns the inner table for one connection and interface pair, creating it on first use;
		/// connection "A" with IxStepSubscriber gives the key "A|" followed by that interface's
		/// full name. Callers hold the lock on m_SubscriberBOAs because this may insert.
		/// </summary>
		private static Hashtable SubscriberBOAs(string connectionId, Type interfaceClass)
		{
			string key = connectionId + "|" + interfaceClass.FullName;
			Hashtable boas = (Hashtable)m_SubscriberBOAs[key];
			if( boas == null)
			{
				boas = new Hashtable();
				m_SubscriberBOAs[key] = boas;
			}
			return boas;
		}

		/// <summary>
		/// Removes and returns the stored BOA under the lock; it returns null if the subscriber was
		/// never registered on this connection or was already taken, which lets the unsubscribe
		/// methods return early.
		/// </summary>
		private static CxAbstractBOA TakeSubscriberBOA(string connectionId, Type interfaceClass, object subsriber)
		{
			lock(m_SubscriberBOAs)
			{
				Hashtable boas = SubscriberBOAs(connectionId, interfaceClass);
				CxAbstractBOA subscriberBOA = (CxAbstractBOA)boas[subsriber];
				boas.Remove(subsriber);
				return subscriberBOA;
			}
		}

		public static void SubsribeOnSession(CxAbstractCommunicator communicator, string connectionId, IxSessionSubscriber subsriber)
		{
			// The wrapper BOA is stored before the remote call so a later unsubscribe can find it;
			// subscribing the same object again on the same connection and interface replaces the
			// earlier entry.
			CxAbstractBOA subscriberBOA = communicator.CreateBOA(subsriber, typeof(IxSessionSubscriber), connectionId);
			lock(m_SubscriberBOAs) SubscriberBOAs(connectionId, typeof(IxSessionSubscriber))[subsriber] = subscriberBOA;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), SUBSRIBE_ON_SESSION_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			// All subscribe and unsubscribe requests pass 2000 to Invoke, as the status query
			// does.
			communicator.Invoke(request, connectionId, 2000);
		}

		public static void SubsribeOnStep(CxAbstractCommunicator communicator, string connectionId, IxStepSubscriber subsriber)
		{
			CxAbstractBOA subscriberBOA = communicator.CreateBOA(subsriber, typeof(IxStepSubscriber), connectionId);
			lock(m_SubscriberBOAs) SubscriberBOAs(connectionId, typeof(IxStepSubscriber))[subsriber] = subscriberBOA;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), SUBSRIBE_ON_STEP_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
		}

		public static void SubsribeOnDetailMessage(CxAbstractCommunicator communicator, string connectionId, IxMessageSubscriber subsriber)
		{
			CxAbstractBOA subscriberBOA = communicator.CreateBOA(subsriber, typeof(IxMessageSubscriber), connectionId);
			lock(m_SubscriberBOAs) SubscriberBOAs(connectionId, typeof(IxMessageSubscriber))[subsriber] = subscriberBOA;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), SUBSRIBE_ON_DETAIL_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
		}

		public static void SubsribeOnErrorMessage(CxAbstractCommunicator communicator, string connectionId, IxErrorSubscriber subsriber)
		{
			CxAbstractBOA subscriberBOA = communicator.CreateBOA(subsriber, typeof(IxErrorSubscriber), connectionId);
			lock(m_SubscriberBOAs) SubscriberBOAs(connectionId, typeof(IxErrorSubscriber))[subsriber] = subscriberBOA;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), SUBSRIBE_ON_ERROR_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
		}


		public static void UnSubsribeOnSession(CxAbstractCommunicator communicator, string connectionId, IxSessionSubscriber subsriber)
		{
			// Taking the entry first means a second unsubscribe of the same object finds nothing
			// and sends no request.
			CxAbstractBOA subscriberBOA = TakeSubscriberBOA(connectionId, typeof(IxSessionSubscriber), subsriber);
			if( subscriberBOA == null)
				return;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), UNSUBSRIBE_ON_SESSION_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
			// The BOA is disposed only after the request carrying its reference has been sent.
			communicator.DisposeBOA(subscriberBOA);
		}

		public static void UnSubsribeOnStep(CxAbstractCommunicator communicator, string connectionId, IxStepSubscriber subsriber)
		{
			// Same take, send and dispose order as UnSubsribeOnSession, for step subscribers.
			CxAbstractBOA subscriberBOA = TakeSubscriberBOA(connectionId, typeof(IxStepSubscriber), subsriber);
			if( subscriberBOA == null)
				return;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), UNSUBSRIBE_ON_STEP_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
			communicator.DisposeBOA(subscriberBOA);
		}

		public static void UnSubsribeOnDetailMessage(CxAbstractCommunicator communicator, string connectionId, IxMessageSubscriber subsriber)
		{
			// Same take, send and dispose order as UnSubsribeOnSession, for detail-message
			// subscribers.
			CxAbstractBOA subscriberBOA = TakeSubscriberBOA(connectionId, typeof(IxMessageSubscriber), subsriber);
			if( subscriberBOA == null)
				return;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), UNSUBSRIBE_ON_DETAIL_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
			communicator.DisposeBOA(subscriberBOA);
		}

		public static void UnSubsribeOnErrorMessage(CxAbstractCommunicator communicator, string connectionId, IxErrorSubscriber subsriber)
		{
			// Same take, send and dispose order as UnSubsribeOnSession, for error subscribers.
			CxAbstractBOA subscriberBOA = TakeSubscriberBOA(connectionId, typeof(IxErrorSubscriber), subsriber);
			if( subscriberBOA == null)
				return;

			CxRequestMessage request = new CxRequestMessage(typeof(CxSession), UNSUBSRIBE_ON_ERROR_METHOD_NAME);
			request.Parameters.Add(subscriberBOA.Reference);

			communicator.Invoke(request, connectionId, 2000);
			communicator.DisposeBOA(subscriberBOA);
		}

		/// <summary>
		/// Maps a request name to its signature and returns null for unknown names. The third
		/// argument is true for Run and the subscription methods, which are sent without a target
		/// object id, and false for calls on an existing session.
		/// </summary>
		public override CxMethodInfo GetMethodInfo(CxRequestMessage request)
		{
			if( request.TargetMethod == RUN_METHOD_NAME)
				return new CxMethodInfo(TargetClass, RUN_METHOD_NAME, true, new Type[]{typeof(CxSessionRunInfo)}, new Type[]{this.TargetClass, typeof(System.Guid)});
			else if( request.TargetMethod == GETSTATUS_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, START_METHOD_NAME, false, null, new Type[]{ typeof(NxStatus) } );
			else if( request.TargetMethod == START_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, START_METHOD_NAME, false, new Type[]{ typeof(bool) }, null);
			else if( request.TargetMethod == PAUSE_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, PAUSE_METHOD_NAME, false, null, new Type[]{ typeof(bool) });
			else if( request.TargetMethod == RESUME_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, RESUME_METHOD_NAME, false, null, new Type[]{ typeof(bool) });
			else if( request.TargetMethod == STOP_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, STOP_METHOD_NAME, false, null, new Type[]{ typeof(bool) });
			else if( request.TargetMethod == KILL_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, KILL_METHOD_NAME, false, null, null);
			else if( request.TargetMethod == WAITFOR1_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, WAITFOR1_METHOD_NAME, false, null, null);
			else if( request.TargetMethod == WAITFOR2_METHOD_NAME)
				return new CxMethodInfo(this.TargetClass, WAITFOR2_METHOD_NAME, false, new Type[]{ typeof(int) }, null);
			else if( request.TargetMethod == SUBSRIBE_ON_SESSION_METHOD_NAME)
				return new CxMethodInfo(TargetClass, SUBSRIBE_ON_SESSION_METHOD_NAME, true, new Type[]{typeof(IxSessionSubscriber)}, null);
			else if( request.TargetMethod == SUBSRIBE_ON_STEP_METHOD_NAME)
				return new CxMethodInfo(TargetClass, SUBSRIBE_ON_STEP_METHOD_NAME, true, new Type[]{typeof(IxStepSubscriber)}, null);
			else if( request.TargetMethod == SUBSRIBE_ON_DETAIL_METHOD_NAME)
				return new CxMethodInfo(TargetClass, SUBSRIBE_ON_DETAIL_METHOD_NAME, true, new Type[]{typeof(IxMessageSubscriber)}, null);
			else if( request.TargetMethod == SUBSRIBE_ON_ERROR_METHOD_NAME)
				return new CxMethodInfo(TargetClass, SUBSRIBE_ON_ERROR_METHOD_NAME, true, new Type[]{typeof(IxErrorSubscriber)}, null);
			else if( request.TargetMethod == UNSUBSRIBE_ON_SESSION_METHOD_NAME)
				return new CxMethodInfo(TargetClass, UNSUBSRIBE_ON_SESSION_METHOD_NAME, true, new Type[]{typeof(IxSessionSubscriber)}, null);
			else if( request.TargetMethod == UNSUBSRIBE_ON_STEP_METHOD_NAME)
				return new CxMethodInfo(TargetClass, UNSUBSRIBE_ON_STEP_METHOD_NAME, true, new Type[]{typeof(IxStepSubscriber)}, null);
			else if( request.TargetMethod == UNSUBSRIBE_ON_DETAIL_METHOD_NAME)
				return new CxMethodInfo(TargetClass, UNSUBSRIBE_ON_DETAIL_METHOD_NAME, true, new Type[]{typeof(IxMessageSubscriber)}, null);
			else if( request.TargetMethod == UNSUBSRIBE_ON_ERROR_METHOD_NAME)
				return new CxMethodInfo(TargetClass, UNSUBSRIBE_ON_ERROR_METHOD_NAME, true, new Type[]{typeof(IxErrorSubscriber)}, null);
			else
				return null;
		}

		/// <summary>
		/// Serving side: performs the named call and returns any results in a response built from
		/// the request, in the output slot order the caller side reads.
		/// </summary>
		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage response = new CxResponseMessage(request);
		
			if( request.TargetMethod == RUN_METHOD_NAME)
			{
				CxSessionRunInfo runInfo = (CxSessionRunInfo)(request.Parameters[0]);
				// When the run info carries no repository, one is built from the connection
				// string, with UseCurrentFolder written as "TRUE" or "FALSE".
				if( runInfo.Repository == null)
				{
					CxRALRepository repos = new CxRALRepository();
					repos.SetParameter("ConnectionString", runInfo.RepositoryConnectionString);
					
					if( runInfo.UseCurrentFolder)
						repos.SetParameter("UseCurrentFolder", "TRUE");
					else
						repos.SetParameter("UseCurrentFolder", "FALSE");

					runInfo.Repository = repos;
				}
				CxSessionWorkFlow workFlow = new CxSessionWorkFlow(runInfo);
				
				CxSession session = workFlow.CreateSessionObject();
				// The new BOA is created on this BOA's connection, so GetConnectionId later
				// reports the connection that requested the run.
				CxSessionBOA sessionBOA = (CxSessionBOA)(base.Communicator.CreateBOA(session, base.ConnectionId));
				sessionBOA.m_SessionId = session.SessionId;
				CxSessionBOA.AddSessionBOA(sessionBOA, session.SessionId);

				// Async is a bit in Options; only a nonzero masked value starts the session
				// asynchronously.
				bool isAsync = ((runInfo.Options & NxSessionOption.Async) != 0);
				session.Start(isAsync);

				// Slot order here, reference then id, must match the reads in the static Run.
				response.OutParameters.Add(sessionBOA.Reference);
				response.OutParameters.Add(session.SessionId);
			}
			else if( request.TargetMethod == GETSTATUS_METHOD_NAME)
			{
				response.OutParameters.Add(this.Session.Status);
			}
			else if( request.TargetMethod == START_METHOD_NAME)
			{
				bool isAsync = (bool)(request.Parameters[0]);

				this.Session.Start(isAsync);
			}
			else if( request.TargetMethod == PAUSE_METHOD_NAME)
			{
				response.OutParameters.Add(this.Session.Pause());
			}
			else if( request.TargetMethod == RESUME_METHOD_NAME)
			{
				response.OutParameters.Add(this.Session.Resume());
			}
			else if( request.TargetMethod == STOP_METHOD_NAME)
			{
				response.OutParameters.Add(this.Session.Stop());
			}
			else if( request.TargetMethod == KILL_METHOD_NAME)
			{
				this.Session.Kill();
			}
			else if( request.TargetMethod == WAITFOR1_METHOD_NAME)
			{
				this.Session.WaitFor();
			}
			else if( request.TargetMethod == WAITFOR2_METHOD_NAME)
			{
				int time =(int)(request.Parameters[0]);

				this.Session.WaitFor(time);
			}
			else if( request.TargetMethod == SUBSRIBE_ON_SESSION_METHOD_NAME)
			{
				// Subscription requests call static CxSession methods, so they do not use this
				// BOA's target object.
				CxSession.SubsribeOnSession( (IxSessionSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == UNSUBSRIBE_ON_SESSION_METHOD_NAME)
			{
				CxSession.UnSubsribeOnSession( (IxSessionSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == SUBSRIBE_ON_STEP_METHOD_NAME)
			{
				CxSession.SubsribeOnStep( (IxStepSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == UNSUBSRIBE_ON_STEP_METHOD_NAME)
			{
				CxSession.UnSubsribeOnStep( (IxStepSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == SUBSRIBE_ON_DETAIL_METHOD_NAME)
			{
				CxSession.SubsribeOnDetailMessage( (IxMessageSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == UNSUBSRIBE_ON_DETAIL_METHOD_NAME)
			{
				CxSession.UnSubsribeOnDetailMessage( (IxMessageSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == SUBSRIBE_ON_ERROR_METHOD_NAME)
			{
				CxSession.SubsribeOnErrorMessage( (IxErrorSubscriber)(request.Parameters[0]));
			}
			else if( request.TargetMethod == UNSUBSRIBE_ON_ERROR_METHOD_NAME)
			{
				CxSession.UnSubsribeOnErrorMessage( (IxErrorSubscriber)(request.Parameters[0]));
			}
			else
				throw new ExSenderError("Method "+ request.TargetMethod + " not found.");

			return response;
		}

		public override void DoBeforeDispose()
		{
			// Removes the registry entry so that GetSessionBOA no longer returns this BOA once it
			// is disposed.
			CxSessionBOA.RemoveSessionBOA(m_SessionId);
		}

		public static CxSessionBOA GetSessionBOA(System.Guid sessionId)
		{
			if( m_SessionToConnectionMap == null)
				return null;

			return (CxSessionBOA)(m_SessionToConnectionMap[sessionId]);
		}

		/// <summary>
		/// Returns null when no BOA is registered for the session id.
		/// </summary>
		public static String GetConnectionId(System.Guid sessionId)
		{
			CxSessionBOA sessionBOA = GetSessionBOA(sessionId);
			if( sessionBOA == null)
				return null;
			return sessionBOA.ConnectionId;
		}

		private static void AddSessionBOA(CxSessionBOA sessionBOA, System.Guid sessionId)
		{
			if( m_SessionToConnectionMap == null)
				m_SessionToConnectionMap = new Hashtable();

			// Indexer assignment replaces any existing entry for the same id instead of failing.
			m_SessionToConnectionMap[sessionId] = sessionBOA;
		}

		private static void RemoveSessionBOA(System.Guid sessionId)
		{
			if( m_SessionToConnectionMap == null)
			{
				return;
			}

			// Removing an id that is not present leaves the Hashtable unchanged.
			m_SessionToConnectionMap.Remove(sessionId);
		}
	}
}
