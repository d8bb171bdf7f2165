/*
 * Keeps one class description in memory: the data rows for the class, its properties and its
 * actions, plus its console attributes. GetCachedPropertyDesc and GetCachedActionDesc create
 * per-property and per-action entries on demand. Each looks up its key and, on a miss, stores a
 * new empty entry, so later calls with the same key return that same instance.
 */
using System.Data;
using System.Collections.Specialized;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// Содержит описание класса в оперативной памяти. Хранится в глобальном кеше.
	/// </summary>
	public class CxClassDescCacheItem
	{
        public CxClassDescCacheItem()
		{
		}

		public DataRow ClassRow;
		public DataRow[] PropertyRows;
		public DataRow[] ActionRows;
		public NameValueCollection ConsoleAttrs;
		public NxBoolEx CanBeReferenced;
		protected System.Collections.Hashtable m_PropertyDescCache = new System.Collections.Hashtable();
		protected System.Collections.Hashtable m_ActionDescCache = new System.Collections.Hashtable();
		
		public CxPropertyDescCacheItem GetCachedPropertyDesc(string propName)
		{
			// A missing key gives null from the Hashtable, so the first call for a name creates
			// the entry below. A null name makes the indexer throw.
			CxPropertyDescCacheItem descCache = (CxPropertyDescCacheItem)m_PropertyDescCache[propName];
			if (descCache == null)
			{
				descCache = new CxPropertyDescCacheItem();
				m_PropertyDescCache[propName] = descCache;
			}
			return descCache;
		}

		public CxActionDescCacheItem GetCachedActionDesc(string actionCd)
		{
			// Follows the same get-or-create rule as GetCachedPropertyDesc, keyed by action code.
			CxActionDescCacheItem descCache = (CxActionDescCacheItem)m_ActionDescCache[actionCd];
			if (descCache == null)
			{
				descCache = new CxActionDescCacheItem();
				m_ActionDescCache[actionCd] = descCache;
			}
			return descCache;
		}
	}

	public class CxPropertyDescCacheItem
	{
		public CxLookupLocation[] LookupLocations = null;
		public NameValueCollection ConsoleAttrs = null;
		public CxPropertyDescCacheItem()
		{
		}
	}

	public class CxActionDescCacheItem
	{
		public NameValueCollection ConsoleAttrs = null;
		public NameValueCollection LoadedConsoleAttrs = null;
		public CxActionDescCacheItem()
		{
		}
	}
}
