/*
 * Date-only property type: it reports its values as date-only and formats them with the
 * descriptor's format string or, when that string is empty, the current culture's short date
 * pattern.
 */
using System.Globalization;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxDateProperty : CxDateTimeProperty
	{
		public CxDateProperty(CxRepositoryObject owner, CxPropertyDesc desc)
			: base(owner, desc)
		{
		}

		protected override string GetFormatString()
		{
			string formatString = m_Desc.FormatString;

			if (CxUtils.IsEmpty(formatString))
				formatString = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;

			return formatString;
		}

		protected override bool GetIsDateOnly()
		{
			return true;
		}
	}
}//namespace DalvoTra.Repository
