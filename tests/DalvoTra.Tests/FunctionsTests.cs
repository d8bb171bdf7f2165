/*
 * Exercises the generator's built-in functions on CxMiscFunctions objects whose Random is replaced
 * by one seeded with CxFunctionRoot.PSEUDO_RANDOM_SEED. Two such instances yield identical
 * sequences, so the checks on bounds, character classes, masks, date steps and rounding give the
 * same result on every run.
 */
using System;
using System.Linq;
using DalvoTra.DataGenerator.Functions;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The functions generated runs inherit (CxAbstractRunnable derives from CxMiscFunctions).
	/// </summary>
	public class FunctionsTests
	{
		/// <summary>
		/// Each call builds a new instance with its own seeded Random. If the tests shared one,
		/// later draws would depend on how many values earlier tests had used.
		/// </summary>
		static CxMiscFunctions Seeded()
		{
			CxMiscFunctions f = new CxMiscFunctions();
			f.Random = new Random(CxFunctionRoot.PSEUDO_RANDOM_SEED);
			return f;
		}

		[Fact]
		public void SeededRandomStaysWithinBoundsAndRepeats()
		{
			CxMiscFunctions a = Seeded(), b = Seeded();
			// 300 draws over eleven possible values are enough for both ends to appear. The
			// Contains checks on 10 and 20 rely on this to show that both bounds are inclusive.
			long[] values = Enumerable.Range(0, 300).Select(i => a.INT_RANDOM(10, 20)).ToArray();
			Assert.All(values, v => Assert.InRange(v, 10, 20));
			Assert.Equal(values, Enumerable.Range(0, 300).Select(i => b.INT_RANDOM(10, 20)).ToArray());
			Assert.Contains(10L, values);
			Assert.Contains(20L, values);
		}

		[Fact]
		public void RandomStringTakesTheCharacterClassesAsked()
		{
			CxMiscFunctions f = Seeded();
			string lower = f.STR_RANDOM(20, 20, Options.LOW_CASE);
			string upper = f.STR_RANDOM(20, 20, Options.UPPER_CASE);
			string digits = f.STR_RANDOM(5, 8, Options.NUMERIC_VALUES);
			Assert.True(lower.Length == 20 && lower.All(char.IsLower), lower);
			Assert.True(upper.All(char.IsUpper), upper);
			Assert.True(digits.Length >= 5 && digits.Length <= 8 && digits.All(char.IsDigit), digits);
			Assert.Throws<ExFunctionException>(() => f.STR_RANDOM(5, 2));
		}

		[Fact]
		public void MaskGivesOneCharacterOfEachKind()
		{
			// Each caret-prefixed letter asks for one character of that kind and the plain hyphen
			// is copied as is, so eight mask characters give five output characters.
			string s = Seeded().STR_MASK("^A^a^9-^9");
			Assert.Equal(5, s.Length);
			Assert.True(char.IsUpper(s[0]) && char.IsLower(s[1]) && char.IsDigit(s[2]) && s[3] == '-' && char.IsDigit(s[4]), s);
			Assert.Equal("ABCdef", Seeded().STR_SCRAMBLING("abcdef", "^(upper)^{3}^(lower)^{3}"));
			// A sequence steps from a single value on through a range and back.
			CxMaskObject sequence = new CxMaskObject("^[x,a-c]", new Random(1));
			Assert.Equal(new[] { "x", "a", "b", "c", "x" }, Enumerable.Range(0, 5).Select(i => sequence.GetNextValue()));
		}

		[Fact]
		public void RandomDatesFallOnTheStepGrid()
		{
			CxMiscFunctions f = Seeded();
			DateTime min = new DateTime(2020, 1, 1), max = new DateTime(2020, 3, 1);
			for (int i = 0; i < 100; i++)
			{
				DateTime d = f.DATETIME_RANDOM(min, max, 7);
				Assert.InRange(d, min, max);
				// With a step of 7, every date falls a whole number of weeks after min; for
				// example, 2020-01-15 is 14 days on.
				Assert.Equal(0, (d - min).Days % 7);
			}
			Assert.Contains(min.AddDays(1), Enumerable.Range(0, 50).Select(i => f.DATETIME_RANDOM(min, min.AddDays(1), 1)));
			// Adding two months to January 31 gives the last day of March.
			Assert.Equal(new DateTime(2020, 3, 31), f.ADD_DATETIME(new DateTime(2020, 1, 31), 2, DateComponents.MONTH));
		}

		[Fact]
		public void DecimalRandomReachesBothBoundsAndRoundingKeepsExactValues()
		{
			CxMiscFunctions f = Seeded();
			double[] values = Enumerable.Range(0, 300).Select(i => Math.Round(f.DECIMAL_RANDOM(0.1, 0.3, 1, Distribution.EVEN), 1)).ToArray();
			Assert.Contains(0.1, values);
			Assert.Contains(0.3, values);
			Assert.Equal(130, f.FLOOR(130, -1));
			Assert.Equal(130, f.CEILING(130, -1));
			// 13! is 6227020800, which is larger than int.MaxValue, so this proves FACT computes
			// in a wider type.
			Assert.Equal(6227020800, f.FACT(13));
		}

		[Fact]
		public void LongTextHasTheLengthAsked()
		{
			Assert.Equal(1000, Seeded().LONG_TEXT(1000).Length);
		}
	}
}
