/*
 * Walks repository objects depth-first, each parent before its children. The walk is rooted at
 * every loaded application of a repository in turn, at one application, or at the loaded children
 * of one object. IndexStack holds each ancestor's position in its parent collection: it is pushed
 * when descending and popped when climbing, so the walk resumes at the next sibling. By default
 * only loaded children are visited, and AutoLoadObjects switches to each node's Objects
 * collection. Reset places the walk at the first object and arranges for the first MoveNext to
 * report it without advancing.
 */
using System;
using System.Collections;

namespace DalvoTra.Repository {
	public class CxRepositoryObjectEnumerator : IEnumerator {
		protected CxRepository m_Repository;
		protected CxRepositoryApplication m_Application;
		protected CxRepositoryObject m_Object;
		protected CxRepositoryObject m_Current;
		/// <summary>
		/// Position of m_Current in its ParentCollection, or -1 when there is no current object.
		/// </summary>
		protected int m_CurrentInx = -1;
		private ArrayList m_IndexStack;
		/// <summary>
		/// Set by Reset so that the first MoveNext reports the start object instead of advancing.
		/// </summary>
		protected bool m_ReturnCurrent;
		protected bool m_AutoLoadObjects = false;

		private ArrayList IndexStack {
			get {
				if (m_IndexStack == null) {
					m_IndexStack = new ArrayList();
				}
				return m_IndexStack;
			}
		}

		public CxRepositoryObjectEnumerator(CxRepository rep) {
			m_Repository = rep;
			Reset();
		}

		public CxRepositoryObjectEnumerator(CxRepositoryApplication app) {
			m_Application = app;
			Reset();
		}
		
		public CxRepositoryObjectEnumerator(CxRepositoryObject obj) {
			m_Object = obj;
			Reset();
		}

		protected virtual CxRepositoryObject GetCurrent() {
			return m_Current;
		}
		
		protected virtual CxRepositoryObject GetObject() {
			object cur = (CxRepositoryObject) Current;
			if (cur != null) {
				return (CxRepositoryObject) cur;
			}
			else {
				return null;
			}
		}

		public virtual void Reset() {
			m_Current = null;
			m_ReturnCurrent = true;
			// The stack is cleared only if it already exists, so the lazy getter does not allocate
			// just to clear.
			if (m_IndexStack != null) {
				IndexStack.Clear();
			}
			if (m_Repository != null) {
				// The walk starts at the first loaded application that has objects.
				for (int i = 0; i < m_Repository.Applications.Count; i++) {
					if (m_Repository.Applications[i].IsLoaded &&
						m_Repository.Applications[i].Objects.Count > 0) {
						m_Current = m_Repository.Applications[i].Objects[0];
						break;
					}
				}
			}
			else if (m_Application != null) {
				if (m_Application.IsLoaded && m_Application.Objects.Count > 0) {
					m_Current = m_Application.Objects[0];
				}
			}
			else if (m_Object != null && m_Object.LoadedObjects.Count > 0) {
				m_Current = m_Object.LoadedObjects[0];
			}
			m_CurrentInx = (m_Current == null) ? -1 : 0;
		}

		public virtual bool MoveNext() {
			// An empty root, or a walk that has finished, keeps returning false.
			if (m_Current == null) {
				return false;
			}
			if (m_ReturnCurrent) {
				m_ReturnCurrent = false;
				return true;
			}
			// Descending pushes the current index so the climb can return to the next sibling.
			if (!m_AutoLoadObjects && m_Current.HasLoadedChildren) {
				m_Current = m_Current.LoadedObjects[0];
				IndexStack.Add(m_CurrentInx);
				m_CurrentInx = 0;
			}
			else if (m_AutoLoadObjects && m_Current.HasChildren) { // Автоматом загружаются объекты всех уровней вложенности
																					 // до полного перебора всей иерархии
				m_Current = m_Current.Objects[0];
				IndexStack.Add(m_CurrentInx);
				m_CurrentInx = 0;
			}
			else if (m_Current.ParentCollection.Count > m_CurrentInx + 1) {
				m_CurrentInx++;
				m_Current = m_Current.ParentCollection[m_CurrentInx];
			}
			else {
				CxRepositoryObject invalid_curr = null;
				CxRepositoryObject curr_parent = m_Current.Parent;
				// A top-level object in repository mode continues with the first object of the
				// next loaded, non-empty application.
				if (m_Repository != null && curr_parent == null) {
					for (CxRepositoryApplication app = m_Current.Application.GetNext(); 
						app != null; app = app.GetNext()) {
						if (app.IsLoaded && app.Objects.Count > 0) {
							invalid_curr = app.Objects[0];
							m_CurrentInx = 0;
							break;
						}
					}
				}
				// Climbing pops the parent's index and tries the parent's next sibling, going up
				// until one is found. For example, A with children A1 and A2, then B, gives A, A1,
				// A2, then B.
				while (invalid_curr == null && curr_parent != null) { 
					// Stopping at the object root keeps the walk inside its subtree.
					if (m_Object != null && m_Object == curr_parent) { 
						break; // Do not go up any more 
					} 
					m_CurrentInx = (int) IndexStack[IndexStack.Count-1];
					IndexStack.RemoveAt(IndexStack.Count-1);
					if (curr_parent.ParentCollection.Count > m_CurrentInx+1) {
						m_CurrentInx++;
						invalid_curr = curr_parent.ParentCollection[m_CurrentInx];
					}
					else {
						invalid_curr = null;
						m_CurrentInx = -1;
					}
					curr_parent = curr_parent.Parent;
					// Reaching the top with no sibling left in repository mode moves the walk on
					// to the following applications.
					if (m_Repository != null && curr_parent == null && invalid_curr == null) {
						for (CxRepositoryApplication app = m_Current.Application.GetNext(); 
							app != null; app = app.GetNext()) {
							if (app.IsLoaded && app.Objects.Count > 0) {
								invalid_curr = app.Objects[0];
								m_CurrentInx = 0;
								break;
							}
						}
					}
				}
				m_Current = invalid_curr;
				m_CurrentInx = (invalid_curr == null) ? -1 : m_CurrentInx;
			}
			return (m_Current != null);
		}

		public object Current {
			get {
				return GetCurrent();
			}
		}
		public CxRepositoryObject Object {
			get {
				return GetObject();
			}
		}

		public bool AutoLoadObjects {
			get {
				return m_AutoLoadObjects;
			}
			set {
				m_AutoLoadObjects = value;
			}
		}
	}
}
