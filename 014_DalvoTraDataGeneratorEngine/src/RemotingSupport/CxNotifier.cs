/*
 * Keeps a communicator and a connection id so callers can send a run's physical table change
 * notice through CxRunBOA without passing both each time.
 */
using DalvoTra.DataGenerator.Engine;
using DalvoTra.Remoting;

namespace DalvoTra.DataGenerator.Engine.RemotingSupport
{
	/// <summary>
	/// Easy send operation  for foreign classes
	/// </summary>
	public class CxNotifier
	{
		private CxAbstractCommunicator m_Communicator;
		private string m_ConnectionId;


		public CxNotifier(CxAbstractCommunicator communicator,string connectionId)
		{
			m_Communicator = communicator;            
			m_ConnectionId = connectionId;
		}

		public void NotifyRunPhysicalTableChange(string runId)
		{
		    CxRunBOA.NotifyPhysicalTableChange(m_Communicator,m_ConnectionId,runId);
		}
	}
}
