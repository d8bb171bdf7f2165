using System.Collections;
using System.Threading;

namespace DalvoTra.NativeUtils
{
	/// <summary>
	/// Handles of managed threads, so that one thread can end another that no longer answers.
	/// A handle is the managed thread id of the thread that asked for it.
	/// </summary>
	public class CxThreadUtils
	{
		private static Hashtable m_Threads = new Hashtable();

		/// <summary>
		/// Registers the calling thread and returns its handle. Threads that have ended are
		/// dropped from the registry on the way.
		/// </summary>
		public static uint GetThreadHandle()
		{
			lock (m_Threads)
			{
				foreach (uint handle in new ArrayList(m_Threads.Keys))
				{
					if (!((Thread)m_Threads[handle]).IsAlive)
						m_Threads.Remove(handle);
				}
				Thread thread = Thread.CurrentThread;
				m_Threads[(uint)thread.ManagedThreadId] = thread;
				return (uint)thread.ManagedThreadId;
			}
		}

		/// <summary>
		/// Aborts the thread of the handle if it is still alive and forgets it. A managed thread
		/// cannot be given an exit code, so exitCode is not used.
		/// </summary>
		public static void KillThread(uint handle, int exitCode)
		{
			Thread thread;
			lock (m_Threads)
			{
				thread = (Thread)m_Threads[handle];
				m_Threads.Remove(handle);
			}
			if (thread != null && thread.IsAlive)
				thread.Abort();
		}
	}
}
