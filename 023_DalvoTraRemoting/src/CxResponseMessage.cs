/*
 * Reply to a request that shares the request's id. It carries either a return value followed by
 * out values, or an exception in Error.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxResponseMessage : CxCommunicatorMessage
  {
    private Exception m_Error;

    public Exception Error
    {
      get
      {
        return m_Error;
      }
    }

    public IList OutParameters
    {
      get
      {
        // Index 0 holds the return value, so out values start at index 1.
        return Parameters;
      }
    }

    public CxResponseMessage(CxRequestMessage request)
      : base(request.Id)
    {
    }

    public CxResponseMessage(CxRequestMessage request, object retVal, IList outParameters)
      : this(request)
    {
      // For a return of 5 and out values [a, b], Parameters becomes [5, a, b]. A null
      // outParameters list throws.
      Parameters.Add(retVal);

      foreach(object o in outParameters)
      {
        Parameters.Add(o);
      }
    }

    public CxResponseMessage(CxRequestMessage request, Exception error) : this(request)
    {
      // An error response leaves Parameters empty.
      m_Error = error;
    }

    protected CxResponseMessage(SerializationInfo info, StreamingContext context):base(info, context)
    {
      // The exception travels by serialization, so its type must be serializable as well.
      m_Error = (Exception) info.GetValue("m_Error", typeof(Exception));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData (info, context);

      info.AddValue("m_Error", m_Error);
    }

    public override string ToString()
    {
      string message = "Responce:" + Id.ToString();

      if (Error != null)
      {
        message += ":" + "Error:" + Error.ToString();
      }

      return message;
    }

  }
}
