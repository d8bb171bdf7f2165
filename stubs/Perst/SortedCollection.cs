// Stand-in for the Perst object database, in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Perst
{
	/// <summary>
	/// Objects kept in the order of a PersistentComparator; members that compare equal stay in the
	/// order they were added.
	/// </summary>
	public class SortedCollection
	{
		PersistentComparator m_Comparator;

		bool m_Unique;

		List<IPersistent> m_Members = new List<IPersistent>();

		/// <summary>
		/// Members are appended and sorted once, before the next search.
		/// </summary>
		bool m_Sorted = true;

		internal SortedCollection(PersistentComparator comparator, bool unique)
		{
			m_Comparator = comparator;
			m_Unique = unique;
		}

		/// <summary>
		/// A unique collection refuses a member equal to one it holds and returns false.
		/// </summary>
		public bool add(IPersistent obj)
		{
			if (m_Unique)
			{
				int inx = Bound(m => m_Comparator.compareMembers(m, obj), false);
				if (inx < m_Members.Count && m_Comparator.compareMembers(m_Members[inx], obj) == 0)
				{
					return false;
				}
			}
			m_Members.Add(obj);
			m_Sorted = false;
			return true;
		}

		/// <summary>
		/// The members from the first one not before the key from to the last one not after the
		/// key till, in order.
		/// </summary>
		public IPersistent[] get(object from, object till)
		{
			int start = Bound(m => m_Comparator.compareMemberWithKey(m, from), false);
			int end = Bound(m => m_Comparator.compareMemberWithKey(m, till), true);
			return m_Members.GetRange(start, Math.Max(0, end - start)).ToArray();
		}

		/// <summary>
		/// Binary search for the first member that compares above zero (upper) or not below zero.
		/// </summary>
		int Bound(Func<IPersistent, int> compare, bool upper)
		{
			if (!m_Sorted)
			{
				// OrderBy is a stable sort.
				m_Members = m_Members.OrderBy(m => m, Comparer<IPersistent>.Create(m_Comparator.compareMembers)).ToList();
				m_Sorted = true;
			}
			int low = 0;
			int high = m_Members.Count;
			while (low < high)
			{
				int middle = (low + high) / 2;
				int result = compare(m_Members[middle]);
				if (result < 0 || (upper && result == 0))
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
	}
}
