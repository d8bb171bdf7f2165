/*
 * Adapts the step subscriber interface to the remoting layer. On the proxy side, StepEvent
 * forwards step messages to the connection that owns the session. On the receiving side,
 * LocalInvoke unpacks the request and calls the real subscriber. GetMethodInfo describes the
 * single remotable method.
 */
using System;
using DalvoTra.DataGenerator;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.Remoting;
using DalvoTra.Utils;


namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	/// <summary>
	/// Business object adapter for IxStepSubscriber interface.
	/// </summary>
	public class CxStepSubscriberBOA : CxAbstractBOA, IxStepSubscriber
	{
		/// <summary>
		/// The same name must be used in StepEvent, GetMethodInfo and LocalInvoke.
		/// </summary>
		private const string STEP_EVENT_METHOD_NAME = "StepEvent";
		

		protected override Type TargetClass
		{
			get{ return typeof(IxStepSubscriber); }
		}

		private IxStepSubscriber Subsriber
		{
			get {return (IxStepSubscriber)Reference.TargetObject;}
		}


		/// <summary>
		/// IxStepSubscriber constructor.
		/// </summary>
		public CxStepSubscriberBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, String connectionId) : base(communicator, reference, isProxy,connectionId)
		{
		}

		public void StepEvent(CxContextData context,ExStepMessage mes)
		{
			// Unlike the error adapter, there is no null check on context.Session here.
			string connId = CxSessionBOA.GetConnectionId(context.Session.SessionId);
			// Step events from sessions opened over another connection are not sent here.
			if (connId != ConnectionId)
				return;

			CxRequestMessage message =new CxRequestMessage(TargetClass, STEP_EVENT_METHOD_NAME, Reference.TargetObjectId);

			message.Parameters.Add(context);
			message.Parameters.Add(mes);

			// Communicator failures become resource message ENGINE_064 with the error text.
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
			if(request.TargetMethod == STEP_EVENT_METHOD_NAME)
			{
				// The type order must match the order in which StepEvent adds parameters.
				Type[] paramTypes = new Type[2];
				paramTypes[0] = typeof(CxContextData);
				paramTypes[1] = typeof(ExStepMessage);

				return new CxMethodInfo(TargetClass, STEP_EVENT_METHOD_NAME, false, paramTypes, null);
			}
			
			return null;
		}

		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage response = new CxResponseMessage(request);

			// Any other method name raises ExSenderError.
			if(request.TargetMethod == STEP_EVENT_METHOD_NAME)
				Subsriber.StepEvent((CxContextData)request.Parameters[0],(ExStepMessage)request.Parameters[1]);
			else
				throw new ExSenderError("Method " + request.TargetMethod + " not found.");
            
			return response;
		}

		public override void DoBeforeDispose()
		{
			// Only a proxy removes itself from the session step subscribers before disposal.
			if (IsProxy)
			{
			    CxSession.UnSubsribeOnStep(this);
			}
		}
	}
}
