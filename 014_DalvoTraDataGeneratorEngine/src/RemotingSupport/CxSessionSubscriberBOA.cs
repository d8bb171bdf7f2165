/*
 * Carries session events to a remote session subscriber. Proxies forward each event as a
 * SessionEvent request carrying the message, and the receiving side reads that message back and
 * calls the real subscriber. A request for any other method raises ExSenderError.
 */
using System;

using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	public class CxSessionSubscriberBOA: CxAbstractBOA, IxSessionSubscriber
	{
		protected override Type TargetClass
		{
			get
			{
				return typeof(IxSessionSubscriber);
			}
		}

		private IxSessionSubscriber Subsriber
		{
			get
			{
				return (IxSessionSubscriber)Reference.TargetObject;
			}
		}

	  const string SESSION_EVENT_METHOD_NAME = "SessionEvent";
		
		public CxSessionSubscriberBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, string connectionId): base(communicator, reference, isProxy, connectionId)
		{
		}
	  
		#region IxSessionSubscriber Members

		public void SessionEvent(ExSessionMessage mes)
		{
			// A message without a session has no session id to map to a connection, so it is not
			// sent.
			if(mes.Session==null)
			{
				return;
			}
			string connectionId = CxSessionBOA.GetConnectionId(mes.Session.SessionId);
			// Only events for sessions on this proxy's own connection are forwarded.
			if(connectionId != base.ConnectionId)
			{
				return;
			}

			CxRequestMessage request = new CxRequestMessage(TargetClass, SESSION_EVENT_METHOD_NAME, Reference.TargetObjectId);
			request.Parameters.Add(mes);
		
			try
			{
				this.Communicator.Invoke(request, ConnectionId, 10000);
			}
			catch (ExCommunicatorError exError)
			{
				// Communicator failures surface as an ENGINE_064 resource message that carries the
				// error text.
				throw DalvoTra.Utils.ExResourceMsg.CreateMessage("ENGINE_064", "ERROR_TEXT", exError.Message);
			}
		}

		public override CxMethodInfo GetMethodInfo(CxRequestMessage request)
		{
			if(request.TargetMethod == SESSION_EVENT_METHOD_NAME)
			{
				return new CxMethodInfo(this.TargetClass, SESSION_EVENT_METHOD_NAME, false, new Type[]{typeof(ExSessionMessage)}, null);
			}
			return null;
		}

		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage response = new CxResponseMessage(request);
			if(request.TargetMethod == SESSION_EVENT_METHOD_NAME)
			{
				ExSessionMessage mes = (ExSessionMessage)request.Parameters[0];
				this.Subsriber.SessionEvent(mes);
			}
			else 
			{
				throw new ExSenderError("Method " + request.TargetMethod + " not found.");
			}
			return response;
		}

		#endregion

		/// <summary>
		/// Proxies unsubscribe from CxSession session events before disposal; the server side does
		/// nothing here.
		/// </summary>
		public override void DoBeforeDispose()
		{
			if(IsProxy)
			{
				CxSession.UnSubsribeOnSession(this);
			}
		}
	}
}
