/*
 * Manages a repository object's place in its tree: creating children, deciding visibility and
 * activity from the update state, resolving actions up the parent chain, searching references and
 * dependencies across the object graph, and keeping sibling Order values in step with positions in
 * the parent collection. Many protected getters are virtual hooks that return a descriptor value
 * or the caller's current value unchanged, so subclasses can override them. The dependency
 * searches share one Hashtable keyed by object Id, which stops duplicates and reference cycles.
 * SetIndex and DoSortChildren both renumber Order contiguously from 0 after moving items, and the
 * Disable/Enable pairs are nesting counters.
 */
using System;
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public partial class CxRepositoryObject : IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
	{
		public CxRepositoryObject NewChild()
		{
			// ChildClassCd is checked before it is passed to the overload that does the actual
			// creation.
			CheckChildClassCd(); 
			return NewChild(ChildClassCd);
		}
		public CxRepositoryObject AddTempChild()
		{
			CheckChildClassCd(); 
			return AddTempChild(ChildClassCd);
		}

		protected virtual bool GetHasChildren()
		{
			// Once ChildrenLoaded is true only the loaded list counts; before that,
			// HasChildrenToLoad answers without forcing a load.
			return HasLoadedChildren || (!ChildrenLoaded && HasChildrenToLoad);
		}

		protected virtual bool GetHasVisibleChildren()
		{
			// Same rule as GetHasChildren, but counting only children that are visible.
			return HasVisibleLoadedChildren || (!ChildrenLoaded && HasVisibleChildrenToLoad);
		}

		protected virtual bool GetHasLoadedChildren()
		{
			return LoadedObjects.Count > 0;
		}

		protected virtual bool GetHasVisibleLoadedChildren()
		{
			bool res = false;
			// Stops at the first visible loaded child, and returns false for an empty list.
			for (int i = 0; i < LoadedObjects.Count; i++)
				if (((CxRepositoryObject)LoadedObjects[i]).IsVisible)
				{
					res = true;
					break;
				}
			return res;
		}

		protected virtual string GetChildClassCd()
		{
			return m_Desc.ChildClassCd;
		}

		public virtual string FindConsoleAttr(string attrName)
		{
			// A descriptor without an attribute table gives null, the same result as a missing
			// name, so HasConsoleAttr reports false in both cases.
			if (m_Desc.Attr == null)
				return null; 
			return m_Desc.Attr[attrName];
		}
		
		public virtual string GetConsoleAttr(string attrName)
		{
			string res = FindConsoleAttr(attrName);
			// Only null counts as missing; an attribute found with an empty value is returned
			// rather than thrown.
			if (res == null)
				throw new ExRepositoryObjectException(this, "Console attribute \"" + attrName + "\" not found."); 
			return res;
		}

		public virtual bool HasConsoleAttr(string attrName)
		{
			return FindConsoleAttr(attrName) != null;
		}

		public virtual bool HasNonEmptyConsoleAttr(string attrName)
		{
			return CxUtils.NotEmpty(FindConsoleAttr(attrName));
		}

		public virtual string GetUserDefinedDataAttr(string attrName)
		{
			// Reads the UserDefinedData console attribute as semicolon-separated name=value pairs.
			// For "A=1;B=x=y" and attrName "B", the split is at the first '=', so the result is
			// "x=y". Entries with no '=' or a leading '=' are skipped. The name match is a
			// case-sensitive string comparison, the first match wins, and "" rather than null is
			// returned when nothing matches.
			string userDefinedData = FindConsoleAttr("UserDefinedData");
			if (CxUtils.NotEmpty(userDefinedData))
			{
				IList formattedData = CxUtils.DecomposeWithSeparator(userDefinedData, ";");
				if (formattedData != null)
				{
					foreach (string current in formattedData)
					{
						if (CxUtils.NotEmpty(current))
						{
							int delSeparator = current.IndexOf("=");
							if (delSeparator > 0)
							{
								string formattedName = current.Substring(0, delSeparator);
								if (formattedName == attrName)
								{
									string val = current.Substring(delSeparator + 1);
									return val;
								}
							}
							
						}
					}
				}
			}
			return "";
		}

		public CxRepositoryObject GetPrev()
		{
			int index = ParentCollection.IndexOf(this);
			// The first item in the parent collection has no previous sibling and gives null.
			if ((index - 1) >= 0)
				return ParentCollection[index - 1];
			return null;
		}
		public CxRepositoryObject GetNext()
		{
			int index = ParentCollection.IndexOf(this);
			// The last item has no next sibling and gives null.
			if ((index + 1) < ParentCollection.Count)
				return ParentCollection[index + 1];
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return new CxRepositoryObjectEnumerator(this);
		}

		public CxRepositoryObjectEnumerator GetAutoLoadEnumerator()
		{
			// Same enumerator as GetEnumerator, but with AutoLoadObjects switched on.
			CxRepositoryObjectEnumerator res = new CxRepositoryObjectEnumerator(this); 
			res.AutoLoadObjects = true;
			return res; 
		}

		protected virtual char GetImportBehavior()
		{
			return m_Desc.ImportBehavior;
		}

		protected virtual bool GetIsReadOnly()
		{
			return m_IsReadOnly; 
		}

		protected virtual void SetIsReadOnly(bool newValue)
		{
			m_IsReadOnly = newValue; 
		}

		protected virtual bool GetIsHidden()
		{
			return m_IsHidden; 
		}

		protected virtual void SetIsHidden(bool newValue)
		{
			m_IsHidden = newValue; 
		}

		public virtual bool IsLookupObjectFound(CxRepositoryObject obj, CxObjectReferenceProperty prop)
		{
			// The base accepts every candidate; FindLookupListObjects calls this only when
			// IsLookupObjectFoundMethodImplemented returns true, which the base never does.
			return true; 
		}

		protected virtual bool IsLookupObjectFoundMethodImplemented()
		{
			return false; 
		}

		protected internal virtual CxRepositoryObject[] FindLookupListObjects(CxObjectReferenceProperty prop)
		{
			CxRepositoryObject[] res = null;
			// The repository is queried only when the property has at least one lookup location;
			// otherwise res stays null and null is returned.
			if ((prop.LookupLocations != null) && (prop.LookupLocations.Length > 0))
				res = m_Repository.FindLookupListObjects(prop);
			CxRepositoryObject[] result = null;
			// Filtering runs only when a subclass reports that it implements IsLookupObjectFound.
			// Otherwise the repository result is returned as is. A filter that rejects every
			// candidate yields an empty array, not null.
			if ((res != null) && (res.Length > 0) && IsLookupObjectFoundMethodImplemented())
			{
				ArrayList objectList = new ArrayList();
				for (int i = 0; i < res.Length; i++)
				{
					CxRepositoryObject curObj = res[i];
					if (IsLookupObjectFound(curObj, prop))
						objectList.Add(curObj);
				}
				result = CxRepository.ArrayListToArray(objectList);
			}
			else
				result = res;
			return result;
		}

		protected internal virtual void DoAfterLookupListDataTableFilled(CxObjectReferenceProperty prop, DataTable dt)
		{
		}

		protected virtual bool GetIsVisible()
		{
			// Visible means not hidden, not temporary, not disposed and in state NoState, Inserted
			// or Modified, so Created and Deleted objects are never visible here.
			return !IsHidden && !IsTemporary && !m_IsDisposed && ((UpdateState == NxRepositoryObjectUpdateState.NoState) || 
				(UpdateState == NxRepositoryObjectUpdateState.Inserted) || (UpdateState == NxRepositoryObjectUpdateState.Modified)); 
		}

		/// <summary>
		/// Use this method for display in edit mode.
		/// </summary>
		protected virtual bool GetIsVisibleInEditMode()
		{
			// Differs from GetIsVisible only in also admitting objects in the Created state.
			return !IsHidden && !IsTemporary && !m_IsDisposed && ((UpdateState == NxRepositoryObjectUpdateState.NoState) ||
				(UpdateState == NxRepositoryObjectUpdateState.Inserted) || (UpdateState == NxRepositoryObjectUpdateState.Modified)
				|| (UpdateState == NxRepositoryObjectUpdateState.Created)); 
		}

		/// <summary>
		/// The three action hooks return their incoming value unchanged, so a subclass can adjust
		/// the name, description or state for each object.
		/// </summary>
		public virtual string GetActionName(CxRepositoryAction action, string name) 
		{
			return name; 
		}

		public virtual string GetActionDescription(CxRepositoryAction action, string description)
		{
			return description; 
		}

		public virtual bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			return currentState; 
		}

		public IList GetActions()
		{
			CxRepositoryActionCollection actions = Actions; 
			// With no redirected actions, the Actions collection itself is returned. Otherwise a
			// new list is built in the same order, where each redirected entry is replaced by what
			// FindAction resolves, or dropped if that resolves to null.
			if (m_IsContainRedirectedActions)
			{
				ArrayList result = new ArrayList(); 
				foreach (CxRepositoryAction cur in Actions)
				{
					if (cur.IsRedirectedToParent)
					{
						CxRepositoryAction action = FindAction(cur.Code); 
						if (action != null)
							result.Add(action); 
					}
					else
						result.Add(cur); 
				}
				return result; 
			}
			return actions; 
		}

		public CxRepositoryAction FindAction(string actionCd)
		{
			CxRepositoryAction action = null; 
			// Only codes registered in the repository-wide action list are resolved; any other
			// code returns null without searching.
			if (this.Repository.Actions.Contains(actionCd))
			{
				action = Actions.Find(actionCd);
				// An action marked as redirected here is resolved by the parent's FindAction.
				// Without a parent the result is null, and the application fallback is skipped.
				if ((action != null) && action.IsRedirectedToParent)
				{
					if (Parent != null)
						return Parent.FindAction(action.Code);  
					return null;
				}
				// IsValidForChildren on the repository's definition decides whether ancestors and
				// the application may supply the action when this object has none.
				bool valid = this.Repository.Actions[actionCd].IsValidForChildren; 
				CxRepositoryObject curParent = Parent; 
				// Walks upward and stops at the nearest ancestor that defines the code.
				while ((action == null) && valid && (curParent != null))
				{
					action = curParent.Actions.Find(actionCd); 
					curParent = curParent.Parent; 
				}
				if (action == null)
				{
					// The application's actions are the last fallback, used only under the same
					// IsValidForChildren rule.
					if (valid && (Application != null))
						action = Application.FindAction(actionCd); 
				}
			}
			return action;
		}

		public CxRepositoryApplication GetApplication()
		{
			return m_Application; 
		}

		public bool IsInheritedFrom(string ancestorCd)
		{
			return m_Repository.IsInheritedFrom(ClassCd, ancestorCd); 
		}

		protected virtual void SetParent(CxRepositoryObject newParent)
		{
			// Assigning the current parent again is a no-op, with no state change or event.
			if (m_Parent != newParent)
			{
				CxRepositoryObject oldParent = m_Parent; 
				if (AllowParentChange(oldParent, newParent))
				{
					// The check is skipped for a null parent or a parent with an empty
					// ChildClassCd; otherwise this object's class must inherit from the parent's
					// child class.
					if ((newParent != null) && CxUtils.NotEmpty(newParent.ChildClassCd) && (!IsInheritedFrom(newParent.ChildClassCd)))
						throw new ExRepositoryObjectException(this, "Parent cannot be changed, class code of new parent object is incompartible."); 
					if (newParent != null)
					{
						// A sibling name clash under the new parent goes to
						// DoOnDuplicateChildName. The base version throws; an override that
						// returns lets the move continue, and its return value is ignored.
						CxRepositoryObject duplicateObj = FindUsedObjectName(newParent, Name);
						if (duplicateObj != null)
							DoOnDuplicateChildName(newParent, this, duplicateObj, Name); 
					}
					m_Parent = newParent;
					if (m_Parent != null)
					{
						// The new parent's children are loaded before this object is appended to
						// its LoadedObjects. With no parent, the object is added to the
						// application's Objects instead.
						m_Parent.LoadChildren(); 
						m_Parent.LoadedObjects.Add(this); 
					}
					else
						m_Application.Objects.Add(this); 
					// The object is marked Modified before DoOnParentChanged is told the old and
					// new parent.
					SetUpdateState(NxRepositoryObjectUpdateState.Modified); 
					DoOnParentChanged(oldParent, newParent); 
				}
			}
		}
		
		protected virtual bool DoOnDuplicateChildName(CxRepositoryObject parentObj, CxRepositoryObject childObj, CxRepositoryObject duplicateObj, string proposedName)
		{
			throw new ExRepositoryObjectUnNameException(parentObj, childObj, duplicateObj, proposedName); 
		}

		protected internal bool GetPropertyMappedHiddenState(CxAbstractProperty prop, bool currentValue)
		{
			// A map value of true means visible, so the hidden flag is its negation; for example,
			// map["Name"] = false makes Name hidden. A missing map, a missing entry or a non-bool
			// entry keeps currentValue.
			if (m_PropertyVisibilityMap == null)
				return currentValue; 
			object val = m_PropertyVisibilityMap[prop.Name];
			if ((val != null) && (val is bool))
				return !((bool)val); 
			return currentValue; 
		}

		protected internal virtual bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue)
		{
			return currentValue; 
		}

		protected internal virtual bool GetIsPropertyReadOnly(CxAbstractProperty prop, bool currentValue)
		{
			return currentValue; 
		}

		protected virtual IList GetAllProperties()
		{
			// All four property-list getters return the same descriptor list in the base;
			// subclasses override them to narrow it.
			return m_Desc.PropertyInxToName;
		}

		protected virtual IList GetVisibleProperties()
		{
			return m_Desc.PropertyInxToName; 
		}

		protected virtual IList GetEditableProperties()
		{
			return m_Desc.PropertyInxToName; 
		}

		protected virtual IList GetStorableProperties()
		{
			return m_Desc.PropertyInxToName; 
		}

		public string GetViewTitle()
		{
			return ClassCaption; 
		}

		public bool HasReferenceTo(CxRepositoryObject obj)
		{
			// Only object-reference properties are checked, by comparing each one's Value with
			// obj.
			foreach (CxAbstractProperty cur in m_Properties)
			{
				if (cur.IsObjectReference)
					if (cur.Value == obj)
						return true; 
			}
			return false;
		}

		public CxRepositoryObject[] FindReferences()
		{
			// Objects that cannot be referenced get an empty array without any search.
			if (CanBeReferenced)
				return FindAllReferences(); 
			return new CxRepositoryObject[0]; 
		}
		
		public CxRepositoryObject[] FindAllReferences()
		{
			ArrayList locRes = new ArrayList(); 
			ArrayList dbObjects = new ArrayList(); 
			if (IsStorable)
			{
				// Candidate referrer Ids come from the database, but only for storable objects.
				string[] objIds = this.Repository.FindDbReferences(this); 
				if (objIds != null)
					dbObjects.AddRange(objIds); 
			}
			if (m_RefTable != null)
			{
				// Referrers held in memory in m_RefTable are taken directly if active in either
				// mode. Their Ids are removed from the database list so they are not loaded and
				// checked a second time.
				foreach (CxRepositoryObject cur in m_RefTable.Keys)
				{
					dbObjects.Remove(cur.Id); 
					if (cur.IsActive || cur.IsActiveInEditMode)
						locRes.Add(cur); 
				}
			}
			foreach (string objId in dbObjects)
			{
				// Each remaining Id is loaded and kept only if the object is active in either mode
				// and its current properties still point at this object.
				CxRepositoryObject obj = this.Repository.GetObjectById(objId); 
				if (obj != null)
				{
					if (obj.IsActive || obj.IsActiveInEditMode)
					{
						if (obj.HasReferenceTo(this))
							locRes.Add(obj); 
					}
				}
			}
			CxRepositoryObject[] res = new CxRepositoryObject[locRes.Count]; 
			locRes.CopyTo(res); 
			return res; 
		}

		public IList FindReferenceProperties()
		{
			ArrayList res = new ArrayList(); 
			CxRepositoryObject[] references = FindReferences(); 
			foreach (CxRepositoryObject reference in references)
			{
				// Collects, for every referrer, the reference properties that point at this
				// object, in referrer order.
				IList objectProps = reference.GetObjectReferenceProperties(this); 
				foreach (CxObjectReferenceProperty cur in objectProps)
				{
					res.Add(cur); 
				}
			}
			return res; 
		}

		public IList FindExternalLoadedReferences()
		{
			ArrayList locList = new ArrayList();
			// Keeps referrers that are not descendants of this object, then merges each loaded
			// child's result without duplicates. Each child filters against itself, so a referrer
			// elsewhere under this object but outside that child is still collected.
			if (m_RefTable != null)
			{
				foreach (CxRepositoryObject curRef in m_RefTable.Keys)
				{
					if (!curRef.IsChildOf(this))
						locList.Add(curRef);
				}
			}
			foreach (CxRepositoryObject curChild in LoadedObjects)
			{
				IList childRefs = curChild.FindExternalLoadedReferences(); 
				foreach (CxRepositoryObject curChildRef in childRefs)
				{
					if (!locList.Contains(curChildRef))
						locList.Add(curChildRef); 
				}
			}
			return locList; 
		}

		protected IList InternalFindDependsFromList(IList searchedList, bool loadObjects)
		{
			// searchedList marks visited objects. This object is added before references are
			// followed, so a cycle back to it is not entered again.
			searchedList.Add(this); 
			ArrayList childList = new ArrayList(); 
			if (CanReference)
			{
				for (int propInx = 0; propInx < this.PropertyCount; propInx++)
				{
					CxAbstractProperty curProp = GetProperty(propInx); 
					if (curProp is CxObjectReferenceProperty)
					{
						CxRepositoryObject refObj = ((CxObjectReferenceProperty)curProp).Object; 
						if (refObj != null)
						{
							// A referenced object is always listed directly; only objects not yet
							// searched are expanded into their own and their children's
							// dependencies.
							if (childList.IndexOf(refObj) < 0)
								childList.Add(refObj); 
							if (searchedList.IndexOf(refObj) < 0)
							{
								IList objList = refObj.InternalFindDependsFromListForAllChildren(searchedList, loadObjects);
								for (int objInx = 0; objInx < objList.Count; objInx++) 
								{
									if (childList.IndexOf(objList[objInx]) < 0)
										childList.Add(objList[objInx]); 
								}
							}
						}
					}
				}
			}
			return childList; 
		}

		public IList FindDependsFromList()
		{
			ArrayList searchedList = new ArrayList(); 
			// Runs without loading children, so only already-loaded objects are walked.
			IList res = InternalFindDependsFromList(searchedList, false);
			return res; 
		}

		protected IList InternalFindDependsFromListForAllChildren(IList searchedList, bool loadObjects)
		{
			// With loadObjects, all children are loaded before this object and each enumerated
			// child are searched, and the results are merged without duplicates.
			if (loadObjects)
				LoadAllChildren(); 
			IList res = InternalFindDependsFromList(searchedList, loadObjects); 
			foreach (CxRepositoryObject curObj in this)
			{
				IList depObjList = curObj.InternalFindDependsFromList(searchedList, loadObjects); 
				for (int i = 0; i < depObjList.Count; i++)
				{
					if (res.IndexOf(depObjList[i]) < 0)
						res.Add(depObjList[i]); 
				}
			}
			return res; 
		}

		/// <summary>
		/// Depth-first collection of the enumerated children that fit criteria. criteria is invoked
		/// directly here, so it must not be null.
		/// </summary>
		private void InternalInterate(IList objects, bool recursive, bool loadObjects, DxIsFittableObject criteria)
		{
			if (loadObjects)
				LoadAllChildren(); 
			foreach (CxRepositoryObject curObj in this)
			{
				if (criteria(curObj))
					objects.Add(curObj); 
				if (recursive)
					curObj.InternalInterate(objects, recursive, loadObjects, criteria); 
			}
		}

		private void InternalRefTo(IDictionary objects, bool recursive, bool loadObjects, DxIsFittableObject criteria, DxIsFittableObject refToCriteria)
		{
			// Adds each referenced object that passes refToCriteria (a null filter accepts all),
			// keyed by Id. The Contains check stops revisits and cycles. Only the referenced
			// object's children are then scanned, through InternalInterateRefTo, not its own
			// references.
			for (int propInx = 0; propInx < this.PropertyCount; propInx++)
			{
				CxAbstractProperty curProp = GetProperty(propInx); 
				if (curProp is CxObjectReferenceProperty)
				{
					CxRepositoryObject refObj = ((CxObjectReferenceProperty)curProp).Object; 
					if (refObj != null)
					{
						if ((refToCriteria == null) || refToCriteria(refObj))
						{
							if (!objects.Contains(refObj.Id))
							{
								objects.Add(refObj.Id, refObj); 
								refObj.InternalInterateRefTo(objects, recursive, loadObjects, criteria, refToCriteria); 
							}
						}
					}
				}
			}
		}

		private void InternalInterateRefTo(IDictionary objects, bool recursive, bool loadObjects, DxIsFittableObject criteria, DxIsFittableObject refToCriteria)
		{
			if (loadObjects)
				LoadAllChildren(); 
			// A child contributes its references only if it CanReference and passes criteria (null
			// accepts all). With recursive set, descent continues below every child regardless of
			// those tests.
			for (int i = 0; i < LoadedObjects.Count; i++) 
			{
				CxRepositoryObject curObj = (CxRepositoryObject)LoadedObjects[i];
				if (curObj.CanReference)
				{
					if ((criteria == null) || criteria(curObj))
						curObj.InternalRefTo(objects, recursive, loadObjects, criteria, refToCriteria); 
				}
				if (recursive) 
					curObj.InternalInterateRefTo(objects, recursive, loadObjects, criteria, refToCriteria);
			}
		}

		public IList FindDependsFromListForAllChildren(bool loadObjects)
		{
			Hashtable objects = new Hashtable(); 
			// Each criterion takes the previous one as its first argument, and only the final
			// chain's IsFittable is used to filter the referenced objects.
			CxAbstractCriteria crit = new CxCriteriaIsActive(null); 
			crit = new CxCriteriaNotEqualTo(crit, this); 
			DxIsFittableObject refToCriteria = new DxIsFittableObject(crit.IsFittable); 
			// This object's own references come first, then those of its descendants. Both calls
			// fill the same table, so an Id found twice is stored once; Hashtable value order is
			// unspecified.
			InternalRefTo(objects, true, loadObjects, null, refToCriteria); 
			InternalInterateRefTo(objects, true, loadObjects, null, refToCriteria); 
			ArrayList locRes = new ArrayList(objects.Values); 
			return locRes; 
		}

		public IList FindDependsFromListForAllChildren()
		{
			return FindDependsFromListForAllChildren(false); 
		}

		public IList FindDependsFromExternalList(bool loadObjects)
		{
			Hashtable objects = new Hashtable(); 
			CxAbstractCriteria crit = new CxCriteriaIsActive(null); 
			crit = new CxCriteriaNotEqualTo(crit, this); 
			// Compared with FindDependsFromListForAllChildren, the chain also gets
			// IsNotGrandChildOf for this object.
			crit = new CxCriteriaIsNotGrandChildOf(crit, this); 
			DxIsFittableObject refToCriteria = new DxIsFittableObject(crit.IsFittable); 
			InternalRefTo(objects, true, loadObjects, null, refToCriteria); 
			InternalInterateRefTo(objects, true, loadObjects, null, refToCriteria); 
			ArrayList locRes = new ArrayList(objects.Values); 
			return locRes; 
		}

		public IList FindDependsFromExternalList()
		{
			return FindDependsFromExternalList(false);
		}

		public IList FindDependsFromExternalAddedList()
		{
			Hashtable objects = new Hashtable(); 
			CxAbstractCriteria crit = new CxCriteriaIsActive(null); 
			crit = new CxCriteriaUpdateState(crit, NxRepositoryObjectUpdateState.Inserted); 
			crit = new CxCriteriaNotEqualTo(crit, this); 
			crit = new CxCriteriaIsNotGrandChildOf(crit, this); 
			DxIsFittableObject refToCriteria = new DxIsFittableObject(crit.IsFittable); 
			// loadObjects is fixed to false here and in the modified variant, so only children
			// that are already loaded are scanned.
			InternalRefTo(objects, true, false, null, refToCriteria); 
			InternalInterateRefTo(objects, true, false, null, refToCriteria); 
			ArrayList locRes = new ArrayList(objects.Values); 
			return locRes; 
		}

		public IList FindDependsFromExternalModifiedList()
		{
			Hashtable objects = new Hashtable(); 
			CxAbstractCriteria crit = new CxCriteriaIsActive(null); 
			crit = new CxCriteriaModifiedState(crit);
			crit = new CxCriteriaNotEqualTo(crit, this); 
			crit = new CxCriteriaIsNotGrandChildOf(crit, this); 
			DxIsFittableObject refToCriteria = new DxIsFittableObject(crit.IsFittable); 
			InternalRefTo(objects, true, false, null, refToCriteria); 
			InternalInterateRefTo(objects, true, false, null, refToCriteria); 
			ArrayList locRes = new ArrayList(objects.Values); 
			return locRes; 
		}

		public CxRepositoryObject FindFirstParent()
		{
			// Returns this object itself when it has no parent.
			CxRepositoryObject parent = this; 
			while (parent.Parent != null)
				parent = parent.Parent; 
			return parent; 
		}
		
		public bool IsChildOf(CxRepositoryObject parent)
		{
			// The walk starts from Parent, so an object is not a child of itself; any ancestor
			// level matches.
			CxRepositoryObject curParent = Parent; 
			while (curParent != null)
			{
				if (curParent == parent)
					return true; 
				curParent = curParent.Parent; 
			}
			return false; 
		}

		public bool IsChildOf(IEnumerable objList)
		{
			// True if this object is under any listed object; an empty list gives false.
			foreach (CxRepositoryObject cur in objList)
				if (IsChildOf(cur))
					return true; 
			return false; 
		}

		public void DisablePropertiesDataTableEvents()
		{
			// Calls nest: after two Disable calls, two Enable calls are needed before
			// IsPropertiesDataTableEventsDisabled returns false.
			m_PropertiesDataTableEventsDisableCount++; 
		}

		public void EnablePropertiesDataTableEvents()
		{
			m_PropertiesDataTableEventsDisableCount--; 
		}

		public bool IsPropertiesDataTableEventsDisabled()
		{
			return m_PropertiesDataTableEventsDisableCount > 0; 
		}

		public void DisableEvents()
		{
			m_EventsDisableCount++; 
		}

		public void EnableEvents()
		{
			m_EventsDisableCount--; 
		}

		public bool IsEventsDisabled()
		{
			// Temporary objects always report events as disabled, whatever the counter.
			return (m_EventsDisableCount > 0) || IsTemporary; 
		}

		protected virtual bool GetIsStorable()
		{
			// Storing also requires an application, unlike inclusion in a data table.
			return !IsTemporary && !m_IsDisposed && (Application != null); 
		}

		protected virtual bool GetIsIncludedToDataTable()
		{
			return !IsTemporary && !m_IsDisposed; 
		}

		protected internal void SetIsTemporary(bool value)
		{
			m_IsTemporary = value; 
		}

		protected CxRepositoryObject[] GetVisibleObjects()
		{
			// Takes a snapshot array of the visible entries in Objects.
			ArrayList vObjects = new ArrayList(); 
			foreach (CxRepositoryObject curObj in this.Objects)
			{
				if (curObj.IsVisible)
					vObjects.Add(curObj); 
			}
			CxRepositoryObject[] result = new CxRepositoryObject[vObjects.Count]; 
			vObjects.CopyTo(result); 
			return result; 
		}

		protected CxRepositoryObject[] GetActiveObjects()
		{
			ArrayList vObjects = new ArrayList(); 
			foreach (CxRepositoryObject curObj in this.Objects)
			{
				if (curObj.IsActive)
					vObjects.Add(curObj); 
			}
			CxRepositoryObject[] result = new CxRepositoryObject[vObjects.Count]; 
			vObjects.CopyTo(result); 
			return result; 
		}

		protected CxRepositoryObject[] GetActiveInEditModeObjects()
		{
			ArrayList vObjects = new ArrayList(); 
			foreach (CxRepositoryObject curObj in this.Objects)
			{
				if (curObj.IsActive || curObj.IsActiveInEditMode)
					vObjects.Add(curObj); 
			}
			CxRepositoryObject[] result = new CxRepositoryObject[vObjects.Count]; 
			vObjects.CopyTo(result); 
			return result; 
		}

		/// <summary>
		/// When caseInsensitive is set, each key is the name wrapped in CxString. The indexer
		/// assignment means a later object with the same key replaces an earlier one instead of
		/// throwing.
		/// </summary>
		public Hashtable GetActiveObjectsTable(bool caseInsensitive)
		{
			Hashtable result = new Hashtable(); 
			object key; 
			foreach (CxRepositoryObject curObj in this.Objects)
			{
				if (curObj.IsActive)
				{
					if (caseInsensitive)
						key = new CxString(curObj.Name); 
					else
						key = curObj.Name; 
					result[key] = curObj; 
				}
			}
			return result; 
		}

		public Hashtable GetActiveObjectsTable()
		{
			return GetActiveObjectsTable(false); 
		}

		public Hashtable GetActiveObjectsCaseInsensitiveTable()
		{
			return GetActiveObjectsTable(true); 
		}

		protected void RefreshParentChildrenTable(bool isObjectDisposed)
		{
			// Does nothing until the parent has a children table.
			if ((m_Parent != null) && (m_Parent.m_ChildrenTable != null))
				m_Parent.m_ChildrenTable.Refresh(this, isObjectDisposed); 
		}

		protected void RefreshParentChildrenTable()
		{
			RefreshParentChildrenTable(false); 
		}

		public void RefreshChildrenTable()
		{
			if (m_ChildrenTable != null)
				m_ChildrenTable.Refresh(); 
		}

		protected virtual bool GetIsActive()
		{
			// Same test as GetIsVisible without IsHidden, so a hidden object can be active without
			// being visible.
			return !IsTemporary && !m_IsDisposed && ((UpdateState == NxRepositoryObjectUpdateState.NoState) || 
				(UpdateState == NxRepositoryObjectUpdateState.Inserted) || (UpdateState == NxRepositoryObjectUpdateState.Modified)); 
		}

		protected virtual bool GetIsActiveInEditMode()
		{
			return !IsTemporary && !m_IsDisposed && ((UpdateState == NxRepositoryObjectUpdateState.NoState) || 
				(UpdateState == NxRepositoryObjectUpdateState.Inserted) || (UpdateState == NxRepositoryObjectUpdateState.Modified)
				|| (UpdateState == NxRepositoryObjectUpdateState.Created)); 
		}

		public virtual bool GetIsActiveInCurrentMode()
		{
			// The edit-mode rule applies only when the parent's children table exists and is in
			// edit state; root objects and all other cases use IsActive.
			if (Parent != null)
			{
				if (Parent.IsChildrenTableCreated)
				{
					if (Parent.m_ChildrenTable.IsInEditState)
						return IsActiveInEditMode; 
				}
			}
			return IsActive; 
		}

		public bool IsMatch(NxRepositoryObjectFindOptions options) 
		{
			// Flags are combined with OR, so one matching flag is enough: Active|Inactive matches
			// every object, and no flags match none.
			if ((((options & NxRepositoryObjectFindOptions.Active) != 0) && IsActive) ||
				(((options & NxRepositoryObjectFindOptions.Inactive) != 0) && (!IsActive)) ||
				(((options & NxRepositoryObjectFindOptions.Visible) != 0) && IsVisible) ||
				(((options & NxRepositoryObjectFindOptions.Invisible) != 0) && (!IsVisible)))
				return true; 
			return false; 
		}

		public virtual void BeginUpdate()
		{
			// Objects in the Created state skip Edit; Post and Cancel below finish or abandon the
			// update.
			if (UpdateState != NxRepositoryObjectUpdateState.Created)
				Edit(); 
		}

		public virtual void ApplyUpdate()
		{
			Post(); 
		}

		public virtual void CancelUpdate()
		{
			Cancel(); 
		}

		protected bool GetIsModified()
		{
			// Only storable objects with a pending Inserted, Modified or Deleted state count;
			// NoState and Created do not.
			return !IsTemporary && !IsDisposed && IsStorable && 
				((UpdateState == NxRepositoryObjectUpdateState.Inserted) || 
				(UpdateState == NxRepositoryObjectUpdateState.Modified) || 
				(UpdateState == NxRepositoryObjectUpdateState.Deleted)); 
		}

		protected virtual bool GetIsModifiedObjectOrChildren()
		{
			bool result = IsModified; 
			if (!result)
			{
				// Only children reached by this object's enumerator are checked, not deeper
				// descendants.
				foreach (CxRepositoryObject curObj in this)
				{
					if (curObj.IsModified)
					{
						result = true; 
						break; 
					}
				}
			}
			return result; 
		}

		/// <summary>
		/// Arbitrary sets new value of Order. Does not change indexes.
		/// </summary>
		protected virtual void InternalSetOrder(int newOrder)
		{
			// Setting the same value does not mark the object Modified.
			if (m_Order != newOrder)
			{
				m_Order = newOrder;
				SetUpdateState(NxRepositoryObjectUpdateState.Modified); 
			}
		}

		/// <summary>
		/// Sets new value of Order. Changes order indexes.
		/// </summary>
		protected virtual void SetOrder(int newOrder)
		{
			if (ParentCollection == null)
				return; 
			// The target index is the first sibling whose Order is at least newOrder, or the last
			// index if none is. For sibling orders 0,1,2,3 and newOrder 2, the result is index 2.
			int newIndex = ParentCollection.Count - 1;
			for (int curOrderInx = 0; curOrderInx < ParentCollection.Count; curOrderInx++)
			{
				if (ParentCollection[curOrderInx].Order >= newOrder)
				{
					newIndex = curOrderInx;
					break; 
				}				
			}
			InternalSetOrder(newOrder); 
			SetIndex(newIndex); 
		}

		protected int GetIndex()
		{
			if (ParentCollection == null)
				return -1; 
			return ParentCollection.IndexOf(this); 
		}

		protected void SetIndex(int newIndex)
		{
			if (ParentCollection != null)
			{
				bool indexChanged = false; 
				// ChangeIndex is called only for a real move, and that decides whether the
				// order-changed event fires.
				if (newIndex != Index)
				{
					ParentCollection.ChangeIndex(this, newIndex); 		
					indexChanged = true;
				}
				// Renumbers Order contiguously from 0, so orders 0,2,5 become 0,1,2. Each item
				// whose value changes is marked Modified through InternalSetOrder. Renumbering
				// alone does not raise the event.
				int startOrder = -1;
				for (int curOrderInx = 0; curOrderInx < ParentCollection.Count; curOrderInx++)
				{
					if (ParentCollection[curOrderInx].Order != (startOrder + 1))
					{
						ParentCollection[curOrderInx].InternalSetOrder(startOrder + 1);
					}
					startOrder = ParentCollection[curOrderInx].Order;  
				}
				if (indexChanged)
					RaiseChildrenOrderChangedEvent(); 
			}
		}

		protected int GetMaxIndex()
		{
			if (ParentCollection == null)
				return -1; 
			return ParentCollection.Count - 1; 
		}

		protected virtual bool GetIsMatchForMoveIndex(CxRepositoryObject obj, NxMoveObjectOptions options)
		{
			// A candidate neighbour must be visible and, with MoveToNonClosed, not closed.
			if ((obj != null) && obj.IsVisible && ((options & NxMoveObjectOptions.MoveToNonClosed) == 0 || !obj.IsClosed))
				return true;
			return false; 
		}

		protected int GetMovePrevIndex(NxMoveObjectOptions options)
		{
			if (ParentCollection != null)
			{
				int startInx = Index;
				// Skips siblings that are inactive in the current mode or do not match. The result
				// is -1 when none qualify, and MoveUp then does nothing.
				for (int curInx = startInx - 1; curInx >= 0; curInx--)
				{
					if (ParentCollection[curInx].GetIsActiveInCurrentMode() && GetIsMatchForMoveIndex(ParentCollection[curInx], options))
						return curInx;
				}
			}
			return -1; 
		}

		protected int GetMoveNextIndex(NxMoveObjectOptions options)
		{
			if (ParentCollection != null)
			{
				int startInx = Index; 
				// Mirrors GetMovePrevIndex going forward, returning -1 past the last qualifying
				// sibling.
				for (int curInx = startInx + 1; curInx < ParentCollection.Count; curInx++)
				{
					if (ParentCollection[curInx].GetIsActiveInCurrentMode() && GetIsMatchForMoveIndex(ParentCollection[curInx], options))
						return curInx;
				}
			}
			return -1; 
		}
		
		public void MoveUp(NxMoveObjectOptions options)
		{
			int newIndex = GetMovePrevIndex(options); 
			if (newIndex >= 0)
			{
				SetIndex(newIndex); 
				DoOnMoved(); 
			}
		}
		
		public void MoveDown(NxMoveObjectOptions options)
		{
			int newIndex = GetMoveNextIndex(options); 
			if (newIndex >= 0)
			{
				SetIndex(newIndex); 
				DoOnMoved(); 
			}
		}
		
		public void MoveUp()
		{
			MoveUp(NxMoveObjectOptions.None); 
		}
		
		public void MoveDown()
		{
			MoveDown(NxMoveObjectOptions.None); 
		}

		protected internal virtual string GetPropertyDefaultValue(CxAbstractProperty prop, string currentValue)
		{
			return currentValue; 
		}

		protected virtual void UpdateChildrenSortOrderList()
		{
			// Cleared first, so an empty ChildrenSortOrder leaves no sort order. "Name,Order"
			// gives two names, both Ascending.
			m_ChildrenSortPropertyNames = null; 
			m_ChildrenSortPropertyDirections = null; 
			if (CxUtils.NotEmpty(m_Desc.ChildrenSortOrder))
			{
				IList sortList = CxUtils.DecomposeWithSeparator(m_Desc.ChildrenSortOrder, ","); 
				if (sortList.Count > 0) 
				{
					m_ChildrenSortPropertyNames = new String[sortList.Count]; 
					m_ChildrenSortPropertyDirections = new NxSortDirection[sortList.Count]; 
					for (int i = 0; i < sortList.Count; i++)
					{
						m_ChildrenSortPropertyNames[i] = ((string)sortList[i]);
						m_ChildrenSortPropertyDirections[i] = NxSortDirection.Asc; 
					}
				}
			}
		}

		protected bool GetIsChildrenHaveSortOrder()
		{
			// Both arrays must exist and be non-empty for children to count as sortable.
			return (m_ChildrenSortPropertyNames != null) && (m_ChildrenSortPropertyNames.Length > 0) && 
				(m_ChildrenSortPropertyDirections != null) && (m_ChildrenSortPropertyDirections.Length > 0);
		}

		protected internal bool DoSortChildren()
		{
			bool result = false;
			if (LoadedObjects.Count > 0)
			{
				// A copy is sorted with CxChildrenSortComparer.Default, and only the positions
				// that differ are written back; result is true if any changed.
				CxRepositoryObject[] objArray = new CxRepositoryObject[LoadedObjects.Count]; 
				LoadedObjects.CopyTo(objArray, 0);
				Array.Sort(objArray, CxChildrenSortComparer.Default);
				for (int i = 0; i < LoadedObjects.Count; i++)
				{
					if (LoadedObjects[i] != objArray[i])
					{
						LoadedObjects[i] = objArray[i]; 
						result = true; 
					}
				}
				if (result)
				{
					// Orders are renumbered from 0 as in SetIndex, but only when the sort moved
					// something.
					int startOrder = -1;
					for (int curOrderInx = 0; curOrderInx < LoadedObjects.Count; curOrderInx++) 
					{
						if (LoadedObjects[curOrderInx].Order != (startOrder + 1)) 
						{
							LoadedObjects[curOrderInx].InternalSetOrder(startOrder + 1);
						}
						startOrder = LoadedObjects[curOrderInx].Order;  
					}
				}
			}
			return result; 
		}

		protected bool InternalSortChildren()
		{
			bool result = false; 
			if (IsChildrenHaveSortOrder)
				result = DoSortChildren(); 
			return result; 
		}

		protected bool SortChildren()
		{
			// DoOnChildrenOrderChanged fires only when the sort actually changed positions.
			bool raiseEvent = InternalSortChildren(); 
			if (raiseEvent)
				DoOnChildrenOrderChanged(this); 
			return raiseEvent; 
		}

		protected internal virtual object GetPropertyCalculatedValue(CxAbstractProperty prop)
		{
			return null; 
		}

		protected virtual string GetDescription()
		{
			string desc = ""; 
			// A description property, when present, supplies the value with null turned into "".
			// Otherwise the descriptor text is used, and either one passes through
			// ReplaceCaptionParams.
			if (m_DescriptionProperty != null)
				desc = CxUtils.Nvl(m_DescriptionProperty.Value, "") + ""; 
			else
				desc = m_Desc.Description; 
			return ReplaceCaptionParams(desc); 
		}

		protected virtual string GetDisplayName()
		{
			return Name; 
		}

		protected virtual string GetDisplayCaption()
		{
			// With ClassCaption "Table" and DisplayName "Orders", the result is Table "Orders";
			// when the two are equal, only the quoted name is returned.
			if (ClassCaption != DisplayName)
				return ClassCaption + " \"" + DisplayName + "\"";
			return "\"" + DisplayName + "\"";
		}

		public virtual int CompareTo(object value)
		{
			// Compares by Name using string.CompareTo. Null or a non-repository value gives -1, so
			// this object sorts before it.
			if ((value != null) && value is CxRepositoryObject)
			{
				return Name.CompareTo(((CxRepositoryObject)value).Name); 
			}
			return -1; 
		}
	}
}
