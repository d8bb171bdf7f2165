/*
 * Builds one segment of a masked string in two modes. GetValue draws random symbols through a
 * delegate, either Count times or, when Count is 0, enough to fill what remains of a maximum
 * length. GetNextValue treats the segment as a counter: isOverFlow goes in as a carry that
 * advances the rightmost symbol and comes out true when the leftmost symbol wraps. SetPrevVal
 * seeds the counter after CheckVal accepts the value. CxSubMaskSetObject adds a list of
 * CxSubMaskSet alternatives and moves to the next one when the current one wraps.
 */
using System;
using System.Collections;
using System.Text;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxSubMaskObject
	{
		private DxGetSymbol m_GetSymbol;
		private DxGetNextSymbol m_GetNextSymbol;
		private DxCheckSymbol m_CheckSymbol;
		protected int m_Count = 1;
		protected int m_MaxLength;
		/// <summary>
		/// Holds the last value returned by GetNextValue or seeded by SetPrevVal; null means the
		/// next call starts from the first symbols.
		/// </summary>
		protected string m_PreviousVal;

		public CxSubMaskObject(
			DxGetSymbol getSymbol, 
			DxGetNextSymbol getNextSymbol, 
			DxCheckSymbol checkSymbol, 
			int count): this (
			getSymbol, 
			getNextSymbol, 
			checkSymbol, 
			count, 0)
		{
		}

		public CxSubMaskObject(
			DxGetSymbol getSymbol, 
			DxGetNextSymbol getNextSymbol, 
			DxCheckSymbol checkSymbol, 
			int count, 
			int maxLength) 
		{
			m_Count				= count;
			m_MaxLength			= maxLength;
			m_GetSymbol			= getSymbol;
			m_GetNextSymbol		= getNextSymbol;
			m_CheckSymbol		= checkSymbol;
		}

		public int Count 
		{ 
			get 
			{ 
				return m_Count;
			}
		}

		public int MaxLength
		{
			get
			{
				return m_MaxLength;
			}
		}
		
		public virtual string GetSymbol()
		{
			if (m_GetSymbol == null)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_026").Message);
			}
			return m_GetSymbol();
		}

		public virtual string GetValue()
		{
			return GetValue(0);
		}
		
		public virtual string GetValue(int currCount)
		{
			return GetValue(currCount, m_MaxLength);
		}

		public virtual string GetValue(int currCount, int maxLength)
		{
			// A Count of 0 fills the room left: with maxLength 10 and currCount 7, three symbols
			// are drawn. A negative remainder becomes 0 and gives an empty string.
			int count = (m_Count == 0 ? maxLength - currCount : m_Count);
			count = (count > 0 ? count : 0);

			StringBuilder res = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				res.Append(GetSymbol());
			}
			// A symbol can be longer than one character, so the result is cut to count characters
			// when a maximum length applies: three two-character symbols give six characters,
			// trimmed to three.
			if (maxLength > 0 && count > 0 && res.Length > count)
			{
				return res.ToString().Substring(0, count);
			}
			return res.ToString();
		}

		public void SetPrevVal(string val)
		{
			if (!CheckVal(val))
			{
				throw new ExFunctionException(ExResourceMsg.CreateMessage("FUNCTION_027").Message);
			}
			m_PreviousVal = val;
		}

		public virtual string GetNextValue(ref bool isOverFlow)
		{
			// Count must be at least 1 here, because StringBuilder rejects a maximum capacity
			// below one; the loop fills positions from the right.
			StringBuilder res = new StringBuilder(Count, Count);
			for (int i = Count; i>0; i--)
			{
				char val;
				// Positions the previous value does not cover start from the delegate's first
				// symbol, requested with '\0'. With a carry, the current symbol is advanced and
				// the delegate decides whether the carry passes on; without one, the symbol is
				// kept. If the delegate steps '9' to '0' with overflow and '1' to '2' without, a
				// previous "19" with a carry in becomes "20" with no carry out.
				if (m_PreviousVal == null || m_PreviousVal.Length < i)
				{
					val = GetNextSymbol('\0', out isOverFlow);
				}
				else if (isOverFlow)
				{
					val = GetNextSymbol(m_PreviousVal[i-1], out isOverFlow);
				}
				else
				{ 
					val = m_PreviousVal[i-1];
				}
				res.Insert(0, val);
			}
			m_PreviousVal = res.ToString();
			return m_PreviousVal;
		}

		public virtual char GetNextSymbol(char prevSymbol, out bool isOverFlow)
		{
			if (m_GetNextSymbol == null)
			{
				throw new ExFunctionException(ExResourceMsg.CreateMessage("FUNCTION_026").Message);
			}
			return m_GetNextSymbol(prevSymbol, out isOverFlow);
		}
		
		/// <summary>
		/// A null val throws NullReferenceException. Otherwise the length must equal Count and each
		/// character must pass the check delegate.
		/// </summary>
		protected virtual bool CheckVal(string val)
		{
			if (val.Length != Count)
			{
				return false;
			}
			for (int i = 0; i != val.Length; i++)
			{
				if (!m_CheckSymbol(val[i]))
				{
					return false;
				}
			}
			return true;
		}
	}

	public class CxSubMaskSetObject: CxSubMaskObject
	{
		private DxGetSymbolFromSet m_GetSymbolFromSet;
		private DxGetNextSymbolFromSet m_GetNextSymbolFromSet;
		private DxCheckSymbolFromSet m_CheckSymbolFromSet;
		
		private IList m_MaskSet;
		/// <summary>
		/// This is the index into m_MaskSet of the set now used for counting.
		/// </summary>
		private int m_CurrentMask;
		/// <summary>
		/// Counts how often the current Single set has been emitted since it became current; a
		/// nonzero count makes the next carry move past it.
		/// </summary>
		private int m_SingleCount;

		public CxSubMaskSetObject(
			DxGetSymbolFromSet getSymbolFromSet, 
			DxGetNextSymbolFromSet getNextSymbolFromSet,
			DxCheckSymbolFromSet checkSymbolFromSet,
			int count, int maxLength, IList maskSet) : base(null, null, null, count, maxLength)
		{
			m_GetSymbolFromSet		= getSymbolFromSet;
			m_GetNextSymbolFromSet	= getNextSymbolFromSet;
			m_CheckSymbolFromSet	= checkSymbolFromSet;
			m_MaskSet			= maskSet;
		}

		public CxSubMaskSetObject(
			DxGetSymbolFromSet getSymbolFromSet, 
			DxGetNextSymbolFromSet getNextSymbolFromSet,
			DxCheckSymbolFromSet checkSymbolFromSet,
			int count, 
			IList maskSet) : this(getSymbolFromSet, getNextSymbolFromSet, checkSymbolFromSet, count, 0, maskSet)
		{
		}

		public override string GetSymbol()
		{
			if (m_GetSymbolFromSet == null)
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_026").Message);
			}
			// Random symbols are drawn from the whole list of sets, while GetNextSymbol below
			// works only on the current one.
			return m_GetSymbolFromSet(m_MaskSet);
		}

		public override char GetNextSymbol(char prevSymbol, out bool isOverFlow)
		{
			if (m_GetNextSymbolFromSet == null)
			{
				throw new ExFunctionException(ExResourceMsg.CreateMessage("FUNCTION_026").Message);
			}
			return m_GetNextSymbolFromSet(prevSymbol, out isOverFlow, (CxSubMaskSet)m_MaskSet[m_CurrentMask]);
		}

		public override string GetNextValue(ref bool isOverFlow)
		{
			CxSubMaskSet curSet = (CxSubMaskSet)m_MaskSet[m_CurrentMask];
			string res = null;
			// A non-Single set counts through its symbols. When it wraps, counting restarts from
			// the first value of the next set; after the last set it wraps to set 0 and passes the
			// carry out.
			if (curSet.SubMaskSetType != NxSubMaskSetType.Single)
			{
				res = base.GetNextValue(ref isOverFlow);

				if (isOverFlow && m_CurrentMask < m_MaskSet.Count - 1)
				{
					m_CurrentMask++;
					m_PreviousVal = null;
					return GetNextValue(ref isOverFlow);
				} 
				if (isOverFlow && m_CurrentMask >= m_MaskSet.Count - 1)
				{
					m_CurrentMask = 0;
					m_PreviousVal = null;
					res = GetNextValue(ref isOverFlow);
					isOverFlow = true;
				} 
				return res;
			}
			// A Single set emits its fixed value repeated Count times and counts as one step. With
			// Count 2 and value "X", the first carry that reaches it returns "XX" with the carry
			// cleared. The next carry moves on to the following set, or, if this is the last set,
			// wraps to set 0 with a carry out. With only one set, the value is returned every time
			// and any carry passes through unchanged.
			if (!isOverFlow || m_MaskSet.Count == 1)
			{
				m_SingleCount++;
				return Repeat(curSet.Value, Count);
			}
			if (m_CurrentMask < m_MaskSet.Count - 1)
			{
				if (m_SingleCount != 0)
				{
					m_CurrentMask++;
					m_SingleCount = 0;
					m_PreviousVal = null;
					return GetNextValue(ref isOverFlow);
				}
			}
			else if (m_SingleCount > 0)
			{
				m_CurrentMask = 0;
				m_SingleCount = 0;
				res = GetNextValue(ref isOverFlow);
				isOverFlow = true;
				return res;
			}
			m_SingleCount++;
			isOverFlow = false;
			m_PreviousVal = null;
			return Repeat(curSet.Value, Count);
		}
		
		protected override bool CheckVal(string val)
		{
			for (int i = 0; i != m_MaskSet.Count; i++)
			{
				bool isOk = true;
				CxSubMaskSet curSet = (CxSubMaskSet)m_MaskSet[i];
				
				if (curSet.SubMaskSetType == NxSubMaskSetType.Single) 
				{
					isOk = Repeat(curSet.Value, Count) == val;
				} 
				else if (val.Length != Count)
				{
					isOk = false;
				}
				else 
				{
					for (int j = 0; j != val.Length; j++) 
					{
						if (!m_CheckSymbolFromSet(val[j], (CxSubMaskSet)m_MaskSet[i]))
						{
							isOk = false;
							break;
						}
					}
				}
				if (isOk) 
				{
					// The first matching set becomes current. A matched Single set counts as
					// already emitted, so the next carry leaves it.
					m_CurrentMask = i;
					m_SingleCount = curSet.SubMaskSetType == NxSubMaskSetType.Single ? 1 : 0;
					return true;
				}
			}
			// When no set matches, the counter falls back to set 0 and SetPrevVal throws.
			m_CurrentMask = 0;
			return false;
		}
			
		private string Repeat(string str, int count)
		{
			if (count == 1)
			{
				return str;
			}
			StringBuilder res = new StringBuilder(str.Length * count);
			for (int i = 0; i != count; i++)
			{
				res.Append(str);
			}
			return res.ToString();
		}
	}
}
