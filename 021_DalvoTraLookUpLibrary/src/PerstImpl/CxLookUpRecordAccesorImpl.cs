/*
 * Record accessor over a list of records already held in memory; Close releases nothing and
 * IsOpened is always true.
 */
using System.Collections;

namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <summary>
	/// Summary description for CxLookUpRecordAccesorImpl.
	/// </summary>
	public class CxLookUpRecordAccesorImpl: CxAbstractLookUpRecordAccessor
	{
		IList m_ListOfRecords;

		public override IEnumerator GetEnumerator()
		{
			// Yields the list's record objects themselves, not the object arrays that the indexer
			// returns.
			return m_ListOfRecords.GetEnumerator();
		}

		public override int Length
		{
			get
			{
				return m_ListOfRecords.Count;
			}
		}


		public override bool IsOpened
		{
			get
			{
				return true;
			}
		}

		public override object[] this [int inx]
		{
			get
			{
				CxLookUpRecord record = (CxLookUpRecord) m_ListOfRecords[inx];
				// The array is sized by the record's StringValues and filled with its converted
				// values.
				object[] values = new object[record.StringValues.Length];
				record.GetConvertedValues(values);
				return values;
			}
		}

		public CxLookUpRecordAccesorImpl(IList records)
		{
			m_ListOfRecords = records;
		}

		public override void Close()
		{
		}
	}
}
