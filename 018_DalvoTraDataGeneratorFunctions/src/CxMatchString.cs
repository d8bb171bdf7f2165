/*
 * Runs a regular expression once and keeps the first match split into three strings: the text
 * before it, the match, and everything up to the match's end. It also keeps that end position.
 * Example: "ab12cd" with \d+ gives ab, 12, ab12 and 4.
 */
using System;
using System.Text.RegularExpressions;
using DalvoTra.Utils;


namespace DalvoTra.DataGenerator.Functions
{
	/// <summary>
	/// Utilities for search and replace substrings 
	/// </summary>
	public class CxMatchString
	{
		private bool m_Success = false;
		private string m_BeforeMatch = "";
		private string m_Match = "";
		private string m_WithMatch = "";
		/// <summary>
		/// Stays -1, and the strings stay empty, when nothing matches.
		/// </summary>
		private int m_EndPos = -1;

		public CxMatchString(string str, string regex)
		{
			Regex regEx = new Regex(regex);	
			Match match = regEx.Match(str);
			if (match != null && match.Success)
			{
				m_Success = match.Success;
				char[] chars = new char[match.Index+match.Length];
				for( int i=0; i<chars.Length; i++ ) 
				{
					chars[i] = str[i];
				}
				m_EndPos = chars.Length;
				m_BeforeMatch = new string(chars, 0, match.Index);
				m_Match = new string(chars, match.Index, match.Length);
				m_WithMatch = new string(chars);
			}
		}

		public int EndPos
		{
			get
			{
				return m_EndPos;
			}
		}

		public string BeforeMatch
		{
			get
			{
				return m_BeforeMatch;
			}
		}

		public string Match
		{
			get
			{
				return m_Match;
			}
		}

		public string WithMatch
		{
			get
			{
				return m_WithMatch;
			}
		}

		public bool Success
		{
			get
			{
				return m_Success;
			}
		}

	}
}
