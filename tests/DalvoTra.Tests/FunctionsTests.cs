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
			string s = Seeded().STR_MASK("^A^a^9-^9");
			Assert.Equal(5, s.Length);
			Assert.True(char.IsUpper(s[0]) && char.IsLower(s[1]) && char.IsDigit(s[2]) && s[3] == '-' && char.IsDigit(s[4]), s);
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
				Assert.Equal(0, (d - min).Days % 7);
			}
			Assert.Equal(new DateTime(2020, 3, 31), f.ADD_DATETIME(new DateTime(2020, 1, 31), 2, DateComponents.MONTH));
		}

		[Fact]
		public void LongTextHasTheLengthAsked()
		{
			Assert.Equal(1000, Seeded().LONG_TEXT(1000).Length);
		}
	}
}
