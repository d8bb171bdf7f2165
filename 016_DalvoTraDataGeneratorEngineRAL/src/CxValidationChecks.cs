/*
 * Static checks for names and values used by RAL validation. CleanObjectName keeps only letters,
 * digits, underscores and spaces. The Check and IsCorrect methods accept a name only when cleaning
 * leaves it unchanged. Further helpers test for blank strings, the probability range and duplicate
 * names.
 */
using System;
using System.Collections;

using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// A class that contains static methods to verify different values and objects
	/// </summary>
	public class CxValidationChecks
	{
		/// <summary>
		/// Characters are copied in order into a buffer as long as the input, and only bufPos of
		/// them are kept. For example, "a-b c!" becomes "ab c".
		/// </summary>
		public static string CleanObjectName(string val)
		{
			char[] buf = new char[val.Length];
			int bufPos = 0;
			char currChar;
			
			for (int i = 0; i != val.Length; i++)
			{
				currChar = val[i];
				if (Char.IsDigit(currChar) || Char.IsLetter(currChar) || currChar == '_' || currChar == ' ')
				{
					buf[bufPos] = currChar;
					bufPos ++;
				}
			}

			string retVal = new string(buf, 0, bufPos);

			return retVal;
		}

		public static string CleanSpacelessObjectName(string val)
		{
			val = CleanObjectName(val);
			return val.Replace(" ", "");
		}

		public static bool CheckObjectName(string val)
		{
			string etalon = CleanObjectName(val);
			if(etalon == val) return true;
			return false;
		}

		public static bool CheckSpacelessObjectName(string val)
		{
			string etalon = CleanSpacelessObjectName(val);
			if(etalon == val) return true;
			return false;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so name[0] is read only after IsCorrectObjectName has
		/// rejected null or blank names.
		/// </summary>
		public static bool IsCorrectAttributeName(string name)
		{
			return (IsCorrectObjectName(name) && !(Char.IsDigit(name[0])));
		}

		public static bool IsCorrectObjectName(string Name)
		{
			if (IsEmptyString(Name)) 
				return false;

			string etalon = CleanObjectName(Name);
			if (etalon == Name)
				return true;
			return false;
		}

		public static bool IsCorrectSpacelessObjectName(string Name)
		{
			if (IsEmptyString(Name)) 
				return false;

			string etalon = CleanSpacelessObjectName(Name);
			if (etalon == Name)
				return true;
			return false;
		}

		/// <summary>
		/// Whitespace-only strings count as empty.
		/// </summary>
		public static bool IsEmptyString(string str)
		{
			if(str == null) return true;
			if(str.Trim() == "") return true;
			return false;
		}

		/// <summary>
		/// Both bounds are inclusive, so 0 and 1 are valid.
		/// </summary>
		public static bool IsValidProbability(float val)
		{
			return (0.0 <= val && val <= 1.0);
		}

		/// <summary>
		/// Returns the first name met a second time in enumeration order, or null when every name
		/// is distinct or the collection is empty.
		/// </summary>
		public static string NameDuplicate(ICollection objects)
		{
			Hashtable hashTable = new Hashtable();
			foreach (CxRALObject ralObj in objects)
			{
				if (hashTable.ContainsKey(ralObj.Name))
				{
					return (ralObj.Name);
				}
				hashTable[ralObj.Name] = ralObj;
			}
			return null;
		}
	} // end of class CxValidationChecks
} // end of namespace
