/*
 * Set of values of one column type, backed by a file B-tree instead of the base class's hash
 * table. A column descriptor turns each value into bytes, and those bytes are packed into a
 * fixed-size key. For variable-length values the full bytes also go to a side stream, and the
 * stream position is stored with the key. Contains then compares whole values when keys match only
 * by their prefix.
 */
using System;
using System.Runtime.InteropServices;
using BtreeLib = DalvoTra.LookUpLibrary.BTree;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	/// <summary>
	/// Summary description for CxIsUniqueStorage.
	/// </summary>
	public class CxIsUniqueStorage: PrileRexIsUniqueStorage
	{
		internal const int INDEX_KEY_FOR_BLOB_DATA_SIZE = 64;

		int m_KeySize;

		CxColumnDescriptor m_ColumnDescriptor;

		BtreeLib.CxBTree m_BTree;

		CxStorage m_Storage;

		bool m_Opened = false;
		bool IsOpened
		{
			get
			{
				return m_Opened;
			}
		}


		public CxIsUniqueStorage(Type type, string temporaryDirectory): 
				base(type)
		{
			m_ColumnDescriptor = CxColumnDescriptor.FromType(type, temporaryDirectory);
			// Variable-length values get a fixed 64-byte key and a side stream for their full
			// bytes; fixed-length values use their own size as the key and need no stream.
			if (m_ColumnDescriptor.m_VariableLength)
			{
				m_KeySize = INDEX_KEY_FOR_BLOB_DATA_SIZE;
				m_Storage = new CxStorage(temporaryDirectory, CxStorage.BufferMode.DataBuffer, 4026);
			}
			else
			{
				m_KeySize = m_ColumnDescriptor.m_Size;
			}

			int pageSize = m_KeySize * 384;
			m_BTree = new BtreeLib.CxBTree(
					CxStorage.NewFileName(temporaryDirectory),
					m_KeySize,
					m_ColumnDescriptor.m_VariableLength,
					pageSize
				);
			m_Opened = true;
		}


		public override void Add(object val)
		{
			byte[] value_bytes = m_ColumnDescriptor.FromObject(val);
			byte[] key = new byte[m_KeySize];
			bool blobDataTruncated = false;
			FillKeyChunk(key, m_ColumnDescriptor, value_bytes, ref blobDataTruncated);
			// -1 marks a key with no blob behind it, as happens for every fixed-length value.
			long record_reference = -1;
			if (blobDataTruncated)
			{
				System.IO.Stream strm = m_Storage.Stream;
				record_reference = m_ColumnDescriptor.FillBlobStream(value_bytes, strm);
			}
			m_BTree.InsertKey(key, record_reference);
		}


		public override bool Contains(object val)
		{
			byte[] value_bytes = m_ColumnDescriptor.FromObject(val);
			byte[] key = new byte[m_KeySize];
			bool blobDataTruncated = false;
			FillKeyChunk(key, m_ColumnDescriptor, value_bytes, ref blobDataTruncated);
			long record_reference = -1;
			bool result  = m_BTree.FindKey(key, ref record_reference);
			// Different variable-length values can share a key when they have the same length and
			// the same first 60 bytes. The loop therefore steps back to the first equal key, then
			// reads each candidate's blob until one compares equal.
			if (result && blobDataTruncated)
			{
				while (m_BTree.FindPrevKey(key, ref record_reference));
				result = false;
				do
				{
					byte[] lvalue_bytes = m_ColumnDescriptor.ReadBlob(m_Storage.Stream, record_reference);
					result = (CxColumnDescriptor.CompareValues(lvalue_bytes, value_bytes) == 0);
				}
				while (!result && m_BTree.FindNextKey(key, ref record_reference));
			}
			return result;
		}


		public override void Close()
		{
			m_Opened = false;
			if (m_BTree != null)
			{
				m_BTree.Close(true);
				m_BTree = null;
			}
			if (m_Storage != null)
			{
				m_Storage.Dispose();
				m_Storage = null;
			}
			if (m_ColumnDescriptor != null)
			{
				m_ColumnDescriptor.Dispose();
			}
		}


		/// <summary>
		/// For a variable-length value of 10 bytes in a 64-byte key, the key holds 4 bytes of
		/// length, the 10 data bytes, then 50 zero bytes; longer data is cut to 60 bytes. truncated
		/// is set for every variable-length value, whether or not it was cut.
		/// </summary>
		void FillKeyChunk(byte[] key, CxColumnDescriptor columnDescriptor, byte[] field_data, ref bool truncated)
		{
			int columnSize = field_data.Length;
			int keyChunkSize = m_KeySize;
			int keyChunkOffset = 0;
			if (columnDescriptor.m_VariableLength)
			{
				byte[] len_bytes = BitConverter.GetBytes(columnSize);
				Array.Copy(len_bytes, 0, key, keyChunkOffset, len_bytes.Length);
				keyChunkOffset += len_bytes.Length;
				keyChunkSize -= len_bytes.Length;
				truncated = true;
			}
			columnSize = Math.Min(columnSize, keyChunkSize);
			Array.Copy(field_data, 0, key, keyChunkOffset, columnSize);
			int end = keyChunkOffset + keyChunkSize;
			for (int j = keyChunkOffset + columnSize; j < end; j++)
			{
				key[j] = 0;
			}
		}
	}
}
