using System;
using System.Data;

namespace DalvoTra.Data {
	/// <summary>
	/// Sorts the rows of a data row collection in place by swapping their values
	/// </summary>
	public class CxQuickSort {
		/// <summary>
		/// Rows are swapped by exchanging their values, because a DataRowCollection cannot reorder
		/// its rows.
		/// </summary>
		private static void Swap(DataRowCollection array, int i, int j) {
			Object[] tmp = array[i].ItemArray;
			array[i].ItemArray = array[j].ItemArray;
			array[j].ItemArray = tmp;
		}

		public static void Sort(DataRowCollection array, int lo, int hi, CxDataRowComparer cmp) {
			
			if(lo < hi) {
				int i = lo;
				int j = hi;
				// The last row in the range is the pivot; on already sorted data this makes the
				// recursion depth linear.
				DataRow piv = array[hi];
				do {
					while(i < j && cmp.Compare(array[i],piv) <=0){
						i++;
					}
					while(j > i && cmp.Compare(array[j],piv) >= 0) {
						j--;
					}
					if(i < j) {
						Swap(array, i, j);
					}
				} while (i < j);
				// The pivot's values are moved into their final slot i; rows before i compare <=
				// pivot and rows after it >= pivot.
				Swap(array, i, hi);
				Sort(array, lo, i-1, cmp);
				Sort(array, i+1, hi, cmp);

			}
		}
		public static void Sort(DataRowCollection array, CxDataRowComparer cmp) {
			// An empty collection gives hi = -1, which the lo < hi check handles.
			Sort(array, 0, array.Count-1, cmp);
		}
	}
	/// <summary>
	/// Compares data rows by the values of the given columns
	/// </summary>
	public class CxDataRowComparer {

		private int[] m_Indexes;
		private int m_IndexesLength;

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="indexes">Indexes of the columns to compare, in order of priority</param>
		public CxDataRowComparer(int[] indexes) {
			m_Indexes = indexes;
			m_IndexesLength = m_Indexes.Length;
		}
		/// <summary>
		/// Compares two rows by the values of the columns
		/// </summary>
		/// <param name="iRow">First row</param>
		/// <param name="jRow">Second row</param>
		/// <returns>The result of the first column comparison that differs from zero</returns>
		public int Compare(DataRow iRow, DataRow jRow) {
			// With no indexes this returns -1, so every pair compares as "less than".
			int res = -1;
			for(int i=0; i != m_IndexesLength; i++) {
				int j = m_Indexes[i];
				// The values must implement IComparable; DBNull compared with a non-null value can
				// throw.
				res = ((IComparable)iRow[j]).CompareTo(jRow[j]);
				if(res != 0)
					break;
			}
			return res;
		}
	}
}
