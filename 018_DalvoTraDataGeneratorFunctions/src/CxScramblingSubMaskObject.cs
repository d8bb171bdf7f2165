/*
 * Holds one scrambling step of a mask: either a fixed separator string or a delegate supplying the
 * current source string, tagged with an operation and a position count. CxMaskObject.GetValue
 * reads both through the out parameters and decides how much transformed source to keep or where
 * to cut at the separator; this class only transforms or returns the text.
 */
using System;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxScramblingSubMaskObject: CxSubMaskSetObject
	{
		private string m_separator;
		private DxGetSymbol m_sourceString;
		private NxScramblingOperation m_operation;

		private int m_positionNumber = 0;

		public CxScramblingSubMaskObject(string separator, NxScramblingOperation operation)
			: this(separator, 0, operation)
		{
		}

		public CxScramblingSubMaskObject(string separator, int positionNumber, NxScramblingOperation operation)
			: base(null, null, null, 0, null)
		{
			m_separator = separator;
			m_operation = operation;
			m_positionNumber = positionNumber;
		}

		public CxScramblingSubMaskObject(DxGetSymbol sourceString, int positionNumber, NxScramblingOperation operation)
			: base(null, null, null, 0, null)
		{
			m_sourceString = sourceString;
			m_operation = operation;
			m_positionNumber = positionNumber;
		}

		/// <summary>
		/// Delete returns the untransformed source like AsIs; the caller drops the text when it
		/// sees the Delete operation.
		/// </summary>
		public string GetValue(out NxScramblingOperation operation, out int positionNumber)
		{
			operation = m_operation;
			positionNumber = m_positionNumber;

			switch (m_operation)
			{
				case NxScramblingOperation.AsIs:
					return m_sourceString();
				case NxScramblingOperation.Delete:
					return m_sourceString();
				case NxScramblingOperation.UpperCase:
					return m_sourceString().ToUpper();
				case NxScramblingOperation.LowerCase:
					return m_sourceString().ToLower();
				case NxScramblingOperation.Separator:
					return m_separator;

				default:
					return string.Empty;
			}
		}

		public override string GetValue()
		{
			NxScramblingOperation o;
			Int32 p;

			return GetValue(out o, out p);
		}

		/// <summary>
		/// Leaves isOverFlow unchanged, so in CxMaskObject.GetNextValue the carry passes through to
		/// the sub mask on the left.
		/// </summary>
		public override string GetNextValue(ref bool isOverFlow)
		{
			NxScramblingOperation o;
			Int32 p;

			return GetValue(out o, out p);
		}

		public NxScramblingOperation Operation
		{
			get { return m_operation; }
		}

		public Int32 Positions
		{
			get { return m_positionNumber; }
		}

	}
}
