/*
 * Formats and parses whole numbers as long values with a configurable thousands separator. A text
 * mask of the form "999<separator>99..." carries that separator: Decode reads it from a mask and
 * Encode writes it back. Conversions use a NumberFormatInfo built lazily from the separator and
 * rebuilt after the separator changes.
 */
namespace DalvoTra.Data.Formating
{
	using System;
	using System.Globalization;
	using DalvoTra.Utils;


	/// <summary>
	/// Summary description for CxIntegerFormatInfo.
	/// </summary>
	public class CxIntegerFormatInfo : CxAbstractFormatInfo
	{
      public override Type ConvertedType { get { return typeof(long); } }
		private NumberFormatInfo m_Formatter;

      string m_NumberGroupSeparator;
      public string NumberGroupSeparator 
      {
         get
         {
            return m_NumberGroupSeparator;
         }
         set
         {
            m_NumberGroupSeparator = value;
            // Clearing the cached formatter makes GetFormatter rebuild it with the new separator
            // at the next conversion.
            m_Formatter = null;
         }
      }

      //-----------------------------------------------------
      public CxIntegerFormatInfo()
      {
         m_NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
      }


      //-----------------------------------------------------
      public override void Decode(string formatMask)
      {
         // A mask shorter than 5 characters is rejected before any substring is taken.
         if(formatMask.Length<5)
         {
            // RaiseIncorrectMask always throws, so each check stops Decode before a Substring call
            // that could fail on a short mask.
            RaiseIncorrectMask(formatMask);
         }
         // Example: "999 99..." yields a space separator, while "99999..." finds "99" at index 3
         // and yields an empty one.
         if(formatMask.Substring(0, 3)!="999")
         {
            RaiseIncorrectMask(formatMask);
         }
         // The separator is whatever lies between the first "999" and the next "99"; "999,999..."
         // gives ",".
         int i = formatMask.IndexOf("99", 3);
         if(i== -1)
         {
            RaiseIncorrectMask(formatMask);
         }
         NumberGroupSeparator = formatMask.Substring(3, i-3);
      }

      //-----------------------------------------------------
      public override string Encode()
      {
         // Encode writes the separator between "999" and "99...", which Decode reads back.
         return "999"+NumberGroupSeparator+"99...";
      }

      //-----------------------------------------------------
      private void RaiseIncorrectMask(string formatMask)
      {
         throw new Exception("Incorrect integer format mask '"+formatMask+"' to decode");
      }


      //-----------------------------------------------------
      public override string ConvertToString(object obj)
      {
         return Convert.ToString(obj, GetFormatter());
      }

		//-----------------------------------------------------
      public override object ConvertToObject(string str, IxMessager messager)
      {
		   // Accepts surrounding white space, a leading sign and group separators but no decimal
		   // point; with separator "," the text " -1,234 " parses to -1234.
		   return Int64.Parse(str, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, GetFormatter());
      }


      //-----------------------------------------------------
		private NumberFormatInfo GetFormatter()
		{
			if(m_Formatter == null)
			{
				m_Formatter = new NumberFormatInfo();
            m_Formatter.NumberGroupSeparator = NumberGroupSeparator;
            // The decimal separator is chosen to differ from the group separator: "." as group
            // separator gets "," as decimal, any other gets ".".
            if(NumberGroupSeparator!=".") 
               m_Formatter.NumberDecimalSeparator = ".";
            else
               m_Formatter.NumberDecimalSeparator = ",";
			}
			return m_Formatter;
		}

	}
}
