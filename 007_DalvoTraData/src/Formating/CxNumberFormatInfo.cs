/*
 * Describes a decimal number format by its group and decimal separators. These separators are read
 * from and written to a mask of the form 999<group>999<decimal>9999.... Doubles and strings are
 * converted with a NumberFormatInfo built from those separators. That formatter is created on the
 * first conversion and cached, so separators changed afterwards do not affect it.
 */
using System;
using System.Data.Common;
using System.Globalization;


namespace DalvoTra.Data.Formating
{
// ============================================================================

public class CxNumberFormatInfo : CxIntegerFormatInfo
{
//----------------------------------------------------------------------

  private NumberFormatInfo  m_Formatter = null;
  private String  m_NumberDecimalSeparator = null;

//----------------------------------------------------------------------

public CxNumberFormatInfo() 
{
  // The decimal separator defaults to the current culture's until a mask or the setter replaces
  // it.
  m_NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
}
//----------------------------------------------------------------------

public override Type  ConvertedType { get {return typeof (Double) ;}}

//----------------------------------------------------------------------

public String  NumberDecimalSeparator
{
    set { m_NumberDecimalSeparator =value; }

    get { return m_NumberDecimalSeparator; }
}

//----------------------------------------------------------------------

public override void Decode(String formatMask)
{
  // RaiseIncorrectMask always throws, so each failed check stops decoding.
  if (formatMask.Length < 13)
    RaiseIncorrectMask(formatMask);

  if (formatMask.Substring(0, 3) != "999")
    RaiseIncorrectMask(formatMask);

  int start = formatMask.IndexOf("999", 3);
  if (start == -1) 
  {
    RaiseIncorrectMask(formatMask);
  }

  // The group separator is whatever lies between the leading 999 and the next one. Example: for
  // "999,999.9999..." the next 999 starts at 4, giving ",". The search from 7 then finds 999 at 8,
  // giving "." as the decimal separator.
  NumberGroupSeparator = formatMask.Substring(3, start - 3);

  start = start + 3;
  int finish = formatMask.IndexOf("999", start);
  if (finish == -1) 
  {
    RaiseIncorrectMask(formatMask);
  }

  NumberDecimalSeparator = formatMask.Substring(start, finish - start);
}  
//----------------------------------------------------------------------

public override String  Encode()
{
 // The 13 fixed digits and dots alone meet Decode's minimum length, even with empty separators.
 String formatMask = "999" + NumberGroupSeparator + "999" + NumberDecimalSeparator + "9999...";
 return formatMask;
}  
//----------------------------------------------------------------------

override public String  ConvertToString(Object obj)
{
 NumberFormatInfo fmt = GetFormatter();

 return (Convert.ToString(obj, fmt));
}
//----------------------------------------------------------------------

override public Object ConvertToObject(String str, IxMessager messager)
{
  // Accepts a sign before or after the number, group and decimal separators, and surrounding white
  // space through Integer.
  const NumberStyles NumericStyle = NumberStyles.AllowDecimalPoint
    | NumberStyles.AllowLeadingSign
    | NumberStyles.AllowTrailingSign
    | NumberStyles.AllowThousands
    | NumberStyles.Integer
      ;

  try
  {
    double result = Double.Parse(str,NumericStyle, GetFormatter());
    return(result);
  }
  catch (FormatException e)
  {
    String errId;
    errId = "WRITER_038";
    // A separate message id is used when both separators are the same; only FormatException is
    // translated, and other parse exceptions pass through unchanged.
    if (NumberDecimalSeparator == NumberGroupSeparator)
      errId = "WRITER_039";

    throw messager.BuildErrorMessage(
        errId
      , "STRING_VALUE"  , str
      , "ERROR_TEXT"    , e.Message
      );
  }
}
//----------------------------------------------------------------------

private void  RaiseIncorrectMask(String formatMask)
{
  throw new Exception("Incorrect number format mask '" + formatMask + "' to decode");
}

//----------------------------------------------------------------------

NumberFormatInfo  GetFormatter()
{
  if (m_Formatter == null)
  {
    m_Formatter = new NumberFormatInfo();
    m_Formatter.NumberGroupSeparator  = NumberGroupSeparator;
    m_Formatter.NumberDecimalSeparator  = NumberDecimalSeparator;
  }

  return (m_Formatter);
}

//----------------------------------------------------------------------
}

// ============================================================================
}
