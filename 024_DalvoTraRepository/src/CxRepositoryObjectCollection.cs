/*
 * A typed list of CxRepositoryObject that keeps each object's ParentCollection in step with its
 * membership. Adding or inserting first detaches the object from any other collection, and
 * removing clears the link. Objects can be found by position, or by Name without regard to case.
 * Clear disposes the first element over and over until the list is empty, so it relies on each
 * object's Dispose taking it out of this collection.
 */
using System;
using System.Runtime;
using System.Collections;

namespace DalvoTra.Repository
{
	public class CxRepositoryObjectCollection : CollectionBase
	{
		public CxRepositoryObject this[int index]
		{
			get
			{
				return (CxRepositoryObject)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		public CxRepositoryObject this[string name]
		{
			get
			{
				// An unknown name makes IndexOf return -1, and List[-1] then throws
				// ArgumentOutOfRangeException; the setter behaves the same.
				return (CxRepositoryObject)List[IndexOf(name)];
			}
			set
			{
				List[IndexOf(name)] = value;
			}
		}

		protected void SetParentCollection(CxRepositoryObject obj)
		{
			if (obj != null)
			{
				// Detaching from the old collection before linking here keeps an object in at most
				// one collection.
				if ((obj.ParentCollection != null) && (obj.ParentCollection != this))
					obj.ParentCollection.Remove(obj);
				obj.SetParentCollection(this);
			}
		}

		protected internal int Add(CxRepositoryObject value)
		{
			SetParentCollection(value);
			return List.Add(value);
		}
		protected internal void Insert(int index, CxRepositoryObject value)
		{
			SetParentCollection(value);
			List.Insert(index, value);
		}

		public int IndexOf(CxRepositoryObject value)
		{
			return List.IndexOf(value);
		}

		public int IndexOf(string name)
		{
			int Res = -1;
			for(int i = 0; i < Count; i++)
				if (this[i].Name.ToUpper() == name.ToUpper())
				{
					Res = i;
					break;
				}
			return Res;
		}

		public bool Contains(CxRepositoryObject value)
		{
			return List.Contains(value);
		}
		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		protected internal void Remove(CxRepositoryObject value)
		{
			if (Contains(value))
			{
				List.Remove(value);
				value.SetParentCollection(null);
			}
		}

		public void CopyTo(CxRepositoryObject[] array, int index)
		{
			List.CopyTo(array, index);
		}

		protected internal void Clear()
		{
			while(Count > 0)
				this[0].Dispose();
		}

		protected internal virtual void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// A negative index is clamped to 0, and an index past the end appends. Example: moving the
		/// first of three items to 5 removes it, finds 5 not below the remaining count of 2, and
		/// adds it last. An object not in the list is ignored.
		/// </summary>
		protected internal void ChangeIndex(CxRepositoryObject value, int newIndex)
		{
			int CurrentIndex = IndexOf(value);
			if (newIndex < 0)
				newIndex = 0;

			if ((CurrentIndex >= 0) && (CurrentIndex != newIndex))
			{
				List.Remove(value);
				if (newIndex < List.Count)
					List.Insert(newIndex, value);
				else
					List.Add(value);
			}
		}
	}
}
