/*
 * Holds the state of one accepted TCP connection: its client, its connection id, an outgoing
 * message queue and the worker threads serving it. Run makes the calling thread the stream thread
 * and hands control to the communicator's StreamFunc. Other threads queue outgoing messages with
 * PushOutMessage, which signals StreamEvent, and PopOutMessage drains the queue. Worker threads
 * are registered by name so each one can remove itself when it is done.
 */
using System;

using System.Collections;
using System.Threading;
using System.Net.Sockets;

namespace DalvoTra.Remoting.TCP
{
  // summary:
  // Processor for handling messages on the server-side.
  public class CxProcessor
  {
    public const int UInt32_SERIALIZATION_LENGTH = 500;

    private CxTCPCommunicator m_Communicator;

    private TcpClient m_Client;

    private string m_ConnectionId;

    private bool m_IsCloseRequired;
    private bool m_IsConnectionClosed;

    private Hashtable m_WorkingThreads;

    private Queue m_OutComingQueue;

    public Hashtable PenderQueue;

    public Thread StreamThread;
    public AutoResetEvent StreamEvent;

    public bool IsCloseRequired
    {
      get
      {
        return m_IsCloseRequired;
      }
      set
      {
        m_IsCloseRequired = value;
      }
    }

    public bool IsConnectionClosed
    {
      get
      {
        return m_IsConnectionClosed;
      }
      set
      {
        m_IsConnectionClosed = value;
      }
    }
    
    public string ConnectionId
    {
      get 
      {
        return m_ConnectionId; 
      }
    }

    public TcpClient Client
    {
      get
      {
        return m_Client;
      }
    }

    public NetworkStream Stream
    {
      get
      {
        // Fetches the stream from the client on every access, and throws if the client is not
        // connected.
        return m_Client.GetStream();
      }
    }

    public ICollection WorkingThreads
    {
      get
      {
        // This is a live view of the table, not a copy.
        return m_WorkingThreads.Values;
      }
    }

    public CxProcessor(CxTCPCommunicator communicator, TcpClient client, string connectionId)
    {
      m_Communicator = communicator;
      m_Client = client;
      m_ConnectionId = connectionId;

      StreamThread = null;
      StreamEvent = new AutoResetEvent(false);
      PenderQueue = new Hashtable();
      m_WorkingThreads = new Hashtable();
      m_OutComingQueue = new Queue();
      m_IsConnectionClosed = false;
    }

    public void Run()
    {
      StreamThread = Thread.CurrentThread;
      m_Communicator.StreamFunc(this);
    }
    
    public void PushOutMessage(CxCommunicatorMessage message)
    {
      lock(m_OutComingQueue)
      {
        m_OutComingQueue.Enqueue(message);
      }
      // Set after the lock is released. An AutoResetEvent releases one waiting thread and then
      // resets itself.
      StreamEvent.Set();
    }

    public CxCommunicatorMessage PopOutMessage()
    {
      lock(m_OutComingQueue)
      {
        // Returns null instead of blocking when the queue is empty, so a caller can drain the
        // queue until it gets null.
        if (m_OutComingQueue.Count == 0)
          return null;

        return (CxCommunicatorMessage)m_OutComingQueue.Dequeue();
      }
    }

    public void AddWorkingThread(ThreadStart threadFunc)
    {
      Thread thread = new Thread(threadFunc);

      // Background threads don't keep the process alive. The GUID suffix makes each name unique,
      // and the name is the table key.
      thread.IsBackground = true;
      thread.Name = "Working" + Guid.NewGuid();

      lock(m_WorkingThreads)
      {
        // The thread is added before Start, so its own call to RemoveWorkingThread always finds
        // its entry.
        m_WorkingThreads.Add(thread.Name, thread);
      }

      thread.Start();
    }

    public void RemoveWorkingThread()
    {
      string threadName = Thread.CurrentThread.Name;
      
      lock(m_WorkingThreads)
      {
        m_WorkingThreads.Remove(threadName);
      }
    }

    public void RemoveWorkingThread(string threadName)
    {
      lock(m_WorkingThreads)
      {
        m_WorkingThreads.Remove(threadName);
      }
    }

  }
}
