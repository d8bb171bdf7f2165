/*
 * Carries message-subscriber callbacks over the remoting communicator. On the proxy side,
 * MessageEvent packs the context and message into a request for the remote subscriber. On the
 * receiving side, GetMethodInfo describes that two-parameter signature, and LocalInvoke unpacks
 * the parameters in the same order and calls the real subscriber. Changing the parameter order in
 * one place requires the same change in the others.
 */
using System;

using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	public class CxMessageSubscriberBOA: CxAbstractBOA, IxMessageSubscriber
	{
		protected override Type TargetClass
		{
			get
			{
				return typeof(IxMessageSubscriber);
			}
		}

		private IxMessageSubscriber Subsriber
		{
			get
			{
				return (IxMessageSubscriber)Reference.TargetObject;
			}
		}

		private const string MESSAGE_EVENT_METHOD_NAME = "MessageEvent";
	  
		public CxMessageSubscriberBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, string connectionId): base(communicator, reference, isProxy, connectionId)
		{
		}
	  
		#region IxMessageSubscriber Members

		public void MessageEvent(CxContextData context, DalvoTra.Utils.ExResourceMsg mes)
		{
			// Events for sessions belonging to another connection are dropped, so each proxy
			// forwards only its own connection's messages.
			string connectionId = CxSessionBOA.GetConnectionId(context.Session.SessionId);
			if(connectionId != base.ConnectionId)
			{
				return;
			}

			CxRequestMessage request = new CxRequestMessage(TargetClass, MESSAGE_EVENT_METHOD_NAME, Reference.TargetObjectId);
			request.Parameters.Add(context);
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
			if(request.TargetMethod == MESSAGE_EVENT_METHOD_NAME)
			{
				return new CxMethodInfo(this.TargetClass, MESSAGE_EVENT_METHOD_NAME, false, new Type[]{typeof(CxContextData), typeof(DalvoTra.Utils.ExResourceMsg)}, null);
			}
			return null;
		}

		/// <summary>
		/// Parameters are read back in the order MessageEvent added them, context first and message
		/// second.
		/// </summary>
		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage response = new CxResponseMessage(request);
			if(request.TargetMethod == MESSAGE_EVENT_METHOD_NAME)
			{
				CxContextData context = (CxContextData)request.Parameters[0];
				DalvoTra.Utils.ExResourceMsg mes = (DalvoTra.Utils.ExResourceMsg)request.Parameters[1];
				this.Subsriber.MessageEvent(context, mes);
			}
			else 
			{
				throw new Exception("Method " + request.TargetMethod + " not found.");
			}
			return response;
		}

		#endregion

		/// <summary>
		/// Proxies unsubscribe from CxSession detail messages before disposal; the server side does
		/// nothing here.
		/// </summary>
		public override void DoBeforeDispose()
		{
			if(IsProxy)
			{
				CxSession.UnSubsribeOnDetailMessage(this);
			}
		}
	}
}
