/*
 * Keeps one process-wide table of demo connections keyed by ConnectionId, and when finalized
 * deletes the directory of each registered connection.
 */
using System.Collections;

namespace DalvoTra.Data.DemoProvider
{
	public class CxConnectionFolderHandler
	{
		public void RegisterConnection(CxDemoConnection connection)
		{
			// Registering an id a second time replaces the earlier connection.
			m_DemoConnections[connection.ConnectionId] = connection;
		}


		public CxDemoConnection GetRegisteredConnection(string connectionId)
		{
			// Returns null for an unregistered id, because the Hashtable indexer returns null for
			// missing keys.
			return (CxDemoConnection)m_DemoConnections[connectionId];
		}

		private CxConnectionFolderHandler()
		{
			m_DemoConnections = new Hashtable();
		}

		~CxConnectionFolderHandler()
		{
			foreach(CxDemoConnection connection in m_DemoConnections.Values)
				connection.DeleteConnectionDirectory();
			m_DemoConnections.Clear();
		}

		private Hashtable m_DemoConnections;
		private static CxConnectionFolderHandler m_TheInstance;

		/// <summary>
		/// Creates the single instance on the first call.
		/// </summary>
		public static CxConnectionFolderHandler GetInstance()
		{
			if (m_TheInstance == null)
				m_TheInstance = new CxConnectionFolderHandler();
			return m_TheInstance;
		}

	}
}
