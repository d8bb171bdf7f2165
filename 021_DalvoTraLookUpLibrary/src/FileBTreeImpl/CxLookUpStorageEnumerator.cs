/*
 * Enumerates any record accessor by position. It starts before the first record, MoveNext advances
 * and compares with Length, and Current returns the indexer's object array for that position.
 */
using System.Collections;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	/// <summary>
	/// Summary description for CxLookUpStorageEnumerator.
	/// </summary>
	internal class CxLookUpStorageEnumerator: IEnumerator
	{
		int m_Position;

		CxAbstractLookUpRecordAccessor m_AbstractLookUpRecordAccessor;



		internal CxLookUpStorageEnumerator(CxAbstractLookUpRecordAccessor abstractLookUpRecordAccessor)
		{
			Reset();
			m_AbstractLookUpRecordAccessor = abstractLookUpRecordAccessor;
		}


		public object Current
		{
			get
			{
				return m_AbstractLookUpRecordAccessor[m_Position];
			}
		}


		public bool MoveNext()
		{
			m_Position++;
			// Length is read on every call, so a count that changes during enumeration changes
			// where it stops.
			return m_Position < m_AbstractLookUpRecordAccessor.Length;
		}


		public void Reset()
		{
			m_Position = -1;
		}
	}
}
