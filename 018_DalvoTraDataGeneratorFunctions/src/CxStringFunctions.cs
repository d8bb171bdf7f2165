/*
 * String functions at the top of the function class chain, so an instance also carries the date,
 * math, option and variable members below it. Positions passed in are 1-based; SUBSTRING clamps
 * them into the text, and LEFT and RIGHT are built on it. LONG_TEXT produces text of any length by
 * repeating a passage read once from an embedded XML resource and cached in a static field for all
 * instances.
 */
using System;
using System.Text;
using System.Xml;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxStringFunctions: CxDateTimeFunctions
	{
		public const string FUNCTION_RESOURCE = "FunctionResource.xml";
		
		protected static string m_longText;

		#region String Functions
		public char CHAR(int aValue)
		{
			// The unchecked cast keeps the low 16 bits with no range check, so 65 gives 'A'.
			return (char)aValue;
		}

		public string CLEAN(string aText)
		{
			string res = "";
			char symbol;
			for (int i = 0; i != aText.Length; i++)
			{
				symbol = aText[i];
				// Digits, letters of any script and underscores are kept and the rest dropped, so
				// "a-b c_1" gives "abc_1".
				if (char.IsDigit(symbol) || char.IsLetter(symbol) || symbol == '_')
				{
					res += symbol;
				}
			}
			return res;
		}

		public int INSTR(string aFindText, string aWithinText, int aStartIndex)
		{
			try {
				// aStartIndex is 1-based, but the returned position is the 0-based one from
				// IndexOf, so INSTR("b", "abc", 1) is 1. A start outside the text or a null
				// argument throws inside and returns -1, the same as not found.
				return aWithinText.IndexOf(aFindText, aStartIndex - 1);
			} 
			catch {
				return -1;
			}
		}

		public int LEN(string aText)
		{
			return aText.Length;
		}

		public string LOWER(string aText)
		{
			return aText.ToLower();
		}

		public string UPPER(string aText)
		{
			return aText.ToUpper();
		}

		public string PROPER(string aText)
		{
			StringBuilder builder = new StringBuilder(aText);
			// Starting as a space makes the first character uppercase. Only spaces start a word,
			// so "two-word TEXT" becomes "Two-word Text".
			string prevSymbol = " ";
			char[] separators = new char[]{' '};
			char smb;
			for (int i = 0; i < builder.Length; i++)
			{
				smb = builder[i];
				if (prevSymbol.IndexOfAny(separators) != -1)
				{
					builder[i] = char.ToUpper(smb);
				}
				else
				{
					builder[i] = char.ToLower(smb);
				}
				prevSymbol = new string(smb, 1);
			}
			return builder.ToString();
		}

		public string LPAD(string aText, int aLength, char aSymbol)
		{
			return aText.PadLeft(aLength, aSymbol);
		}

		public string RPAD(string aText, int aLength, char aSymbol)
		{
			return aText.PadRight(aLength, aSymbol);
		}

		public string SUBSTRING(string aText, int aStartIndex, int aLength)
		{
			// The start becomes 0-based and is clamped to the text, then the length is clamped to
			// what remains: SUBSTRING("hello", 4, 10) gives start 3 and length 2, so "lo". A start
			// of 0 or less acts as 1, and a start past the end or a negative length gives an empty
			// string.
			int startIndex = Math.Max(Math.Min(aText.Length, aStartIndex - 1), 0);
			int length = Math.Max(Math.Min(aLength, aText.Length - startIndex), 0);
			if (startIndex != aText.Length)
			{
				return aText.Substring(startIndex, length);
			}
			else
			{
				return "";
			}
		}

		public string REPLACE(string aText, string aOldText, string aNewText)
		{
			return aText.Replace(aOldText, aNewText);
		}

		public string REPT(string aText, int aTimes)
		{
			// Zero times gives an empty string; a negative count makes the capacity negative and
			// throws ArgumentOutOfRangeException.
			StringBuilder builder = new StringBuilder(aText.Length * aTimes);
			for (int i = 0; i < aTimes; i++)
			{
				builder.Append(aText);
			}
			return builder.ToString();
		}

		public double TO_NUMBER(string aText)
		{
			try 
			{ 
				// Parsing uses the current culture, so the decimal separator depends on the
				// machine. Any failure is rethrown as ExFunctionException with the original as its
				// inner exception.
				return Double.Parse(aText); 
			} 
			catch(Exception ex) 
			{
				string errorCode = "FUNCTION_025";
				string[] args = {"TEXT", aText};
				throw new ExFunctionException(ExResourceMsg.CreateMessage(errorCode, args).Message, ex);
			}
		}

		public string TRIM(string aText)
		{
			return aText.Trim();
		}

		public string LTRIM(string aText)
		{
			// An empty array trims whitespace, the same as calling TrimStart with no characters.
			return aText.TrimStart(new char[]{});
		}

		public string RTRIM(string aText)
		{
			return aText.TrimEnd(new char[]{});
		}

		public string LEFT(string aText, int num)
		{
			return SUBSTRING(aText, 1, num);
		}

		public string RIGHT(string aText, int num)
		{
			// RIGHT("hello", 2) asks SUBSTRING for position 4, giving "lo". When num exceeds the
			// length, the start falls below 1 and is clamped, so the whole text is returned.
			return SUBSTRING(aText, aText.Length + 1 - num, num);
		}

		public string LONG_TEXT(int length)
		{
			if (m_longText == null)
			{
				m_longText = GetLongText();
			}
			// The result is whole copies plus a prefix of one more. With a 100-character passage,
			// length 250 gives two copies and 50 characters, and length 0 gives an empty string.
			int num = length / m_longText.Length;
			string res = REPT(m_longText, num) + m_longText.Substring(0, length % m_longText.Length);
			return res;
		}

		protected string GetLongText()
		{
			string res;
			XmlDocument doc = CxXmlUtils.LoadXmlFromResource(typeof(CxStringFunctions).Assembly, FUNCTION_RESOURCE);
			if (doc != null)
			{
				// This reads the AdvertiseText element under the document root. A missing resource
				// or element leaves "*" as the passage, and LONG_TEXT then returns a run of
				// asterisks.
				XmlNode node = doc.DocumentElement.SelectSingleNode("AdvertiseText");
				if (node != null)
				{
					res = node.InnerText;
				}
				else
				{
					res = "*";
				}
			}
			else
			{
				res = "*";
			}
			return res;
		}
		#endregion
	}
}
