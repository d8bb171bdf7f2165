// Stand-in for the Perst object database, in memory.
using System.Collections;

namespace Perst
{
	/// <summary>
	/// Objects found by key, one object a key.
	/// </summary>
	public class Index
	{
		Hashtable m_Map = new Hashtable();

		bool m_Unique;

		internal Index(bool unique)
		{
			m_Unique = unique;
		}

		/// <summary>
		/// The object under the key, or null.
		/// </summary>
		public IPersistent get(object key)
		{
			return (IPersistent) m_Map[key];
		}

		/// <summary>
		/// A unique index keeps an object already under the key and returns false.
		/// </summary>
		public bool put(object key, IPersistent obj)
		{
			if (m_Unique && m_Map.ContainsKey(key))
			{
				return false;
			}
			m_Map[key] = obj;
			return true;
		}

		public IPersistent remove(object key)
		{
			IPersistent result = get(key);
			m_Map.Remove(key);
			return result;
		}
	}
}
