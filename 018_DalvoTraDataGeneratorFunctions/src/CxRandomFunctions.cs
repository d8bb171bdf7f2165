/*
 * Core random generators that the other function classes build on: shaped numbers, dates, strings
 * and mask-based scrambling. RANDOM(Distribution) produces the shaped unit value. DECIMAL_RANDOM
 * scales it to a range and INT_RANDOM truncates that. The date functions use INT_RANDOM to pick an
 * offset, apply it with ADD_DATETIME and check it with VALIDATE_DATE. Scrambling shifts a source
 * value by a random percentage or unit count. Mask strings are parsed into CxMaskObject instances
 * cached per mask, all sharing this object's Random.
 */
using System;
using System.Text;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public enum DateComponents
	{
		MILLISECOND		= 0,
		SECOND			= 1,
		MINUTE			= 2,
		HOUR			= 3,
		DAY				= 4,
		WEEK			= 5,
		MONTH			= 6,
		QUARTER			= 7,
		YEAR			= 8,
		DAY_OF_WEEK		= 9,
		DAY_OF_YEAR		= 10
	}

	/// <summary>
	/// ALL is WORKDAY and WEEKEND combined.
	/// </summary>
	[Flags]
	public enum DateOptions
	{
		WORKDAY			= 1,
		WEEKEND			= 2,
		ALL				= 3
	}

	/// <summary>
	/// Selects the shape of RANDOM(Distribution); the Exponential names share the numeric values of
	/// the first three shaped kinds.
	/// </summary>
	public enum Distribution
	{
		EVEN			= 0,
		PROGRESSIVE		= 1,
		REGRESSIVE		= 2,
		BELL_SHAPED		= 3,
		// Names the look-ups use.
		ExponentialM	= PROGRESSIVE,
		ExponentialL	= REGRESSIVE,
		ExponentialH	= BELL_SHAPED
	}

	public class CxRandomFunctions : CxStringFunctions
	{
		#region Protected

		/// <summary>
		/// Holds one CxMaskObject per mask text, so a mask is parsed once per instance. Both tables
		/// are created on first use.
		/// </summary>
		Hashtable m_MaskObjects;
		Hashtable m_ScrambleObjects;

		protected Hashtable MaskObjects
		{
			get
			{
				if (m_MaskObjects == null) { m_MaskObjects = new Hashtable(); }
				return m_MaskObjects;
			}
		}

		protected Hashtable ScrambleObjects
		{
			get
			{
				if (m_ScrambleObjects == null) { m_ScrambleObjects = new Hashtable(); }
				return m_ScrambleObjects;
			}
		}
		#endregion

		public double RANDOM_NORMAL(double aMean, double aDeviation)
		{
			return CxNormalDistribution.GetValue(aMean, aDeviation, Random);
		}
		
		public Int64 INT_RANDOM(Int64 min, Int64 max, int precision, Distribution distr)
		{
			// The rounded decimal is cast to Int64, so with precision 0 every integer from min to
			// max inclusive can come back.
			return (Int64) DECIMAL_RANDOM((double)min, (double)max, precision, distr);
		}

		public Int64 INT_RANDOM(Int64 min, Int64 max)
		{
			return INT_RANDOM(min, max, 0); 
		}

		public Int64 INT_RANDOM(Int64 min, Int64 max, int step)
		{
			return INT_RANDOM(min, max, step, Distribution.EVEN);
		}

		public Int64 INT_SCRAMBLING(Int64 sourceValue, double min, double max)
		{
			return INT_SCRAMBLING(sourceValue, min, max, Distribution.EVEN); 
		}

		public Int64 INT_SCRAMBLING(Int64 sourceValue, double min, double max, Distribution distr)
		{
			return INT_SCRAMBLING(sourceValue, min, max, 0, distr); 
		}

		public Int64 INT_SCRAMBLING(Int64 sourceValue, double min, double max, int presicion, Distribution distr)
		{
			if (double.IsNaN(min) || double.IsNaN(max)) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_018").Message); }
			// min and max are percentages of the source value. Example: 200 with -10 and 10 gives
			// a in [-0.1, 0.1] and a result from 180 to 220.
			double a = (DECIMAL_RANDOM(min, max, distr)) / 100;
			Int64 c = (Int64) ROUND(sourceValue + sourceValue * a, presicion);
			return c;
		}

		public DateTime DATETIME_RANDOM(DateTime min, DateTime max, int step, DateComponents dateComponent, Distribution distr, DateOptions dateOption)
		{
			int cnt = 0;
			// The span is counted in dateComponent units and divided by step, so the result is min
			// plus a whole number of steps. Example: a 30-day span with step 7 gives num 4 and
			// offsets of 0, 7, 14, 21 or 28 days.
			int num = DATETIME_DIFF(max, min, dateComponent);
			num = (int) (num / step);
			bool blCheckPass = false;
			DateTime dt = min;
			while (!blCheckPass)
			{
				int n = ((int) INT_RANDOM(0, num, 0, distr) ) * step;
				dt = ADD_DATETIME(min, n, dateComponent);
				blCheckPass = VALIDATE_DATE(dt, dateOption);
				// Draws repeat until VALIDATE_DATE accepts the date for dateOption. After about a
				// hundred failures this throws, so an option that no date in range satisfies ends
				// in an exception instead of an endless loop.
				if (cnt++ > 100 ) { throw new Exception(string.Format(ExResourceMsg.CreateMessage("FUNCTION_019").Message, 100)); }
			}
			return dt;
		}

		public DateTime DATETIME_RANDOM(DateTime min, DateTime max, int step, Distribution distr)
		{
			return DATETIME_RANDOM(min, max, step, DateComponents.DAY, distr, DateOptions.ALL); 
		}

		public DateTime DATETIME_RANDOM(DateTime min, DateTime max, int step)
		{
			return DATETIME_RANDOM(min, max, step, DateComponents.DAY, Distribution.EVEN, DateOptions.ALL);
		}

		public DateTime DATETIME_RANDOM(DateTime min, DateTime max)
		{
			return DATETIME_RANDOM(min, max, 1, DateComponents.DAY, Distribution.EVEN, DateOptions.ALL);
		}

		public string STR_RANDOM(int aMinLen, int aMaxLen)
		{
			return STR_RANDOM(aMinLen, aMaxLen, Options.NONE);
		}

		public string STR_RANDOM(int aMinLen, int aMaxLen, Options aOptions)
		{
			// Both lengths must be non-negative with min no greater than max, and the options
			// value must not be negative.
			if (aMinLen < 0 || aMaxLen< 0 || (int)aOptions <0 ) 
			{
				throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_020").Message);
			}
			if (aMinLen > aMaxLen)
			{
				throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_021").Message);
			}
			bool blUpperCaseLetter = false
				, blLowerCaseLetter = false
				, blNumber = false
				, blSymbol = false
				, blSpace = false;
			Options opt = aOptions;
			// Flags are read from the highest threshold down, and each matched flag is cleared
			// before the next comparison, so 16, 8, 4, 2 and 1 are tested independently.
			if ((int)opt >= 16) 
			{
				blSpace = true;
				opt &= ~Options.SPACE;
			}
			if ((int)opt >= 8)
			{
				blSymbol = true;
				opt &= ~Options.SYMBOL;
			}
			if ((int)opt >= 4) 
			{
				blNumber = true;
				opt &= ~Options.NUMBER;
			}
			if ((int)opt >= 2)
			{
				blLowerCaseLetter = true;
				opt &= ~Options.LOWER_CASE_LETTER;
			}
			if ((int)opt >= 1) 
			{
				blUpperCaseLetter = true;
				opt &= ~Options.UPPER_CASE_LETTER;
			}
			ArrayList aryMask = new ArrayList();
			// Each enabled class adds one entry, and each character picks an entry with equal
			// chance, so classes are equally likely whatever their size.
			if (blUpperCaseLetter) {aryMask.Add("^a");}
			if (blLowerCaseLetter) {aryMask.Add("^A");}
			if (blNumber) {aryMask.Add("^9");}
			if (blSymbol) {aryMask.Add("^#");}
			if (blSpace) {aryMask.Add(" ");}
			// Random.Next excludes its upper bound, hence the +1 so aMaxLen itself can be chosen.
			int randLen = Random.Next(aMinLen, aMaxLen+1);
			StringBuilder strBuf = new StringBuilder(randLen);
			if (aryMask.Count > 0)
			{
				int randInd = 0;
				for(int i=0;i<randLen;i++)
				{
					randInd = Random.Next(aryMask.Count);
					if ((string)aryMask[randInd] == "^#")
					{
						strBuf.Append(CxMaskObject.GenerateNoDigitNoLetter (Random));
					}
					else
					{
						strBuf.Append(STR_MASK ( aryMask[randInd].ToString() ));
					}
				}
			}
			else
			{
				// With no option set, every character is a letter from GenerateLetter.
				for(int i=0;i<randLen;i++) {strBuf.Append(CxMaskObject.GenerateLetter(Random));}
			}
			return strBuf.ToString();
		}

		public string STR_MASK ( string mask ) 
		{
			if ( DalvoTra.Utils.CxUtils.IsEmpty(mask) ) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_022").Message); }
			// Scrambling empty input makes the mask generate fresh text.
			return STR_SCRAMBLING ( string.Empty, mask ); 
		}

		public string STR_MASK ( string mask, string inputString )
		{
			if ( DalvoTra.Utils.CxUtils.IsEmpty(mask) ) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_022").Message); }
			return STR_SCRAMBLING ( inputString, mask ); 
		}


		public string STR_SCRAMBLING( string inputString, string scrambleMask )
		{
			// Keyed by the exact mask text; a new object is built with the shared Random and
			// stored on first use.
			CxMaskObject obj = (CxMaskObject) MaskObjects [ scrambleMask ];
			if ( obj == null )
			{
				obj = new CxMaskObject ( scrambleMask, Random );
				MaskObjects.Add ( scrambleMask, obj );
			}
			return obj.GetValue ( inputString );
		}

		public double DECIMAL_SCRAMBLING( double sourceValue, double minDivergence, double maxDivergence, int precision, Distribution distr )
		{
			if ( double.IsNaN ( minDivergence ) || double.IsNaN ( maxDivergence ) ) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_023").Message); }
			// Divergences are percentages; e.g. 50 with -20 and 20 gives 40 to 60 before rounding
			// to precision.
			double percent = DECIMAL_RANDOM ( minDivergence, maxDivergence, distr ) / 100;
			double val = sourceValue + sourceValue * percent;
			return ROUND ( val, precision );
		}

		public double DECIMAL_SCRAMBLING( double sourceValue, double minDivergence, double maxDivergence, int precision )
		{
			return DECIMAL_SCRAMBLING( sourceValue, minDivergence, maxDivergence, precision, Distribution.EVEN ); 
		}

		public double DECIMAL_SCRAMBLING( double sourceValue, double minDivergence, double maxDivergence )
		{
			return DECIMAL_SCRAMBLING( sourceValue, minDivergence, maxDivergence, 2, Distribution.EVEN ); 
		}

		public DateTime DATETIME_SCRAMBLING( DateTime sourceValue, int minDivergence, int maxDivergence, DateComponents timeUnit, Distribution distrType, DateOptions dateOption )
		{
			int n;
			int cnt = 0;
			DateTime scrambledVal = sourceValue;
			bool isWorkday = false;
			while (!isWorkday)
			{
				n = (int) INT_RANDOM( minDivergence, maxDivergence, 0, distrType );
				scrambledVal = ADD_DATETIME( sourceValue, n, timeUnit );
				isWorkday = VALIDATE_DATE(scrambledVal, dateOption);
				// Unlike DATETIME_RANDOM, running out of tries returns the source date unchanged
				// instead of throwing.
				if (cnt++ > 100) {scrambledVal = sourceValue; break;}
			}
			return scrambledVal;
		}

		public DateTime DATETIME_SCRAMBLING( DateTime sourceValue, int minDivergence, int maxDivergence, DateComponents timeUnit, Distribution distrType )
		{
			return DATETIME_SCRAMBLING(sourceValue, minDivergence, maxDivergence, timeUnit, distrType, DateOptions.ALL); 
		}

		public DateTime DATETIME_SCRAMBLING( DateTime sourceValue, int minDivergence, int maxDivergence, DateComponents timeUnit )
		{
			return DATETIME_SCRAMBLING(sourceValue, minDivergence, maxDivergence, timeUnit, Distribution.EVEN, DateOptions.ALL); 
		}

		public DateTime DATETIME_SCRAMBLING( DateTime sourceValue, int minDivergence, int maxDivergence, Distribution distrType)
		{
			return DATETIME_SCRAMBLING(sourceValue, minDivergence, maxDivergence, DateComponents.DAY, distrType, DateOptions.ALL); 
		}

		public DateTime DATETIME_SCRAMBLING( DateTime sourceValue, int minDivergence, int maxDivergence) 
		{
			return DATETIME_SCRAMBLING(sourceValue, minDivergence, maxDivergence, DateComponents.DAY, Distribution.EVEN, DateOptions.ALL);
		}

		public double DECIMAL_RANDOM(double aMin, double aMax, int aPrecision, Distribution aType)
		{
			if (double.IsNaN(aMin) || double.IsNaN(aMax)) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_023").Message); }
			double rVal = RANDOM(aType);
			// delta is half a unit of the last kept digit. Min is raised and max lowered to that
			// precision, then both are widened by delta so each end value gets a full rounding
			// slot. Example: 1 to 3 with precision 1 draws from 0.95 to 3.05, which rounds to 1.0
			// through 3.0.
			double delta = 5 / Math.Pow(10, aPrecision + 1);
			aMin = CEILING(aMin, aPrecision) - delta;
			aMax = FLOOR(aMax, aPrecision) + delta;
			double result = aMin + (aMax - aMin) * rVal;			
			return ROUND(result, aPrecision);
		}

		/// <summary>
		/// This variant does no rounding and no widening; it only scales RANDOM(type) linearly onto
		/// min..max.
		/// </summary>
		public double DECIMAL_RANDOM(double min, double max, Distribution type )
		{
			if (double.IsNaN(min) || double.IsNaN(max)) { throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_023").Message); }
			double val = RANDOM(type);
			val = min + (max - min) * val;
			return val;
		}

		public double DECIMAL_RANDOM(decimal aMin, decimal aMax, int aPrecision, Distribution aType)
		{
			return DECIMAL_RANDOM( (double)aMin, (double)aMax, aPrecision, aType);
		}

		protected double DECIMAL_RANDOM(double aMin, double aMax, int aPrecision)
		{
			return DECIMAL_RANDOM (aMin, aMax, aPrecision, Distribution.EVEN);
		}

		protected double DECIMAL_RANDOM(double aMin, double aMax)
		{
			return DECIMAL_RANDOM(aMin, aMax, 2, Distribution.EVEN);
		}

		public double RANDOM(Distribution aDistr)
		{
			switch (aDistr)
			{
				case Distribution.BELL_SHAPED:
					return CxNormalDistribution.GetValue(	Random);
				// The square root of a uniform draw favours values near 1, and subtracting it from
				// 1 mirrors that toward 0. Example: a draw of 0.64 gives 0.8 progressive and 0.2
				// regressive.
				case Distribution.REGRESSIVE:
					return 1 - Math.Sqrt(Random.NextDouble());
				case Distribution.PROGRESSIVE:
					return Math.Sqrt(Random.NextDouble());
				default:
					// EVEN and any unlisted value give a uniform draw in [0,1).
					return Random.NextDouble();
			}
		}

		public double RANDOM()
		{
			return RANDOM(Distribution.EVEN);
		}
	}
}
