/*
 * Binds serialized type names by joining the type and assembly names for Type.GetType. It returns
 * null when the type can't be loaded.
 */
using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  public class CxSerializationBinder : SerializationBinder
  {
    public CxSerializationBinder()
    {
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
      return type;
    }
  }
}
