/*
 * Keeps named counters in one static SortedList shared by every caller in the process. GetNext
 * creates a counter on first use and returns its current value before adding the increment.
 * GetCurrent and Reset need an existing counter and throw otherwise. ClearContext drops counters
 * whose id starts with a prefix, and SaveToStream and LoadFromStream write or replace the whole
 * list through the given IFormatter.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Functions
{
	public class CxSequence
	{
		[Serializable()]
		private class CxSequences
		{
			public SortedList mSeqList;

			public CxSequences()
			{
				mSeqList = new SortedList();
			}
		}
		
		/// <summary>
		/// These are Serializable because instances are stored in the list that SaveToStream hands
		/// to the formatter.
		/// </summary>
		[Serializable()]
		private class CxSeqAttrs
		{
			public long mInitial;
			public long mIncrement;
			public long mCurVal;

			public CxSeqAttrs(long aInitial, long aIncrement, long aCurVal)
			{
				mInitial = aInitial;
				mIncrement = aIncrement;
				mCurVal = aCurVal;
			}
		}

		private static SortedList m_Sequences;

		public static long GetNext(string aSeqId, long aInitial, long aIncrement)
		{
			if (m_Sequences == null) 
			{
				m_Sequences = new SortedList();
			}
			int index = m_Sequences.IndexOfKey(aSeqId);
			CxSeqAttrs curSeq;
			if (index == -1)
			{
				// The initial value and increment are fixed at creation, and later calls with
				// other values reuse the stored ones: GetNext("a", 10, 5) returns 10, then
				// GetNext("a", 0, 1) returns 15.
				curSeq = new CxSeqAttrs(aInitial, aIncrement, aInitial);
				m_Sequences.Add(aSeqId, curSeq);
			}
			else 
			{
				curSeq = (CxSeqAttrs)m_Sequences.GetByIndex(index);
			}
			
			long res = curSeq.mCurVal;
			curSeq.mCurVal += curSeq.mIncrement;
			return res;
		}

		public static long GetCurrent(string aSeqId)
		{
			CxSeqAttrs curSeq = FindSeq(aSeqId);
			// This returns the value the next GetNext will hand out, not the last one handed out;
			// after the two calls above it is 20.
			return curSeq.mCurVal;
		}

		public static void Reset(string aSeqId)
		{
			CxSeqAttrs curSeq = FindSeq(aSeqId);
			curSeq.mCurVal = curSeq.mInitial;
		}

		public static void ClearSequences()
		{
			if (m_Sequences == null) 
			{
				return;
			}
			m_Sequences.Clear();
		}

		public static void ClearContext(string aContext)
		{
			if (m_Sequences == null) 
			{
				return;
			}
			ArrayList removeList = new ArrayList();
			foreach (string key in m_Sequences.Keys)
			{
				// Only ids strictly longer than the prefix match, so an id equal to aContext is
				// kept. Keys are collected first because removing them while enumerating Keys
				// would throw.
				if (key.Length > aContext.Length && key.Substring(0, aContext.Length) == aContext)
				{
					removeList.Add(key);
				}
			}
			foreach (string key in removeList)
			{
				m_Sequences.Remove(key);
			}
		}

		private static CxSeqAttrs FindSeq(string aSeqId)
		{
			if (m_Sequences == null) 
			{
				// The same message covers an empty store and an unknown id.
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_024").Message);
			}
			CxSeqAttrs res;
			int index = m_Sequences.IndexOfKey(aSeqId);
			if (index == -1) 
			{
				throw new Exception(ExResourceMsg.CreateMessage("FUNCTION_024").Message);
			}
			res = (CxSeqAttrs)m_Sequences.GetByIndex(index);
			return res;
		}
	
		public static void SaveToStream(Stream aStream, IFormatter aFormatter)
		{
			if (m_Sequences == null) 
			{
				// An empty list is written so the stream always holds a SortedList for
				// LoadFromStream.
				m_Sequences = new SortedList();
			}
			aFormatter.Serialize(aStream, m_Sequences);
		}

		public static void LoadFromStream(Stream aStream, IFormatter aFormatter)
		{
			// This replaces every counter in memory; a stream holding anything other than a
			// SortedList throws InvalidCastException.
			m_Sequences = (SortedList)aFormatter.Deserialize(aStream);
		}
	}
}
