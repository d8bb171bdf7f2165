using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
  /// <summary>
  /// Resolves only the types that the messages carry: the product's own types, exceptions,
  /// primitives, enums, the plain system values and the non-generic collections, and arrays of
  /// these. Any other type stops deserialization with a SerializationException.
  /// </summary>
  public class CxSerializationBinder : SerializationBinder
  {
    private static readonly Type[] m_ValueTypes = { typeof(string), typeof(decimal), typeof(DateTime),
      typeof(TimeSpan), typeof(Guid), typeof(DBNull), typeof(Version) };

    public CxSerializationBinder()
    {
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
      if (type == null || !IsAllowed(type))
        throw new SerializationException("Unexpected type in a message: " + typeName);
      return type;
    }

    private static bool IsAllowed(Type type)
    {
      if (type.IsArray)
        return IsAllowed(type.GetElementType());
      return type.IsPrimitive || type.IsEnum || Array.IndexOf(m_ValueTypes, type) >= 0
        || typeof(Exception).IsAssignableFrom(type)
        || (!type.IsGenericType && type.Namespace == "System.Collections")
        || type.Assembly.GetName().Name.StartsWith("DalvoTra.");
    }
  }
}
