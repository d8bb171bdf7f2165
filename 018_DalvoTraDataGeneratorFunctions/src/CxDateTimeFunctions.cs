/*
 * Date and time functions for the generator, added to the arithmetic and option members inherited
 * through CxMathFunctions. ADD_DATETIME, DATETIME_PART and DATETIME_DIFF each switch on a
 * DateComponents value. For a component they do not handle, each throws ExFunctionException with a
 * resource message that carries the component name. The two-argument forms of ADD_DATETIME and
 * DATETIME_DIFF default to days, and VALIDATE_DATE builds its weekday and weekend checks on
 * IS_WEEKEND.
 */
using System;
using System.Globalization;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxDateTimeFunctions: CxMathFunctions
	{	
		public DateTime DATETIME(int aYear, int aMonth, int aDay, int aHour, int aMinute, int aSecond)
		{
			// The DateTime constructor throws ArgumentOutOfRangeException for parts outside the
			// calendar, such as month 13 or day 30 in February.
			return new DateTime(aYear, aMonth, aDay, aHour, aMinute, aSecond);
		}

		public DateTime NOW()
		{
			// This is local machine time, so two calls in the same run generally return different
			// values.
			return DateTime.Now;
		}

		public int YEAR(DateTime aDateTime)
		{
			return aDateTime.Year;
		}

		public int MONTH(DateTime aDateTime)
		{
			return aDateTime.Month;
		}

		public int DAY(DateTime aDateTime)
		{
			return aDateTime.Day;
		}

		public string TO_STRING(DateTime aDateTime, string aFormat)
		{
			return aDateTime.ToString(aFormat);
		}

		public DateTime TO_DATE(string aValue)
		{
			// Parse reads the text with the current culture, so the same string can give different
			// results on differently configured machines. The two-argument overload instead fixes
			// the format, uses the invariant culture and throws FormatException when the text does
			// not match exactly.
			return DateTime.Parse(aValue);
		}

		public DateTime TO_DATE(string aValue, string aFormat)
		{
			return DateTime.ParseExact(aValue, aFormat, CultureInfo.InvariantCulture);
		}

		public DateTime DATE(DateTime aDateTime)
		{
			return aDateTime.Date;
		}
		
		public DateTime ADD_DAYS(DateTime aDateTime, int aDays)
		{
			return aDateTime.AddDays(aDays);
		}

		#region Date Functions
		/// <summary>
		/// Quarters become three months and weeks seven days. AddMonths and AddYears clamp the day
		/// to the target month's last day, so day 31 plus one month into a 30-day month lands on
		/// day 30.
		/// </summary>
		public DateTime ADD_DATETIME(DateTime aDateTime, int aCount, DateComponents aDateComponent)
		{
			switch (aDateComponent)
			{
				case DateComponents.YEAR:
					return aDateTime.AddYears(aCount);
				
				case DateComponents.QUARTER:
					return aDateTime.AddMonths(3 * aCount);
				
				case DateComponents.MONTH:
					return aDateTime.AddMonths(aCount);
				
				case DateComponents.WEEK:
					return aDateTime.AddDays(7 * aCount);
				
				case DateComponents.DAY:
					return aDateTime.AddDays(aCount);
				
				case DateComponents.HOUR:
					return aDateTime.AddHours(aCount);
				
				case DateComponents.MINUTE:
					return aDateTime.AddMinutes(aCount);
				
				case DateComponents.SECOND:
					return aDateTime.AddSeconds(aCount);
				
				case DateComponents.MILLISECOND:
					return aDateTime.AddMilliseconds(aCount);
				
				// DAY_OF_YEAR, DAY_OF_WEEK and any value not listed reach this branch, because
				// neither of those parts can be added.
				default:
					string errorCode = "FUNCTION_002";
					string[] args = {"COMPONENT", aDateComponent.ToString()};
					throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message);
			}
		}

		public DateTime ADD_DATETIME(DateTime aDateTime, int aCount)
		{
			// _DAY is the inherited option property that returns DateComponents.DAY.
			return ADD_DATETIME(aDateTime, aCount, _DAY);
		}

		public int DATETIME_PART(DateTime aDateTime, DateComponents aDateComponent)
		{
			switch (aDateComponent)
			{
				case DateComponents.YEAR:
					return aDateTime.Year;
				
				case DateComponents.QUARTER:
					int month = aDateTime.Month;
					// Months 1 to 3 map to quarter 1 and so on: month 5 gives 7 / 3 = 2, and month
					// 12 gives 14 / 3 = 4.
					return ((month + 2) / 3);
				
				case DateComponents.MONTH:
					return aDateTime.Month;
				
				case DateComponents.WEEK:
					// This is a week number where weeks start on Sunday and week 1 is the possibly
					// partial week holding day 1 of the year. DayOfWeek counts Sunday as 0, so if
					// the year starts on a Wednesday (wkDay 3), day 4 (a Saturday) gives 13 / 7 =
					// 1 and day 5 (a Sunday) gives 14 / 7 = 2.
					DateTime firstDay = new DateTime(aDateTime.Year, 1, 1, 0, 0, 0);
					int wkDay = (int)firstDay.DayOfWeek;
					int yearDay = aDateTime.DayOfYear;
					return ((yearDay + wkDay + 6) / 7);
				
				case DateComponents.DAY:
					return aDateTime.Day;
				
				case DateComponents.HOUR:
					return aDateTime.Hour;
				
				case DateComponents.MINUTE:
					return aDateTime.Minute;
				
				case DateComponents.SECOND:
					return aDateTime.Second;
				
				case DateComponents.MILLISECOND:
					return aDateTime.Millisecond;
				
				case DateComponents.DAY_OF_YEAR:
					return aDateTime.DayOfYear;
				
				case DateComponents.DAY_OF_WEEK:
					// The shift makes Sunday 1 and Saturday 7.
					return (int) aDateTime.DayOfWeek + 1;
				
				default:
					string errorCode = "FUNCTION_003";
					string[] args = {"COMPONENT", aDateComponent.ToString()};
					throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message);
			}
		}

		public int DATETIME_DIFF(DateTime date1, DateTime date2, DateComponents dateComponent)
		{
			// The span is positive when date1 is later; the casts below truncate toward zero for
			// either sign.
			TimeSpan diff = date1.Subtract(date2);
			int res = 0;
			switch (dateComponent)
			{
				case DateComponents.YEAR:
					// Years, quarters and months use fixed 365-day years and 30.5-day months, not
					// calendar arithmetic. A 400-day span gives 1 year, 13 months (400 / 30.5 =
					// 13.1) and 4 quarters (13.1 / 3 = 4.4).
					res = (int)(diff.TotalDays / 365);
					break;
				case DateComponents.QUARTER:
					res = (int)(diff.TotalDays / 30.5 / 3);
					break;
				case DateComponents.MONTH:
					res = (int)(diff.TotalDays / 30.5);
					break;
				case DateComponents.WEEK:
					res = (int)(diff.TotalDays / 7);
					break;
				case DateComponents.DAY:
					res = (int)diff.TotalDays;
					break;
				case DateComponents.HOUR:
					res = (int)diff.TotalHours;
					break;
				case DateComponents.MINUTE:
					// checked turns a span too large for int into OverflowException instead of a
					// wrong number. An int holds about 4085 years of minutes, 68 years of seconds
					// or 24.8 days of milliseconds.
					res = checked((int)diff.TotalMinutes);
					break;
				case DateComponents.SECOND:
					res = checked((int)diff.TotalSeconds);
					break;
				case DateComponents.MILLISECOND:
					res = checked((int)diff.TotalMilliseconds);
					break;
				default:
					string errorCode = "FUNCTION_004";
					string[] args = {"COMPONENT", dateComponent.ToString()};
					throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message);
			}
			return res;
		}

		public int DATETIME_DIFF(DateTime date1, DateTime date2)
		{
			return DATETIME_DIFF(date1, date2, DateComponents.DAY);
		}

		public bool IS_WEEKEND(DateTime date)
		{
			return date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday;
		}

		/// <summary>
		/// A DateOptions value other than the three listed returns false.
		/// </summary>
		public bool VALIDATE_DATE(DateTime date, DateOptions dateOption)
		{
			bool res = false;
			switch (dateOption)
			{
				case DateOptions.ALL:
					res = true;
					break;
				case DateOptions.WORKDAY:
					if (!IS_WEEKEND(date))
					{
						res = true;
					}
					break;
				case DateOptions.WEEKEND:
					if (IS_WEEKEND(date))
					{
						res = true;
					}
					break;
			}
			return res;
		}

		#endregion
	}
}
