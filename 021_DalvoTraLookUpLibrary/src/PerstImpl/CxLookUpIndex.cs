/*
 * Orders lookup records in a Perst sorted collection by the string values at a fixed list of field
 * positions, and answers equality filters against that collection. CreateIndex must run before
 * ApplyFilter: it creates the collection with this object as comparator and inserts every record
 * from the source buffer. Records are compared field by field in list order, and the first
 * differing field decides. A key compares only as many fields as it holds, so a filter on a
 * leading part of the field list still matches.
 */
using System;
using System.Collections;
using Perst;

namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <exclude/>
	public class CxLookUpIndex:PersistentComparator
	{
		private SortedCollection m_Index;
		private int[] m_ComparedFieldIndexes;
		private CxLookUpSourceBuffer m_Buffer;
		private CxLookUpIndex()
		{
		}

		public CxLookUpIndex(CxLookUpSourceBuffer buffer,int[] indexes)
		{
			m_Buffer=buffer;
			m_ComparedFieldIndexes=BuildIndexes(indexes);
		}

		public void CreateIndex()
		{
			// The false argument allows several records with equal key values.
			m_Index=m_Buffer.Storage.createSortedCollection(this,false);

			IEnumerator enumerator=m_Buffer.GetEnumerator();
			while(enumerator.MoveNext())
			{
				m_Index.add((CxLookUpRecord)enumerator.Current);
			}
		}

		public override int compareMembers(IPersistent m1, IPersistent m2)
		{
			CxLookUpRecord record1=(CxLookUpRecord)m1;
			CxLookUpRecord record2=(CxLookUpRecord)m2;

			string record1Value;
			string record2Value;
			for(int i=0;i!=m_ComparedFieldIndexes.Length;i++)
			{
				record1Value=record1.StringValues[m_ComparedFieldIndexes[i]];
				record2Value=record2.StringValues[m_ComparedFieldIndexes[i]];

				int result=CompareStringValues(record1Value,record2Value);
				if(result!=0)
				{
					return result;
				}
			}

			return 0;
		}
		public override int compareMemberWithKey(IPersistent m1, Object key)
		{
			CxLookUpRecord record1=(CxLookUpRecord)m1;
			CxLookUpRecordKey recordKey=(CxLookUpRecordKey)key;

			string record1Value;
			string recordKeyValue;
			for(int i=0;i!=recordKey.StringKeyValues.Length;i++)
			{
				record1Value=record1.StringValues[m_ComparedFieldIndexes[i]];
				recordKeyValue=recordKey.StringKeyValues[i];

				int result=CompareStringValues(record1Value,recordKeyValue);
				if(result!=0)
				{
					return result;
				}
			}
			
			return 0;
		}

		public CxAbstractLookUpRecordAccessor ApplyFilter(object[] values)
		{
			

			object[] originalOrderedKeyValues=new object[m_Buffer.Types.Length];
			for(int i=0;i!=values.Length;i++)
			{
				originalOrderedKeyValues[m_ComparedFieldIndexes[i]]=values[i];
			}
			
			CxLookUpRecordKey key=new CxLookUpRecordKey(m_Buffer,values);
			// Using the same key as lower and upper bound returns every record equal to it on the
			// key's fields.
			IList list=m_Index.get(key,key);
			
			CxLookUpRecordAccesorImpl accessor=new CxLookUpRecordAccesorImpl(list);
			return accessor;
		}
		
		private int[] BuildIndexes(int[] indexes)
		{
			int[] resultIndexes=new int[indexes.Length];
			indexes.CopyTo(resultIndexes,0);
			return resultIndexes;
		}

		/// <summary>
		/// Null and empty count as equal and sort before any non-empty string, so "" against "a"
		/// gives -1. All other pairs use string.CompareTo.
		/// </summary>
		private int CompareStringValues(string s1, string s2)
		{
			if(s1==null || s1=="")
			{
				if(s2==null || s2=="")
					return 0;
			}

			if(s1==null||s1=="")
			{
				return -1;
			}
			if(s2==null||s2=="")
			{
				return 1;
			}

			return s1.CompareTo(s2);
		}

	}
}
