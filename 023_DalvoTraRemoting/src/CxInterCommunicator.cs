/*
 * Links two in-process communicators. Open takes the peer communicator as its data and records a
 * new connection id. Remote calls and commands then run the peer's local handlers directly, and a
 * close command removes the id from the receiving communicator's table.
 */
using System;
using System.Collections;

namespace DalvoTra.Remoting
{
  public class CxInterCommunicator : CxAbstractCommunicator
  {
    private Hashtable m_Connections;
    private CxInterCommunicator m_OtherCommunicator;

    public override bool IsCoAllocated
    {
      get
      {
        return false;
      }
    }

    public override ICollection ConnectionIds
    {
      get
      {
        return m_Connections.Keys;
      }
    }

    public CxInterCommunicator(IxBOACreator boaCreator) : base(boaCreator)
    {
      m_Connections = new Hashtable();
    }

    public override string Open(object data)
    {
      // The cast throws for any other data. Each Open replaces the peer, so every connection uses
      // the peer from the most recent Open.
      m_OtherCommunicator = (CxInterCommunicator) data;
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
      // Exceptions are not wrapped here and reach the caller. Calling this before any Open throws
      // on the null peer.
      return m_OtherCommunicator.LocalInvoke(request, connectionId, timeOut);
    }

    protected override void RemoteCommand(CxControlMessage command, string connectionId)
    {
      m_OtherCommunicator.LocalCommand(command, connectionId);
    }

    protected override void LocalCommand(CxControlMessage controlMessage, string connectionId)
    {
      if (controlMessage.MessageType == NxControlMessageType.Command)
      {
        string commandText = controlMessage.Parameters[0].ToString();
        if (commandText == CLOSE_CONNECTION_COMMAND)
        {
          m_Connections.Remove(connectionId);
        }
      }
      base.LocalCommand (controlMessage, connectionId);
    }

  }
}
