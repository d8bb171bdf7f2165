/*
 * Describes a callable method by its declaring type, its name, a static flag and the types of its
 * in and out parameters.
 */
using System;

namespace DalvoTra.Remoting
{
  public class CxMethodInfo
  {
    private bool m_IsStatic;
    private Type[] m_InTypes;
    private Type[] m_OutTypes;

    private Type m_Type;
    private string m_MethodName;

    public bool IsStatic
    {
      get
      {
        return m_IsStatic;
      }
    }

    public Type[] InParams
    {
      get
      {
        // The array itself is returned, so changes a caller makes to it affect this instance.
        return m_InTypes;
      }
    }

    public Type[] OutParams
    {
      get
      {
        return m_OutTypes;
      }
    }

    public Type Type
    {
      get
      {
        return m_Type;
      }
    }

    public string MethodName
    {
      get
      {
        return m_MethodName;
      }
    }

    public CxMethodInfo(Type type, string methodName, bool isStatic, System.Collections.ICollection inTypes, System.Collections.ICollection outTypes)
    {
      m_Type = type;
      m_MethodName = methodName;
      m_IsStatic = isStatic;

      // Both collections are copied into arrays, and null becomes an empty array, so InParams and
      // OutParams are never null. For example, passing two types in gives an array of length two.
      if (inTypes != null)
      {
        m_InTypes = new Type[inTypes.Count];
        inTypes.CopyTo (m_InTypes, 0);
      }
      else
      {
        m_InTypes = new Type[0];
      }

      if (outTypes != null)
      {
        m_OutTypes = new Type[outTypes.Count];
        outTypes.CopyTo (m_OutTypes, 0);
      }
      else
      {
        m_OutTypes = new Type[0];
      }
    }
  }
}
