/*
 * Reference to one object of a class. The object id is serialized but the object itself is not, so
 * after deserialization only the id remains and TargetObject is null.
 */
using System;


namespace DalvoTra.Remoting
{
  [Serializable]
  public class CxObjectReference : CxClassReference
  {
    private string m_TargetObjectId;

    [NonSerialized]
    private object m_TargetObject;

    public override string TargetObjectId
    {
      get
      {
        return m_TargetObjectId;
      }
    }

    public override object TargetObject
    {
      get
      {
        return m_TargetObject;
      }
    }

    public override string Id
    {
      get
      {
        // Unlike the class reference, this id includes the object id.
        return CxAbstractCommunicator.BuildBOAId(TargetClass.FullName, TargetObjectId);
      }
    }

    public override bool IsClassReference
    {
      get
      {
        return false;
      }
    }

    public CxObjectReference(Type targetClass, string targetObjectId, object targetObject) : base(targetClass)
    {
      m_TargetObjectId = targetObjectId;
      m_TargetObject = targetObject;
    }
    
  }
}
