/*
 * File-based record store in which each record is serialized column by column into one fixed-size
 * block appended to a storage stream, so record n starts at n times the record size. Filters are
 * kept per column set. A filter's first Apply scans every record and writes the indices of
 * matching records as 4-byte ints to a new stream. When the combined key is at most 512 bytes,
 * that scan also fills a B-tree, and later compatible requests search the tree instead. Adding
 * records discards all filters, and loading or adding throws while any record accessor is
 * registered.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using DalvoTra.LookUpLibrary.BTree;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	/// <summary>
	/// Summary description for CxLookUpStorage.
	/// </summary>
	public class CxLookUpStorage: CxAbstractLookUpStorage
	{
		/// <summary>
		/// _Initialize deletes every file in the directory whose name ends with this text.
		/// </summary>
		internal const string DATABASE_FILE_EXTENSION = "GLL.dbs";

		/// <summary>
		/// How much memory in bytes should be allocated for BLOB in key for indexing
		/// </summary>
		internal const int INDEX_KEY_FOR_BLOB_DATA_SIZE = 64;

		/// <summary>
		/// A filter whose combined key exceeds this size gets no B-tree and rescans all records on
		/// every Apply; the value also scales the storage buffer size.
		/// </summary>
		internal const int MAX_KEY_SIZE_FOR_INDEXING = 512;

		internal const int RECORD_INDEX_SIZE = 4;

		/// <summary>
		/// Accessors currently registered; while any exist, Load and AddRecord throw.
		/// </summary>
		ArrayList m_RecordAccessors;

		CxColumnDescriptor[] m_ColumnDescriptors;

		/// <summary>
		/// Sum of the column descriptors' sizes; every record takes exactly this many bytes in the
		/// stream.
		/// </summary>
		int m_RecordSize;

		CxStorage m_Storage;

		/// <summary>
		/// Null until the first ApplyFilter, and set back to null whenever filters are destroyed.
		/// </summary>
		ArrayList m_AppliedFilters;

		bool m_Opened = true;

		public CxLookUpStorage(Type[] fieldTypes, int RAMLimit, string directory): 
				base(fieldTypes, RAMLimit, directory)
		{
			_Initialize(RAMLimit, directory);
		}


		public CxLookUpStorage(Type[] fieldTypes, int RAMLimit): 
			this(fieldTypes, RAMLimit, CxLookUpStorage.DEFAULT_TEMP_DIRECTORY)
		{
		}


		public CxLookUpStorage(Type[] fieldTypes): 
			this(fieldTypes, CxLookUpStorage.DEFAULT_RAM_LIMIT, CxLookUpStorage.DEFAULT_TEMP_DIRECTORY)
		{
		}


		/// <summary>
		/// Uses the Type[] base constructor, so the base class does not call Load. Loading happens
		/// here, after _Initialize has set up the descriptors and storage. A failed load closes the
		/// storage before rethrowing.
		/// </summary>
		public CxLookUpStorage(IDataReader sourceReader, int RAMLimit, string directory): 
				base(ColumnTypes(sourceReader), RAMLimit, directory)
		{
			_Initialize(RAMLimit, directory);
			try
			{
				Load(sourceReader);
			}
			catch (Exception e)
			{
				Close();
				throw e;
			}
		}


		public CxLookUpStorage(IDataReader sourceReader, int RAMLimit): 
			this(sourceReader, RAMLimit, CxLookUpStorage.DEFAULT_TEMP_DIRECTORY)
		{
		}


		public CxLookUpStorage(IDataReader sourceReader): 
				this(sourceReader, CxLookUpStorage.DEFAULT_RAM_LIMIT, CxLookUpStorage.DEFAULT_TEMP_DIRECTORY)
		{
		}


		public override void Load(IDataReader sourceReader)
		{
			// Checks the reader's column count and each column type against the schema before
			// reading any row; a mismatch throws ArgumentOutOfRangeException and adds nothing.
			_ValidateActiveRecordAccessorsAbsence();
			if (this.FieldTypes.Length != sourceReader.FieldCount)
			{
				throw new ArgumentOutOfRangeException("sourceReader.FieldCount");
			}
			for (int i = 0; i != this.FieldTypes.Length; i++)
			{
				if (!this.FieldTypes[i].Equals(sourceReader.GetFieldType(i)))
				{
					throw new ArgumentOutOfRangeException("bad sourceReader.FieldType");
				}
			}

			// One buffer serves every row, because AddRecord serializes the values into the stream
			// right away.
			object[] values = new object[sourceReader.FieldCount];
			while (sourceReader.Read())
			{
				sourceReader.GetValues(values);
				AddRecord(values);
			}
		}


		public override void GetRecord(int recInx, object[] values)
		{
			// Reads the raw block, then each descriptor decodes its own column from the whole
			// record buffer.
			byte[] record = new byte[m_RecordSize];
			GetRecord(recInx, record);
			for (int i = 0; i < this.m_ColumnDescriptors.Length; i++)
			{
				values[i] = m_ColumnDescriptors[i].ToObject(record);
			}
		}


		public override void AddRecord(object[] values)
		{
			if (values.Length != m_ColumnDescriptors.Length)
			{
				throw new ArgumentException(@"Invalid number of columns.", "values");
			}
			_ValidateActiveRecordAccessorsAbsence();
			// Existing filters' B-trees would not cover the new record, so they are dropped; the
			// next ApplyFilter creates a new filter that rescans.
			DestroyFilters();

			Stream stream = m_Storage.Stream;
			// Records are always appended, which keeps record n at offset n times the record size.
			stream.Position = stream.Length;
			for (int i = 0; i < this.m_ColumnDescriptors.Length; i++)
			{
				m_ColumnDescriptors[i].Serialize(stream, values[i]);
			}

			// Invalidates the cached count so that Length recomputes it from the stream length.
			m_CachedLength = -1;
		}


		public override CxAbstractLookUpRecordAccessor ApplyFilter(CxLookUpParameter[] filterParameters)
		{
			// The parameters come back sorted by column index, which IsCompatible relies on when
			// it matches them against a filter's columns.
			CxFilter.CxParameter[] filterByteParams = 
				CxFilter.CxParameter.FromLookUpParameters(
					filterParameters, 
					m_ColumnDescriptors
				);

			CxFilter filter;
			if (m_AppliedFilters == null)
			{
				m_AppliedFilters = new ArrayList();
				filter = null;
			}
			else
			{
				// Reuses the cheapest existing filter whose columns begin with the requested ones;
				// otherwise a new filter is created and kept for later calls.
				filter = CxFilter.FindBestCompatible(m_AppliedFilters, filterByteParams);
			}

			bool found = (filter != null);
			if (!found)
			{
				filter = new CxFilter(this, filterByteParams);
				m_AppliedFilters.Add(filter);
			}

			return filter.Apply(filterByteParams);
		}


		int m_CachedLength = -1;

		public override int Length
		{
			get
			{
				if (m_CachedLength == -1)
				{
					// For example, a 120-byte stream with 12-byte records gives a count of 10.
					return m_CachedLength = (int) (m_Storage.Stream.Length / m_RecordSize);
				}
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
				return m_Opened;
			}
		}


		public override object[] this [int inx]
		{
			get
			{
				object[] result = new object[m_ColumnDescriptors.Length];
				GetRecord(inx, result);
				return result;
			}
		}


		/// <summary>
		/// Each resource is disposed and set to null, filters first, so a second Close skips what
		/// was already released.
		/// </summary>
		public override void Close()
		{
			DestroyFilters();

			m_Opened = false;
			if (m_RecordAccessors != null)
			{
				while (m_RecordAccessors.Count != 0)
				{
					((CxLookUpRecordAccessor) m_RecordAccessors[0]).Dispose();
					// don't need to care about removing the destroyed accessor
					// from the array as it unregisters itself on being disposed
				}
				m_RecordAccessors = null;
			}
			if (m_ColumnDescriptors != null)
			{
				foreach (CxColumnDescriptor cd in m_ColumnDescriptors)
				{
					cd.Dispose();
				}
				m_ColumnDescriptors = null;
			}
			if (m_Storage != null)
			{
				m_Storage.Dispose();
				m_Storage = null;
			}
		}


		static Type[] ColumnTypes(IDataReader reader)
		{
			Type[] ret = new Type[reader.FieldCount];
			for (int i = 0; i != ret.Length; i++)
			{
				ret[i] = reader.GetFieldType(i);
			}
			return ret;
		}


		/// <summary>
		/// Variable-length columns also add a fixed m_Size here, so every record has the same
		/// length.
		/// </summary>
		internal static int GetRecordSize(CxColumnDescriptor[] columnDescriptors)
		{
			int result = 0;
			foreach (CxColumnDescriptor columnDescriptor in columnDescriptors)
			{
				result += columnDescriptor.m_Size;
			}
			return result;
		}


		void _Initialize(int RAMLimit, string directory)
		{
			try
			{
				// Any error, such as a missing directory, is swallowed so that construction
				// continues.
				foreach (string dbfile in System.IO.Directory.GetFiles(directory, @"*" + CxLookUpStorage.DATABASE_FILE_EXTENSION))
				{
					System.IO.File.Delete(dbfile);
				}
			}
			catch
			{
			}

			m_ColumnDescriptors = CxColumnDescriptor.FromTypes(FieldTypes, TempDirectory);
			m_RecordSize = GetRecordSize(m_ColumnDescriptors);
			m_Storage = new CxStorage(TempDirectory, CxStorage.BufferMode.DataBuffer, m_RecordSize * MAX_KEY_SIZE_FOR_INDEXING);
		}


		void GetRecord(int recInx, byte[] recordData)
		{
			Stream stream = m_Storage.Stream;
			// For example, with 12-byte records, index 3 reads bytes 36 to 47.
			stream.Position = (long) (recInx * m_RecordSize);
			stream.Read(recordData, 0, m_RecordSize);
		}


		void _ValidateActiveRecordAccessorsAbsence()
		{
			if (m_RecordAccessors != null && m_RecordAccessors.Count != 0)
			{
				throw new InvalidOperationException(@"Filter already applied");
			}
		}


		void DestroyFilters()
		{
			if (m_AppliedFilters != null)
			{
				foreach (CxFilter filter in m_AppliedFilters)
				{
					filter.Dispose();
				}
				m_AppliedFilters = null;
			}
		}


		internal void RegisterLookUpRecordAccessor(CxLookUpRecordAccessor lookUpRecordAccessor)
		{
			if (m_RecordAccessors == null)
			{
				m_RecordAccessors = new ArrayList();
			}
			m_RecordAccessors.Add(lookUpRecordAccessor);
		}


		internal void UnregisterLookUpRecordAccessor(CxLookUpRecordAccessor lookUpRecordAccessor)
		{
			if (m_RecordAccessors == null)
			{
				return;
			}
			m_RecordAccessors.Remove(lookUpRecordAccessor);
		}


		/// <summary>
		/// Reads records in stream order into one reusable buffer; CurrentRecord returns that same
		/// array each time, and the next call to Next overwrites it.
		/// </summary>
		internal class CxRecordIterator
		{
			byte[] m_RecordBuffer;


			Stream m_RecordStream;

			public CxRecordIterator(CxLookUpStorage lookUpStorage): 
					this(lookUpStorage.m_Storage.Stream, lookUpStorage.m_RecordSize)
			{
			}


			public CxRecordIterator(Stream recordStream, int recordSize)
			{
				m_RecordStream = recordStream;
				m_RecordBuffer = new byte[recordSize];
				Reset();
			}


			public void Reset()
			{
				m_RecordStream.Position = 0;
			}


			public bool Next()
			{
				// Returns true whenever any bytes were read, so the end is reached when Read
				// returns zero.
				return (m_RecordStream.Read(m_RecordBuffer, 0, m_RecordBuffer.Length) > 0);
			}

			public byte[] CurrentRecord
			{
				get
				{
					return m_RecordBuffer;
				}
			}
		}



		internal class CxFilter: IDisposable
		{
			/// <summary>
			/// Indicates whether any changes were made, to prevent from recalculation.
			/// </summary>
			bool m_UpToDate = false;


			readonly CxLookUpStorage m_LookUpStorage;

			/// <summary>
			/// Total key size, the sum of all chunk sizes.
			/// </summary>
			readonly int m_KeySize;

			readonly CxColumnDescriptor[] m_ColumnDescriptors;

			/// <summary>
			/// Column index of each key chunk, in key order.
			/// </summary>
			readonly int[] m_Columns;

			CxBTree m_BTree;



			/// <summary>
			/// Lays the key chunks end to end. For a fixed column of size 4 followed by a
			/// variable-length column, the chunks are 4 bytes at offset 0 and 64 bytes at offset 4,
			/// giving a 68-byte key. The B-tree exists only when the key is at most 512 bytes.
			/// </summary>
			public CxFilter(CxLookUpStorage lookUpStorage, CxFilter.CxParameter[] filterByteParams)
			{
				m_LookUpStorage = lookUpStorage;
				m_Columns = new int[filterByteParams.Length];
				m_ColumnDescriptors = new CxColumnDescriptor[filterByteParams.Length];
				CxBTree.CxKeyChunk[] keyChunks = new CxBTree.CxKeyChunk[filterByteParams.Length];
				for (int i = 0; i < filterByteParams.Length; i++)
				{
					m_Columns[i] = filterByteParams[i].Index;
					CxColumnDescriptor columnDescriptor = filterByteParams[i].ColumnDescriptor;
					m_ColumnDescriptors[i] = columnDescriptor;
					int chunkSize;
					if (columnDescriptor.m_VariableLength)
					{
						chunkSize = CxLookUpStorage.INDEX_KEY_FOR_BLOB_DATA_SIZE;
					}
					else
					{
						chunkSize = columnDescriptor.m_Size;
					}
					keyChunks[i] = new CxBTree.CxKeyChunk(chunkSize, m_KeySize);
					m_KeySize += chunkSize;
				}

				if (m_KeySize <= CxLookUpStorage.MAX_KEY_SIZE_FOR_INDEXING)
				{
					int pageSize = m_KeySize * 384;
					m_BTree = new CxBTree(
							CxStorage.NewFileName(lookUpStorage.TempDirectory),
							m_KeySize,
							true,
							pageSize
						);
					m_BTree.KeyChunks = keyChunks;
				}
			}


			public int Cost
			{
				get
				{
					// Key size dominates the cost: an 8-byte key over 2 columns costs 8*256+2 =
					// 2050.
					return m_KeySize * 256 + m_Columns.Length;
				}
			}


			/// <summary>
			/// Builds a search key from sorted parameters that name a leading subset of the
			/// filter's columns. Each parameter fills its own chunk, and skipped chunks stay zero.
			/// keyInclusions marks the filled chunks and is null when all are filled.
			/// Variable-length parameters go to truncatedParameters for a full comparison later.
			/// </summary>
			byte[] KeyFromParameters(
				CxFilter.CxParameter[] filterParams, 
				out bool[] keyInclusions, 
				ArrayList truncatedParameters
			)
			{
				byte[] result = new byte[m_KeySize];
				keyInclusions = new bool[m_Columns.Length];
				int keyChunkInx = 0;
				int includedIndices = 0;
				for (int i = 0; i < filterParams.Length; i++)
				{
					CxFilter.CxParameter parameter = filterParams[i];
					// The parameters and m_Columns are both in ascending index order, so advancing
					// keyChunkInx finds each parameter's chunk without going back.
					while (parameter.Index != m_Columns[keyChunkInx])
					{
						keyChunkInx++;
					}
					keyInclusions[keyChunkInx] = true;
					includedIndices++;
					bool truncated = false;
					this.FillKeyChunk(
							result, 
							m_BTree.KeyChunks[keyChunkInx],
							parameter.ColumnDescriptor,
							parameter.Value, 
							ref truncated
						);
					if (truncated)
					{
						truncatedParameters.Add(parameter);
					}
				}

				if (includedIndices == keyInclusions.Length)
				{
					keyInclusions = null;
				}
				return result;
			}


			/// <summary>
			/// Uses the same layout as CxIsUniqueStorage.FillKeyChunk, but writes at the chunk's
			/// offset within a multi-column key.
			/// </summary>
			private void FillKeyChunk(byte[] key, CxBTree.CxKeyChunk keyChunk, CxColumnDescriptor columnDescriptor, byte[] field_data, ref bool truncated)
			{
				int columnSize = field_data.Length;
				int keyChunkSize = keyChunk.Size;
				int keyChunkOffset = keyChunk.Offset;
				if (columnDescriptor.m_VariableLength)
				{
					byte[] len_bytes = BitConverter.GetBytes(columnSize);
					Array.Copy(
						len_bytes, 
						0, 
						key, 
						keyChunkOffset, 
						len_bytes.Length
					);
					keyChunkOffset += len_bytes.Length;
					keyChunkSize -= len_bytes.Length;
					truncated = true;
				}
				columnSize = Math.Min(columnSize, keyChunkSize);
				Array.Copy(
					field_data, 
					0, 
					key, 
					keyChunkOffset, 
					columnSize
				);
				int end = keyChunkOffset + keyChunkSize;
				for (int j = keyChunkOffset + columnSize; j < end; j++)
				{
					key[j] = 0;
				}
			}


			/// <summary>
			/// Builds the full key for one stored record by taking each filtered column's bytes
			/// from the raw record.
			/// </summary>
			private void KeyFromRecord(byte[] record, byte[] key)
			{
				bool truncated = false;
				for (int i = 0; i < m_ColumnDescriptors.Length; i++)
				{
					CxColumnDescriptor columnDescriptor = m_ColumnDescriptors[i];
					this.FillKeyChunk(key, m_BTree.KeyChunks[i], columnDescriptor, columnDescriptor.GetBytes(record), ref truncated);
				}
			}


			/// <summary>
			/// Writes the indices of matching records as 4-byte ints to a new storage and gives
			/// that storage to a new CxLookUpRecordAccessor; if anything throws, the storage is
			/// disposed instead.
			/// </summary>
			public CxAbstractLookUpRecordAccessor Apply(CxFilter.CxParameter[] filterParameters)
			{
				CxStorage storage = new CxStorage(
						m_LookUpStorage.TempDirectory, 
						CxStorage.BufferMode.DataBuffer, 
						2048
					);
				try
				{
					System.IO.Stream strm = storage.Stream;
					// On a filter's first use, or when it has no B-tree, every record is scanned
					// and each requested parameter is compared with the record's bytes. When a
					// tree exists, each record's full key is also inserted with its index so later
					// calls can search.
					if (!m_UpToDate || m_BTree == null)
					{
						CxRecordIterator recordIterator = new CxRecordIterator(m_LookUpStorage);
						if (m_BTree != null)
						{
							// Resets the chunk mask that the search branch sets on the tree.
							m_BTree.KeyInclusions = null;
						}
						byte[] key = new byte[m_KeySize];
						int recordIndex = 0;
						while (recordIterator.Next())
						{
							byte[] recordData = recordIterator.CurrentRecord;
							if (m_BTree != null)
							{
								KeyFromRecord(recordData, key);
								m_BTree.InsertKey(key, recordIndex);
							}
							bool found = true;
							for (int i = 0; i < filterParameters.Length; i++)
							{
								CxFilter.CxParameter filterParameter = filterParameters[i];
								byte[] record_data_bytes = filterParameter.ColumnDescriptor.GetBytes(recordData);
								if (CxColumnDescriptor.CompareValues(record_data_bytes, filterParameter.Value) != 0)
								{
									found = false;
									break;
								}
							}
							if (found)
							{
								byte[] rec_inx_bytes = BitConverter.GetBytes(recordIndex);
								strm.Write(rec_inx_bytes, 0, rec_inx_bytes.Length);
							}
							recordIndex++;
						}
						// AddRecord destroys all filters, so a filter marked up to date never sees
						// records added after its tree was built.
						m_UpToDate = true;
					}
					else
					{
						bool[] keyInclusions;
						ArrayList truncatedParameters = new ArrayList(filterParameters.Length);

						byte[] key = KeyFromParameters(
							filterParameters,
							out keyInclusions,
							truncatedParameters
						);
						
						int truncatedCount = truncatedParameters.Count;

						// A record buffer is needed only to recheck variable-length parameters,
						// because their key chunk holds just a prefix.
						byte[] record = (truncatedCount != 0)
							? new byte[m_LookUpStorage.m_RecordSize]
							: null;

						m_BTree.KeyInclusions = keyInclusions;
						long recordReference = -1;
						if (m_BTree.FindKey(key, ref recordReference))
						{
							while (m_BTree.FindPrevKey(key, ref recordReference));

							int recordInx = (int) recordReference;
							while (true)
							{
								if (recordReference >= 0)
								{
									bool found = true;
									for (int i = 0; i < truncatedCount; i++)
									{
										CxFilter.CxParameter filterParameter = (CxFilter.CxParameter) truncatedParameters[i];
										m_LookUpStorage.GetRecord(recordInx, record);
										byte[] record_data_bytes = filterParameter.ColumnDescriptor.GetBytes(record);
										if (CxColumnDescriptor.CompareValues(record_data_bytes, filterParameter.Value) != 0)
										{
											found = false;
											break;
										}
									}

									if (found)
									{
										byte[] rec_inx_bytes = System.BitConverter.GetBytes(recordInx);
										strm.Write(rec_inx_bytes, 0, rec_inx_bytes.Length);
									}
								}
								if (!m_BTree.FindNextKey(key, ref recordReference))
								{
									break;
								}
								recordInx = (int) recordReference;
							}
						}
					}
					return new CxLookUpRecordAccessor(m_LookUpStorage, storage);
				}
				catch
				{
					storage.Dispose();
					throw;
				}
			}


			/// <summary>
			/// For example, a filter on columns 1, 3 and 5 accepts parameters on column 1, or on 1
			/// and 3, but not on 3 alone or on 1 and 5.
			/// </summary>
			public bool IsCompatible(CxFilter.CxParameter[] filterParams)
			{
				if (filterParams.Length > m_Columns.Length)
				{
					return false;
				}
				for (int i = 0; i < filterParams.Length; i++)
				{
					if (filterParams[i].Index != m_Columns[i])
					{
						return false;
					}
				}
				return true;
			}


			public static CxFilter FindBestCompatible(
				System.Collections.IEnumerable collection, 
				CxFilter.CxParameter[] filterParameters
			)
			{
				CxFilter result = null;
				foreach (CxFilter filter in collection)
				{
					// A filter is checked for compatibility only if it would lower the cost; at
					// equal cost the earlier filter is kept.
					if (result == null || result.Cost > filter.Cost)
					{
						if (filter.IsCompatible(filterParameters))
						{
							result = filter;
						}
					}
				}
				return result;
			}


			public void Dispose()
			{
				if (m_BTree != null)
				{
					m_BTree.Close(true);
					m_BTree = null;
				}
			}


			public class CxParameter: IComparable
			{
				public readonly int Index;

				public readonly byte[] Value;

				public readonly CxColumnDescriptor ColumnDescriptor;


				public CxParameter(
					CxLookUpParameter lookUpParameter, 
					CxColumnDescriptor[] columnDescriptors
				): 
					this(lookUpParameter, columnDescriptors[lookUpParameter.FieldInx])
				{
				}


				public CxParameter(
					CxLookUpParameter lookUpParameter, 
					CxColumnDescriptor columnDescriptor
				)
				{
					Index = lookUpParameter.FieldInx;
					// Value holds the descriptor's byte form of the field value, and CompareValues
					// compares it against record bytes.
					Value = columnDescriptor.FromObject(lookUpParameter.FieldValue);
					ColumnDescriptor = columnDescriptor;
				}


				/// <summary>
				/// Orders parameters by column index, so Array.Sort in FromLookUpParameters sorts
				/// them in ascending order.
				/// </summary>
				public int CompareTo(object obj)
				{
					return this.Index.CompareTo(((CxLookUpStorage.CxFilter.CxParameter) obj).Index);
				}


				public static CxLookUpStorage.CxFilter.CxParameter[] FromLookUpParameters(
					CxLookUpParameter[] filterParameters,
					CxColumnDescriptor[] columnDescriptors
				)
				{
					CxLookUpStorage.CxFilter.CxParameter[] result =
						new CxLookUpStorage.CxFilter.CxParameter[filterParameters.Length];
					for (int i = 0; i < result.Length; i++)
					{
						// An index past the last column throws ArgumentOutOfRangeException that
						// names the parameter's position.
						if (columnDescriptors.Length <= filterParameters[i].FieldInx)
						{
							throw new ArgumentOutOfRangeException(
									"filterParameters", 
									String.Format("filterParameters[{0}].FieldInx", i)
								);
						}
						result[i] = new CxParameter(filterParameters[i], columnDescriptors);
					}

					Array.Sort(result);
					
					return result;
				}
			}
		}
	}
}
