/*
 * Gives indexed, read-only access to a set of lookup records whose record numbers are stored as
 * consecutive integers in a temporary file. The indexer turns a position into a byte offset, reads
 * one integer there, and asks the owning lookup storage to fill a new values array for that
 * record. The accessor registers with the storage when created and unregisters on Close. Close
 * then disposes the index file, after which IsOpened is false.
 */
using System;
using System.Collections;
using System.IO;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	/// <exclude/>
	internal class CxLookUpRecordAccessor:CxAbstractLookUpRecordAccessor
	{
		private int m_CachedLength=0;
		private int m_FieldsCount=0;
		private CxStorage m_RecordIndexesStorage=null;
		private CxLookUpStorage m_Storage=null;

		internal CxLookUpRecordAccessor(CxLookUpStorage storage,CxStorage recordIndexesStorage)
		{
			
			m_Storage=storage;
			m_Storage.RegisterLookUpRecordAccessor(this);
			m_FieldsCount=m_Storage.FieldTypes.Length;

			m_RecordIndexesStorage=recordIndexesStorage;
			
			// The count is fixed here from the file length divided by the entry size.
			m_CachedLength=(int)(m_RecordIndexesStorage.Stream.Length/CxAbstractLookUpStorage.SizeOfInt);
		}

		public override int Length
		{
			get
			{
				return m_CachedLength;
			}
		}

		public override IEnumerator GetEnumerator()
		{
			return new CxLookUpStorageEnumerator(this);
		}

		public override bool IsOpened
		{
			get
			{
				return (m_RecordIndexesStorage==null)? false : true;
			}
		}

		public override object[] this[int inx]
		{
			get
			{
				if(m_RecordIndexesStorage==null)
				{
					throw new InvalidOperationException("Instance disposed");
				}

				CxLookUpRecordAccessor accessor=this;
				Stream stream=accessor.m_RecordIndexesStorage.Stream;
				// Entry inx starts at inx times SizeOfInt bytes. A read that returns fewer bytes
				// means inx is past the last entry, and this is reported as
				// ArgumentOutOfRangeException.
				stream.Position=inx*CxAbstractLookUpStorage.SizeOfInt;
					
				byte[] buffer=new byte[CxAbstractLookUpStorage.SizeOfInt];
				int readCount = stream.Read(buffer,0,buffer.Length);
				if(readCount!=CxAbstractLookUpStorage.SizeOfInt)
				{
					throw new ArgumentOutOfRangeException("inx");
				}
					
				object[] recordValues=new object[m_FieldsCount];
				m_Storage.GetRecord(
					BitConverter.ToInt32(buffer,0),
					recordValues
					);
				return recordValues;
			}
		}
		

		public override void Close()
		{
			m_CachedLength=0;
			m_Storage.UnregisterLookUpRecordAccessor(this);
			m_RecordIndexesStorage.Dispose();
			m_RecordIndexesStorage=null;

		}
	}
}
