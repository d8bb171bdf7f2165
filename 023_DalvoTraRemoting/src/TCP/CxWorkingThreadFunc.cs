/*
 * Packages one incoming request with its processor and communicator as a ThreadStart and hands it
 * to the processor's working-thread list; when started, it runs
 * CxTCPCommunicator.WorkingThreadFunc for that request.
 */
using System.Threading;

namespace DalvoTra.Remoting.TCP
{
	/// <summary>
	/// Summary description for CxWorkingThreadFunc.
	/// </summary>
	internal class CxWorkingThreadFunc
	{
		private CxRequestMessage		m_Request;
		private CxProcessor				m_Processor;
		private CxTCPCommunicator		m_Communicator;
		public CxWorkingThreadFunc(
			CxRequestMessage request, 
			CxProcessor processor, 
    		CxTCPCommunicator communicator
			)
		{
			m_Request = request;
			m_Processor = processor;
			m_Communicator = communicator;
		}

		public void Run()
		{
			ThreadStart threadStart = new ThreadStart(ThreadFunc);
			m_Processor.AddWorkingThread(threadStart);
		}
		
		
		private void ThreadFunc()
		{
			this.m_Communicator.WorkingThreadFunc(m_Request, m_Processor);
		}
	}
}
