/*
 * Provides general helpers for generated data: weighted choice, value mapping, conditional
 * selection, sequences through CxSequence, GUIDs, random character strings and null replacement.
 * The list-style functions take flat argument pairs in a params array.
 */
using System;
using System.Reflection;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxMiscFunctions :   CxBinaryFunctions
	{
		/// <summary>
		/// Arguments are pairs of (percent weight, value). The weights become running totals in p,
		/// and a draw in [0,100) picks the first value whose total exceeds it. Example:
		/// 30,"A",0,"B",0,"C" gives totals 30, 65 and 100.
		/// </summary>
		public object DISTRIBUTION	( params object[] aValues )
		{
			double[] p = new double[(aValues.Length)/2];
			int[] nullIndex = new int[(aValues.Length)/2];
			double shGape;
			double temp = 0;
			object tempObj;
			int indexsNull = 0;
			for(int i=0;i<p.Length;i++)
			{
				tempObj = aValues[2*i];
				if (CxUtils.IsNumber(tempObj.GetType()))
				{
					shGape = Convert.ToDouble(tempObj);
				}
				else
				{
					throw new ExFunctionException(string.Format( ExResourceMsg.CreateMessage("FUNCTION_013").Message,2*i, tempObj));
				}
				if (shGape == 0)
				{
					nullIndex [indexsNull] = i;
					indexsNull ++;
				}
				temp += shGape;
				p[i] = temp;
			}
			// Rounding to two decimals lets weights such as 33.33, 33.33 and 33.34 pass despite
			// floating-point error. Weights must reach exactly 100 unless some are zero.
			temp = Math.Round(temp,2);
			if (temp > 100) 
			{
				throw new ExFunctionException(	string.Format( ExResourceMsg.CreateMessage("FUNCTION_014").Message, temp));
			}
			else if (temp != 100 && indexsNull == 0)
			{
				throw new ExFunctionException(	string.Format( ExResourceMsg.CreateMessage("FUNCTION_015").Message, temp));
			}
			if (indexsNull > 0)
			{
				shGape = (100-temp)/ indexsNull;
				for (int i = 0; i < indexsNull; i++)
				{
					// The zero-weight slots share the remainder equally. Adding the gap from each
					// zero slot onward gives that slot a width equal to the gap and keeps later
					// totals cumulative.
					for (int j =(int) nullIndex[i]; j< p.Length; j++)
					{
						p[j] += shGape;
					}
				}
			}
			double d = Random.NextDouble()*100;
			for (int i = 0; i < p.Length; i++)
			{
				if (d < p[i])
				{
					return aValues[2*i+1];
				}
			}
			return null;
		}

		/// <summary>
		/// Options are (match, result) pairs compared with Equals. An odd trailing option is the
		/// default; otherwise DBNull.Value is returned.
		/// </summary>
		public object DECODE( object aExpr, params object[] aOptions )
		{
			for (int i = 0; i < aOptions.Length/2 ; i++)
			{
				if (aExpr.Equals(aOptions[2*i]))
				{
					return aOptions[2*i+1];
				}
			}
			if (aOptions.Length%2 == 1)
			{
				return aOptions[aOptions.Length-1];
			}
			return System.DBNull.Value;
		}

		public object IIF( params object[] aOptions )
		{
			// Needs (condition, value) pairs plus a final else value, and each condition must be a
			// boxed bool.
			if (aOptions.Length%2 != 1) { throw new Exception ( ExResourceMsg.CreateMessage("FUNCTION_016").Message ); }
			for (int i = 0; i != (aOptions.Length-1)/2 ; i++)
			{
				if ( (bool)aOptions [ 2 * i ] ) 
				{
					return aOptions [ 2 * i + 1 ];
				}
			}
			return aOptions [ aOptions.Length - 1 ];
		}

		public DateTime SEQUENCE_DATETIME(string aSeqID, DateTime aInitial, long aIncrement)
		{
			// The date becomes whole seconds since DateTime.MinValue so the sequence counts in
			// seconds; aIncrement is therefore in seconds too.
			long aInitialSec = (long)(aInitial - DateTime.MinValue).TotalSeconds;
			long nextSec = CxSequence.GetNext(aSeqID, aInitialSec, aIncrement);
			return aInitial.AddSeconds( (double) (nextSec - aInitialSec));
		}

		public long SEQUENCE(string aSeqID, long aInitial, long aIncrement)
		{
			return CxSequence.GetNext(aSeqID, aInitial, aIncrement);
		}

		protected long SEQUENCE(string aSeqID)
		{
			return CxSequence.GetNext(aSeqID, 1 , 1);
		}

		protected long SEQUENCE(string aSeqID, long aInitial)
		{
			return CxSequence.GetNext(aSeqID, aInitial , 1);
		}

		public long SEQUENCE_CURRENT(string aSeqID)
		{
			return CxSequence.GetCurrent(aSeqID);
		}

		public Guid GUID()
		{
			return System.Guid.NewGuid();
		}

		public string BINARY ( int minSize, int maxSize)
		{
			int curMinSize = minSize, curMaxSize = maxSize;
			if (curMinSize < 1)
			{
				curMinSize = 1;
			}
			if (curMaxSize < 1)
			{
				curMaxSize = 1;
			}
			if (curMinSize > curMaxSize)
			{
				curMaxSize = curMinSize;
			}
			int size = (int)INT_RANDOM (curMinSize, curMaxSize);
			// Each size unit becomes eight random characters, so size 2 yields a 16-character
			// string.
			char[] retVal = new char[size * 8];
			for (long i = 0; i < size * 8; i ++)
			{
				retVal[i] = (char) Random.Next (0, 255);
			}

			return new string( retVal );
		}

		public object NVL(object aValue1, object aValue2)
		{
			// The fallback value itself may not be null, DBNull or Missing.
			if (aValue2 == null || aValue2 == System.DBNull.Value || aValue2 == System.Reflection.Missing.Value)
			{
				throw new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_017").Message);
			}
			if (aValue1 == null || aValue1 == System.DBNull.Value)
			{
				return aValue2;
			}
			return aValue1;
		}
	}
}
