/*
 * Abstract read access to a set of records: a count, an indexer that returns one record's field
 * values as an object array, enumeration, and a Dispose that calls Close.
 */
using System;
using System.Collections;

namespace DalvoTra.LookUpLibrary
{
	/// <summary>
	/// Summary description for CxAbstractLookUpRecordAccessor.
	/// </summary>
	public abstract class CxAbstractLookUpRecordAccessor: IEnumerable, IDisposable
	{
		public abstract int Length
		{
			get;
		}


		public abstract IEnumerator GetEnumerator();


		public abstract bool IsOpened
		{
			get;
		}

		public abstract object[] this [int inx]
		{
			get;
		}

		public abstract void Close();

		public virtual void Dispose()
		{
			Close();
		}
	}
}
