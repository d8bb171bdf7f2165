/*
 * Serializable reference to a class. It keeps the assembly and type names so it can travel, but
 * the Type itself is not serialized and is resolved again on first use after deserialization.
 */
using System;

using System.Reflection;

namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxClassReference
  {
    private string m_AssemblyName;
    private string m_TypeName;

    [NonSerialized]
    private Type m_TargetClass;

    public Type TargetClass
    {
      get
      {
        if (m_TargetClass == null)
        {
          // Builds an assembly-qualified name such as "Ns.Widget, Lib". If the type can't be
          // loaded, null is returned and the lookup is tried again on the next access, while Id
          // throws on the null type.
          m_TargetClass = Type.GetType(String.Format("{0}, {1}", m_TypeName, m_AssemblyName));          
        }
        
        return m_TargetClass;
      }
    }

    public virtual string TargetObjectId
    {
      get
      {
        return null;
      }
    }

    public virtual object TargetObject
    {
      get
      {
        return null;
      }
    }

    public virtual string Id
    {
      get
      {
        return CxAbstractCommunicator.BuildBOAId(TargetClass.FullName, null);
      }
    }

    public virtual bool IsClassReference
    {
      get
      {
        return true;
      }
    }

    public CxClassReference(Type targetClass)
    {
      m_AssemblyName = targetClass.Assembly.FullName;
      m_TypeName = targetClass.FullName;
      m_TargetClass = targetClass;
    }
    
  }
}
