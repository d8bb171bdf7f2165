/*
 * Runs the communicator over TCP. Each connection gets a CxProcessor and a background stream
 * thread that does all socket reads and writes. Callers queue outgoing messages on the processor
 * and block on pending-queue events until the stream thread sends them, or until a response comes
 * back. Incoming requests run on working threads and push their responses back through the same
 * queue. Closing is routed onto the stream thread, which aborts the workers, fails every pending
 * waiter and closes the socket.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DalvoTra.Remoting.TCP
{
	/// <summary>
	/// Summary description for CxTCPCommunicator.
	/// </summary>
	public class CxTCPCommunicator : CxAbstractCommunicator
	{
		public const int CONNECTION_TIMEOUT = 500;
		
		#region private members
		private Hashtable	m_Connections;
		#endregion
		
		#region properies
		public override bool IsCoAllocated{get{return false;}}

		/// <summary>
		/// Returns a snapshot copied under the lock. Callers such as the base finalizer close
		/// connections while iterating, and closing removes entries from m_Connections.
		/// </summary>
		public override ICollection ConnectionIds
		{
			get
			{
				ArrayList connectionIds;
				lock(m_Connections)
				{
					connectionIds = new ArrayList(this.m_Connections.Keys);
				}
				return connectionIds;	
			}
		}
		#endregion
		#region public methods
		public CxTCPCommunicator(IxBOACreator boaCreator):base(boaCreator)
		{
			m_Connections = new Hashtable();
		}
		
		/// <summary>
		/// data must be a connected TcpClient; any other type fails the cast. The returned GUID
		/// identifies the connection in every later call.
		/// </summary>
		public override string Open(object data)
		{
			string connectionId = Guid.NewGuid().ToString();
			TcpClient client = (TcpClient)data;
			this.RegisterConnection(connectionId, client);
			return connectionId;
		}
		
		/// <summary>
		/// An unknown connection id counts as not opened.
		/// </summary>
		public override bool IsOpened(string connectionId)
		{
			CxProcessor processor  = this.GetProcessor(connectionId);
			if(processor==null)
				return false;
			return ! processor.IsConnectionClosed;
		}
		
		public void ShutDown()
		{
			ArrayList connectionIds = new ArrayList(this.m_Connections.Keys);
			foreach(string connectionId in connectionIds)
			{
				this.Close(connectionId);
			}
		}

		
		/// <summary>
		/// Runs one incoming request on a working thread; timeOut -1 imposes no limit. Sender
		/// errors go back to the peer as they are, while any other exception is wrapped as an
		/// ExReceiverError. The stream thread treats that ExReceiverError as a reason to close the
		/// connection after sending the reply. The thread always deregisters itself from the
		/// processor at the end.
		/// </summary>
		public void WorkingThreadFunc(CxRequestMessage request, CxProcessor processor)
		{
			try
			{
				CxResponseMessage response = this.LocalInvokeWrapper(request, processor.ConnectionId, -1);
				processor.PushOutMessage(response);
			}
			catch(ThreadAbortException)
			{
			}
			catch(ThreadInterruptedException)
			{
			}
			catch(ExSenderError ex)
			{
				processor.PushOutMessage(new CxResponseMessage(request, ex));
			}
			catch(ExReceiverError ex)
			{
				processor.PushOutMessage(new CxResponseMessage(request, ex));
			}
			catch(Exception ex)
			{
				string error = ex.Message + "\r\n Stack:\r\n" + ex.StackTrace;
				ExReceiverError recError = new ExReceiverError(error);
				processor.PushOutMessage(new CxResponseMessage(request, recError));
			}
			finally
			{
				processor.RemoveWorkingThread();
			}
		}

		#endregion //public methods

		#region abstract method implementation

		/// <summary>
		/// The pending entry is added before the request is queued, so the response cannot arrive
		/// before there is an entry to match it. A negative timeOut waits indefinitely. On timeout,
		/// the connection is closed and an error response is returned instead of throwing.
		/// </summary>
		protected override CxResponseMessage RemoteInvoke(
			CxRequestMessage request, 
			string connectionId, 
			int timeOut)
		{
			CxResponsePenderInfo penderInfo = new CxResponsePenderInfo(request);


			CxProcessor processor = this.GetProcessor(connectionId);
			if(processor==null)
				throw new ExSenderError("Incorrect connectionId");

			lock(processor.PenderQueue)
			{
				if(processor.PenderQueue.ContainsKey(request.Id))
					throw new ExSenderError("Request is already pending.");
				processor.PenderQueue.Add(request.Id, penderInfo);
			}
			processor.PushOutMessage(request);
			
			if(timeOut<0)
			{
				penderInfo.ResponseEvent.WaitOne();
			}
			else
			{
				if(! penderInfo.ResponseEvent.WaitOne(timeOut, true))
				{
					this.Close(connectionId, true);
					CxResponseMessage response = new CxResponseMessage(request, 
						new ExSenderError("Connection timeout expired.") );
					
					return response;	
				}
			}

			return penderInfo.Response;
		}
		
		/// <summary>
		/// Blocks until the stream thread has written the command, or until the connection is torn
		/// down and releases the waiter.
		/// </summary>
		protected override void RemoteCommand(CxControlMessage command, string connectionId)
		{
			CxCommandMessagePenderInfo penderInfo = new CxCommandMessagePenderInfo(command);

			CxProcessor processor = this.GetProcessor(connectionId);
			if(processor==null)
				throw new ExSenderError("Incorrect connectionId");

			lock(processor.PenderQueue)
			{
				if(processor.PenderQueue.ContainsKey(command.Id))
					throw new ExSenderError("Request is already pending.");
				processor.PenderQueue.Add(command.Id, penderInfo);
			}
			
			processor.PushOutMessage(command);
			penderInfo.SentEvent.WaitOne();
			
		}
		
		protected override void LocalCommand(
			CxControlMessage controlMessage, 
			string connectionId)
		{
			// A close is carried out only on the stream thread. Any other thread flags the close,
			// wakes the stream thread and joins it; the stream thread then calls Close(…, false),
			// which comes back here. Non-command messages go to the base handling.
			if(controlMessage.MessageType ==  NxControlMessageType.Command)
			{
				string command = controlMessage.Parameters[0].ToString();
				if(command==CxAbstractCommunicator.CLOSE_CONNECTION_COMMAND)
				{
					CxProcessor processor = this.GetProcessor(connectionId);
					if(processor!=null)
					{
						if(Thread.CurrentThread == processor.StreamThread)
						{
							this.UnRegisterConnection(connectionId);
							base.LocalCommand(controlMessage, connectionId);
						}
						else
						{
							processor.IsCloseRequired = true;
							processor.StreamEvent.Set();
							processor.StreamThread.Join();
						}
					}
				}
			}
			else
			{
				base.LocalCommand(controlMessage, connectionId);
			}
		}
		#endregion //abstract methods implementation
		
		
		#region private methods
		/// <summary>
		/// The processor's thread is started and stored while the table is locked. It is a
		/// background thread, so it does not keep the process alive.
		/// </summary>
		private void RegisterConnection(string connectionId, TcpClient client)
		{
			lock(m_Connections)
			{
				CxProcessor processor = new CxProcessor(this, client, connectionId);
				Thread thread = new Thread(new ThreadStart(processor.Run));
				thread.Name = "StreamFuncConId:" + connectionId;
				thread.IsBackground = true;
				thread.Start();
				m_Connections[connectionId] = processor;
			}
		}
		
		private void UnRegisterConnection(string connectionId)
		{
			lock(m_Connections)
			{
				CxProcessor processor = (CxProcessor)m_Connections[connectionId];
				if(processor == null)
					return;
				
				// Copied before aborting, because each aborted worker removes itself from
				// WorkingThreads in its finally block.
				ArrayList threads = new ArrayList(processor.WorkingThreads);
				
				foreach(Thread thread in threads)
				{
					thread.Abort();
				}
				
				// unlock all requests
				foreach(CxCommandMessagePenderInfo penderInfo in processor.PenderQueue.Values)
				{
					penderInfo.SetSentEvent();
					if(penderInfo is CxResponsePenderInfo)
					{
						CxResponsePenderInfo responsePenderInfo = (CxResponsePenderInfo)penderInfo;
						CxResponseMessage response = new CxResponseMessage(
							responsePenderInfo.Request, 
							new ExSenderError("Connection is closed.")
							);
						responsePenderInfo.SetResponse(response);
					}
					
				}
				
				processor.Client.Close();

				m_Connections.Remove(connectionId);
				processor.IsConnectionClosed = true;
			}
			
		}
		
		/// <summary>
		/// Loop of the stream thread. A zero-length BeginRead serves only as a wake-up when data
		/// arrives: the callback sets StreamEvent. After each wake-up, the loop checks for a
		/// requested close, reads one incoming message if data is waiting and re-arms the read,
		/// then sends every queued outgoing message.
		/// </summary>
		public void StreamFunc(CxProcessor processor)
		{
			try
			{
				processor.Stream.BeginRead(new byte[0], 0, 0, new AsyncCallback(this.AsyncReadCallback)
					, processor);
				
				while(true)
				{
					processor.StreamEvent.WaitOne();
					
					// terminate connection in case of close requested.
					if(processor.IsCloseRequired)
					{
						this.Close(processor.ConnectionId, false);
						return;
					}

					if(processor.Stream.DataAvailable)
					{
						this.ProcessIncomingData(processor);
						if(processor.IsConnectionClosed)
							return;
						
						processor.Stream.BeginRead(new byte[0], 0, 0, new AsyncCallback(this.AsyncReadCallback)
							, processor);
					}
					
					CxCommunicatorMessage message = processor.PopOutMessage();
					while(message!=null)
					{
						this.SendMessage(processor, message);
						if(message is CxResponseMessage)
						{
							CxResponseMessage response = (CxResponseMessage)message;
							
							if(response.Error is ExReceiverError)
							{
								// terminate connection
								this.LogServerError(response.Error);
								this.SendFinalClose(processor);
								this.Close(processor.ConnectionId, false);
								return;
							}
						}
						message = processor.PopOutMessage();
					}
				}
			}
			catch(IOException error)
			{
				this.LogServerError(error);
				this.Close(processor.ConnectionId, false);
			}
			catch(Exception error)
			{
				this.LogServerError(error);
				this.SendFinalClose(processor);
				this.Close(processor.ConnectionId, false);
			}
		}

		/// <summary>
		/// Best effort: any failure while sending the CLOSE is ignored, because the connection is
		/// being torn down anyway.
		/// </summary>
		private void SendFinalClose(CxProcessor processor)
		{
			try
			{
				CxControlMessage closeConnectionMessage = BuildCloseConnectionCommand(processor.ConnectionId);
				this.SendMessage(processor, closeConnectionMessage);
			}
			catch(Exception)
			{
				//ok
			}
		}

		/// <summary>
		/// Control messages are handled inline on the stream thread. A response is matched by id to
		/// its waiting pender and removed from the queue. A request is handed to a working thread,
		/// so a slow call does not stop the stream thread from reading.
		/// </summary>
		private void ProcessIncomingData(CxProcessor processor)
		{
			CxCommunicatorMessage message = this.ReceiveMessage(processor);

			if(message is CxControlMessage)
			{
				this.LocalCommand((CxControlMessage)message, processor.ConnectionId);
			}
			else if(message is CxResponseMessage)
			{
				CxResponsePenderInfo penderInfo = (CxResponsePenderInfo)processor.PenderQueue[message.Id];
				
				lock(processor.PenderQueue)
				{
					processor.PenderQueue.Remove(message.Id);
				}
				
				penderInfo.SetResponse((CxResponseMessage)message);
			}
			else // CxRequestMessage
			{
				CxWorkingThreadFunc workingThreadFunc 
					= new CxWorkingThreadFunc((CxRequestMessage)message, processor, this);
				workingThreadFunc.Run();
			}
		}

		
		private CxCommunicatorMessage ReceiveMessage(CxProcessor processor)
		{
			// Each message gets a new BinaryFormatter with the project's serialization binder,
			// read directly from the network stream.
			IFormatter formatter = CreateFormatter();
			AppDomain.CurrentDomain.AppendPrivatePath(this.GetType().Assembly.Location);
			object message = formatter.Deserialize((Stream)processor.Stream);
			return (CxCommunicatorMessage)message;
			
		}

		/// <summary>
		/// After writing, a send-only pender is removed, while a request pender stays queued until
		/// its response arrives. In both cases the sender is released. Messages with no pender,
		/// such as responses to the peer, stop after writing.
		/// </summary>
		private void SendMessage(CxProcessor processor, CxCommunicatorMessage message)
		{
			IFormatter formatter = CreateFormatter();
			formatter.Serialize((Stream)processor.Stream, message);
			CxCommandMessagePenderInfo penderInfo= 
				(CxCommandMessagePenderInfo)processor.PenderQueue[message.Id];
			
			if(penderInfo == null)
				return;
			
			// if it is simple task, then remove from pended
			if(penderInfo.IsSentOnly)
			{
				lock(processor.PenderQueue)
				{
					processor.PenderQueue.Remove(message.Id);
				}
			}
			// unlock
			penderInfo.SetSentEvent();
		}
		
		/// <summary>
		/// Returns null for an unknown or already unregistered connection id.
		/// </summary>
		private CxProcessor GetProcessor(string connectionId)
		{
			CxProcessor processor;
			lock(m_Connections)
			{
				processor = (CxProcessor) (m_Connections[connectionId]);
			}
			return processor;	
		}

		
		private void LogServerError(Exception error)
		{
			string errorBuff = error.Message + "\r\n Stack:\r\n" + error.StackTrace;
		}

		
		/// <summary>
		/// Completes the zero-length read and wakes the stream thread. Exceptions, for example from
		/// a stream already closed, are ignored.
		/// </summary>
		private void AsyncReadCallback(IAsyncResult ar)
		{
			try
			{
		
				CxProcessor processor = (CxProcessor)ar.AsyncState;
				processor.Stream.EndRead(ar);
				processor.StreamEvent.Set();
			}
			catch(Exception)
			{
			}
		}

		#endregion // private methods

		private IFormatter CreateFormatter()
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new DalvoTra.Remoting.CxSerializationBinder();
			
			return formatter;

		}

	}
}
