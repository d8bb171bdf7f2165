/*
 * Chooses the remoting wrapper for a referenced target type and builds it either as a proxy or as
 * the server-side object. The type checks run in a fixed order and the first assignable match
 * wins. A class implementing several subscriber interfaces, such as CxLoger, therefore gets
 * CxSessionSubscriberBOA, because the session check comes first. A type that matches no check
 * raises an Exception naming its full type name.
 */
using System;

using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	public class CxBOACreator: IxBOACreator
	{
		#region IxBOACreator Members

		/// <summary>
		/// Proxy and server objects differ only in the isProxy flag that is passed on.
		/// </summary>
		public CxAbstractBOA CreateProxyBOAObject(CxClassReference reference, CxAbstractCommunicator communicator, string connectionId)
		{
			return CreateBOAObject(reference, communicator, connectionId, true);
		}

		public CxAbstractBOA CreateServerBOAObject(CxClassReference reference, CxAbstractCommunicator communicator, string connectionId)
		{
			return CreateBOAObject(reference, communicator, connectionId, false);
		}

		#endregion

		#region Implimentation

		public CxAbstractBOA CreateBOAObject(CxClassReference reference, CxAbstractCommunicator communicator, string connectionId, bool isProxy)
		{
			if(typeof(CxSession).IsAssignableFrom(reference.TargetClass))
			{
				return new CxSessionBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(IxSessionSubscriber).IsAssignableFrom(reference.TargetClass))
			{
				return new CxSessionSubscriberBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(IxStepSubscriber).IsAssignableFrom(reference.TargetClass))
			{
				return new CxStepSubscriberBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(IxMessageSubscriber).IsAssignableFrom(reference.TargetClass))
			{
				return new CxMessageSubscriberBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(IxErrorSubscriber).IsAssignableFrom(reference.TargetClass))
			{
				return new CxErrorSubscriberBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(CxRegistrationBOA).IsAssignableFrom(reference.TargetClass))
			{
				return new CxRegistrationBOA(communicator, reference, isProxy, connectionId);
			}
			if(typeof(DalvoTra.DataGenerator.Entity.CxRun).IsAssignableFrom(reference.TargetClass))
			{
				return new CxRunBOA(communicator, reference, isProxy, connectionId);
			}

			// Reached only when none of the checks above matched the target type.
			throw new Exception("Unknown class " + reference.TargetClass.FullName);
		}

		#endregion
	}
}
