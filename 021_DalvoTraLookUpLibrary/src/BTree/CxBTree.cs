using System;
using System.Collections.Generic;
using System.IO;

namespace DalvoTra.LookUpLibrary.BTree
{
	/// <summary>
	/// B+tree in a file of fixed-size pages, mapping fixed-size byte keys to long record
	/// references. Leaves hold the entries in key order and are linked both ways; inner pages hold
	/// separator keys. A key is compared chunk by chunk, byte by byte, over the chunks that
	/// KeyInclusions selects, so a search key may fill only the leading chunks.
	/// </summary>
	public class CxBTree
	{
		/// <summary>
		/// Page header: leaf flag, entry count, previous leaf, next leaf (4 bytes each).
		/// </summary>
		const int HEADER_SIZE = 16;

		const int NO_PAGE = -1;

		/// <summary>
		/// Pages kept in memory, in bytes (4 MB).
		/// </summary>
		const int PAGE_CACHE_SIZE = 4194304;

		string m_FileName;

		FileStream m_File;

		readonly int m_KeySize;

		/// <summary>
		/// Equal keys may be stored more than once: a key of a variable-length value holds only
		/// its length and a prefix. Otherwise a key already held is not inserted again.
		/// </summary>
		readonly bool m_VariableLength;

		readonly int m_PageSize;

		int m_Root;

		int m_PageCount;

		CxKeyChunk[] m_KeyChunks;

		bool[] m_KeyInclusions;

		/// <summary>
		/// The leaf and slot of the entry the last successful search stopped on; NO_PAGE when
		/// there is none.
		/// </summary>
		int m_CursorPage = NO_PAGE;

		int m_CursorSlot;

		byte[] m_CursorBuffer;

		/// <summary>
		/// Pages read or changed lately, each in a buffer with room for one more entry. Changed
		/// ones reach the file when the cache is full, or on Close when the file is kept.
		/// </summary>
		Dictionary<int, byte[]> m_Pages = new Dictionary<int, byte[]>();

		HashSet<int> m_ChangedPages = new HashSet<int>();


		/// <summary>
		/// Creates the file. Until KeyChunks is set the whole key is one chunk.
		/// </summary>
		public CxBTree(string fileName, int keySize, bool variableLength, int pageSize)
		{
			if ((pageSize - HEADER_SIZE - 4) / (keySize + 8) < 3)
			{
				throw new ArgumentOutOfRangeException("pageSize");
			}
			m_FileName = fileName;
			m_KeySize = keySize;
			m_VariableLength = variableLength;
			m_PageSize = pageSize;
			m_KeyChunks = new CxKeyChunk[] { new CxKeyChunk(keySize, 0) };
			m_File = new FileStream(fileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
			m_Root = NewPage(true);
		}


		/// <summary>
		/// The parts of the key, in the order they are compared.
		/// </summary>
		public CxKeyChunk[] KeyChunks
		{
			get
			{
				return m_KeyChunks;
			}
			set
			{
				m_KeyChunks = value;
			}
		}


		/// <summary>
		/// One flag a chunk: only flagged chunks are compared. Null compares every chunk, as
		/// inserting needs.
		/// </summary>
		public bool[] KeyInclusions
		{
			set
			{
				m_KeyInclusions = value;
			}
		}


		/// <summary>
		/// Inserts after the entries with an equal key, so these stay in insertion order.
		/// </summary>
		public void InsertKey(byte[] key, long recordReference)
		{
			long found = 0;
			if (!m_VariableLength && FindKey(key, ref found))
			{
				return;
			}
			m_CursorPage = NO_PAGE;
			byte[] separator;
			int rightPage;
			if (Insert(m_Root, key, BitConverter.GetBytes(recordReference), out separator, out rightPage))
			{
				// The root was split: a new inner root holds the two halves.
				int rootPage = NewPage(false);
				byte[] root = ReadPage(rootPage);
				SetInt(root, 4, 1);
				SetInt(root, HEADER_SIZE, m_Root);
				Buffer.BlockCopy(separator, 0, root, HEADER_SIZE + 4, m_KeySize);
				SetInt(root, HEADER_SIZE + 4 + m_KeySize, rightPage);
				WritePage(rootPage, root);
				m_Root = rootPage;
			}
		}


		/// <summary>
		/// Finds the first entry equal to the key and returns its reference; false, with the
		/// reference unchanged, when there is none.
		/// </summary>
		public bool FindKey(byte[] key, ref long recordReference)
		{
			m_CursorPage = NO_PAGE;
			int page = m_Root;
			byte[] buffer = ReadPage(page);
			while (GetInt(buffer, 0) == 0)
			{
				// Equal keys may lie left of an equal separator, so the search goes left of it.
				page = GetInt(buffer, HEADER_SIZE + LowerBound(buffer, key) * (m_KeySize + 4));
				buffer = ReadPage(page);
			}
			int slot = LowerBound(buffer, key);
			if (slot == GetInt(buffer, 4))
			{
				// Every entry of this leaf is lower: the next leaf starts with the first higher one.
				page = GetInt(buffer, 12);
				if (page == NO_PAGE)
				{
					return false;
				}
				buffer = ReadPage(page);
				slot = 0;
			}
			return MoveTo(key, page, buffer, slot, ref recordReference);
		}


		/// <summary>
		/// Moves from the entry last found to the next one if its key is equal, and returns its
		/// reference; false, with the reference unchanged, when the next key differs or there is
		/// no next entry.
		/// </summary>
		public bool FindNextKey(byte[] key, ref long recordReference)
		{
			return Step(key, 1, ref recordReference);
		}


		/// <summary>
		/// As FindNextKey, backwards.
		/// </summary>
		public bool FindPrevKey(byte[] key, ref long recordReference)
		{
			return Step(key, -1, ref recordReference);
		}


		public void Close(bool deleteFile)
		{
			m_CursorPage = NO_PAGE;
			if (m_File != null)
			{
				if (!deleteFile)
				{
					WriteChangedPages();
				}
				m_File.Close();
				m_File = null;
				if (deleteFile)
				{
					File.Delete(m_FileName);
				}
			}
		}


		bool Step(byte[] key, int direction, ref long recordReference)
		{
			if (m_CursorPage == NO_PAGE)
			{
				return false;
			}
			int page = m_CursorPage;
			byte[] buffer = m_CursorBuffer;
			int slot = m_CursorSlot + direction;
			if (slot < 0 || slot == GetInt(buffer, 4))
			{
				page = GetInt(buffer, direction < 0 ? 8 : 12);
				if (page == NO_PAGE)
				{
					return false;
				}
				buffer = ReadPage(page);
				slot = (direction < 0) ? GetInt(buffer, 4) - 1 : 0;
			}
			return MoveTo(key, page, buffer, slot, ref recordReference);
		}


		/// <summary>
		/// Puts the cursor on the leaf entry when its key equals the given one.
		/// </summary>
		bool MoveTo(byte[] key, int page, byte[] buffer, int slot, ref long recordReference)
		{
			int offset = HEADER_SIZE + slot * (m_KeySize + 8);
			if (Compare(key, buffer, offset) != 0)
			{
				return false;
			}
			m_CursorPage = page;
			m_CursorBuffer = buffer;
			m_CursorSlot = slot;
			recordReference = BitConverter.ToInt64(buffer, offset + m_KeySize);
			return true;
		}


		/// <summary>
		/// Inserts the item (key and reference, or separator and right child) under the page.
		/// When the page splits, returns true with the separator and the new right page for the
		/// parent.
		/// </summary>
		bool Insert(int page, byte[] key, byte[] tail, out byte[] separator, out int rightPage)
		{
			byte[] buffer = ReadPage(page);
			bool leaf = GetInt(buffer, 0) != 0;
			int slotSize = m_KeySize + (leaf ? 8 : 4);
			int first = HEADER_SIZE + (leaf ? 0 : 4);
			int slot = UpperBound(buffer, key);
			if (!leaf)
			{
				byte[] childSeparator;
				if (!Insert(GetInt(buffer, HEADER_SIZE + slot * slotSize), key, tail, out childSeparator, out rightPage))
				{
					separator = null;
					return false;
				}
				// The child split: its separator and new page go in after it.
				key = childSeparator;
				tail = BitConverter.GetBytes(rightPage);
			}

			int count = GetInt(buffer, 4) + 1;
			int offset = first + slot * slotSize;
			Buffer.BlockCopy(buffer, offset, buffer, offset + slotSize, first + (count - 1) * slotSize - offset);
			Buffer.BlockCopy(key, 0, buffer, offset, m_KeySize);
			Buffer.BlockCopy(tail, 0, buffer, offset + m_KeySize, tail.Length);
			if (count <= (m_PageSize - first) / slotSize)
			{
				SetInt(buffer, 4, count);
				WritePage(page, buffer);
				separator = null;
				rightPage = NO_PAGE;
				return false;
			}

			// Split: a leaf gives its upper half to the new page and a copy of that half's first
			// key to the parent; an inner page moves its middle separator up.
			int leftCount = count / 2;
			rightPage = NewPage(leaf);
			byte[] right = ReadPage(rightPage);
			separator = new byte[m_KeySize];
			Buffer.BlockCopy(buffer, first + leftCount * slotSize, separator, 0, m_KeySize);
			int moved = leaf ? leftCount * slotSize : (leftCount + 1) * slotSize;
			Buffer.BlockCopy(buffer, HEADER_SIZE + moved, right, HEADER_SIZE, first + count * slotSize - HEADER_SIZE - moved);
			SetInt(right, 4, leaf ? count - leftCount : count - leftCount - 1);
			SetInt(buffer, 4, leftCount);
			if (leaf)
			{
				int nextPage = GetInt(buffer, 12);
				SetInt(right, 8, page);
				SetInt(right, 12, nextPage);
				SetInt(buffer, 12, rightPage);
				if (nextPage != NO_PAGE)
				{
					byte[] next = ReadPage(nextPage);
					SetInt(next, 8, rightPage);
					WritePage(nextPage, next);
				}
			}
			WritePage(page, buffer);
			WritePage(rightPage, right);
			return true;
		}


		/// <summary>
		/// Number of keys in the page (entries of a leaf, separators of an inner page) lower than
		/// the given key.
		/// </summary>
		int LowerBound(byte[] page, byte[] key)
		{
			return Bound(page, key, false);
		}


		/// <summary>
		/// Number of keys in the page not higher than the given key.
		/// </summary>
		int UpperBound(byte[] page, byte[] key)
		{
			return Bound(page, key, true);
		}


		int Bound(byte[] page, byte[] key, bool upper)
		{
			bool leaf = GetInt(page, 0) != 0;
			int slotSize = m_KeySize + (leaf ? 8 : 4);
			int first = HEADER_SIZE + (leaf ? 0 : 4);
			int low = 0;
			int high = GetInt(page, 4);
			while (low < high)
			{
				int middle = (low + high) / 2;
				int result = Compare(key, page, first + middle * slotSize);
				if (result > 0 || (upper && result == 0))
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}
			return low;
		}


		/// <summary>
		/// Compares the key with the key stored at the offset, over the included chunks.
		/// </summary>
		int Compare(byte[] key, byte[] page, int offset)
		{
			for (int i = 0; i < m_KeyChunks.Length; i++)
			{
				if (m_KeyInclusions != null && !m_KeyInclusions[i])
				{
					continue;
				}
				CxKeyChunk chunk = m_KeyChunks[i];
				int result = CompareBytes(key, chunk.Offset, page, offset + chunk.Offset, chunk.Size);
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}


		/// <summary>
		/// Compares count bytes as unsigned values, the first difference deciding.
		/// </summary>
		internal static int CompareBytes(byte[] a, int aOffset, byte[] b, int bOffset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				int result = a[aOffset + i] - b[bOffset + i];
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}


		int NewPage(bool leaf)
		{
			byte[] buffer = new byte[m_PageSize + m_KeySize + 8];
			SetInt(buffer, 0, leaf ? 1 : 0);
			SetInt(buffer, 8, NO_PAGE);
			SetInt(buffer, 12, NO_PAGE);
			int page = m_PageCount++;
			CachePage(page, buffer);
			WritePage(page, buffer);
			return page;
		}


		/// <summary>
		/// The page's buffer in the cache; a caller that changes it calls WritePage.
		/// </summary>
		byte[] ReadPage(int page)
		{
			byte[] buffer;
			if (m_Pages.TryGetValue(page, out buffer))
			{
				return buffer;
			}
			buffer = new byte[m_PageSize + m_KeySize + 8];
			m_File.Position = (long) page * m_PageSize;
			int read = 0;
			while (read < m_PageSize)
			{
				int count = m_File.Read(buffer, read, m_PageSize - read);
				if (count <= 0)
				{
					throw new EndOfStreamException(m_FileName);
				}
				read += count;
			}
			CachePage(page, buffer);
			return buffer;
		}


		/// <summary>
		/// Marks the page changed; the buffer becomes the cached one, as a buffer held while the
		/// cache was emptied is no longer in it.
		/// </summary>
		void WritePage(int page, byte[] buffer)
		{
			m_Pages[page] = buffer;
			m_ChangedPages.Add(page);
		}


		void CachePage(int page, byte[] buffer)
		{
			if (m_Pages.Count * m_PageSize >= PAGE_CACHE_SIZE)
			{
				WriteChangedPages();
				m_Pages.Clear();
			}
			m_Pages[page] = buffer;
		}


		void WriteChangedPages()
		{
			foreach (int page in m_ChangedPages)
			{
				m_File.Position = (long) page * m_PageSize;
				m_File.Write(m_Pages[page], 0, m_PageSize);
			}
			m_ChangedPages.Clear();
		}


		static int GetInt(byte[] buffer, int offset)
		{
			return BitConverter.ToInt32(buffer, offset);
		}


		static void SetInt(byte[] buffer, int offset, int value)
		{
			Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
		}


		/// <summary>
		/// A part of the key: Size bytes from Offset.
		/// </summary>
		public class CxKeyChunk
		{
			int m_Size;

			int m_Offset;

			public CxKeyChunk(int size, int offset)
			{
				m_Size = size;
				m_Offset = offset;
			}

			public int Size
			{
				get
				{
					return m_Size;
				}
			}

			public int Offset
			{
				get
				{
					return m_Offset;
				}
			}
		}
	}
}
