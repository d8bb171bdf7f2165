// Stand-in for the Perst object database, in memory.
using System;

namespace Perst
{
	/// <summary>
	/// A storage kept in memory: its collections are plain objects, and nothing reaches a file,
	/// which is what opening it on a NullFile with a page pool of 0 asks for.
	/// </summary>
	public class Storage
	{
		IPersistent m_Root;

		internal Storage()
		{
		}

		public void open(IFile file, long pagePoolSize)
		{
		}

		/// <summary>
		/// Setting the root gives a Persistent root this storage.
		/// </summary>
		public IPersistent Root
		{
			get
			{
				return m_Root;
			}
			set
			{
				m_Root = value;
				Persistent persistent = value as Persistent;
				if (persistent != null)
				{
					persistent.m_Storage = this;
				}
			}
		}

		public void close()
		{
			m_Root = null;
		}

		public Link createLink()
		{
			return new Link();
		}

		/// <summary>
		/// The index maps a key to one object; keys are compared by Equals, as strings are.
		/// </summary>
		public Index createIndex(Type keyType, bool unique)
		{
			return new Index(unique);
		}

		public SortedCollection createSortedCollection(PersistentComparator comparator, bool unique)
		{
			return new SortedCollection(comparator, unique);
		}
	}
}
