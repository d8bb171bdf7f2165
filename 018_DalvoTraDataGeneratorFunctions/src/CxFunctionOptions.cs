/*
 * Exposes fixed enum members as read-only properties with a leading underscore. Any object of this
 * class or its subclasses can therefore supply option values such as _WEEK or _UP to the date and
 * rounding functions without naming the enum types. The class sits between CxFunctionRoot and
 * CxMathFunctions in the inheritance chain, so every function class above it carries these
 * members. Each getter returns the same constant on every call and holds no state.
 */
using System;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxFunctionOptions: CxFunctionRoot
	{
		#region time variables
		/// <summary>
		/// These components are the cases of ADD_DATETIME, DATETIME_PART and DATETIME_DIFF.
		/// _DAY_OF_YEAR and _DAY_OF_WEEK are accepted only by DATETIME_PART; the other two methods
		/// throw for them.
		/// </summary>
		public DateComponents _YEAR
		{
			get
			{
				return DateComponents.YEAR;
			}
		}
		public DateComponents _QUARTER
		{
			get
			{
				return DateComponents.QUARTER;
			}
		}
		public DateComponents _MONTH
		{
			get
			{
				return DateComponents.MONTH;
			}
		}
		public DateComponents _WEEK
		{
			get
			{
				return DateComponents.WEEK;
			}
		}
		public DateComponents _DAY
		{
			get
			{
				return DateComponents.DAY;
			}
		}
		public DateComponents _HOUR
		{
			get
			{
				return DateComponents.HOUR;
			}
		}
		public DateComponents _MINUTE
		{
			get
			{
				return DateComponents.MINUTE;
			}
		}
		public DateComponents _SECOND
		{
			get
			{
				return DateComponents.SECOND;
			}
		}
		public DateComponents _MILLISECOND
		{
			get
			{
				return DateComponents.MILLISECOND;
			}
		}
		public DateComponents _DAY_OF_YEAR
		{
			get
			{
				return DateComponents.DAY_OF_YEAR;
			}
		}
		public DateComponents _DAY_OF_WEEK
		{
			get
			{
				return DateComponents.DAY_OF_WEEK;
			}
		}
		#endregion

		#region Distribution variables
		public Distribution _EVEN
		{
			get
			{
				return Distribution.EVEN;
			}
		}
		public Distribution _PROGRESSIVE
		{
			get
			{
				return Distribution.PROGRESSIVE;
			}
		}
		public Distribution _REGRESSIVE
		{
			get
			{
				return Distribution.REGRESSIVE;
			}
		}
		public Distribution _BELL_SHAPED
		{
			get
			{
				return Distribution.BELL_SHAPED;
			}
		}
		#endregion

		#region String Function Variables
		public Options _NONE
		{
			get
			{
				return Options.NONE;
			}
		}
		public Options _LOW_CASE
		{
			get
			{
				return Options.LOW_CASE;
			}
		}
		public Options _UPPER_CASE
		{
			get
			{
				return Options.UPPER_CASE;
			}
		}
		public Options _NUMERIC_VALUES
		{
			get
			{
				return Options.NUMERIC_VALUES;
			}
		}
		public Options _SYMBOLS
		{
			get
			{
				return Options.SYMBOLS;
			}
		}
		public Options _SPACE
		{
			get
			{
				return Options.SPACE;
			}
		}
		/// <summary>
		/// _ALL is of type Options, not DateOptions, so it cannot be passed to VALIDATE_DATE; there
		/// DateOptions.ALL has to be named directly.
		/// </summary>
		public Options _ALL
		{
			get
			{
				return Options.ALL;
			}
		}
		#endregion

		#region Date options
		public DateOptions _WORKDAY
		{
			get
			{
				return DateOptions.WORKDAY;
			}
		}
		public DateOptions _WEEKEND
		{
			get
			{
				return DateOptions.WEEKEND;
			}
		}
		#endregion

		#region Round rules
		/// <summary>
		/// The three-argument ROUND sends _UP to CEILING and _DOWN to FLOOR. _STANDARD falls to its
		/// default branch, the plain ROUND, which uses Math.Round and its midpoint-to-even rule.
		/// </summary>
		public RoundRules _STANDARD
		{
			get
			{
				return RoundRules.STANDARD;
			}
		}
		public RoundRules _UP
		{
			get
			{
				return RoundRules.UP;
			}
		}
		public RoundRules _DOWN
		{
			get
			{
				return RoundRules.DOWN;
			}
		}
		#endregion
	}
}
