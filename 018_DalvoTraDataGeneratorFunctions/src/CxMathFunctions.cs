/*
 * Numeric functions for the generator, most of them direct wrappers of System.Math. The rounding
 * group takes a digit count: positive values act on decimals and negative ones on tens, hundreds
 * and so on. The three-argument ROUND picks CEILING, FLOOR or plain ROUND by a RoundRules value,
 * and all three share the same digit convention.
 */
using System;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxMathFunctions: CxFunctionOptions
	{
		/// <summary>
		/// A tiny offset, below double resolution for values of ordinary magnitude.
		/// </summary>
		protected const double BIT_DOUBLE_VALUE = 0.0000000000000001;

		public double ABS(double aValue)
		{
			return Math.Abs(aValue);
		}

		public double COS(double aValue)
		{
			return Math.Cos(aValue);
		}

		public double EXP(double aValue)
		{
			return Math.Exp(aValue);
		}

		/// <summary>
		/// Fraction is dropped before the loop; the product is kept as a double.
		/// </summary>
		public double FACT(double aValue)
		{
			double res = 1;
			// Negative values and values below 1 give 1, and the double product becomes infinity
			// above 170.
			for (int i = 1; i <= (int)aValue; i++)
			{
				res *= i;
			}
			return res;
		}

		public double LOG(double aValue, double aBase)
		{
			return Math.Log(aValue, aBase);
		}

		protected double LOG(double aValue)
		{
			// The one-argument form is protected and uses base 10.
			return Math.Log10(aValue);
		}

		public double MOD(double aValue, double aDivisor)
		{
			// The result keeps the sign of aValue, so MOD(-7, 3) is -1; a divisor of 0 gives NaN.
			return aValue % aDivisor;
		}

		public double POWER(double aValue, double aPower)
		{
			return Math.Pow(aValue, aPower);
		}

		public double SIGN(double aValue)
		{
			// Math.Sign throws ArithmeticException for NaN, and its int result is widened to
			// double.
			return Math.Sign(aValue);
		}

		public double SIN(double aValue)
		{
			return Math.Sin(aValue);
		}

		public double TAN(double aValue)
		{
			return Math.Tan(aValue);
		}

		private double FRAC(double aValue)
		{
			// Rounding to 15 digits strips subtraction noise: 1.1 - 1 is 0.10000000000000009 in
			// double and comes back as 0.1.
			return ROUND(aValue - INT(aValue), 15);
		}

		public double INT(double aValue)
		{
			// The cast truncates toward zero, so INT(-2.7) is -2, and it only fits values within
			// int range.
			return (int)aValue;
		}

		public double TRUNC(double aValue, int aNumDigits)
		{
			// The value is shifted so the kept digits sit left of the point, the long cast drops
			// the rest toward zero, and the value is shifted back. TRUNC(3.789, 2) goes 378.9,
			// then 378, then 3.78; TRUNC(1234, -2) goes 12.34, then 12, then 1200.
			return (long)(aValue * Math.Pow(10, aNumDigits)) * 1 / Math.Pow(10, aNumDigits);
		}

		public double CEILING(double aValue, int aNumDigits)
		{
			if (aNumDigits == 0)
			{
				return Math.Ceiling(aValue);
			}
			else if (aNumDigits < 0)
			{
				// Negative digits act on tens, hundreds...; e.g. CEILING(123, -1) = Ceiling(12.3)
				// * 10 = 130.
				return Math.Ceiling(aValue / Math.Pow(10, -aNumDigits)) * Math.Pow(10, -aNumDigits);
			}
			else
			{
				// Rounds, then adds one unit of the last digit if below; e.g. CEILING(1.21, 1) =
				// 1.2 + 0.1 = 1.3.
				double rounded = Math.Round(aValue, aNumDigits);
				return rounded >= aValue ? rounded : Math.Round(rounded + 1 / Math.Pow(10, aNumDigits), aNumDigits);
			}
		}

		public double FLOOR(double aValue, int aNumDigits)
		{
			if (aNumDigits == 0)
			{
				return Math.Floor(aValue);
			}
			else if (aNumDigits < 0)
			{
				// Floor moves negatives away from zero: FLOOR(-123, -1) is Floor(-12.3) = -13,
				// times 10 = -130.
				return Math.Floor(aValue / Math.Pow(10, -aNumDigits)) * Math.Pow(10, -aNumDigits);
			}
			else
			{
				// Mirror of CEILING; e.g. FLOOR(1.29, 1) = 1.3 - 0.1 = 1.2.
				double rounded = Math.Round(aValue, aNumDigits);
				return rounded <= aValue ? rounded : Math.Round(rounded - 1 / Math.Pow(10, aNumDigits), aNumDigits);
			}
		}

		public double ROUND(double aValue, int aNumDigits)
		{
			if (aNumDigits < 0)
			{
				// Math.Round rounds midpoints to even: ROUND(1250, -2) is Round(12.5) = 12, times
				// 100 = 1200.
				return Math.Round(aValue / Math.Pow(10, -aNumDigits)) * Math.Pow(10, -aNumDigits);
			}
			else
			{
				// Math.Round throws ArgumentOutOfRangeException for more than 15 digits.
				return Math.Round(aValue, aNumDigits);
			}
		}

		public double ROUND(double aValue, int aNumDigits, RoundRules rule)
		{
			switch (rule)
			{
				case RoundRules.UP:
					return CEILING(aValue, aNumDigits);
				case RoundRules.DOWN:
					return FLOOR(aValue, aNumDigits);
				default:
					return ROUND(aValue, aNumDigits);
			}
		}
	}
}
