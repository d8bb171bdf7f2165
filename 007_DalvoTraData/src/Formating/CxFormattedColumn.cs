/*
 * Extends a column description with format information chosen by its logical data type, so column
 * values can be converted to text and back. GetTypeDefaultFormatInfo returns a format object for
 * Binary, Boolean, Datetime, Decimal and Integer and null for any other type. The constructors
 * start from that default, then may decode a mask into it or replace it with a given object.
 * FormatMask encodes the current format back into a mask.
 */
namespace DalvoTra.Data.Formating
{
	using System;


	/// <summary>
	/// Summary description for CxFormattedColumn
   /// </summary>
   public class CxFormattedColumn : CxColumn, IxFormattedField
	{
      public string FormatMask
      { 
         get
         { 
            // Returns null when no format info is set, which happens for types
            // without a default format.
            return m_FormatInfo == null ? null : m_FormatInfo.Encode();
         } 
      }

      CxAbstractFormatInfo m_FormatInfo;
      public CxAbstractFormatInfo FormatInfo
      {
         get
         { 
            return m_FormatInfo;
         } 

         set
         {
            m_FormatInfo = value;
         }
      }

      //----------------------------------------------------------
      // empty ctor to be a part of tables
      public CxFormattedColumn()
      {
      }


      //----------------------------------------------------------
      public CxFormattedColumn(string name) : base(name)
      {
         m_FormatInfo = null;
      }

      //----------------------------------------------------------
      public CxFormattedColumn(string name, NxLogicalDataType type, int size, int precision, int scale, bool allowNulls, string baseNativeDataType, string nativeDataType, string formatMask) : base(name, type, size, precision, scale, allowNulls, baseNativeDataType, nativeDataType)
      {
         // The mask is decoded only when the type has a default format, otherwise it is ignored
         // and FormatInfo stays null; exceptions from Decode are not caught here.
         m_FormatInfo = CxFormattedColumn.GetTypeDefaultFormatInfo(type);
         if(m_FormatInfo!=null)
            m_FormatInfo.Decode(formatMask);
      }

      //----------------------------------------------------------
      public CxFormattedColumn(string name, NxLogicalDataType type, int size, int precision, int scale, bool allowNulls, string baseNativeDataType, string nativeDataType, CxAbstractFormatInfo formatInfo) : base(name, type, size, precision, scale, allowNulls, baseNativeDataType, nativeDataType)
      {
         // A null formatInfo falls back to the type's default; a given object is stored by
         // reference, so later changes to it show in this column.
         if(formatInfo==null)
            m_FormatInfo = CxFormattedColumn.GetTypeDefaultFormatInfo(type);
         else
            m_FormatInfo = formatInfo;
      }

      //----------------------------------------------------------
      public CxFormattedColumn(IxField inField) : base(inField)
      {
         // Only the logical type is taken from inField for formatting, so the copy gets that
         // type's default format.
         m_FormatInfo = GetTypeDefaultFormatInfo(inField.LogicalDataType);
      }

      //----------------------------------------------------------
      public CxFormattedColumn(IxFormattedField inField) : base(inField)
      {
         m_FormatInfo = GetTypeDefaultFormatInfo(inField.LogicalDataType);
         // A null or empty mask keeps the default format, and exceptions from Decode are swallowed
         // so an unreadable mask does not stop the copy.
         if(m_FormatInfo!=null && inField.FormatMask!=null && inField.FormatMask!="")
         {
            try
            {
               m_FormatInfo.Decode(inField.FormatMask);
            }
            catch(System.Exception)
            {
            }
         }
      }


      //----------------------------------------------------------
      public static CxAbstractFormatInfo GetTypeDefaultFormatInfo(NxLogicalDataType type)
      {
         // A new object is created on each call, so columns built from defaults never share a
         // format instance; for example Decimal gets a new CxNumberFormatInfo.
         if(type == NxLogicalDataType.Binary)
         {
            return new CxBinaryFormatInfo();
         }

         if(type == NxLogicalDataType.Boolean)
         {
            return new CxBooleanFormatInfo();
         }

         if(type == NxLogicalDataType.Datetime)
         {
            return new CxDateTimeFormatInfo();
         }

         if(type == NxLogicalDataType.Decimal)
         {
            return new CxNumberFormatInfo();
         }

         if(type == NxLogicalDataType.Integer)
         {
            return new CxIntegerFormatInfo();
         }
         return null;
      }

	}
}
