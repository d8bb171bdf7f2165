/*
 * Request to call a named method on a class, or on one object of it when an object id is given,
 * with the arguments in Parameters. The class is kept as assembly and type names for serialization
 * and is turned back into a Type only when first needed. Every constructor chains to the
 * parameterless one, which assigns a fresh id.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxRequestMessage : CxCommunicatorMessage
  {
    private string m_ObjectId;
    private string m_TargetMethod;

    private string m_AssemblyName;
    private string m_TypeName;
    /// <summary>
    /// GetObjectData does not write this field, so it is null after deserialization until
    /// TargetClass resolves it from the names.
    /// </summary>
    private Type m_TargetClass;

    public string ObjectId
    {
      get
      {
        return m_ObjectId;
      }
    }

    public Type TargetClass
    {
      get
      {
        if (m_TargetClass == null)
        {
          m_TargetClass = Type.GetType(String.Format("{0}, {1}", m_TypeName, m_AssemblyName));          
        }
        return m_TargetClass;
      }
    }

    public string TargetMethod
    {
      get
      {
        return m_TargetMethod;
      }
    }

    public CxRequestMessage() : base(Guid.NewGuid())
    {
    }

    public CxRequestMessage(Type targetClass, string targetMethod) : this()
    {
      m_ObjectId = null;
      m_AssemblyName = targetClass.Assembly.FullName;
      m_TypeName = targetClass.FullName;
      m_TargetClass = targetClass;
      m_TargetMethod = targetMethod;
    }

    public CxRequestMessage(Type targetClass, string targetMethod, string objectId) : this(targetClass, targetMethod)
    {
      m_ObjectId = objectId;      
    }

    public CxRequestMessage(Type targetClass, string targetMethod, IList parameters) : this(targetClass, targetMethod)
    {
      // Arguments are copied one by one, so later changes to the caller's list don't affect the
      // message. A null list throws.
      foreach(object o in parameters)
      {
        Parameters.Add(o);
      }
    }

    public CxRequestMessage(Type targetClass, string targetMethod, IList parameters, string objectId) : this(targetClass, targetMethod, objectId)
    {
      foreach(object o in parameters)
      {
        Parameters.Add(o);
      }      
    }

    protected CxRequestMessage(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      m_ObjectId = info.GetString("m_ObjectId");
      m_TargetMethod = info.GetString("m_TargetMethod");
      m_AssemblyName = info.GetString("m_AssemblyName");
      m_TypeName = info.GetString("m_TypeName");
    }

    public override string ToString()
    {
      // For example, a call to Add on Ns.Calc for object 7 gives "Request:<id>:Ns.Calc:Add:7".
      // Without an object id the last part is left out.
      string message = "Request:" + Id.ToString() + ":" + m_TypeName + ":" + TargetMethod;

      if (ObjectId != null)
        message += ":" + ObjectId;

      return message;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData (info, context);
      info.AddValue ("m_ObjectId", m_ObjectId);
      info.AddValue ("m_TargetMethod", m_TargetMethod);
      info.AddValue ("m_AssemblyName", m_AssemblyName);
      info.AddValue ("m_TypeName", m_TypeName);
    }

  }
}
