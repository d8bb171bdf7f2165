/*
 * Turns a mask string into a list of sub mask objects and uses them to build values: random ones,
 * the next value in a sequence, or a rewrite of a source string. The constructor splits the mask
 * into tokens, classifies each token in a fixed order and wraps this class's generator, successor
 * and check methods in delegates for each sub mask. GetValue walks the sub masks left to right
 * with a cursor into the source, so scrambling operations copy, recase or drop spans of it and
 * separators cut those spans. SetPrevVal seeds the sub masks from an earlier value, and
 * GetNextValue then advances them right to left with a carry flag.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	/***************************************************************************
	 *
	 *  Example:
	 *  ^z^{3}  -  means that any of the three Sub Masks  ^z , contains only letters,
	 *             e.g. abCDef
	 *  ^(-)^z^{3}  -  means that separator in will be added after the each third sub Masks ^z
	 *                 e.g. abC-Def
	 *  ^(-)^^z^9^{3} -  means that separator in will be added after any letter and then after three letters
	 *                   e.g. a-bCa-ef
	 *
	 * ***************************************************************************/

	public class CxMaskObject
	{
		#region Constants

		/// <summary>
		/// Names accepted inside ^( ) as scrambling operations, compared by GetOperation after
		/// TrimSpecialSymbols; any other name is not an operation.
		/// </summary>
		public const string OPERATION_AS_IS		 = "as_is";
		public const string OPERATION_UPPERCASE  = "upper";
		public const string OPERATION_LOWERCASE  = "lower";
		public const string OPERATION_DELETE	 = "delete"; 

		//key
		public const string GROUP_NAME_COMMAND   = "command";
		/// <summary>
		/// The command and count names match the named groups of the parsing pattern in the
		/// constructor.
		/// </summary>
		public const string GROUP_NAME_COUNT     = "count";
		public const string GROUP_NAME_SEPARATOR = "separator";

		//chars
		public const char CHAR_CONTROL     = '^';
		public const char CHAR_START_SET   = '[';
		public const char CHAR_END_SET     = '[';
		public const char CHAR_START_COUNT = '{';
		public const char CHAR_END_COUNT   = '}';
		/// <summary>
		/// Character after ^ that selects a class: ^A upper, ^a lower, ^z either case, ^9 digit, ^#
		/// any non-control ASCII character.
		/// </summary>
		public const char CHAR_UPPER       = 'A'; 
		public const char CHAR_LOWER       = 'a';
		public const char CHAR_DIGIT       = '9';
		public const char CHAR_LETTER      = 'z';
		public const char CHAR_SYMBOL      = '#';


		#endregion

		#region Attributes

		/// <summary>
		/// Shared by all instances and created on the first construction: the first matches ^(name)
		/// operation tokens, the second matches ^(c) tokens whose single character is not a word
		/// character.
		/// </summary>
		private static System.Text.RegularExpressions.Regex m_operationExpression;
		private static System.Text.RegularExpressions.Regex m_separatorExpression;

		/// <summary>
		/// Sum of the Count of every sub mask the constructor adds; GetNextValue uses it as the
		/// builder's initial capacity.
		/// </summary>
		protected int					m_Count	   = 0;
		protected string				m_PreviousVal;
		/// <summary>
		/// Stays null when the mask yields no tokens, e.g. an empty mask; GetValue and GetNextValue
		/// then return an empty string and SetPrevVal does nothing.
		/// </summary>
		protected IList                 m_SubMasks = null;

		private Random m_Random;

		/// <summary>
		/// Lookup tables built on first need and shared by all instances: ByKey maps an ASCII
		/// character to its index among characters of its kind, ByValue maps the index back, so a
		/// set range can skip characters of other kinds.
		/// </summary>
		protected static Hashtable m_SymbolsByKey = null;
		protected static Hashtable m_SymbolsByValue = null;
		protected static Hashtable m_LettersByKey = null;
		protected static Hashtable m_LettersByValue = null;

		protected System.Random Random
		{
			get { return m_Random; }
		}

		public string Mask
		{
			get { return m_Mask; }
		}

		#endregion

		#region Constructors

		public CxMaskObject( Random random )
			: this(string.Empty, string.Empty, random)
		{
		}

		/// <summary>
		/// Cursor into m_sourceString for the current GetValue pass, which resets it to 0.
		/// </summary>
		private string m_sourceString = "";
		private int m_currentPos = -1;
		protected string m_Mask = "";

		public CxMaskObject(string sourceString, string mask, Random random)
		{
			m_Random = random;
			if (m_operationExpression == null)
			{
				m_operationExpression = new Regex(@"(?<command>(\^{1}[(]{1}\w+[)]{1})){1}");
			}
			if (m_separatorExpression == null)
			{
				m_separatorExpression = new Regex(@"(?<separator>(\^{1}[(]{1}\W{1}[)]{1})){1}");
			}

			m_sourceString = CxUtils.Nvl(sourceString, "");

			// Captured once here and handed to the generating sub masks; GetValue later passes the
			// current length only to sub masks whose count is 0.
			int sourceStrLength = m_sourceString.Length;
			//Save Mask
			m_Mask = mask;

			//parse
			Regex regExpr = new Regex(@"(?<command>(\^{1}\(\w+\))|(\^{1}\(\W\))|(\^{1}[Aaz#9]{1})|(\^{1}\[[^\]]+\])|[\w+]|[\W+])(?<count>\^{1}\{[^\}]+\}){0,1}");
			// The pattern reads one token at a time: ^(word), ^(one non-word char), ^ followed by
			// one of A a z # 9, ^[...], or else any single character as a literal, each optionally
			// followed by a ^{...} count. For example AB^9^{3} gives three tokens: A, B, and ^9
			// with count ^{3}.
			MatchCollection parts = regExpr.Matches(mask);
			if (parts != null && parts.Count > 0)
			{
				m_SubMasks = new ArrayList();
					
				CxSubMaskObject subMask = null;
				string description = "";
				int count = 1;
				IList maskSet;

				foreach (Match part in parts)
				{
					//process
					description = part.Groups[GROUP_NAME_COMMAND].Value;
					// A missing count gives 1, so ^9 alone yields one digit.
					count = GetCount(part.Groups[GROUP_NAME_COUNT].Value);
					// The order matters: operation names are tested before separators, and any
					// non-empty token left over, such as a literal character or an unknown
					// ^(name), falls through to IsTheSame and is kept as a literal sub mask.
					if (IsOperation(description))
					{
						// The delegate reads m_sourceString each time it is called, so a later
						// GetValue(sourceString) changes what operation sub masks return.
						subMask = new CxScramblingSubMaskObject(new DxGetSymbol(SourceString), count, GetOperation(description));
					}
					else if (IsSeparator(description))
					{
						subMask = new CxScramblingSubMaskObject(GetSeparator(description), count, NxScramblingOperation.Separator);
					}
					else if (IsMaskSet(description))
					{
						maskSet = GetMaskSet(description);
						subMask = new CxSubMaskSetObject(new DxGetSymbolFromSet(GenerateSet), 
							new DxGetNextSymbolFromSet(GetNextFromSet), new DxCheckSymbolFromSet(CheckFromSet),
							count, sourceStrLength, maskSet);
					}
					else if (IsUpper(description))
					{
						subMask = new CxSubMaskObject(new DxGetSymbol(this.GenerateUpperLetter), 
							new DxGetNextSymbol(GetNextUpperLetter), new DxCheckSymbol(IsUpperLetter), count, sourceStrLength);
					}
					else if (IsLower(description))
					{
						subMask = new CxSubMaskObject(new DxGetSymbol(this.GenerateLowerLetter), 
							new DxGetNextSymbol(GetNextLowerLetter), new DxCheckSymbol(IsLowerLetter), count, sourceStrLength);
					}
					else if (IsLetter(description))
					{
						subMask = new CxSubMaskObject(new DxGetSymbol(this.GenerateLetter), 
							new DxGetNextSymbol(GetNextLetter), new DxCheckSymbol(IsLetter), count, sourceStrLength);
					}
					else if (IsDigit(description))
					{
						subMask = new CxSubMaskObject(new DxGetSymbol(this.GenerateDigit), 
							new DxGetNextSymbol(GetNextDigit), new DxCheckSymbol(IsDigit), count, sourceStrLength);
					}
					else if (IsSymbol(description))
					{
						// No successor or check delegate is supplied for ^#, unlike the other
						// character classes.
						subMask = new CxSubMaskObject(new DxGetSymbol(this.GenerateSymbol), null, null, count, sourceStrLength);
					}
					else if (IsTheSame(description))
					{
						subMask = new CxSubMaskTheSameObject(description, count, sourceStrLength);
					}
					else
					{
						throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_007").Message);
					}

					if (subMask != null)
					{
						m_SubMasks.Add(subMask);
						m_Count += subMask.Count;
					}
				}
			}
		}

		public CxMaskObject( string mask, Random random )
			: this(string.Empty, mask, random)
		{
		}

		#endregion

		#region Methods

		#region String Manipultions

		/// <summary>
		/// Returns true whenever CxUtils.IsEmpty rejects the token, so it accepts every token the
		/// earlier tests turned down.
		/// </summary>
		protected bool IsTheSame(string s)
		{
			if (!CxUtils.IsEmpty(s) || (s.Length == 1))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A command is at least two characters starting with ^, so the tests below can read s[1].
		/// </summary>
		protected bool IsCommand(string s)
		{
			return (!CxUtils.IsEmpty(s) && s.Length > 1 && s[0] == CHAR_CONTROL);
		}

		protected bool IsMaskSet(string s)
		{
			return IsCommand(s) && s[1] == CHAR_START_SET;
		}

		protected bool IsCount(string s)
		{
			return IsCommand(s) && s[1] == CHAR_START_COUNT;
		}

		protected bool IsUpper(string s)
		{
			return IsCommand(s) && s.Length == 2 && s[1] == CHAR_UPPER;
		}

		protected bool IsLower(string s)
		{
			return IsCommand(s) && s.Length == 2 && s[1] == CHAR_LOWER;
		}

		protected bool IsLetter(string s)
		{
			return IsCommand(s) && s.Length == 2 && s[1] == CHAR_LETTER;
		}

		protected bool IsDigit(string s)
		{
			return IsCommand(s) && s.Length == 2 && s[1] == CHAR_DIGIT;
		}

		protected bool IsNoDigitNoLetter(char c)
		{
			return !char.IsControl(c) && !char.IsLetterOrDigit(c);
		}


		protected bool IsSymbol(string s)
		{
			return IsCommand(s) && s.Length == 2 && s[1] == CHAR_SYMBOL;
		}

		/// <summary>
		/// Digits only, after trimming; an empty or all-blank string passes because the loop never
		/// runs.
		/// </summary>
		protected bool IsNumber(string s)
		{
			string strTmp = s.Trim();
			for (int i = 0; i < strTmp.Length; i++)
			{
				if (!Char.IsDigit(strTmp[i]))
				{
					return false;
				}
			}
			return true;
		}

		protected bool IsSeparator(string s)
		{
			string sep = GetSeparator(s);
			return !CxUtils.IsEmpty(sep);
		}

		protected bool IsOperation(string s)
		{
			NxScramblingOperation o = GetOperation(s);

			return (o != NxScramblingOperation.None);
		}

		/// <summary>
		/// Finds a ^(name) token, strips ^( and ), and maps the name: ^(upper) gives UpperCase,
		/// while ^(foo) or a token without parentheses gives None.
		/// </summary>
		protected NxScramblingOperation GetOperation(string s)
		{
			var op = NxScramblingOperation.None;

			Match operationMatch = m_operationExpression.Match(s);
			if (operationMatch.Success)
			{
				switch (TrimSpecialSymbols(operationMatch.Value))
				{
					case OPERATION_AS_IS:
						op = NxScramblingOperation.AsIs;
						break;
					case OPERATION_DELETE:
						op = NxScramblingOperation.Delete;
						break;
					case OPERATION_LOWERCASE:
						op = NxScramblingOperation.LowerCase;
						break;
					case OPERATION_UPPERCASE:
						op = NxScramblingOperation.UpperCase;
						break;
				}
			}

			return op;
		}

		/// <summary>
		/// Returns the character between ^( and ) as a string, e.g. ^(-) gives -, or null when
		/// there is no such token.
		/// </summary>
		protected string GetSeparator(string s)
		{
			Match sepMatch = m_separatorExpression.Match(s);
			if (sepMatch.Success)
			{
				return TrimSpecialSymbols(sepMatch.Value);
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Replaces the source string for this and later calls, then builds the value; operation
		/// sub masks see the new source through their delegate.
		/// </summary>
		public string GetValue(string sourceString)
		{
			m_sourceString = CxUtils.Nvl(sourceString, "");

			return GetValue();
		}

		/// <summary>
		/// Scrambling sub masks do not append text at once: each becomes pending, keeping its
		/// transformed source from the cursor in prevString and the number of characters it covers
		/// in restLength (its count, or all the rest when the count is 0). The pending span is
		/// written, or dropped for Delete, when the next sub mask arrives or after the loop; a
		/// following separator shortens it to the separator's position in the source.
		/// </summary>
		public virtual string GetValue()
		{
			if (m_SubMasks != null && m_SubMasks.Count > 0)
			{
				StringBuilder res = new StringBuilder();
				m_currentPos = 0;

				var strLen = m_sourceString.Length;

				var prevBehaviour = NxScramblingOperation.None;
				string prevString = null;
				int restLength = 0;
				string value;

				NxScramblingOperation o;
				Int32 p;
				int pos;
				StringBuilder strRest;
				string val;

				// With source ab-cd and mask ^(upper)^{0}^(-)^(as_is)^{0}: the first token leaves
				// AB-CD pending with restLength 5; the separator is found at offset 2, so AB and
				// one - are written and the cursor moves to 3; as_is then leaves cd pending,
				// flushed after the loop, giving AB-cd.
				foreach (CxSubMaskObject subMask in m_SubMasks)
				{
					value = string.Empty;
					if (subMask is CxScramblingSubMaskObject)
					{
						val = ((CxScramblingSubMaskObject) subMask).GetValue(out o, out p);
						if ((o == NxScramblingOperation.Separator) && (prevBehaviour != NxScramblingOperation.None))
						{
							//mask like '^(-)^z^{2}^{2}^(x)^9^{2}^{2}^z^{2}^{2}^(-)^(+)'

							pos = -1;
							// Offset of the separator from the cursor in the source; when it is
							// not found, or the cursor lies outside the source, the whole pending
							// span is used, and the offset never exceeds restLength.
							if (m_currentPos >= 0 && m_currentPos < m_sourceString.Length)
							{
								pos = m_sourceString.IndexOf(val, m_currentPos) - m_currentPos;
							}
							pos = ((pos > -1) ? pos : restLength);
							pos = ((restLength < pos) ? restLength : pos);

							// Delete contributes nothing; the other behaviours keep the pending
							// text up to the separator. An Overwrite span comes from a count-0
							// generating sub mask, so its generated text is cut at the source
							// separator's offset.
							switch (prevBehaviour)
							{
								case NxScramblingOperation.Delete:
									value = string.Empty;
									break;
								case (NxScramblingOperation.AsIs):
								case (NxScramblingOperation.UpperCase):
								case (NxScramblingOperation.LowerCase):
								case (NxScramblingOperation.Overwrite):
									value = prevString.Substring(0, pos);
									break;
							}

							// A positive count writes the separator that many times and moves the
							// cursor past the span and the written separators; a count of 0 writes
							// no separator and skips one source character, the separator itself
							// when it was found.
							if (p > 0)
							{
								strRest = new StringBuilder();
								for (var i = 0; i < p; i++)
								{
									strRest.Append(val);
								}

								value += strRest.ToString();
								
								m_currentPos += pos + strRest.Length;
							}
							else
							{
								m_currentPos += pos + 1;
							}

							prevBehaviour = NxScramblingOperation.None;
						}
						else
						{
							// Any other scrambling token first flushes the pending span and moves
							// the cursor past it, then becomes pending itself.
							if (prevBehaviour != NxScramblingOperation.None)
							{
								value = (prevBehaviour == NxScramblingOperation.Delete) ? string.Empty : prevString.Substring(0, restLength);
								m_currentPos += restLength;
							}

							prevBehaviour = o;

							// prevString is the transformed source from the cursor on, empty once
							// the cursor passes its end; restLength is the count limited to what
							// remains, or all of it for a count of 0, e.g. ABCDEF with the cursor
							// at 0 and count 2 gives restLength 2.
							prevString = (m_currentPos > val.Length) ? string.Empty : val.Substring(m_currentPos);
							restLength = (p == 0) ? prevString.Length : (prevString.Length < p) ? prevString.Length : p;
						}
					}
					else
					{
						// A generating sub mask also ends any pending span first.
						if (prevBehaviour != NxScramblingOperation.None)
						{
							value = (prevBehaviour == NxScramblingOperation.Delete) ? string.Empty : prevString.Substring(0, restLength);

							prevBehaviour = NxScramblingOperation.None;
							m_currentPos += restLength;
						}

						// A count-0 sub mask is asked for a value fitting the cursor and source
						// length and is held as a pending Overwrite span, so a later separator can
						// cut it; otherwise its text is appended and the cursor advances by its
						// length, as if that many source characters had been consumed.
						val = subMask.Count == 0 ? subMask.GetValue(m_currentPos, strLen) : subMask.GetValue();
						if (subMask.Count == 0)
						{
							prevBehaviour = NxScramblingOperation.Overwrite;
							prevString = val;
							restLength = val.Length;
						}
						else
						{
							value += val;
							m_currentPos += val.Length;
						}
					}

					if (!CxUtils.IsEmpty(value))
					{
						res.Append(value);
					}
				}

				// Flushes the span still pending after the last sub mask, e.g. a trailing
				// ^(as_is)^{0} that keeps the rest of the source.
				if (prevBehaviour != NxScramblingOperation.None)
				{
					res.Append(prevBehaviour == NxScramblingOperation.Delete ? string.Empty : prevString.Substring(0, restLength));
					prevBehaviour = NxScramblingOperation.None;
				}

				return res.ToString();
			}

			return "";
		}

		/// <summary>
		/// Splits val into consecutive slices, one per sub mask with a non-zero Count, and hands
		/// each slice to its sub mask: mask ^A^{2}^9^{3} with AB123 gives AB and 123. Throws
		/// FUNCTION_008 when val is too short for the next slice; count-0 sub masks take no slice.
		/// </summary>
		public void SetPrevVal( string val )
		{
			if (m_SubMasks == null || m_SubMasks.Count == 0)
			{
				return;
			}

			int	start    = 0;
			string subVal;

			foreach (CxSubMaskObject subMask in m_SubMasks)
			{
				if (start + subMask.Count > val.Length)
				{
					throw new ExFunctionException(ExResourceMsg.CreateMessage("FUNCTION_008").Message);
				}

				if (subMask.Count != 0)
				{
					subVal = val.Substring(start, subMask.Count);
					subMask.SetPrevVal(subVal);

					start += subMask.Count;
				}
			}

			m_PreviousVal = val;
		}

		/// <summary>
		/// Walks the sub masks from last to first and prepends each result. isOverflow starts true
		/// so the last sub mask is asked to advance, and every sub mask receives the flag as left
		/// by the one to its right, in the manner of a carry.
		/// </summary>
		public virtual string GetNextValue()
		{
			if (m_SubMasks == null || m_SubMasks.Count == 0)
			{
				return "";
			}

			StringBuilder res = new StringBuilder(m_Count);
			bool isOverflow = true;

			for (int i = m_SubMasks.Count; i > 0; i--)
			{
				CxSubMaskObject subMask = (CxSubMaskObject)m_SubMasks[i-1] ;
				res.Insert(0, subMask.GetNextValue(ref isOverflow));
			}

			return res.ToString();
		}

		protected string SourceString()
		{
			return m_sourceString;
		}

		/// <summary>
		/// A token starting with ^ loses its first two characters and its last one, so ^(-) gives
		/// -, ^[1-9] gives 1-9 and ^{3} gives 3; anything else, including the empty string, is
		/// returned unchanged.
		/// </summary>
		protected string TrimSpecialSymbols( string input )
		{
			if (input.IndexOf(CHAR_CONTROL) != 0)
			{
				return input;
			}

			string result = input.Substring(2, input.Length - 2 - 1 );

			return result;
		}

		/// <summary>
		/// Возвращает Mask по CHAR_START_SET и  Range
		/// </summary>
		protected IList GetMaskSet(string mask)
		{
			if (CxUtils.IsEmpty(mask))
			{
				return null;
			}

			//2 = ^[ ]
			if (mask.Length < 3)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_009").Message);
			}

			// For example ^[A-C, 5, 7-9] gives the parts A-C, 5 and 7-9 after trimming, and thus
			// two ranges and one single value.
			string setStr = TrimSpecialSymbols(mask);

			//mask source like A,B or 4-6, 7, 8-10
			string[] strs = setStr.Split(',');

			IList maskSetList = new ArrayList();
			if (strs == null)
			{
				AddMaskSet(setStr, ref maskSetList);
			}
			else
			{
				string strTmp;
				foreach (string maskSetStr in strs)
				{
					strTmp = maskSetStr.Trim();
					AddMaskSet(strTmp, ref maskSetList);
				}
			}

			return maskSetList;
		}

		/// <summary>
		/// The pattern's character class matches any character and is greedy, so a part splits at
		/// its last - that has text on both sides: 1-9 gives 1 and 9, a-b-c gives a-b and c. A part
		/// without such a dash, including a lone -, becomes a single value.
		/// </summary>
		void AddMaskSet( string maskPart, ref IList maskSetList )
		{
			CxSubMaskSet maskSet = null;
			Regex parseExpr = new Regex(@"(?<start>([\w\W^_]+))-(?<end>([\w\W^_]+))");
			MatchCollection matches = parseExpr.Matches(maskPart);
			if (matches != null && matches.Count > 0)
			{
				foreach (Match match in matches)
				{
					maskSet = new CxSubMaskSet(match.Groups["start"].Value, match.Groups["end"].Value);

					maskSetList.Add(maskSet);
				}
			}
			else
			{
				maskSet = new CxSubMaskSet(maskPart);
				maskSetList.Add(maskSet);
			}
		}

		/// <summary>
		/// Binding a gcount with CHAR_START_COUNT and CHAR_END_COUNT
		/// </summary>
		protected int GetCount( string maskCount )
		{
			// No count means 1. A count token must trim to digits, e.g. ^{3} gives 3 and ^{0}
			// gives 0, while ^{x} throws FUNCTION_009.
			if (CxUtils.IsEmpty(maskCount))
			{
				return 1;
			}

			//2 = ^{ }
			if (maskCount.Length < 3)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_009").Message);
			}

			string strTemp = TrimSpecialSymbols(maskCount);

			if (IsNumber(strTemp))
			{
				return Convert.ToInt32(strTemp);
			}

			throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_009").Message);
		}

		protected string GenerateDigit()
		{
			// The upper bound is exclusive, so the digit is 0 through 9.
			Int32 i = Random.Next(0, 10);
			return i.ToString();
		}

		protected static bool IsDigit(char letter)
		{
			return (char.IsDigit(letter));
		}

		/// <summary>
		/// A digit's successor: 9 or above, or '\0' for no previous value, wraps to 0 and reports
		/// overflow; 3 gives 4 without overflow.
		/// </summary>
		protected static char GetNextDigit( char prevSymbol, out bool isOverFlow )
		{
			if (prevSymbol >= '9' || prevSymbol == 0)
			{
				isOverFlow = true;
				return '0';
			}

			isOverFlow = false;
			return (char)(prevSymbol + 1);
		}

		#region Letter

		public string GenerateLetter()
		{
			return GenerateLetter(Random);
		}

		/// <summary>
		/// Chooses upper or lower case with equal odds, then one of the 26 letters of that case.
		/// </summary>
		public static string GenerateLetter( Random random )
		{
			return (random.NextDouble() > 0.5 ? GenerateUpperLetter(random) : GenerateLowerLetter(random));
		}

		/// <summary>
		/// Draws ASCII codes until one is neither a control character nor a letter or digit, so the
		/// result is punctuation or a space.
		/// </summary>
		public static char GenerateNoDigitNoLetter( Random random )
		{
			Char c;
			do 
			{
				c = (char) random.Next(0, 128);
			}
			while (char.IsControl(c) || char.IsLetterOrDigit(c));  
			
			return c;
		}

		protected static bool IsLetter( char letter )
		{
			return (char.IsLetter(letter));
		}

		/// <summary>
		/// Steps through A-Z then a-z, skipping the non-letter codes between Z and a: Z gives a,
		/// and z or '\0' wraps to A with overflow.
		/// </summary>
		protected static char GetNextLetter( char prevSymbol, out bool isOverFlow )
		{
			char	max  = 'z';
			char	min  = 'A';

			if (prevSymbol >= max || prevSymbol == 0)
			{
				isOverFlow = true;
				return min;
			}

			while (true)
			{
				if (prevSymbol >= max || prevSymbol == 0)
				{
					isOverFlow = true;
					return min;
				}

				isOverFlow = false;
				prevSymbol++;
				if (IsLetter(prevSymbol))
				{
					break;
				}
			}

			return prevSymbol;

		}

		#endregion

		#region Upper

		protected string GenerateUpperLetter()
		{
			return GenerateUpperLetter(Random);
		}

		/// <summary>
		/// 65 is the code of A, plus a shift of 0 to 25.
		/// </summary>
		protected static string GenerateUpperLetter( Random random )
		{
			return Convert.ToString((char) (65 + GetLetterShift(random)));
		}

		protected static bool IsUpperLetter( char letter )
		{
			return (char.IsUpper(letter));
		}

		/// <summary>
		/// Z or '\0' wraps to A with overflow; any other character moves to the next code.
		/// </summary>
		protected static char GetNextUpperLetter( char prevSymbol, out bool isOverFlow )
		{
			if (prevSymbol >= 'Z' || prevSymbol == 0)
			{
				isOverFlow = true;
				return 'A';
			}

			isOverFlow = false;
			return (char) (prevSymbol + 1);
		}

		#endregion

		#region Lower

		protected string GenerateLowerLetter()
		{
			return GenerateLowerLetter(Random);
		}

		protected static string GenerateLowerLetter(Random random)
		{
			return Convert.ToString((char) (97 + GetLetterShift(random)));
		}

		protected static bool IsLowerLetter( char letter )
		{
			return (char.IsLower(letter));
		}

		protected static char GetNextLowerLetter( char prevSymbol, out bool isOverFlow )
		{
			if (prevSymbol >= 'z' || prevSymbol == 0)
			{
				isOverFlow = true;
				return 'a';
			}

			isOverFlow = false;
			return (char) (prevSymbol + 1);
		}

		#endregion

		#region Symbol

		/// <summary>
		/// Rejects only control characters, so letters, digits, punctuation and space can all be
		/// produced.
		/// </summary>
		protected string GenerateSymbol()
		{
			Char c;
			do 
			{
				c = (char) Random.Next(0, 128);
			}
			while (char.IsControl(c));  
		
			return Convert.ToString(c);
		}
		
		#endregion
		#region Shared
		protected static int GetLetterShift(System.Random random)
		{
			return random.Next(0, 26);
		}

		#endregion
		
		

		#region Set

		/// <summary>
		/// Picks one element of the set uniformly, whatever the sizes of its ranges: in ^[1-9, 0]
		/// the value 0 comes up half the time. A range of two numbers yields any integer between
		/// them inclusive, e.g. 1-99; otherwise both ends must be single characters.
		/// </summary>
		protected virtual string GenerateSet(IList maskSet)
		{
			if (maskSet == null || maskSet.Count < 1)
			{
				throw new Exception("Incorrect mask! Incorrect Mask Set!");
			}

			object res = '\0';

			int pos = Random.Next(0, maskSet.Count);
			CxSubMaskSet mask = (CxSubMaskSet)maskSet[pos];
			if (mask.SubMaskSetType == NxSubMaskSetType.Range)
			{
				// Number Range 1-9, 1-99,  1-901  
				if (IsNumber(mask.Start) && IsNumber(mask.End))
				{
					int minValue = Convert.ToInt32(mask.Start);
					int maxValue = Convert.ToInt32(mask.End);
					if (minValue > maxValue)
					{
						throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_010", new string[] { "MASK", mask.Mask }).Message);
					}

					res = Random.Next(minValue, maxValue + 1);
				}
				else
				{
					if ((mask.Start.Length > 1) || (mask.End.Length > 1))
					{
						throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_011", new string[] { "MASK", mask.Mask }).Message);
					}

					char start = mask.Start[0];
					char end = mask.End[0];

					// symbol range
					if (IsNoDigitNoLetter(start) && IsNoDigitNoLetter(end))
					{
						// Punctuation ranges are indexed through the symbol table, so digits and
						// letters lying between the ends are skipped: /-: can give only / or :.
						LoadSymbols();
						if (Convert.ToInt32(m_SymbolsByKey[start]) > Convert.ToInt32(m_SymbolsByKey[end]))
						{
							throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_010", new string[] { "MASK", mask.Mask }).Message);
						}

						char symb = (char)m_SymbolsByValue[Random.Next(Convert.ToInt32(m_SymbolsByKey[start]), Convert.ToInt32(m_SymbolsByKey[end]) + 1)];
						res = symb;
					}
					// upper or lower letter range
					else if (char.IsLetter(start) && char.IsLetter(end))
					{
						// In the letter table A-Z are 0 to 25 and a-z are 26 to 51, so X-c gives
						// X, Y, Z, a, b or c.
						LoadLetters();
						if (Convert.ToInt32(m_LettersByKey[start]) > Convert.ToInt32(m_LettersByKey[end]))
						{
							throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_010", new string[] { "MASK", mask.Mask }).Message);
						}

						char symb = (char)m_LettersByValue[Random.Next(Convert.ToInt32(m_LettersByKey[start]), Convert.ToInt32(m_LettersByKey[end]) + 1)];
						res = symb;
					}
					else
					{
						// Ends of different kinds, such as a digit and a letter, use raw character
						// codes, so every code between them can appear.
						if ((byte)start > (byte)end)
						{
							throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_010", new string[] { "MASK", mask.Mask }).Message);
						}
						res = (char)Random.Next((byte)start, (byte)end + 1);
					}
				}
			}
			else if (mask.SubMaskSetType == NxSubMaskSetType.Single)
			{
				res = mask.Value;
			}
			else
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_012").Message);
			}

			return Convert.ToString(res);
		}

		/// <summary>
		/// A single value always returns itself and reports overflow. In a range the successor is
		/// the next raw code, without the letter or symbol tables; a character at or past the end,
		/// or before the start, restarts at the start, with overflow unless it was '\0'. Ranges
		/// with multi-character ends throw FUNCTION_011.
		/// </summary>
		protected virtual char GetNextFromSet( char prevChar, out bool isOverFlow, CxSubMaskSet mask )
		{
			isOverFlow = false;

			if (mask.SubMaskSetType == NxSubMaskSetType.Single)
			{
				isOverFlow = true;
				return mask.Value[0];
			}

			if (mask.Start.Length > 1 || mask.End.Length > 1)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_011", new string[] { "MASK", mask.Mask }).Message);
			}

			if (mask.SubMaskSetType != NxSubMaskSetType.Range)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_012").Message);
			}

			if ((prevChar >= mask.End[0]) || (prevChar < mask.Start[0]))
			{
				isOverFlow = (prevChar != '\0');
				return mask.Start[0];
			}

			return (char)(prevChar + 1);
		}

		/// <summary>
		/// Tells whether a previous character belongs to this set element: equal to a single value,
		/// or between start and end inclusive.
		/// </summary>
		private bool CheckFromSet(char prevSymbol, CxSubMaskSet mask)
		{
			if (mask.SubMaskSetType == NxSubMaskSetType.Single)
			{
				return (mask.Value[0] == prevSymbol);
			}

			if (mask.Start.Length > 1 || mask.End.Length > 1)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_011", new string[] { "MASK", mask.Mask }).Message);
			}

			if (mask.SubMaskSetType != NxSubMaskSetType.Range)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_012").Message);
			}

			// Symbol that have next position
			return ((mask.Start[0] <= prevSymbol) && (!(prevSymbol > mask.End[0])));
		}

		/// <summary>
		/// Built once for all instances on first need; later calls find the table non-null and
		/// return.
		/// </summary>
		private void LoadLetters()
		{
			int j = 0;
			char tmp;

			if (m_LettersByKey == null)
			{
				m_LettersByKey = new Hashtable();
				m_LettersByValue = new Hashtable();

				for (byte i = 0; i < 128; i++)
				{
					tmp = (char)i;
					if (char.IsLetter(tmp))
					{
						m_LettersByValue.Add(j, tmp);
						m_LettersByKey.Add(tmp, j++);
					}
				}
			}
		}

		/// <summary>
		/// Same scheme for non-control, non-alphanumeric ASCII characters, indexed in code order.
		/// </summary>
		private void LoadSymbols()
		{
			int j = 0;
			char tmp;

			if (m_SymbolsByKey == null)
			{
				m_SymbolsByKey = new Hashtable();
				m_SymbolsByValue = new Hashtable();

				for (byte i = 0; i < 128; i++)
				{
					tmp = (char)i;
					if (IsNoDigitNoLetter(tmp))
					{
						m_SymbolsByValue.Add(j, tmp);
						m_SymbolsByKey.Add(tmp, j++);
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
