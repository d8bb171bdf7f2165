/*
 * Base for objects that stand for a target class or object on one connection of a communicator,
 * either as a proxy or as the server side. Remote calls go through the communicator with this
 * object's connection id. Disposal is handed to the communicator, which receives the object
 * itself.
 */
using System;

namespace DalvoTra.Remoting
{
  public abstract class CxAbstractBOA : IDisposable
  {
    public const int SIMPLE_METHOD_TIMEOUT = 2000;

    private CxClassReference m_Reference;
    private bool m_IsProxy;
    private CxAbstractCommunicator m_Communicator;
    private string m_ConnectionId;
    private bool m_IsDisposed;

    protected abstract Type TargetClass { get; }

    public string ConnectionId
    {
      get
      {
        return m_ConnectionId;
      }
    }
    
    public bool IsProxy
    {
      get
      {
        return m_IsProxy;
      }
    }

    public string BOAId
    {
      get
      {
        // Taken from the reference, so this throws if the object was built with a null reference.
        return Reference.Id;
      }
    }

    public CxClassReference Reference
    {
      get
      {
        return m_Reference;
      }
    }

    public CxAbstractCommunicator Communicator
    {
      get
      {
        return m_Communicator;
      }
    }

    public CxAbstractBOA(CxAbstractCommunicator communicator, CxClassReference reference, bool isProxy, string connectionId)
    {
      m_Communicator = communicator;
      m_Reference = reference;
      m_IsProxy = isProxy;
      m_ConnectionId = connectionId;
      m_IsDisposed = false;
    }

    public CxResponseMessage RemoteInvoke(CxRequestMessage request, int timeOut)
    {
      return Communicator.Invoke(request, ConnectionId, timeOut);
    }

    public virtual void DoBeforeDispose()
    {
    }
    
    public void Dispose()
    {
      // Dispose does not set IsDisposed itself. Only code in this assembly can set that flag.
      Communicator.DisposeBOA(this);
    }

    public abstract CxMethodInfo GetMethodInfo(CxRequestMessage request);

    public abstract CxResponseMessage LocalInvoke(CxRequestMessage request);

    internal bool IsDisposed
    {
      get
      {
        return m_IsDisposed;
      }
      set
      {
        m_IsDisposed = value;
      }
    }

  }
}
