/*
 * Adapts the error subscriber interface to the remoting layer. On the proxy side, ErrorEvent
 * forwards a session error as a request to the connection that owns that session. On the receiving
 * side, LocalInvoke unpacks the request and calls the real subscriber. GetMethodInfo describes the
 * one remotable method so requests can be matched.
 */
using System;
using DalvoTra.DataGenerator;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.Remoting;
using DalvoTra.Utils;


namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	/// <summary>
	/// Business object adapter for IxErrorSubscriber interface.
	/// </summary>
	public class CxErrorSubscriberBOA : CxAbstractBOA, IxErrorSubscriber
	{
		/// <summary>
		/// The same name must be used in ErrorEvent, GetMethodInfo and LocalInvoke.
		/// </summary>
		private const string ERROR_EVENT_METHOD_NAME = "ErrorEvent";
		

		protected override Type TargetClass
		{
			get{ return typeof(IxErrorSubscriber); }
		}

		private IxErrorSubscriber Subsriber
		{
			get {return (IxErrorSubscriber)Reference.TargetObject;}
		}


		/// <summary>
		/// IxErrorSubscriber constructor.
		/// </summary>
		public CxErrorSubscriberBOA(DalvoTra.Remoting.CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, String connectionId) : base(communicator, reference, isProxy,connectionId)
		{
		}

		public void ErrorEvent(CxContextData context,ExResourceMsg mes)
		{
			CxSessionData sessData = context.Session;
			// Errors that have no session are dropped, not forwarded.
			if (sessData == null)
				return;

			string connId = CxSessionBOA.GetConnectionId(sessData.SessionId);
			// Errors from sessions whose connection id differs from this adapter's are skipped, so
			// each connection gets only its own sessions' errors.
			if (connId != ConnectionId)
				return;

			CxRequestMessage message =new CxRequestMessage(TargetClass, ERROR_EVENT_METHOD_NAME, Reference.TargetObjectId);

			message.Parameters.Add(context);
			message.Parameters.Add(mes);

			// Communicator failures are rethrown as resource message ENGINE_064 carrying the
			// original error text.
			try
			{
				Communicator.Invoke(message, ConnectionId, 10000);
			}
			catch(ExCommunicatorError e)
			{
			    string resStr = "ENGINE_064";
                string[] args =new string[] {"ERROR_TEXT", e.Message};
                throw ExResourceMsg.CreateMessage(resStr, args);
			}
		}

		public override CxMethodInfo GetMethodInfo(CxRequestMessage request)
		{
			if(request.TargetMethod == ERROR_EVENT_METHOD_NAME)
			{
				// The type order must match the order in which ErrorEvent adds parameters.
				Type[] paramTypes = new Type[2];
				paramTypes[0] = typeof(CxContextData);
				paramTypes[1] = typeof(ExResourceMsg);

				return new CxMethodInfo(TargetClass, ERROR_EVENT_METHOD_NAME, false, paramTypes, null);
			}
			
			// Any other method name gets null.
			return null;
		}

		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage response = new CxResponseMessage(request);

			// Any other method name throws a plain Exception.
			if(request.TargetMethod == ERROR_EVENT_METHOD_NAME)
				Subsriber.ErrorEvent((CxContextData)request.Parameters[0],(ExResourceMsg)request.Parameters[1]);
			else
				throw new Exception("Method " + request.TargetMethod + " not found.");
            
			return response;
		}

		public override void DoBeforeDispose()
		{
			// Only a proxy removes itself from the session error subscribers.
			if (IsProxy)
			{
			    CxSession.UnSubsribeOnErrorMessage(this);
			}
		}
	}
}
