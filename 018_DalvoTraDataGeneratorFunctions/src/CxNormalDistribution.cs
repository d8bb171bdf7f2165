/*
 * Turns a uniform draw into a shaped one by inverse lookup in a fixed ascending table. The draw is
 * located between two neighbouring entries and interpolated linearly into a fraction of the
 * table's index range. Results fall in [0, 1) and gather where neighbouring entries differ most;
 * the three-argument form centres and scales them.
 */
using System;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxNormalDistribution
	{
		protected static double[] m_Map = new double[]{0, 0.0001, 0.00015,0.0002,0.00025,0.0003,0.0005,0.0007,0.001,0.0013,
														  0.0019,0.0026,0.0035,0.0047,0.0062,0.0082,0.0107,0.0139,0.0179,0.0227,
														  0.0287,0.0359,0.0446,0.0548,0.0668,0.0808,0.0968,0.1151,0.1357,0.1587,
														  0.1841,0.2119,0.242,0.2743,0.3085,0.3446,0.3821,0.4207,0.4602,0.5,
														  0.5398,0.5793,0.6179,0.6554,0.6915,0.7257,0.758,0.7881,0.8159,0.8413,
														  0.8643,0.8849,0.9032,0.9192,0.9332,0.9452,0.9554,0.9641,0.9713,0.9773,
														  0.9821,0.9861,0.9893,0.9918,0.9938,0.9953,0.9965,0.9974,0.9981,0.9987,
														  0.999,0.9993,0.9995,0.9997,0.99975,0.9998,0.99985,0.9999,1};
		
		public static double GetValue(double aMean, double aDeviation, Random random)
		{
			// This moves the centre to aMean and the width to aDeviation, so results lie in [aMean
			// - aDeviation / 2, aMean + aDeviation / 2).
			return (GetValue(random) - 0.5) * aDeviation + aMean;
		}

		public static double GetValue(Random random)
		{
			double randomVal = random.NextDouble();
			int index;
			// A draw of 0.5 equals the entry in the middle of the table. The interpolated fraction
			// is then 0, and the result is that index over the last index, exactly 0.5.
			for (index = 0; index < m_Map.Length; index++)
			{
				if (m_Map[index] > randomVal)
				{
					break;
				}
			}
			// index is at least 1 because the first entry is 0 and NextDouble never returns less.
			// It stays below the length because the last entry is 1 and NextDouble stays below 1.
			double indexVal = m_Map[index - 1];
			return (index - 1 + (randomVal - indexVal) / (m_Map[index] - indexVal)) / (m_Map.Length - 1);
		}
	}
}
