/*
 * Lets a caller block until the connection's stream thread has sent a message and, for requests,
 * until the matching response has arrived. The base class is used for commands, which are dropped
 * from the pending queue once sent; the subclass stays queued until SetResponse delivers the
 * reply.
 */
using System.Threading;

namespace DalvoTra.Remoting.TCP
{
	/// <summary>
	/// Summary description for CxCommandMessage.
	/// </summary>
	internal class CxCommandMessagePenderInfo
	{
		private Thread m_WaitingThread;
		private AutoResetEvent m_SentEvent;
		private CxCommunicatorMessage m_MessageToSend;
		/// <summary>
		/// True means SendMessage removes this entry from the pending queue right after serializing
		/// the message.
		/// </summary>
		public virtual bool IsSentOnly
		{
			get{return true;}
		}
		public AutoResetEvent SentEvent
		{
			get{return m_SentEvent;}
		}
		public CxCommunicatorMessage Message
		{
			get{return m_MessageToSend;}
		}
		public CxCommandMessagePenderInfo(
										CxCommunicatorMessage messageToSend)
		{
			m_WaitingThread = Thread.CurrentThread;
			m_SentEvent = new AutoResetEvent(false);
			m_MessageToSend = messageToSend;
		}
		/// <summary>
		/// Called after the message is written, or when the connection is torn down, to release the
		/// thread waiting in RemoteCommand.
		/// </summary>
		public void SetSentEvent()
		{	
			m_SentEvent.Set();
		}
	}
		
	
	/// <summary>
	/// Summary description for CxResponsePenderInfo.
	/// </summary>
	internal class CxResponsePenderInfo : CxCommandMessagePenderInfo
	{
		private CxResponseMessage	m_Responce;
		private AutoResetEvent		m_ResponseEvent;
		public override bool IsSentOnly
		{
			get{return false;}
		}
		public CxRequestMessage Request
		{
			get{return (CxRequestMessage)this.Message;}
		}
		public CxResponseMessage Response
		{
			get{return m_Responce;}
		}
		public AutoResetEvent ResponseEvent
		{
			get{return m_ResponseEvent;}
		}
		public CxResponsePenderInfo(CxRequestMessage request):base(request)
		{
			m_ResponseEvent = new AutoResetEvent(false);
			m_Responce = null;
		}
		/// <summary>
		/// The response is stored before the event is set, so the waiter that wakes always reads a
		/// filled Response.
		/// </summary>
		public void SetResponse(CxResponseMessage responce)
		{
			m_Responce = responce;
			m_ResponseEvent.Set();
		}
	}
}
