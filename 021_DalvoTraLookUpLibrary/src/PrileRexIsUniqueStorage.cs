/*
 * In-memory set of values, kept as the keys of a hash table created on the first Add; derived
 * classes can replace Add, Contains, Close and Dispose.
 */
using System;
using System.Collections;

namespace DalvoTra.LookUpLibrary
{
	/// <summary>
	/// Summary description for PrileRexIsUniqueStorage.
	/// </summary>
	public class PrileRexIsUniqueStorage: IDisposable
	{
		Type m_ValueType;

		Hashtable m_Storage;


		public Type ValueType
		{
			get
			{
				return m_ValueType;
			}
		}


		public PrileRexIsUniqueStorage(Type type)
		{
			m_ValueType = type;
		}
 

		public virtual void Add(object val)
		{
			if (m_Storage == null)
			{
				m_Storage = new Hashtable();
			}
			// Hashtable.Add throws on a value already present or on null, so each value can be
			// added only once.
			m_Storage.Add(val, null);
		}


		public virtual bool Contains(object val)
		{
			if (m_Storage == null)
			{
				return false;
			}
			return m_Storage.ContainsKey(val);
		}


		public virtual void Close()
		{
			// Empties the table but keeps it, so later Adds reuse it.
			if (m_Storage != null)
			{
				m_Storage.Clear();
			}
		}


		public virtual void Dispose()
		{
			Close();
		}
	}
}
