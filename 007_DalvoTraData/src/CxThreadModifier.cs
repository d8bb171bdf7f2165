/*
 * Runs another IxStorageModifier on a dedicated worker thread, so callers can fill CurrentRecord
 * and call Process without waiting on the database. Process copies the record into a fixed ring of
 * preallocated row arrays. The worker pops each row, copies it into the wrapped modifier's
 * CurrentRecord and calls that modifier's Process. Pushed, popped and processed counters are
 * guarded by lock(m_Queue), and two manual events signal free space and queued rows. Commit waits
 * until every pushed row is processed, and an exception on the worker is stored and rethrown on
 * the caller's thread by the next checked call.
 */
using System;
using System.Threading;
using DalvoTra.NativeUtils;

namespace DalvoTra.Data
{
	internal class CxThreadModifier : IxStorageModifier 
	{
		private const int DEFAULT_QUEUE_SIZE = 1000;
		private const int DEFAULT_THREAD_TIMEOUT = 1000;
		private const int DEFAULT_EVENT_TIMEOUT = 10000;
		private const string DB_THREAD_FINISH_MESS = "Database work thread is finished.";
		private const string DB_SERVER_NOT_RESPOND = "Database server didn't respond";
		private const string MODIFIER_OBJECT_IS_NULL_MESS = "IxStorageModifier object for multithreaded modifier is null";

		private IxStorageModifier m_AbstractModifier;
		private object[] m_CurrentRecord;
		private object[][] m_Queue;
		private int m_QueueSize;
		/// <summary>
		/// Count of rows pushed by Process. Its unsigned difference with m_WorkingThreadIndex is
		/// the number of rows queued, and the count modulo m_QueueSize picks the ring slot.
		/// </summary>
		private uint m_MainThreadIndex;
		private uint m_WorkingThreadIndex;
		/// <summary>
		/// Rows the wrapped modifier has finished; WaitAllProcessed compares this with
		/// m_MainThreadIndex.
		/// </summary>
		private uint m_ProcessedIndex;
		private int m_ThreadTimeout = DEFAULT_THREAD_TIMEOUT;
		private int m_EventTimeout = DEFAULT_EVENT_TIMEOUT;

		private ManualResetEvent m_QueueHasSpace;
		private ManualResetEvent m_QueueNotEmpty;
		private AutoResetEvent m_ProcessChanged;
		private AutoResetEvent m_WaitStartEvent;
		private uint m_ThreadHandle;
		private System.Threading.Thread m_WorkingThread;
		/// <summary>
		/// Set by the worker when it fails; CheckException rethrows it on the caller's thread.
		/// </summary>
		private Exception m_ThreadException;
		private bool m_StopRequest;

		#region IxStorageModifier Members

		public string StorageName
		{
			get
			{
				return m_AbstractModifier.StorageName;
			}
		}

		public CxColumn[] AffectedColumns
		{
			get
			{
				return m_AbstractModifier.AffectedColumns;
			}
		}

		public object[] CurrentRecord
		{
			get{return m_CurrentRecord;}
		}

		public int ProcessedRows { get	{return m_AbstractModifier.ProcessedRows;} }

		public int CommitedRows	{ get {return m_AbstractModifier.CommitedRows;}	}

		public int Timeout{	get	{return m_AbstractModifier.Timeout;} set {m_AbstractModifier.Timeout = value;} }

		public CxAbstractConnection Connection { get	{return m_AbstractModifier.Connection;}	}

		public IxStorageModifier OriginalModifier
		{
			get {return m_AbstractModifier;}
		}
		public CxThreadModifier(IxStorageModifier modifier)
			:this(modifier,DEFAULT_QUEUE_SIZE,DEFAULT_EVENT_TIMEOUT)
		{
		}

		public CxThreadModifier(IxStorageModifier modifier,int bufferSize)
			:this(modifier,bufferSize,DEFAULT_EVENT_TIMEOUT)
		{
		}

		public CxThreadModifier(IxStorageModifier modifier,int bufferSize,int waitTimeOfDBResponse)
		{
			if (modifier == null)
				throw new Exception(MODIFIER_OBJECT_IS_NULL_MESS);
			
			m_AbstractModifier = modifier;
			m_QueueSize = bufferSize  > 0 ? bufferSize : DEFAULT_QUEUE_SIZE;
			InitQueue(m_QueueSize,m_AbstractModifier.CurrentRecord.Length);
			// Each stop wait is the wrapped modifier's timeout plus one second, e.g. a Timeout of
			// 30000 gives 31000 ms per wait in StopWorkingThread.
			m_ThreadTimeout = m_AbstractModifier.Timeout + DEFAULT_THREAD_TIMEOUT;

			if (waitTimeOfDBResponse > 0)
				m_EventTimeout = waitTimeOfDBResponse;
			else
				m_EventTimeout = DEFAULT_EVENT_TIMEOUT;

			m_WorkingThread = new Thread(new ThreadStart(WorkingThreadFunc));
			m_WorkingThread.Name = "ThreadModifer";
			m_MainThreadIndex = 0;
			m_WorkingThreadIndex = 0;
			m_ProcessChanged = new AutoResetEvent(false);
			m_WaitStartEvent = new AutoResetEvent(false);
			m_WorkingThread.Start();
			// Blocks until the worker has stored its handle, so m_ThreadHandle is set before
			// StopWorkingThread can need it.
			m_WaitStartEvent.WaitOne();
		}

		public void Close()
		{
			// A stored worker exception is thrown here before the thread is stopped or the wrapped
			// modifier is closed.
			CheckException();
			StopWorkingThread(m_ThreadTimeout);
			m_AbstractModifier.Close();
		}

		/// <summary>
		/// Retries the push until the row fits. Each failed push has already waited up to
		/// m_EventTimeout for space, and a worker failure ends the loop by throwing.
		/// </summary>
		public void Process()
		{	
			do
			{
				CheckException();
			}
			while(!PushRecord(CurrentRecord));
		}

		public void Commit(CxWriterProgress progress)
		{
			// Every queued row must reach the wrapped modifier before its Commit runs, or rows
			// still in the ring would miss this commit.
			WaitAllProcessed();
			m_AbstractModifier.Commit(progress);
		}

		public void FinalCommit(CxWriterProgress progress)
		{
			Commit(progress);
			// Tells the worker to exit without waiting for it; the Set wakes a worker blocked in
			// PopRecord so it reads the flag.
			lock(m_Queue)
			{
				m_StopRequest = true;
				m_QueueNotEmpty.Set();
			}
		}

		public void WaitCommit()
		{
			CheckException();
			m_AbstractModifier.WaitCommit();
		}

		public void WaitCommit(int timeOut)
		{
			CheckException();
			m_AbstractModifier.WaitCommit(timeOut);
		}

		public void RollBack()
		{
			CheckException();
			StopWorkingThread(m_ThreadTimeout);
			m_AbstractModifier.RollBack();
		}
		#endregion

		#region Queue staf
		private void InitQueue(int size,int colCount)
		{
			m_CurrentRecord = new Object[colCount];
			m_Queue = new Object[size][];
			for(int i = 0; i < size; i++)
				m_Queue[i] = new Object[colCount];
			// Both events start signalled, so the first push does not wait, and the first pop
			// returns at once, finds the ring empty and resets m_QueueNotEmpty.
			m_QueueHasSpace = new ManualResetEvent(true);
			m_QueueNotEmpty = new ManualResetEvent(true);
		}

		private void WaitAllProcessed()
		{
			while (true)
			{
				CheckException();
				// Wakes on each processed row or after 100 ms, so a worker failure is still
				// noticed when no row completes.
				m_ProcessChanged.WaitOne(100,false);
				lock(m_Queue)
				{
					if (m_MainThreadIndex == m_ProcessedIndex)
						break;
				}
			}
		}

		private void StopWorkingThread(int timeout)
		{
			if (!m_WorkingThread.IsAlive)
				return;
			lock(m_Queue)
			{
				m_StopRequest = true;
				m_QueueNotEmpty.Set();
			}

			// Sleeps for the full timeout instead of joining, then escalates to Abort and finally
			// to CxThreadUtils.KillThread with the handle captured at thread start.
			Thread.Sleep(timeout);
			if (!m_WorkingThread.IsAlive)
				return;

			m_WorkingThread.Abort();
			Thread.Sleep(timeout);

			if (!m_WorkingThread.IsAlive)
				return;

			CxThreadUtils.KillThread(m_ThreadHandle,0);
		}

		private void CheckException()
		{
			if (m_ThreadException == null)
				return;
			throw m_ThreadException;
		}

		private bool PushRecord(object[] record)
		{
			this.m_QueueHasSpace.WaitOne(m_EventTimeout,false);
			lock(m_Queue)
			{
				// The unsigned difference gives the queued count. E.g. with size 1000, 1003 pushed
				// and 3 popped, 1000 rows are queued, so the ring is full and Process must retry.
				if (m_MainThreadIndex - m_WorkingThreadIndex >=  m_QueueSize)
				{
					m_QueueHasSpace.Reset();
					return false;
				}
				// With the numbers above after one more pop, the slot is 1003 % 1000 = 3, which is
				// the slot just freed.
				int pindex = (int)(m_MainThreadIndex % m_QueueSize);
				// Copies the caller's values into the preallocated slot, so the caller may
				// overwrite CurrentRecord as soon as Process returns.
				record.CopyTo(m_Queue[pindex],0);
				m_MainThreadIndex++;
				if (m_MainThreadIndex - m_WorkingThreadIndex >= m_QueueSize)
					m_QueueHasSpace.Reset();
				m_QueueNotEmpty.Set();
			}
			return true;
		}

		private Object[] PopRecord()
		{
			m_QueueNotEmpty.WaitOne(m_EventTimeout,false);
			// A fresh array is returned each time, so the slot can be refilled while the worker is
			// still using the row.
			Object[] record = new Object[CurrentRecord.Length];
			lock(m_Queue)
			{
				// The ring is still empty after the wait, so this returns null and lets the worker
				// loop recheck m_StopRequest.
				if (m_MainThreadIndex == m_WorkingThreadIndex)
				{
					m_QueueNotEmpty.Reset();
					return null;
				}
				int pindex = (int)(m_WorkingThreadIndex % m_QueueSize);
				m_Queue[pindex].CopyTo(record,0);
				m_WorkingThreadIndex++;
				m_QueueHasSpace.Set();
				if (m_MainThreadIndex == m_WorkingThreadIndex)
					m_QueueNotEmpty.Reset();
			}
			return record;
		}
		#endregion

		#region WorkingThread
		private void WorkingThreadFunc()
		{
			m_ThreadHandle = CxThreadUtils.GetThreadHandle();
			m_WaitStartEvent.Set();

			try
			{
				while (!m_StopRequest)
				{
					object[] record = PopRecord();
					if (record != null)
					{
						// Only this thread pops, so the wrapped modifier receives rows in the
						// order they were pushed.
						record.CopyTo(m_AbstractModifier.CurrentRecord,0);
						m_AbstractModifier.Process();
						lock(m_Queue)
						{
							m_ProcessedIndex++;
						}
						// Wakes WaitAllProcessed at once instead of leaving it to its 100 ms poll.
						m_ProcessChanged.Set();
					}
				}
			}
			catch(ThreadAbortException){}
			catch(ThreadInterruptedException){}
			catch(Exception ex)
			{
				// Any other failure ends the loop; the caller sees it at its next Process, Commit,
				// Close, RollBack or WaitCommit.
				m_ThreadException = ex;
			}
		}
		#endregion

	}
}
