/*
 * Runs remote calls and commands inside the process: RemoteInvoke and RemoteCommand hand each
 * message straight to this same instance's local handlers. Open only creates a fresh GUID
 * connection id and records it. A close command removes that id again, so ConnectionIds and
 * IsOpened report the ids that are open and not yet closed.
 */
using System;
using System.Collections;

namespace DalvoTra.Remoting.CoAllocated
{
  // summary:
  // A co allocated communicator instance is one communicator instance.
  // This is a degenerate communicator: The communicator can be used to
  // test local implementations without communication over the wire.
  public class CxCoAllocatedCommunicator : CxAbstractCommunicator
  {
    /// <summary>
    /// Keys are connection ids from Open. The values are always null, because only whether a key is
    /// present matters.
    /// </summary>
    private Hashtable m_Connections;

    public override bool IsCoAllocated
    {
      get
      {
        return true;
      }
    }

    public override ICollection ConnectionIds
    {
      get
      {
        return m_Connections.Keys;
      }
    }
    
    public CxCoAllocatedCommunicator(IxBOACreator boaCreator) : base(boaCreator)
    {
      m_Connections = new Hashtable();
    }

    public override string Open(object data)
    {
      string connectionId = Guid.NewGuid().ToString();
      m_Connections.Add(connectionId, null);
      return connectionId;
    }

    public override bool IsOpened(string connectionId)
    {
      return m_Connections.ContainsKey(connectionId);
    }

    protected override CxResponseMessage RemoteInvoke(CxRequestMessage request, string connectionId, int timeOut)
    {
      CxResponseMessage response = null;
      try
      {
        // Any exception from the local call is returned as the Error of a response instead of
        // reaching the caller.
        response = LocalInvoke(request, connectionId, timeOut);
      }
      catch (Exception e)
      {
        response = new CxResponseMessage(request, e);
      }
      return response;
    }

    protected override void RemoteCommand(CxControlMessage command, string connectionId)
    {
      LocalCommandWrapper(command, connectionId);
    }

    protected override void LocalCommand(CxControlMessage controlMessage, string connectionId)
    {
      if (controlMessage.MessageType == NxControlMessageType.Command)
      {
        string commandText = controlMessage.Parameters[0].ToString();
        // Parameters[0] must exist, because an empty list throws before the base handler runs.
        // Removing an id that is not in the table does nothing.
        if (commandText == CLOSE_CONNECTION_COMMAND)
        {
          m_Connections.Remove(connectionId);
        }
      }
      base.LocalCommand (controlMessage, connectionId);
    }

  }
}
