/*
 * Builds company-like values: a stock ticker and a website URL from a company name, plus a date of
 * birth. Both name-based functions take a percentage chance of ignoring the name and emitting
 * random letters. Otherwise they collapse whitespace, split the name into words and take initials
 * or consonant fragments through GetTickerPart, GetSymbol and IsVowelLetter. Non-letter characters
 * are replaced by random letters, so tickers stay alphabetic.
 */
using System;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxBusinessFunctions :   CxRandomFunctions
	{
		public string STOCK_TICKER_CS(string companyName, int pctRandom)
		{
			if (pctRandom >100 || pctRandom <0){ new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_001").Message);}
			StringBuilder strBuf = new StringBuilder();
			string strCompanyName = companyName;
			Boolean flagRandom = false;
			double rndFlag = RANDOM();
			double rndL = RANDOM();
			// pctRandom is a percent, and 100 always takes the random branch because RANDOM()
			// stays below 1. An empty name also goes random half of the time; otherwise "company
			// name" is used in its place.
			if (rndFlag <= pctRandom / 100.0 || (companyName == "" && rndL <=.5))
			{
				flagRandom = true;
			}
			else
			{
				if (strCompanyName == "") {strCompanyName = "company name";}
				strCompanyName = ShrinkSpaces(strCompanyName);
				ArrayList words = (ArrayList)CxUtils.DecomposeWithSeparator(strCompanyName, " ");
				if (words == null || words.Count < 1)	// there was no good words in string
				{
					flagRandom = true;
				}
				else
				{
					// Three or more words give the initials of the first three, e.g. "Acme Global
					// Widgets" gives AGW. Two words give three letters from the first word plus
					// the initial of the second. One word gives four characters.
					if (words.Count > 2)
					{
						int n = 3;
						for (int ii = 0; ii < n; ii++)
						{
							char ch = ((string)words[ii])[0];
							strBuf.Append(GetSymbol(ch));
						}
					}
					else if (words.Count == 2)
					{
						strBuf.Append(GetTickerPart((string)words[0], 2));
						char ch = ((string)words[1])[0];
						strBuf.Append(GetSymbol (ch));
					}
					else if (words.Count == 1)
					{
						strBuf.Append( GetTickerPart((string)words[0], 3) );
					}
				}
			}
			if (flagRandom)
			{
				strBuf.Append( STR_MASK ( "^[A-Z]^[A-Z]^[A-Z]" ));
			}
			return strBuf.ToString();
		}

		public string STOCK_TICKER_CS(String companyName)
		{
			return STOCK_TICKER_CS(companyName, 0);
		}

		public string STOCK_TICKER_CS()
		{
			// An empty name at 100 percent always yields three random letters.
			return STOCK_TICKER_CS("", 100);
		}

		/// <summary>
		/// Returns count+1 characters: the first character, then the first count non-vowels after
		/// it, uppercased; e.g. "Microsoft" with 3 gives MCRS. If too few are found, it instead
		/// takes the characters at positions 1..count and turns positions past the end into random
		/// letters; e.g. "Ola" with 3 gives OLA plus one random letter.
		/// </summary>
		protected string GetTickerPart(string inputStr, int count)
		{
			StringBuilder strBuf = new StringBuilder();
			char ch = (char)inputStr[0];
			char[] partOfInput = new char[count];
			int ctLetter = 0;
			{
				strBuf.Append(GetSymbol(ch));
			}
			for (int ii = 1; ii < inputStr.Length; ii++)
			{
				ch = (char)inputStr[ii];
				if (!IsVowelLetter (ch))
				{
					partOfInput[ctLetter++] = char.ToUpper(ch);
				}
				if (ctLetter == count) {break;}
			}
			if (ctLetter < count)	// we have not got enough letters, we need to output symbols
			{
				for (int ii = 1; ii < count+1; ii++)
				{
                    ch = '.';
					if (inputStr.Length > ii) { ch = (char)inputStr[ii]; }
					strBuf.Append(GetSymbol(ch));
				}
			}
			else
			{
				for (int ii = 0; ii < partOfInput.Length; ii++)
				{
					strBuf.Append( partOfInput[ii] );
				}
			}
			return strBuf.ToString();
		}

		/// <summary>
		/// Letters are uppercased; anything else becomes a random uppercase letter from
		/// CxMaskObject.GenerateLetter.
		/// </summary>
		protected Char GetSymbol(Char c)
		{
			if (Char.IsLetter(c))
			{
				return Char.ToUpper(c);
			}
			else
			{
				return Char.ToUpper(CxMaskObject.GenerateLetter(Random)[0]);
			}
		}

		/// <summary>
		/// Case-insensitive; only A, E, I, O and U count, so Y and digits are treated as
		/// consonants.
		/// </summary>
		protected Boolean IsVowelLetter(Char c)
		{
			char[] VOWEL_CHARS = new char[]{'A', 'E', 'U', 'I', 'O'};
			foreach (char ch in VOWEL_CHARS)
			{
				if (ch == char.ToUpper(c))
				{
					return true;
				}
			}
			return false;
		}

		protected string ShrinkSpaces(string inputString)
		{
			// Collapses each run of whitespace, including tabs and newlines, into one space before
			// the name is split on spaces.
			return Regex.Replace(inputString, @"\s+", " ");
		}

		public string WEBSITE_CS(string companyName, int pctRandom)
		{
			if (pctRandom >100 || pctRandom <0){ new ExFunctionException( ExResourceMsg.CreateMessage("FUNCTION_001").Message);}
			StringBuilder strBuf = new StringBuilder();
			string[] domainPart = new String[]{".org", ".net", ".edu"};
			string[] delimiter = new String[]{"","","","","","","-"};
			string strCompanyName = companyName;
			string strHTTP = "http://www.";
			string strDomain = ".com";
			string word0 = "", word1 = "";
			Boolean flagRandom = false;
			double rndFlag = RANDOM();
			double rndL = RANDOM();
			if (rndFlag <= pctRandom / 100.0 || (companyName == "" && rndL <=.5))
			{
				flagRandom = true;
			}
			else
			{
				if (strCompanyName == "") {strCompanyName = "company name";}
				strCompanyName = ShrinkSpaces(strCompanyName);
				ArrayList words = (ArrayList)CxUtils.DecomposeWithSeparator(strCompanyName, " ");
				if (words == null || words.Count < 1)	// there was no good words in string
				{
					flagRandom = true;
				}
				else if (words.Count == 1)
				{
					word0 = Regex.Replace((string)words[0], @"\W+", "");
					strBuf.Append( word0 );
				}
				else if (words.Count >= 2)
				{
					// INT_RANDOM(0, 4) gives one of five integers, so with three or more words
					// about one call in five uses lowercase initials.
					if (words.Count > 2 && INT_RANDOM(0, 4) == 0)
					{
						for (int ii = 0; ii < 3; ii++)
						{
							strBuf.Append( Char.ToLower (GetSymbol(((string)words[ii])[0])) );
						}
					}
					else
					{
						word0 = Regex.Replace((string)words[0], @"\W+", "");
						word1 = Regex.Replace((string)words[1], @"\W+", "");
						strBuf.Append( word0 );
						// The delimiter list holds six empty strings and one hyphen, so a hyphen
						// appears about one time in seven, and only before a long second word.
						if (word0 != "" && word1 != "" && word1.Length > 5 ) {strBuf.Append( delimiter[INT_RANDOM(0, delimiter.Length-1)] );}
						// A second word of five characters or fewer is dropped. A longer one is
						// kept whole or cut to its first 3 to 5 characters; e.g. "Acme Widgets"
						// yields acmewidgets, acme-widgets, acmewid and similar.
						if (word1.Length > 5 )
						{
							if (INT_RANDOM(0, 1) == 0)
							{
								strBuf.Append( word1 );
							}
							else
							{
								strBuf.Append ( word1.Substring (0, (int)INT_RANDOM(3, 5)) );
							}
						}
					}
				}
			}
			// An empty result, such as from a name made only of punctuation, falls back to 3 to 5
			// random letters.
			if (strBuf.ToString() == "")
			{
				flagRandom = true;
			}
			if (flagRandom)
			{
				int b = (int)INT_RANDOM(3, 5);
				for (int ii = 0; ii < b; ii++)
				{
					strBuf.Append( Char.ToUpper(CxMaskObject.GenerateLetter(Random)[0]) );
				}
			}
			// About one URL in five gets .org, .net or .edu instead of .com. The host part is
			// lowercased.
			if (RANDOM() > .8)
			{
				strDomain = domainPart[INT_RANDOM (0, domainPart.Length - 1)];
			}
			return strHTTP + strBuf.ToString().ToLower() + strDomain;
		}

		public string WEBSITE_CS(string companyName)
		{
			return WEBSITE_CS(companyName, 0);
		}

		public string WEBSITE_CS()
		{
			return WEBSITE_CS("", 100);
		}

		public DateTime DOB()
		{
			// The default range covers people aged 18 to 80 today, picked by whole days.
			return DOB(DateTime.Today.AddYears(-80), DateTime.Today.AddYears(-18));
		}
		
		public DateTime DOB(DateTime minDate, DateTime maxDate)
		{
			return DATETIME_RANDOM(minDate, maxDate);
		}
	}
}
