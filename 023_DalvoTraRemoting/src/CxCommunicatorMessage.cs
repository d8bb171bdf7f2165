/*
 * Base message that carries an id and an ordered list of parameters. Custom serialization writes
 * both under fixed keys, and subclasses chain to these members and add their own keys.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxCommunicatorMessage : ISerializable
  {
    private Guid m_Id;
    private ArrayList m_Parameters;

    public Guid Id
    {
      get
      {
        return m_Id;
      }
    }

    public IList Parameters
    {
      get
      {
        return m_Parameters;
      }
    }
    
    /// <summary>
    /// Responses pass their request's id here, so a reply and its request carry the same id.
    /// </summary>
    public CxCommunicatorMessage(Guid id)
    {
      m_Id = id;      
      m_Parameters = new ArrayList();      
    }

    protected CxCommunicatorMessage(SerializationInfo info, StreamingContext context)
    {
      m_Id = (Guid) info.GetValue("m_Id", typeof(Guid));
      // These key strings must match the ones written in GetObjectData.
      m_Parameters = (ArrayList) info.GetValue("m_Parameters", typeof(ArrayList));
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("m_Id", m_Id);
      info.AddValue("m_Parameters", m_Parameters);
    }
    
    public override string ToString()
    {
      return "";
    }

  }
}
