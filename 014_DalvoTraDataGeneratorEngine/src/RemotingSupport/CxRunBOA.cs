/*
 * Remoting adapter for CxRun that carries one call, NotifyPhysicalTableChange. The static sender
 * builds a request aimed at CxRun with that method name and the run id, and hands it to the
 * communicator for the given connection. On the receiving side, GetMethodInfo describes the method
 * as taking one string. LocalInvoke reads that string and calls CxRun.NotifyPhysicalTableChange,
 * returning a response built from the request. Both sides match on the same constant, so renaming
 * it changes the wire name.
 */
using System;

using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Entity; 

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	public class CxRunBOA : CxAbstractBOA
	{
		//--------------------------------------------
		// Constants 
		//--------------------------------------------
		private const string GET_NOTIFY_PHYSICAL_TABLE_CHANGE_METHOD_NAME = "NotifyPhysicalTableChange";
		protected override Type TargetClass { get { return typeof(CxRun);}}
		//--------------------------------------------
		// Constructors 
		//--------------------------------------------
		public CxRunBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, string connectionId)
			:base(communicator, reference, isProxy, connectionId)
		{				
		}
		//--------------------------------------------
		// Subscriber support 
		//--------------------------------------------
		public static void NotifyPhysicalTableChange(CxAbstractCommunicator communicator, string connectionId, string  runId)
		{
			CxRequestMessage request = new CxRequestMessage(typeof(CxRun), GET_NOTIFY_PHYSICAL_TABLE_CHANGE_METHOD_NAME );
			request.Parameters.Add(runId);
			communicator.Invoke(request, connectionId, -1);
		}
		//--------------------------------------------
		/// <summary>
		/// Преопределенная функция из CxAbstractBOA
		/// </summary>
		/// <param name="request"></param>
		/// <returns>Method's information</returns>
		public override CxMethodInfo GetMethodInfo(CxRequestMessage request)
		{
			// Any other method name gets null here.
			if (request.TargetMethod == GET_NOTIFY_PHYSICAL_TABLE_CHANGE_METHOD_NAME )
				return new CxMethodInfo(TargetClass, GET_NOTIFY_PHYSICAL_TABLE_CHANGE_METHOD_NAME , true, new Type[] {typeof(string)}, null);
			return null;
		}
		//--------------------------------------------
		public override CxResponseMessage LocalInvoke(CxRequestMessage request)
		{
			CxResponseMessage resp = new CxResponseMessage(request);
			if (request.TargetMethod == GET_NOTIFY_PHYSICAL_TABLE_CHANGE_METHOD_NAME )
			{
				// Parameter 0 is the single run id added by the static sender.
				string runId = (string)request.Parameters[0];
				CxRun.NotifyPhysicalTableChange(runId);
			}
			else 
				throw new Exception("Method " + request.TargetMethod + " not found.");
			return resp;
		}
		//--------------------------------------------
	}
}
