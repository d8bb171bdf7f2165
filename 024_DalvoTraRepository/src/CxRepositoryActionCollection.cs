using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// Strongly typed collection of instances of the CxRepositoryAction class
	/// </summary>
	public class CxRepositoryActionCollection : CollectionBase
	{
		#region Public Properties
		/// <summary>
		/// The object from the collection with the specified index.
		/// </summary>
		public CxRepositoryAction this[int index]
		{
			get
			{
				return ((CxRepositoryAction)(List[index]));
			}
			set
			{
				List[index] = value;
			}
		}
		
		/// <summary>
		/// The object from the collection with the specified id.
		/// </summary>
		public CxRepositoryAction this[string actionCode]
		{
			get
			{
				// Lookup by code uses the hashtable; an empty code gives null rather than an
				// exception.
				return (CxUtils.NotEmpty(actionCode)) ? (CxRepositoryAction)m_ActionTable[actionCode] : null;
			}
			set
			{
				// The setter fails with an out-of-range error when the code is not in the
				// collection, because IndexOf then returns -1.
				List[IndexOf(actionCode)] = value;
			}
		}
		#endregion
		#region Protected, private and internal methods

		/// <summary>
		/// Adds the action to the hashtable for fast access.
		/// </summary>
		/// <param name="value">The action to be added.</param>
		protected void AddToHashtable(object value)
		{
			// Add the value to the Hashtable
			if ((value != null) && (value is CxRepositoryAction))
			{
				// Codes are keys, so a second action with the same code replaces the first in the
				// table while both stay in the list.
				m_ActionTable[((CxRepositoryAction)value).Code] = value;
			}
		}

		/// <summary>
		/// Removes the action from the hashtable.
		/// </summary>
		/// <param name="value">The action to be removed.</param>
		protected void RemoveFromHashtable(object value)
		{
			// Remove the value from the Hashtable
			if ((value != null) && (value is CxRepositoryAction))
			{
				m_ActionTable.Remove(((CxRepositoryAction)value).Code);
			}
		}

		/// <summary>
		/// An overridden version of OnClearComplete, which automatically clears the Hashtable.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			m_ActionTable.Clear();
		}

		/// <summary>
		/// An overridden version of OnInsertComplete, which adds the object
		/// to the hashtable.
		/// </summary>
		/// <param name="index">The index of the object in the collection.</param>
		/// <param name="value">The object being inserted.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			AddToHashtable(value);
		}

		/// <summary>
		/// An overridden version of OnRemoveComplete, which removes the object
		/// from the hashtable.
		/// </summary>
		/// <param name="index">The index of the object being removed.</param>
		/// <param name="value">The object being removed.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			RemoveFromHashtable(value);
		}

		/// <summary>
		/// An overridden version of OnSetComplete, which removes the old value
		/// from the Hashtable, and then adds the new value.
		/// </summary>
		/// <param name="index">The index of the object being set.</param>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue) 
		{
			base.OnSetComplete(index, oldValue, newValue);
			// When the same instance is set again, the table is left as it is, so its entry is not
			// removed.
			if (oldValue != newValue)
			{
				RemoveFromHashtable(oldValue);
				AddToHashtable(newValue);
			}
		}
		
		/// <summary>
		/// Adds an object to the end of the collection
		/// </summary>
		/// <param name="value">The CxRepositoryAction to be added to the end of the collection.</param>
		/// <returns></returns>
		protected internal int Add(CxRepositoryAction value)
		{
			return List.Add(value);
		}
		
		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <param name="value">The element to insert.</param>
		protected internal void Insert(int index, CxRepositoryAction value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Returns the index in the collection of the specified CxRepositoryAction.
		/// </summary>
		/// <param name="value">CxRepositoryAction to search in the collection.</param>
		/// <returns></returns>
		protected internal int IndexOf(CxRepositoryAction value)
		{
			return List.IndexOf(value);
		}
		/// <summary>
		/// Returns the index in the collection of the specified CxRepositoryAction.
		/// </summary>
		/// <param name="value">CxRepositoryAction to search in the collection.</param>
		/// <returns></returns>
		public int IndexOf(string actionCode)
		{
			if(CxUtils.NotEmpty(actionCode))
			{
				// With duplicate codes, this returns the index of the action added last, not the
				// first.
				CxRepositoryAction action = (CxRepositoryAction)m_ActionTable[actionCode];
                if (action == null)
				{
					return -1;
				}
				else
				{
					return IndexOf(action);
				}
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Determines whether a element is in the collection.
		/// </summary>
		/// <param name="value">CxRepositoryAction to locate in the collection.</param>
		/// <returns></returns>
		public bool Contains(CxRepositoryAction value)
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Determines whether a element is in the collection.
		/// </summary>
		/// <param name="value">CxRepositoryAction to locate in the collection.</param>
		/// <returns></returns>
        public bool Contains(string actionCode)
		{
			return CxUtils.NotEmpty(actionCode) && m_ActionTable.ContainsKey(actionCode);
		}
		
		/// <summary>
		/// Removes a member from the collection.
		/// </summary>
		/// <param name="value">CxRepositoryAction to remove from the collection.</param>
		protected internal void Remove(CxRepositoryAction value)
		{
			if ( Contains(value))
			{
				List.Remove(value);
			}
		} 
		
		/// <summary>
		/// Copy the entire collection, or a range of the collection, to a one-dimensional array.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(CxRepositoryAction[] array, int index)
		{
			List.CopyTo(array, index);
		}
		
		/// <summary>
		/// Clears the collection.
		/// </summary>
		protected internal void Clear()
		{
			while(Count > 0)
			{
				// Clearing relies on each action's Dispose removing it from this collection; if an
				// action did not remove itself, this loop would never end.
				this[0].Dispose();
			}
		}

		/// <summary>
		/// Disposes the collection.
		/// </summary>
		protected internal virtual void Dispose()
		{
			Clear();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// An action from the collection with the specified code.
		/// </summary>
		/// <param name="actionCode"></param>
		/// <returns></returns>
		public CxRepositoryAction Find(string actionCode)
		{
			if(CxUtils.NotEmpty(actionCode))
			{
				return (CxRepositoryAction)m_ActionTable[actionCode];
			}
			return null;
		}
		#endregion
		
		/// <summary>
		/// This table mirrors List and is kept in step by the On...Complete overrides; changing
		/// List in a way that skips them would break lookups by code.
		/// </summary>
		protected Hashtable m_ActionTable = new Hashtable();
		/// <summary>
		/// initializes a new instance of the CxRepositoryActionCollection class
		/// </summary>
		public CxRepositoryActionCollection()
		{
			// empty
		}
	}
}
