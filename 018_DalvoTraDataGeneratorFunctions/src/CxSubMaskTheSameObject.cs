/*
 * A sub-mask element that always produces the same fixed text.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxSubMaskTheSameObject :   CxSubMaskObject
	{
		private string m_Char;

		/// <summary>
		/// No delegates go to the base; the overrides below return the fixed text, and every value
		/// passes CheckVal.
		/// </summary>
		public CxSubMaskTheSameObject( string c, int maskCount, int maxLength ):base((DxGetSymbol)null,(DxGetNextSymbol)null,(DxCheckSymbol)null,maskCount,maxLength)
		{
			m_Char = c;
		}

		public CxSubMaskTheSameObject( string c, int maskCount ):this(c,maskCount,0)
		{
		}
		
		public override string GetSymbol() 
		{ 
			if ( CxUtils.IsEmpty ( m_Char ) || m_Char.Length < 1 ) { throw new Exception( ExResourceMsg.CreateMessage("FUNCTION_028").Message ); }
			return m_Char;
		}

		protected override bool CheckVal ( string val ) { return true; }

		public override string GetNextValue(ref bool isOverFlow)
		{
			// There is only one value, so stepping always reports overflow.
			isOverFlow = true;
			return m_Char;
		}
	}
}
