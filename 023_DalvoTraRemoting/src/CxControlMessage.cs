/*
 * Control message tagged with a type and a fresh id. It serializes its type on top of the base
 * fields, and ToString lists each parameter by index.
 */
using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxControlMessage : CxCommunicatorMessage
  {
    private NxControlMessageType m_MessageType;

    public NxControlMessageType MessageType
    {
      get
      {
        return m_MessageType;
      }
    }

    public CxControlMessage(NxControlMessageType messageType) : base(Guid.NewGuid())
    {
      m_MessageType = messageType;
    }

    protected CxControlMessage(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      m_MessageType = (NxControlMessageType) info.GetValue("m_MessageType", typeof(NxControlMessageType));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData (info, context);
      info.AddValue("m_MessageType", m_MessageType);
    }

    public override string ToString()
    {
      string toString = "";

      // Builds entries such as "P0==close;P1==null". A separator comes before every entry after
      // the first, and null parameters print as null instead of calling ToString.
      for(int i = 0; i != Parameters.Count; i++)
      {
        if (toString != "")
          toString += ";";

        object o = Parameters[i];

        if (o == null)
        {
          toString += "P" + i.ToString() + "==null";
        }
        else
        {
          toString += "P" + i.ToString() + "==" + o.ToString();
        }

      }

      // The final form is "Control:<id>:" followed by the entries, so a message with no parameters
      // ends in a bare colon.
      toString = "Control:" + Id.ToString() + ":" + toString;
      return toString;
    }

  }
}
