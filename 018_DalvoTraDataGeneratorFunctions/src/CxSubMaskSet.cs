/*
 * Describes one element of a mask character set, either a start-to-end range or a single value,
 * and rebuilds its mask text.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public enum NxSubMaskSetType
	{
		Range	= 0,
		Single	= 1
	}

	public class CxSubMaskSet
	{
		#region Private declarations
		private string m_Start;
		private string m_End;
		private NxSubMaskSetType m_SubMaskSetType;
		private string m_Value = "";
		#endregion


		/// <summary>
		/// Range sets leave Value empty; single sets leave Start and End null.
		/// </summary>
		public CxSubMaskSet(string start, string end)
		{
			m_Start = start;
			m_End = end;
			m_SubMaskSetType = NxSubMaskSetType.Range;
		}

		public CxSubMaskSet(string val)
		{
			m_Value = val;
			m_SubMaskSetType = NxSubMaskSetType.Single;
		}

		public string Value
		{
			get
			{
				return m_Value;
			}
		}

		public NxSubMaskSetType SubMaskSetType
		{
			get
			{
				return m_SubMaskSetType;
			}
		}

		public string Start
		{
			get
			{
				return m_Start;
			}
		}

		public string End
		{
			get
			{
				return m_End;
			}
		}

		/// <summary>
		/// Gives start-end for a range, e.g. a and z give a-z, or the value itself for a single
		/// entry. Any other type value throws.
		/// </summary>
		public String Mask
		{
			get
			{
				switch ( SubMaskSetType )
				{
					case NxSubMaskSetType.Range:
						return Start + "-" + End;
					case NxSubMaskSetType.Single:
						return Value;
				}
				throw new Exception( ExResourceMsg.CreateMessage("FUNCTION_012").Message );
			}
		}

	}
}
