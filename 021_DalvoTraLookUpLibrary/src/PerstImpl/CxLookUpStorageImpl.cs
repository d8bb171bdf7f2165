/*
 * Lookup storage that hands every operation to a CxLookUpSourceBuffer, which holds records as
 * CxLookUpRecord objects; the buffer also does the filtering.
 */
using System;
using System.Collections;
using System.Data;

namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <summary>
	/// Summary description for CxLookUpStorageImpl.
	/// </summary>
	public class CxLookUpStorageImpl: CxAbstractLookUpStorage
	{
		CxLookUpSourceBuffer m_Buffer;


		public override bool IsOpened
		{
			get
			{
				return m_Buffer.IsOpened;
			}
		}

		public override int Length
		{
			get
			{
				return m_Buffer.Length;
			}
		}


		public override IEnumerator GetEnumerator()
		{
			return m_Buffer.GetEnumerator();
		}


		public CxLookUpStorageImpl(Type[] fieldTypes):
				base(fieldTypes, CxAbstractLookUpStorage.DEFAULT_RAM_LIMIT, CxAbstractLookUpStorage.DEFAULT_TEMP_DIRECTORY)
		{
			// The Type[] base constructor does not call Load, so the buffer is created here.
			if (m_Buffer == null)
			{
				m_Buffer = new CxLookUpSourceBuffer(fieldTypes);
			}
		}


		public CxLookUpStorageImpl(IDataReader sourceReader): 
				base(sourceReader)
		{
			// The base reader constructor has already called Load, which created the buffer from
			// FieldTypes and loaded the rows. This check therefore keeps that buffer instead of
			// replacing it with an empty one.
			if (m_Buffer == null)
			{
				m_Buffer = new CxLookUpSourceBuffer(sourceReader);
			}
		}


		public override void Close()
		{
			m_Buffer.Close();
		}


		public override void Load(IDataReader sourceReader)
		{
			if (m_Buffer == null)
			{
				m_Buffer = new CxLookUpSourceBuffer(FieldTypes);
			}
			m_Buffer.LoadBuffer(sourceReader);
		}


		public override void GetRecord(int recInx, object[] values)
		{
			CxLookUpRecord record = m_Buffer[recInx];
			record.GetConvertedValues(values);
		}


		public override void AddRecord(object[] values)
		{
			// Each record is created with the buffer's length before it is added, so the first
			// record gets 0.
			CxLookUpRecord record = new CxLookUpRecord(m_Buffer, m_Buffer.Length, values);
			m_Buffer.Add(record);
		}


		public override CxAbstractLookUpRecordAccessor ApplyFilter(CxLookUpParameter[] filterParameters)
		{
			return m_Buffer.ApplyFilter(filterParameters);
		}
	}
}
