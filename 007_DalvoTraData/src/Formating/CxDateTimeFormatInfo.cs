/*
 * Converts DateTime values to and from text with a single format mask, and that mask is also the
 * encoded form: Decode stores it and Encode returns it.
 */
using System;
using System.Globalization;

namespace DalvoTra.Data.Formating
{
    public class CxDateTimeFormatInfo : CxAbstractFormatInfo
    {
        private string m_FormatMask;

        public override Type ConvertedType
        {
            get { return typeof(DateTime); }
        }

        public string FormatMask
        {
            get { return m_FormatMask; }
            set { m_FormatMask = value; }
        }

        /// <summary>
        /// The default mask is the current culture's full date-time pattern, so the default text
        /// depends on the machine's culture settings.
        /// </summary>
        public CxDateTimeFormatInfo()
        {
            // для даты и(или) времени по умолчанию отображение будет 
            // задаваться через свойства текущего региона.
            // пользователь может сам задать необходимое отображение даты.
            m_FormatMask = CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
        }

        public override void Decode(string formatMask)
        {
            m_FormatMask = formatMask;
        }

        public override string Encode()
        {
            return m_FormatMask;
        }

        public override string ConvertToString(object obj)
        {
            // Throws InvalidCastException unless obj is a DateTime.
            return ((DateTime)obj).ToString(FormatMask);
        }

        public override object ConvertToObject(string str, IxMessager messager)
        {
            // The null provider means the current culture is used, and surrounding whitespace is
            // allowed; text that does not fit the mask throws FormatException.
            return DateTime.ParseExact(str, new string[] { FormatMask }, null, DateTimeStyles.AllowWhiteSpaces);
        }
    }
}
