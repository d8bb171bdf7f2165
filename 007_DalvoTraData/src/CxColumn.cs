/*
 * Holds the description of one column: its name, logical data type, length, precision, scale,
 * nullability and two native type names. Every constructor sets all eight fields. The copy
 * constructors read them from any IxField, so a description can be copied from another
 * implementation, and one overload replaces the two native type names while copying.
 */
namespace DalvoTra.Data
{
	/// <summary>
	/// Summary description for CxColumn.
	/// </summary>
	public class CxColumn : IxField
	{
      private string m_Name = "";
      private NxLogicalDataType m_Type;
      /// <summary>
      /// Length, precision and scale start at -1 here and stay -1 in the parameterless and
      /// name-only constructors; only the full constructor and the copy constructors set other
      /// values.
      /// </summary>
      private int m_Length = -1;
      private int m_Precision = -1;
      private int m_Scale = -1;
      private bool m_AllowNulls;
      private string m_BaseNativeDataType;
      private string m_NativeDataType;

      public string  Name { get{return m_Name;} set{m_Name = value;  } }
      public NxLogicalDataType LogicalDataType   { get{return m_Type; } set{m_Type = value;} }
      public int Length  { get{return m_Length;} set{m_Length = value;} }
      public int Precision   { get{return m_Precision; } set{m_Precision = value;} }
      public int Scale   { get{return m_Scale; } set{m_Scale = value;} }
      public bool AllowNulls { get{return m_AllowNulls; } set{m_AllowNulls = value;} }
		/// <summary>
		/// The two native type names have no setters, so they are fixed once a constructor has
		/// assigned them.
		/// </summary>
		public string BaseNativeDataType { get{ return m_BaseNativeDataType;} }
		public string NativeDataType { get{ return m_NativeDataType;} }

      //--------------------------------------------------------------------
      public CxColumn()
      {
         m_Name = "Col";
         m_Type = NxLogicalDataType.Integer;
         m_Length = -1;
         m_Precision = -1;
         m_Scale = -1;
         m_AllowNulls = true;
			m_BaseNativeDataType = null;
			m_NativeDataType = null;

      }

      //--------------------------------------------------------------------
      public CxColumn(string name)
      {
         m_Name = name;
         m_Type = NxLogicalDataType.Integer;
         m_Length = -1;
         m_Precision = -1;
         m_Scale = -1;
         m_AllowNulls = true;
			m_BaseNativeDataType = null;
			m_NativeDataType = null;
      }

      //--------------------------------------------------------------------
		public CxColumn(string name, NxLogicalDataType type, int size, int precision, int scale, bool allowNulls, string baseNativeDataType, string nativeDataType)
      {
         m_Name = name;
         m_Type = type;
         m_Length = size;
         m_Precision = precision;
         m_Scale = scale;
         m_AllowNulls = allowNulls;
			m_BaseNativeDataType = baseNativeDataType;
			m_NativeDataType = nativeDataType;

      }

      //--------------------------------------------------------------------
      public CxColumn(IxField inField)
      {
         m_Name = inField.Name;
         m_Type = inField.LogicalDataType;
         m_Length = inField.Length;
         m_Precision = inField.Precision;
         m_Scale = inField.Scale;
         m_AllowNulls = inField.AllowNulls;
			m_BaseNativeDataType = inField.BaseNativeDataType;
			m_NativeDataType = inField.NativeDataType;
      }

      //--------------------------------------------------------------------
		public CxColumn(IxField inField, string baseNativeDataType, string nativeDataType)
			: this(inField)
      {
			m_BaseNativeDataType = baseNativeDataType;
			m_NativeDataType = nativeDataType;
		}

	}
}
