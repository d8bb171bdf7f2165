/*
 * Keeps the tables of BOAs (object adapters) and moves calls and control messages between the
 * local side and a remote peer; transport is left to subclasses. BOAs live in a global table keyed
 * by reference id, or in one table per connection; lookups try the connection table first.
 * Outgoing Invoke swaps BOA parameters for their references and turns class references in the
 * reply back into BOAs. LocalInvoke does the reverse for incoming requests and checks argument
 * types against the method info. Dispose and close run the remote command first, unless
 * co-allocated, then the same command locally.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel.Design;

namespace DalvoTra.Remoting
{
	/// <summary>
	/// Summary description for CxAbstractCommunicator.
	/// </summary>
	public abstract class CxAbstractCommunicator
	{
		/// <summary>
		/// The first parameter of a command control message holds one of these names; the second
		/// holds the BOA reference for a dispose, or the connection id for a close.
		/// </summary>
		public const string DISPOSE_BOA_COMMAND		= "DISPOSE";
		public const string CLOSE_CONNECTION_COMMAND= "CLOSE";
		
		#region private members

		/// <summary>
		/// Keyed by boa.Reference.Id; used for BOAs registered with a null connection id.
		/// </summary>
		private Hashtable		m_GlobalBOAs;	// hashtable which consists of created BOAs
		/// <summary>
		/// Maps a connection id to its own Hashtable of BOAs keyed by reference id; a connection's
		/// table is created on first registration and dropped as a whole when the connection
		/// closes.
		/// </summary>
		private Hashtable		m_ConnectionBOAs;


		private IxBOACreator m_BOACreator;
		#endregion
		
		#region properties
		public abstract bool IsCoAllocated{get;}
		public abstract ICollection ConnectionIds
		{
			get;
		}
		protected IxBOACreator BOACreator
		{
			get{return m_BOACreator;}
		}
		#endregion
		
		#region public methods
		public abstract string Open(object data);

		public abstract bool IsOpened(string connectionId);

		
		/// <summary>
		/// This method sends message to the other side, waits for the responce and returns it
		/// </summary>
		/// <param name="message">Request message</param>
		/// <returns>Responce message</returns>
		protected abstract CxResponseMessage RemoteInvoke(
												CxRequestMessage message, 
												string connectionId, 
												int timeOut);
		
		protected abstract void RemoteCommand(CxControlMessage command, string connectionId);
		
		public CxAbstractCommunicator(IxBOACreator boaCreator)
		{
			m_GlobalBOAs = new Hashtable();
			m_ConnectionBOAs = new Hashtable();

			m_BOACreator = boaCreator;
		}


		/// <summary>
		/// Closes every connection that still reports itself open, ignoring any error, so that a
		/// collected communicator does not leave BOAs registered for live connections.
		/// </summary>
		~CxAbstractCommunicator()
		{
			foreach(string connectionId in this.ConnectionIds)
			{
				try
				{
					if(this.IsOpened(connectionId))
					{
						this.Close(connectionId);
					}
				}
				catch(Exception)
				{
					
				}
			}
			
		}

		
		/// <summary>
		/// This method closes a connection. All BOAs conntrolled by this communicator should be destroyed. All calls to the objects created by BOAs must fail.
		/// </summary>
		public void Close(string connectionId)
		{
			this.Close(connectionId, true);
		}

		/// <summary>
		/// The side that starts the close (isInitiator true) sends CLOSE to the peer, unless the
		/// communicator is co-allocated. A side that is reacting to a peer's close or to a failure
		/// passes false and only tears down locally.
		/// </summary>
		public void Close(string connectionId, bool isInitiator)
		{
			CxControlMessage closeConnectionMessage = this.BuildCloseConnectionCommand(connectionId);
			if(isInitiator)
			{
				if(! this.IsCoAllocated)
				{
					this.RemoteCommandWrapper(closeConnectionMessage, connectionId);
				}
			}

			this.LocalCommand(closeConnectionMessage, connectionId);
		}

		/// <summary>
		/// This method creates BOA to delegate calls to object
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="interfaceClass">This is class must be returned by obj.GetType().FullName</param>
		/// <returns>created BOA</returns>
		public CxAbstractBOA CreateBOA(Object obj, Type interfaceClass, string connectionId)
		{
			if(obj==null)
				return null;
			Type targetClass = interfaceClass;
			string boaId = Guid.NewGuid().ToString();
			
			CxObjectReference objReference = new CxObjectReference(targetClass, boaId, obj);
		
			CxAbstractBOA boa = this.m_BOACreator.CreateServerBOAObject(objReference, this, connectionId);
			if(connectionId == null)
			{
				this.RegisterStaticBOA(boa);
			}
			else
			{
				this.RegisterStaticBOA(boa, connectionId);
			}
			return boa;
		}
		
		public CxAbstractBOA CreateBOA(Object obj, string connectionId)
		{
			if(obj==null)
				return null;
			return this.CreateBOA(obj, obj.GetType(), connectionId);
		}
		
		/// <summary>
		/// This method creates BOA which can be used to create static objects.
		/// </summary>
		/// <param name="targetClass"></param>
		/// <returns></returns>
		public CxAbstractBOA CreateBOA(Type targetClass, string connectionId)
		{
			CxClassReference classReference = new CxClassReference(targetClass);
			CxAbstractBOA boa = this.m_BOACreator.CreateServerBOAObject(classReference, this, connectionId);
			if(connectionId == null)
			{
				this.RegisterStaticBOA(boa);
			}
			else
			{
				this.RegisterStaticBOA(boa, connectionId);
			}
			return boa;
		}
		
		/// <summary>
		/// This method disposes created boa. Objects controlled by boa must be destroyed. All calls that delegated to such objects must fail.
		/// </summary>
		/// <param name="boa"></param>
		public void DisposeBOA(CxAbstractBOA boa)
		{
			if(boa.IsDisposed)
				throw new ExCommunicatorError("BOA already disposed");

			CxControlMessage disposeCommand = this.BuildDisposeCommand(boa);
			
			if(! this.IsCoAllocated)
			{
				this.RemoteCommandWrapper(disposeCommand, boa.ConnectionId);
			}
			this.LocalCommand(disposeCommand, boa.ConnectionId);
		}

		/// <summary>
		/// Each BOA argument must be live and belong either to this connection or to none (global);
		/// it is sent as its Reference. An error reply is rethrown. When that error is an
		/// ExReceiverError, the connection is first closed locally without notifying the peer.
		/// </summary>
		public CxResponseMessage Invoke(CxRequestMessage request, string connectionId, int timeOut)
		{
			for(int i=0; i!=request.Parameters.Count; i++)
			{
				object param = request.Parameters[i];
				if(param is CxAbstractBOA)
				{
					CxAbstractBOA boa = (CxAbstractBOA) param;
					if(boa.IsDisposed)
						throw new ExSenderError("Parameter " + i.ToString() + " of request is disposed BOA.");

					if( boa.ConnectionId!=null && boa.ConnectionId != connectionId)
						throw new ExSenderError("Parameter " + i.ToString() + " of request is BOA from another connection.");

					request.Parameters[i] = ((CxAbstractBOA)param).Reference;
				}
			}

			CxResponseMessage response = this.RemoteInvokeWrapper(request, connectionId, timeOut);
			if(response.Error!=null)
			{
				if(response.Error is ExReceiverError)
				{
					this.Close(connectionId, false);
				}
				throw response.Error;
			}
			// A class reference in the reply becomes the matching registered BOA, or else a new
			// proxy BOA registered for this connection. That way, a second reference to the same
			// remote object reuses one proxy.
			for(int i=0; i!=response.OutParameters.Count; i++)
			{
				object param = response.OutParameters[i];
				if(param is CxClassReference)
				{
					CxClassReference parameterClassReference = (CxClassReference)param;
					CxAbstractBOA boa = this.FindBOA(connectionId, parameterClassReference );
					if(boa==null)
					{
						boa = this.m_BOACreator.CreateProxyBOAObject(
													parameterClassReference, 
													this, 
													connectionId);
						this.RegisterStaticBOA(boa, connectionId);
					}
					else if(boa.IsDisposed)
						throw new ExSenderError("Out parameter " + i.ToString() + "contains disposed boa.");
					
					response.OutParameters[i] = boa;
				}
			}
			return response;
		}

		#endregion // public methods
		
		/// <summary>
		/// Stores or overwrites the entry under the BOA's reference id in the global table.
		/// </summary>
		public void RegisterStaticBOA(CxAbstractBOA boa)
		{
			lock(m_GlobalBOAs)
			{
				this.m_GlobalBOAs[boa.Reference.Id] = boa;
			}
		}

		/// <summary>
		/// Creates the connection's table on first use, all under one lock, so two threads
		/// registering for a new connection cannot both add a table.
		/// </summary>
		public void RegisterStaticBOA(CxAbstractBOA boa, string connectionId)
		{
			Hashtable connectionTable = null;
			
			lock(this.m_ConnectionBOAs)
			{
				connectionTable = (Hashtable)this.m_ConnectionBOAs[connectionId];
				if(connectionTable == null)
				{
					connectionTable = new Hashtable();
					this.m_ConnectionBOAs.Add(connectionId, connectionTable);
					
				}
				connectionTable[boa.Reference.Id] = boa;
			}
		}

		
		/// <summary>
		/// Removes the BOA from its table, calls DoBeforeDispose ignoring any exception, and then
		/// marks it disposed even if that call threw. If its connection table is already gone, it
		/// returns before either step.
		/// </summary>
		private void UnRegisterBOA(CxAbstractBOA boa)
		{
			if(boa.ConnectionId !=null)
			{
				lock(this.m_ConnectionBOAs)
				{
					Hashtable connectionTable = (Hashtable)this.m_ConnectionBOAs[boa.ConnectionId];
					if(connectionTable == null)
					{
						return;
					}
				
					connectionTable.Remove(boa.Reference.Id);
				}
			}
			else
			{
				lock(this.m_GlobalBOAs)
				{
					this.m_GlobalBOAs.Remove(boa.Reference.Id);
				}
			}
			try
			{
				boa.DoBeforeDispose();
			}
			catch(Exception)
			{
				//ok
			}
			finally
			{
				boa.IsDisposed = true;	
			}
		}
		/// <summary>
		/// The table is detached under the lock; the BOAs are then disposed outside it, so
		/// DoBeforeDispose callbacks do not run while m_ConnectionBOAs is locked.
		/// </summary>
		private void UnRegisterConnectionBOAs(string connectionId)
		{
			Hashtable connectionBOAs = null;
			
			lock(this.m_ConnectionBOAs)
			{
				connectionBOAs = (Hashtable)this.m_ConnectionBOAs[connectionId];
				if(connectionBOAs==null)
					return;
				this.m_ConnectionBOAs.Remove(connectionId);
			}

			foreach(CxAbstractBOA boa in connectionBOAs.Values)
			{
				try
				{
					boa.DoBeforeDispose();
				}
				catch(Exception)
				{
					//ok
				}
				finally
				{
					boa.IsDisposed = true;
				}
			}
		}

		/*		
		---------------------- COMMUNICATION MECHANISMS -------------------
		*/
		
			
		
		/// <summary>
		/// This method tries to find BOA and call targetClass .objectId.method.
		/// If BOAs was not *found but request for TargetObjectId is null, then new BOA
		/// is created
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		protected CxResponseMessage LocalInvoke(
			CxRequestMessage request, 
			string connectionId, 
			int timeOut)
		{
			CxAbstractBOA boa = this.FindBOA(connectionId, request);
			
			// A request without an object id targets a class-level (static) BOA. If none exists
			// yet, one is created and registered for this connection.
			if(boa==null && request.ObjectId ==null)
			{
				boa = this.CreateBOA(request.TargetClass, connectionId);
			}
			
			if(boa ==null)
				return new CxResponseMessage(request, 
					new ExSenderError("Can't find adapter for " + request.TargetClass));

			CxResponseMessage response;
			CxMethodInfo methodInfo = boa.GetMethodInfo(request);
			// Only methods with known info are checked. CheckRequest throws instead of returning
			// an error response, so a mismatch leaves this method as an exception.
			if(methodInfo!=null)
				CheckRequest(methodInfo, request);

			// Class references among the arguments are replaced by the registered BOA, or by a new
			// proxy BOA, before the call. If no proxy can be created, an error response is
			// returned and the target is not called.
			for(int i=0; i!= request.Parameters.Count; i++)
			{
				object reqParameter = request.Parameters[i];
				if(reqParameter ==null || !(reqParameter is CxClassReference))
					continue;
				CxClassReference paramClassReference = (CxClassReference)reqParameter;
				
				CxAbstractBOA boaParam = this.FindBOA(connectionId, paramClassReference );
				if(boaParam== null)
				{
					boaParam = this.BOACreator.CreateProxyBOAObject(
																	paramClassReference,
																	this,
																	connectionId
																   );
					if(boaParam == null)
					{
						response = new CxResponseMessage(request, 
							new ExSenderError("Can't create adapter for class " + paramClassReference.TargetClass));
						return response;
					}
					this.RegisterStaticBOA(boaParam, connectionId);
					
				}

				request.Parameters[i] = boaParam;
			}


			// Exceptions from the target become an error response; the output check runs only when
			// the call succeeded.
			try
			{
				response = boa.LocalInvoke(request);
				
			}
			catch(Exception ex)
			{
				response = new CxResponseMessage(request, ex);
			}
			
			if(methodInfo!=null && response.Error==null)
				CheckResponce(methodInfo, response);
			return response;
		}

		/// <summary>
		/// DISPOSE unregisters the found BOA only when its ConnectionId matches the connection the
		/// command came on. A null connection id matches only global BOAs. CLOSE disposes every BOA
		/// registered for the connection.
		/// </summary>
		protected virtual  void LocalCommand(CxControlMessage controlMessage, string connectionId)
		{
			if(controlMessage.MessageType ==  NxControlMessageType.Command)
			{
				string command = controlMessage.Parameters[0].ToString();
				if(command==DISPOSE_BOA_COMMAND)
				{
					CxClassReference reference = (CxClassReference)controlMessage.Parameters[1];
					CxAbstractBOA boa = this.FindBOA(connectionId, reference);
					
					if(boa==null)
					{
						return;
					}
					else if(boa.ConnectionId==connectionId)
					{
						this.UnRegisterBOA(boa);
					}

				}
				else if(command == CLOSE_CONNECTION_COMMAND)
				{
					string connectionIdParam = (string)controlMessage.Parameters[1];
					this.UnRegisterConnectionBOAs(connectionId);

				}
			}
		}

		protected CxAbstractBOA FindBOA(string connectionId, CxRequestMessage message)
		{
			return this.FindBOA(connectionId, message.TargetClass.FullName, message.ObjectId);
		}
		
		protected CxAbstractBOA FindBOA(string connectionId, CxClassReference reference)
		{
			return this.FindBOA(connectionId, reference.TargetClass.FullName, reference.TargetObjectId);
		}
		
		/// <summary>
		/// The per-connection table is searched before the global one. Example: connection "c1",
		/// class "A.B", object id null gives the key "A.B"; it is looked up in c1's table and, if
		/// absent there, in the global table.
		/// </summary>
		protected CxAbstractBOA FindBOA(string connectionId, string targetClass, string objectId)
		{
			string boaId = BuildBOAId(targetClass, objectId);
			CxAbstractBOA boa = null;
			Hashtable connectionTable;
			
			if(connectionId != null)
			{
				lock(m_ConnectionBOAs)
				{
					connectionTable = (Hashtable)m_ConnectionBOAs[connectionId];
					if(connectionTable!= null)
					{
						boa = (CxAbstractBOA)connectionTable[boaId];
					}
				
				}
				if(boa!=null)
				{
					return boa;
				}
			}

			lock(m_GlobalBOAs)
			{
				boa = (CxAbstractBOA)m_GlobalBOAs[boaId];
			}

			return boa;
		}

		/// <summary>
		/// Example: ("A.B", "42", "c1") gives "c1:42"; with a null connection id it gives "42".
		/// </summary>
		public static string BuildConnectionBOAId(string targetClass, string objectId, string connectionId)
		{
			if(connectionId!=null)
			{
				return connectionId + ":" + BuildBOAId(targetClass, objectId);
			}
			return BuildBOAId(targetClass, objectId);
		}
		
		/// <summary>
		/// The object id wins over the class name. Example: ("A.B", null) gives "A.B", while
		/// ("A.B", "42") gives "42".
		/// </summary>
		public static string BuildBOAId(string targetClass, string objectId)
		{
			if(objectId==null)
				return targetClass;
			return objectId;
		}

		private CxResponseMessage RemoteInvokeWrapper(
			CxRequestMessage message, 
			string connectionId, 
			int timeOut)
		{
			return this.RemoteInvoke(message, connectionId, timeOut);
		}
		
		protected CxResponseMessage LocalInvokeWrapper(
			CxRequestMessage request,
			string connectionId,
			int timeOut)
		{
			
			return this.LocalInvoke(request, connectionId, timeOut);
		}

		protected void RemoteCommandWrapper(CxControlMessage command, string connectionId)
		{
			this.RemoteCommand(command, connectionId);
		}
		
		protected void LocalCommandWrapper(CxControlMessage controlMessage, string connectionId)
		{
			this.LocalCommand(controlMessage, connectionId);
		}

		/// <summary>
		/// Rejects a request with no object id when the method is not static, and a request whose
		/// argument count differs from the method's IN parameters. It also rejects a null for a
		/// value-type parameter, for example null for an int. A class reference must point to a
		/// class assignable to the parameter type; any other value must be an instance of it and of
		/// a serializable type.
		/// </summary>
		private void CheckRequest(CxMethodInfo methodInfo, CxRequestMessage message)
		{
			if(! methodInfo.IsStatic && message.ObjectId == null)
				throw new ExIncorrectRequest(
					"Request for " + methodInfo.Type.FullName +":"+methodInfo.MethodName + " doesn't contain objectId, but method is not static");
			
			if(methodInfo.InParams.Length != message.Parameters.Count)
				throw new ExIncorrectRequest( methodInfo.Type.FullName +":"+methodInfo.MethodName 
					+ " has " + methodInfo.InParams.Length + " IN parameters " 
					+ " and request contains " + message.Parameters.Count);
				
			for(int i=0; i!=methodInfo.InParams.Length; i++)
			{
				Type paramType = methodInfo.InParams[i];
				object paramValue = message.Parameters[i];
				if(paramType.IsValueType && paramValue == null)
					throw new ExIncorrectRequest( methodInfo.Type.FullName +":" + methodInfo.MethodName
						+ " parameter "+ i + " is a value type and can not be null.");
				
				if(paramValue!=null)
				{
					if(paramValue is CxClassReference)
					{
						CxClassReference parameterClass = (CxClassReference)paramValue;

						if(! paramType.IsAssignableFrom(parameterClass.TargetClass) )
						{
							throw new ExIncorrectRequest("Request for " + methodInfo.Type.FullName +":"
								+ methodInfo.MethodName 
								+ " parameter " + i + " is of incorrect type.");

						}
					}
					else 
					{
						if( !paramType.IsInstanceOfType(paramValue))
						{
							throw new ExIncorrectRequest("Request for " + methodInfo.Type.FullName +":"
								+ methodInfo.MethodName 
								+ " parameter " + i + " is of incorrect type.");
						}

						if( ! paramValue.GetType().IsSerializable)
						{
							throw new ExIncorrectResponse("Responce of " + methodInfo.Type.FullName 
								+":" + methodInfo.MethodName 
								+ " parameter " + i 
								+ " is not serializable.");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Applies the same count, null, type and serializability rules as CheckRequest to the
		/// response's parameters against the method's OUT parameters.
		/// </summary>
		private void CheckResponce(CxMethodInfo methodInfo, CxResponseMessage message)
		{
			if(methodInfo.OutParams.Length != message.Parameters.Count)
				throw new ExIncorrectResponse( methodInfo.Type.FullName +":"+methodInfo.MethodName 
					+ " has " + methodInfo.OutParams.Length + " OUT parameters " 
					+ " and responce contains " + message.Parameters.Count);

			for(int i=0; i!=methodInfo.OutParams.Length; i++)
			{
				Type paramType = methodInfo.OutParams[i];
				object paramValue = message.Parameters[i];
				
				if(paramType.IsValueType && paramValue == null)
					throw new ExIncorrectResponse( methodInfo.Type.FullName +":" + methodInfo.MethodName
						+ " parameter "+ i + " is a value type and can not be null.");
				
				if(paramValue!=null)
				{
					if(paramValue is CxClassReference)
					{
						CxClassReference parameterClass = (CxClassReference)paramValue;
						if(! paramType.IsAssignableFrom(parameterClass.TargetClass) )
						{
							throw new ExIncorrectRequest("Responce for " + methodInfo.Type.FullName +":"
								+ methodInfo.MethodName 
								+ " parameter " + i + " is of incorrect type.");

						}
					}
					else 
					{
						if( !paramType.IsInstanceOfType(paramValue))
						{
							throw new ExIncorrectResponse("Responce of " + methodInfo.Type.FullName +":"
								+ methodInfo.MethodName 
								+ " parameter " + i 
								+ " is of incorrect type.");
						}
						if( ! paramValue.GetType().IsSerializable)
						{
							throw new ExIncorrectResponse("Responce of " + methodInfo.Type.FullName 
								+":" + methodInfo.MethodName 
								+ " parameter " + i 
								+ " is not serializable.");
						}
					}
				}

			}
		}
		
		/// <summary>
		/// Message layout: [DISPOSE, boa.Reference], read back by LocalCommand.
		/// </summary>
		protected CxControlMessage BuildDisposeCommand(CxAbstractBOA boa)
		{
			CxControlMessage cmd = new CxControlMessage(NxControlMessageType.Command);
			cmd.Parameters.Add(CxAbstractCommunicator.DISPOSE_BOA_COMMAND);
			cmd.Parameters.Add(boa.Reference);
			return cmd;
		}
		
		/// <summary>
		/// Message layout: [CLOSE, connectionId].
		/// </summary>
		protected CxControlMessage BuildCloseConnectionCommand(string connectionId)
		{
			CxControlMessage cmd = new CxControlMessage(NxControlMessageType.Command);
			cmd.Parameters.Add(CxAbstractCommunicator.CLOSE_CONNECTION_COMMAND);
			cmd.Parameters.Add(connectionId);
			return cmd;
		}
	}
}
