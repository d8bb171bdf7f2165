/*
 * A typed list of repository applications built on CollectionBase. Entries are found by position
 * or by application code, and codes are compared without regard to case through ToUpper. Adding,
 * inserting and removing are limited to this assembly and derived classes.
 */
using System;
using System.Collections;

namespace DalvoTra.Repository
{
	public class CxRepositoryApplicationCollection : CollectionBase
	{
		public CxRepositoryApplication this[int index]
		{
			get { return (CxRepositoryApplication) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// An unknown code makes IndexOf return -1, and List[-1] then throws. Find returns null in
		/// that case instead.
		/// </summary>
		public CxRepositoryApplication this[string appCode]
		{
			get
			{
				return (CxRepositoryApplication) List[IndexOf(appCode)];
			}
			set
			{
				List[IndexOf(appCode)] = value;
			}
		}

		protected internal int Add(CxRepositoryApplication value)
		{
			return List.Add(value);
		}

		protected internal void Insert(int index, CxRepositoryApplication value)
		{
			List.Insert(index, value);
		}

		protected internal int IndexOf(CxRepositoryApplication value)
		{
			return List.IndexOf(value);
		}

		public int IndexOf(string appCode)
		{
			int result = -1;
			for (int i = 0; i < Count; i++)
			{
				// A null appCode throws NullReferenceException. When several entries match, the
				// first one found is used.
				if (this[i].Code.ToUpper() == appCode.ToUpper())
				{
					result = i;
					break;
				}
			}
			return result;
		}

		public bool Contains(CxRepositoryApplication value)
		{
			return List.Contains(value);
		}

		public bool Contains(string appCode)
		{
			return IndexOf(appCode) >= 0;
		}

		protected internal void Remove(CxRepositoryApplication value)
		{
			// Removing an application that is not in the list does nothing.
			if (Contains(value))
			{
				List.Remove(value);
			}
		}

		public void CopyTo( CxRepositoryApplication[] array, int index )
		{
			List.CopyTo( array, index );
		}

		public CxRepositoryApplication Find(string appCode)
		{
			int inx = IndexOf(appCode);
			if (inx >= 0 && inx < Count)
				return this[inx];
			else
				return null;
		}
	}
}
