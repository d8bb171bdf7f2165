/*
 * Listens for TCP clients and hands each accepted connection to the communicator. Start binds the
 * listener to the first address that localhost resolves to and starts an accept thread. Stop stops
 * the listener, aborts that thread and shuts the communicator down, so Start must run before Stop.
 */
using System;

using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DalvoTra.Remoting.TCP
{
  // summary:
  // Server process for TCP/IP communication.
  // Object that instantiates one of these in a thread
  // will accept client services.
  public class CxTCPCommunicatorServer
  {
    public const int DEFAULT_LISTENER_PORT = 13000;
    public const int DEFAULT_MAX_PENDING_CONNECTION_QUEUE = 10;

    private TcpListener m_Listener;
    private CxTCPCommunicator m_Communicator;

    private int m_Port;
    private uint m_MaxConQueue;

    private Thread m_AcceptThread;

    private int Port
    {
      get
      {
        return m_Port;
      }
    }

    private TcpListener Listener
    {
      get
      {
        return m_Listener;
      }
    }

    private CxTCPCommunicator Communicator
    {
      get
      {
        return m_Communicator;
      }
    }

    public CxTCPCommunicatorServer(CxTCPCommunicator communicator, int port, uint maxConQueue)
    {
      m_Communicator = communicator;
      m_Port = port;
      m_MaxConQueue = maxConQueue;
    }

    public CxTCPCommunicatorServer(CxTCPCommunicator communicator, int port) : this(communicator, port, DEFAULT_MAX_PENDING_CONNECTION_QUEUE)
    {
    }

    public CxTCPCommunicatorServer(CxTCPCommunicator communicator) : this(communicator, DEFAULT_LISTENER_PORT, DEFAULT_MAX_PENDING_CONNECTION_QUEUE)
    {
    }

    public void Start()
    {
      IPAddress ipAddress = Dns.Resolve("localhost").AddressList[0];
      m_Listener = new TcpListener(ipAddress, m_Port);
      Listener.Start();
      m_AcceptThread = new Thread(new ThreadStart(AcceptClient));
      m_AcceptThread.Start();
    }

    public void Stop()
    {
      Listener.Stop();
      // AcceptClient holds this same lock during Open, so Abort waits until any Open in progress
      // has finished.
      lock(m_AcceptThread)
        m_AcceptThread.Abort();
      Communicator.ShutDown();
    }

    private void AcceptClient()
    {
      while(true)
      {
        TcpClient client = null;

        // Exceptions are caught so that one failed accept or Open does not end the loop. The loop
        // ends only when the thread is aborted.
        try
        {
          client = Listener.AcceptTcpClient();
          lock(m_AcceptThread)
          {
            Communicator.Open(client);
          }
        }
        catch(Exception)
        {
        }
      }
    }
  }
}
