using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Data;
using System.Xml;
using DalvoTra.Utils;
using DalvoTra.Data;

namespace DalvoTra.Repository
{
	#region Repository object class

	/// <summary>
	/// Repository object.
	/// </summary>
	public partial class CxRepositoryObject : IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
	{
		/// <summary>
		/// Decrements use count of repository children table and disposes it, when use count reaches 0.
		/// </summary>
		public void DisposeChildrenTable()
		{
			if (m_ChildrenTable != null)
			{
				// The table is shared by reference count, and each user must call this once. It is
				// disposed only when the count reaches exactly 0.
				m_ChildrenTableUseCount --;
				if (m_ChildrenTableUseCount == 0)
				{
					m_ChildrenTable.Dispose();
					m_ChildrenTable = null;
				}
			}
		}

		/// <summary>
		/// Returns value of "IsClosed" property.
		/// </summary>
		/// <returns>
		/// True, if object is closed.
		/// </returns>
		protected virtual bool GetIsClosed()
		{
			return m_IsClosed;
		}

		/// <summary>
		/// Sets value of "IsClosed" property.
		/// </summary>
		/// <param name="value">New value of IsClosed property.</param>
		protected virtual void SetIsClosed(bool value)
		{
			m_IsClosed = value;
		}

		/// <summary>
		/// Returns object display name.
		/// </summary>
		/// <returns>
		/// Object displayed text presentation.
		/// </returns>
		public override string ToString()
		{
			if (CxUtils.NotEmpty(DisplayName)) return DisplayName;
			return base.ToString();
		}

		/// <summary>
		/// Performs actions on change of "IsHidden" property.
		/// </summary>
		/// <param name="prop">Property, "IsHidden" property of which has changed.</param>
		protected internal void DoOnPropertyIsHiddenChanged(CxAbstractProperty prop)
		{
			RefreshPropertiesDataTableRow(prop);
		}

		/// <summary>
		/// Adds repository object, referenced by the current repository object, to referenced repository objects collection.
		/// </summary>
		/// <param name="obj">Repository object, referenced by the current repository object.</param>
		protected internal void AddToRefTable(CxRepositoryObject obj)
		{
			// Disposed objects are never added. The object is used as both key and value, so
			// adding it twice has no effect.
			if (obj != null && !m_IsDisposed && !obj.IsDisposed)
			{
				if (m_RefTable == null)
				{
					m_RefTable = new Hashtable();
				}
				if (!m_RefTable.ContainsKey(obj))
				{
					m_RefTable.Add(obj, obj);
				}
			}
		}

		/// <summary>
		/// Removes repository object from referenced repository objects collection.
		/// </summary>
		/// <param name="obj">Repository object.</param>
		protected internal void RemoveFromRefTable(CxRepositoryObject obj)
		{
			if (obj != null && !m_IsDisposed && m_RefTable != null)
			{
				m_RefTable.Remove(obj);
				// The table is dropped when it becomes empty, so code elsewhere treats a null
				// m_RefTable as meaning no references.
				if (m_RefTable.Count == 0)
				{
					m_RefTable = null;
				}
			}
		}

		/// <summary>
		/// Creates predefined child objects.
		/// </summary>
		/// <remarks>
		/// Is called after object creation and after restoring deleted objects on rollback.
		/// </remarks>
		public virtual void CreatePredefinedChildren()
		{
		}

		/// <summary>
		/// Returns true if current object has active children and all of them are read-only.
		/// </summary>
		/// <returns>
		/// True, if current object has active children and all of them are read-only.
		/// </returns>
		public bool GetIsChildrenReadOnly()
		{
			int n = 0;

			foreach (CxRepositoryObject obj in LoadedObjects)
			{
				if (obj.IsActive)
				{
					n ++;
					if (!obj.IsReadOnly)
					{
						return false;
					}
				}
			}
			// With no active children the result is false, even though nothing is editable.
			return n > 0;
		}

		/// <summary>
		/// Performs external validation and return validation result.
		/// </summary>
		/// <param name="result">List of validation failed records.</param>
		/// <param name="childrenValidated">On exit True, if all children validated.</param>
		/// <returns>
		/// True, if external validation succeeds.
		/// </returns>
		/// <remarks>
		/// External validation must be performed if ATTR_VALIDATOR_ASSEMBLY_NAME, ATTR_VALIDATOR_CLASS_NAME and ATTR_VALIDATOR_METHOD_NAME
		/// attributes are specified for class console attribute and describes validation method.
		/// </remarks>
		protected bool DoExternalValidate(IList result, out bool childrenValidated)
		{
			childrenValidated = false;
			string validatorAssemblyFolder = FindConsoleAttr(ATTR_VALIDATOR_ASSEMBLY_FOLDER);
			string validatorAssemblyName = FindConsoleAttr(ATTR_VALIDATOR_ASSEMBLY_NAME);
			string validatorClassName = FindConsoleAttr(ATTR_VALIDATOR_CLASS_NAME);
			string validatorMethodName = FindConsoleAttr(ATTR_VALIDATOR_METHOD_NAME);

			if (CxUtils.NotEmpty(validatorAssemblyName) && CxUtils.NotEmpty(validatorClassName) && CxUtils.NotEmpty(validatorMethodName))
			{
				// The validator is invoked by reflection. It must have a public method taking
				// (CxRepositoryObject, IList) that returns NxExternalValidateResult, or the cast
				// fails. The assembly folder may be empty, but the other three attributes must all
				// be set.
				object validator = CxUtils.CreateInstance(validatorAssemblyFolder, validatorAssemblyName, validatorClassName);
				Type tValidator = validator.GetType();
				MethodInfo validateMethod = tValidator.GetMethod(validatorMethodName, new Type[]{typeof(CxRepositoryObject), typeof(IList)});

				if (validateMethod == null)
				{
					throw new ExException("Method '" + validatorMethodName + "' not found in class '" + validatorClassName +"'.");
				}

				NxExternalValidateResult extValidateResult = (NxExternalValidateResult)(validateMethod.Invoke(validator, new object[]{this, result}));

				// The result is a flag set: the ChildrenValidated bit and the Invalid bit are
				// tested separately.
				childrenValidated = (extValidateResult & NxExternalValidateResult.ChildrenValidated) != 0;
				return (extValidateResult & NxExternalValidateResult.Invalid) == 0;
			}
			return true;
		}

		/// <summary>
		/// Performs validation before save and returns validation result.
		/// </summary>
		/// <param name="result">List of validation failed records.</param>
		/// <param name="childrenValidated">On exit True, if all children validated.</param>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		protected virtual bool DoValidateBeforeSave(IList result, out bool childrenValidated)
		{
			childrenValidated = false;
			return true;
		}

		/// <summary>
		/// Performs validation and returns validation result.
		/// </summary>
		/// <param name="result">List of validation failed records.</param>
		/// <param name="childrenValidated">On exit True, if all children validated.</param>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		/// <remarks>
		/// <see cref="DoExternalValidate"/> is called at the end.
		/// </remarks>
		protected virtual bool DoValidate(IList result, out bool childrenValidated)
		{
			childrenValidated = false;
			return DoExternalValidate(result, out childrenValidated);
		}

		/// <summary>
		/// Returns True, if validationResult list has warnings for current object or for object, which has current object in its parent chain.
		/// </summary>
		/// <remarks>
		/// Used by <see cref="CxRepositoryObject.InternalValidateBeforeSave"/> and <see cref="CxRepositoryObject.InternalValidate"/>.
		/// </remarks>
		protected bool GetHasWarnings(IList validateResult)
		{
			if (validateResult != null)
			{
				foreach (CxValidationResultRecord rec in validateResult)
				{
					if (rec.Warnings != null && rec.Warnings.Count > 0 && rec.Object != null)
					{
						if (rec.Object == (this) || rec.Object.IsChildOf(this))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Performs recursive validation before save of current object and all its active children. Adds validation failed records to validateResult collection.
		/// </summary>
		/// <param name="validateResult">List of validation failed records.</param>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		protected bool InternalValidateBeforeSave(IList validateResult)
		{
			bool childrenValidated;
			// If the override reports that children are already validated, the recursion into them
			// is skipped. Inactive and closed children are never validated.
			bool valid = DoValidateBeforeSave(validateResult, out childrenValidated);
			
			if (!childrenValidated)
			{
				foreach (CxRepositoryObject obj in LoadedObjects)
				{
					if (obj.IsActive && !obj.IsClosed && !obj.InternalValidateBeforeSave(validateResult))
					{
						valid = false;
					}
				}
			}
			SetIsValid(valid);
			// Warning is set only when the object is valid. It also counts warnings reported for
			// any descendant.
			SetIsWarning(valid && GetHasWarnings(validateResult));

			return valid;
		}

		/// <summary>
		/// Performs validation before save, if validation before save is enabled.
		/// </summary>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		public bool ValidateBeforeSave()
		{
			// When there is no application or validation before save is disabled, the result is
			// true and m_ValidateResult is left unchanged.
			if (Application != null && Application.IsValidateBeforeSaveEnabled) 
			{
				m_ValidateResult.Clear();
				return InternalValidateBeforeSave(m_ValidateResult);
			}
			return true;
		}

		/// <summary>
		/// Performs recursive validation of the current object and saves validation result.
		/// </summary>
		/// <param name="validateResult">List of validation failed records.</param>
		/// <param name="performValidateBeforeSave">If True, performs validation before save.</param>
		/// <param name="performValidate">If True, performs validation.</param>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		protected bool InternalValidate(IList validateResult, bool performValidateBeforeSave, bool performValidate)
		{
			bool validBeforeSave = true;
			bool valid = true;

			bool valid2 = true;

			// Each validation pass reports through its out flag whether it already validated the
			// children. Only the passes that did not are repeated on the children, by passing the
			// negated flags.
			if (performValidateBeforeSave && !DoValidateBeforeSave(validateResult, out validBeforeSave))
			{
				valid2 = false;
			}

			if (performValidate && !DoValidate(validateResult, out valid))
			{
				valid2 = false;
			}

			// Children are visited only when some pass left them unvalidated, and each child
			// repeats only those passes.
			if (!validBeforeSave || !valid)
			{
				foreach (CxRepositoryObject obj in Objects)
				{
					if (obj.IsActive && !obj.IsClosed && !obj.InternalValidate(validateResult, !validBeforeSave, !valid))
					{
						valid2 = false;
					}
				}
			}
			SetIsValid(valid2);
			SetIsWarning(valid2 && GetHasWarnings(validateResult));

			return valid2;
		}

		/// <summary>
		/// Performs validation of the current object.
		/// </summary>
		/// <returns>
		/// True, if validation succeeds.
		/// </returns>
		public bool Validate()
		{
			// Marks the root of the current validation run and is cleared in finally, even when a
			// validator throws.
			m_RootValidatedObject = this;

			try
			{
				m_ValidateResult.Clear();
				return InternalValidate(m_ValidateResult, true, true);
			}
			finally {m_RootValidatedObject = null;}
		}

		/// <summary>
		/// Returns value of "IsValid" property.
		/// </summary>
		/// <returns>
		/// True, if all values, stored in object properties, are valid.
		/// </returns>
		protected virtual bool GetIsValid()
		{
			return m_IsValid;
		}

		/// <summary>
		/// Sets value of "IsValid" property.
		/// </summary>
		/// <param name="value">New value of IsValid property.</param>
		protected virtual void SetIsValid(bool value)
		{
			// State-change events fire only on a real change. A persistent valid state also marks
			// the object Modified.
			if (m_IsValid != value)
			{
				m_IsValid = value;
				DoOnStateChanged(NxRepositoryObjectStateKind.Valid);
				if (IsValidStatePersistent)
				{
					SetUpdateState(NxRepositoryObjectUpdateState.Modified);
				}
			}
		}

		/// <summary>
		/// Returns value of "IsWarning" property.
		/// </summary>
		/// <returns>
		/// True, if all values, stored in object properties, are valid, and validator reported warnings for this object.
		/// </returns>
		protected virtual bool GetIsWarning()
		{
			return m_IsWarning;
		}

		/// <summary>
		/// Sets value of "IsWarning" property.
		/// </summary>
		/// <param name="value">New value of IsWarning property.</param>
		protected virtual void SetIsWarning(bool value)
		{
			if (m_IsWarning != value)
			{
				m_IsWarning = value;
				DoOnStateChanged(NxRepositoryObjectStateKind.Warning);
				if (IsValidStatePersistent)
				{
					SetUpdateState(NxRepositoryObjectUpdateState.Modified);
				}
			}
		}

		/// <summary>
		/// Is called, to find out, whether current object must be included into composed from object names full name (separated by "\")
		/// of this object or only its parent.
		/// </summary>
		/// <returns>
		/// True, if object name must be included into full name path.
		/// </returns>
		protected virtual bool GetIsIncludedIntoDisplayPath()
		{
			return (!m_Desc.IsHiddenInDisplayPath);
		}

		/// <summary>
		/// Returns string of object modified names, separated by "\".
		/// </summary>
		/// <returns>
		/// Portion of display path, corresponded to current object.
		/// </returns>
		public virtual string GetDisplayPath()
		{
			string res = DisplayName;

			for (CxRepositoryObject obj = Parent; obj != null; obj = obj.Parent)
			{
				if (obj.IsIncludedIntoDisplayPath)
				{
					// The separator is added only when both sides are non-empty. For example,
					// "Model" + "Table" gives "Model\Table", while "" + "Table" gives "Table".
					// Ancestors excluded from the path are skipped but the walk continues past
					// them.
					res = obj.DisplayName + (CxUtils.NotEmpty(obj.DisplayName) && CxUtils.NotEmpty(res) ? "\\" : "") + res;
				}
			}
			return res;
		}

		/// <summary>
		/// Returns name presentation of this object in popup menu.
		/// </summary>
		/// <returns>
		/// Returns string of name presentation of this object in popup menu of repository tree and other controls.
		/// </returns>
		public virtual string GetObjectMenuName()
		{
			return ClassCaption;
		}

		/// <summary>
		/// Creates new property caption, based on its' default caption, if neccessary.
		/// </summary>
		/// <param name="prop">Underlying property.</param>
		/// <param name="caption">Default caption.</param>
		/// <returns>
		/// New created caption for property <paramref name="prop"/>.
		/// </returns>
		/// <remarks>
		/// This function must be overriden in derived classes, if property caption must be differ from its' caption in model class.
		/// Default implementation just returns <paramref name="caption"/>.
		/// </remarks>
		protected internal virtual string GetPropertyCaption(CxAbstractProperty prop, string caption)
		{
			return caption;
		}

		/// <summary>
		/// Returns collection of properties, which can be recorded in ini file.
		/// </summary>
		/// <returns>
		/// Collections of properties, which can be recorded in ini file.
		/// </returns>
		/// <remarks>
		/// NameValueCollection.Keys contains property names, NameValueCollection value contains string values, stored in object properties.
		/// </remarks>
		public virtual NameValueCollection GetVisibleStorableProperties()
		{
			NameValueCollection res = new NameValueCollection();
			
			foreach (CxAbstractProperty p in m_Properties)
			{
				if (!p.IsHidden && !p.IsCalculated && p.IsStorable)
				{
					res.Add(p.Name, p.StorableValue);
				}
			}
			return res;
		}

		/// <summary>
		/// Returns collection of properties, which can be recorded in repository database.
		/// </summary>
		/// <returns>
		/// Collections of properties, which can be recorded in repository database.
		/// </returns>
		/// <remarks>
		/// NameValueCollection.Keys contains property names, NameValueCollection value contains string values, stored in object properties.
		/// </remarks>
		public virtual NameValueCollection GetSaveableProperties()
		{
			NameValueCollection res = new NameValueCollection();
			
			foreach (CxAbstractProperty p in m_Properties)
			{
				// "Name" is saved even when it is not storable. Calculated properties are never
				// saved.
				if (p.IsStorable || p.Name == "Name")
				{
					if (!p.IsCalculated)
					{
						res.Add(p.Name, p.StorableValue);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Loads non-calculated properties from collection of strings.
		/// </summary>
		/// <param name="props">Collection of properties.
		/// NameValueCollection.Keys contains property names, NameValueCollection value contains string values to store in object properties.</param>
		public virtual void LoadPropertiesFrom(NameValueCollection props)
		{
			for (int i = 0; i < props.Count; i ++)
			{
				string propName = props.GetKey(i);
				// Unknown property names are ignored, and so are calculated properties.
				object n =  m_Desc.PropertyNameToInx[propName];

				if (n != null)
				{
					CxAbstractProperty prop = m_Properties[(int)n];

					if (!prop.IsCalculated)
					{
						// InternalSetStorableValue sets the value directly, unlike the Value
						// setter used in CopyPropertiesFrom.
						prop.InternalSetStorableValue(props[i]);
					}
				}
			}
			DoAfterLoadProperties();
		}

		/// <summary>
		/// Loads properties of current object from other object, except properties with name, specified in<paramref name="excludedNames"/>.
		/// </summary>
		/// <param name="src">Source repository object.</param>
		/// <param name="excludedNames">Collection of excluded property names. May be null.</param>
		public virtual void LoadPropertiesFrom(CxRepositoryObject src, string[] excludedNames)
		{
			for (int i = 0; i < src.PropertyCount; i ++)
			{
				CxAbstractProperty prop = src.GetProperty(i);
				CxAbstractProperty copyProp = FindProperty(prop.Name);

				// Predefined properties are not copied, except "Name". Calculated properties are
				// skipped.
				if (copyProp != null && !copyProp.IsCalculated && (!copyProp.IsPredefined || copyProp.Name == "Name"))
				{
					if (excludedNames == null || System.Array.IndexOf(excludedNames, copyProp.Name) < 0)
					{
						copyProp.InternalSetValue(prop.Value);
					}
				}
			}
			DoAfterLoadProperties();
		}

		/// <summary>
		/// Loads properties of current object from other object.
		/// </summary>
		/// <param name="src">Source repository object.</param>
		public virtual void LoadPropertiesFrom(CxRepositoryObject src)
		{
			LoadPropertiesFrom(src, null);
		}

		/// <summary>
		/// Copies properties from other object to current object, except properties with name, specified in<paramref name="excludedNames"/>.
		/// </summary>
		/// <param name="src">Source repository object.</param>
		/// <param name="excludedNames">Collection of excluded property names. May be null.</param>
		public void CopyPropertiesFrom(CxRepositoryObject src, string[] excludedNames)
		{
			for (int i = 0; i < src.PropertyCount; i ++)
			{
				CxAbstractProperty prop = src.GetProperty(i);
				CxAbstractProperty copyProp = FindProperty(prop.Name);

				if (copyProp != null && !copyProp.IsCalculated && (!copyProp.IsPredefined || copyProp.Name == "Name"))
				{
					if (excludedNames == null || System.Array.IndexOf(excludedNames, copyProp.Name) < 0)
					{
						// Assigns through the Value setter, unlike
						// LoadPropertiesFrom(CxRepositoryObject), which sets values directly.
						copyProp.Value = prop.Value;
					}
				}
			}
			DoAfterLoadProperties();
		}

		/// <summary>
		/// Copies properties of other object to current object.
		/// </summary>
		/// <param name="src">Source repository object.</param>
		public void CopyPropertiesFrom(CxRepositoryObject src)
		{
			CopyPropertiesFrom(src, null);
		}

		/// <summary>
		/// Refreshes properties of object from repository database. Non-saved changes are lost.
		/// </summary>
		public virtual void RefreshObject()
		{
			CheckObjectBeforeRefresh();
			InternalRefreshObject();
		}

		/// <summary>
		/// Checks that current object and children can be refreshed with <see cref="Refresh"/>.
		/// </summary>
		public void CheckBeforeRefresh()
		{
			CheckObjectBeforeRefresh();
			CheckChildrenBeforeRefresh();
		}

		/// <summary>
		/// Refreshes current object and all its children from repository database. Non-saved changes of object and all its children are lost.
		/// </summary>
		public virtual void Refresh()
		{
			CheckObjectBeforeRefresh();
			// Every check runs before any state changes, so a failed check leaves the object and
			// its children untouched.
			CheckChildrenBeforeRefresh();					// Can raise exception

			InternalRefreshObject();						// Refresh current object

			// Find object reference properties, not-contained in the current object and its' children and unload children

			Hashtable referenceProps = FindExternalReferenceProperties();			
			InternalUnloadChildren();
			ReloadExternalReferenceProperties(referenceProps);
		}

		/// <summary>
		/// Refreshes current object. Checks variables are done outside.
		/// </summary>
		protected virtual void InternalRefreshObject()
		{
			m_Repository.RefreshObject(this);
		}

		/// <summary>
		/// Creates collection of object reference properties of external objects, which reference current object or its children.
		/// </summary>
		/// <returns>Reference properties collection.</returns>
		protected Hashtable FindExternalReferenceProperties()
		{
			Hashtable res = new Hashtable();

			foreach (CxRepositoryObject loadedObj in this)
			{
				if (loadedObj.m_RefTable != null)
				{
					foreach (CxRepositoryObject refObj in loadedObj.m_RefTable.Keys)
					{
						if (!refObj.IsChildOf(this))
						{
							IList rps = refObj.GetObjectReferenceProperties(loadedObj);
							foreach(CxObjectReferenceProperty rp in rps)
							{
								// Keyed by property, so a property referencing several objects in
								// the subtree keeps only the last id written.
								res[rp] = rp.Object.Id;
							}
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Reloads object references from variable after changes, described in property list.
		/// </summary>
		/// <param name="propTable">Property list. Property values must be object Ids.</param>
		protected void ReloadExternalReferenceProperties(Hashtable propTable)
		{
			foreach (CxObjectReferenceProperty prop in propTable.Keys)
			{
				// Setting the storable value from an id resolves it to the reloaded object, not
				// the disposed one.
				prop.InternalSetStorableValue((string)propTable[prop]);
			}
		}

		/// <summary>
		/// Checks that object CAN ne refreshed.
		/// </summary>
		/// <exception cref="ExObjectRefreshException">Is thrown if object can not be refreshed.</exception> 
		protected void CheckObjectBeforeRefresh()
		{
			// Created or Inserted objects have no database row to reload, and Deleted objects must
			// not be refreshed, so both are rejected before anything is changed.
			if (UpdateState == NxRepositoryObjectUpdateState.Created || UpdateState == NxRepositoryObjectUpdateState.Inserted)
			{
				throw new ExObjectRefreshException(this, "Object is not saved to database.\r\nPlease save it before refresh.");
			}

			if (UpdateState == NxRepositoryObjectUpdateState.Deleted)
			{
				throw new ExObjectRefreshException(this, "It was deleted.");
			}

			// Refresh would restore references to objects that are deleted locally but still
			// stored in the database. Only the first such reference is reported.
			ArrayList ar = GetExternalDeletedReferencesStoredInDatabase();

			if (ar.Count > 0)
			{
				CxRepositoryObject extObj = (CxRepositoryObject)ar[0];			
				throw new ExObjectRefreshException(this, 
				"Modified object \"" + DisplayName + "\" has reference to recently deleted object \"" 
				+ extObj.GetDisplayPath() + "\", stored in repository database.\r\nPlease, save object \"" + DisplayName 
				+ "\" before refresh, or refresh referenced object \"" + (extObj.Parent != null ? extObj.Parent.GetDisplayPath() : "") + "\" first.");
			}
		}

		/// <summary>
		/// Checks that current object and all its loaded children CAN ne refreshed.
		/// </summary>
		/// <exception cref="ExObjectRefreshException">Is thrown if object can not be refreshed.</exception> 
		protected void CheckChildrenBeforeRefresh()
		{
			foreach (CxRepositoryObject obj in this)
			{
				// An unsaved child referenced from outside this subtree would leave those outside
				// references dangling after the children are unloaded, so refresh is refused.
				// Unsaved children with no references skip the deleted-reference check through the
				// continue.
				if (obj.UpdateState == NxRepositoryObjectUpdateState.Created || obj.UpdateState == NxRepositoryObjectUpdateState.Inserted)
				{
					if (obj.m_RefTable != null)
					{
						foreach (CxRepositoryObject referencedObject in obj.m_RefTable.Keys)
						{
							if (!referencedObject.IsChildOf(this))
							{
								string objPath = obj.GetDisplayPath();
								string errMsg = "Object \"" + referencedObject.GetDisplayPath() + 
									"\" has reference(s) to recently added object \"" + objPath + 
									"\".\r\nObject \"" + objPath + "\" is not saved to database.\r\nPlease save it before refresh.";
								throw new ExObjectRefreshException(this, errMsg);
							}
						}
						continue;
					}
				}
				ArrayList ar = obj.GetExternalDeletedReferencesStoredInDatabase();

				if (ar.Count > 0)
				{
					CxRepositoryObject extObj = (CxRepositoryObject)ar[0];
					throw new ExObjectRefreshException(this, "Deleted or modified object \"" + obj.GetDisplayPath() + 
						"\" has reference to recently deleted object \"" 
						+ extObj.GetDisplayPath() + "\", stored in repository database.\r\nPlease, save object \"" + DisplayName
						+ "\" before refresh, or refresh referenced object \"" + (extObj.Parent != null ? extObj.Parent.GetDisplayPath() : "") + "\" first.");
				}
			}
		}

		/// <summary>
		/// Returns list of references to this object and its children, deleted in this and stored in repository database child objects.
		/// </summary>
		/// <remarks>
		/// This list is created to restrict refresh and deletion of objects. Objects cannot be deleted or modified if they are referenced
		/// by objects, deleted from repository, as well as objects cannot be refreshed, if their currently unsaved state is based on nonexisting
		/// in repository objects.
		/// </remarks>
		public ArrayList GetExternalDeletedReferencesStoredInDatabaseRecurrent()
		{
			ArrayList res = new ArrayList();
			ArrayList ar = GetExternalDeletedReferencesStoredInDatabase();

			foreach (CxRepositoryObject obj in ar)
			{
				if (res.IndexOf(obj) < 0)
				{
					res.Add(obj);
				}
			}

			foreach (CxRepositoryObject childObj in this)
			{
				ar = childObj.GetExternalDeletedReferencesStoredInDatabase();
				foreach (CxRepositoryObject obj in ar)
				{
					if (res.IndexOf(obj) < 0)
					{
						res.Add(obj);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Returns array of object referenced by this object and its children, deleted in this, and stored in repository database child objects.
		/// </summary>
		/// <remarks>
		/// This list is created to restrict refresh and deletion of objects. Objects cannot be deleted or modified if they are referenced
		/// by objects, deleted from repository, as well as objects cannot be refreshed, if their currently unsaved state is based on nonexisting
		/// in repository objects.
		/// </remarks>
		protected ArrayList GetExternalDeletedReferencesStoredInDatabase()
		{
			ArrayList res = new ArrayList();

			// Only Modified or Deleted objects are checked; Created and Unchanged objects return
			// an empty list. Deleted targets that are disposed, temporary or inside this subtree
			// are ignored.
			if (UpdateState == NxRepositoryObjectUpdateState.Modified || UpdateState == NxRepositoryObjectUpdateState.Deleted)
			{

				foreach (CxAbstractProperty prop in m_Properties)
				{
					if (prop is CxObjectReferenceProperty && prop.DbValue != null && prop.DbValue is CxRepositoryObject)
					{
						CxRepositoryObject refObj = (CxRepositoryObject)prop.DbValue;
					
						if (!refObj.IsDisposed && !refObj.IsTemporary && refObj.UpdateState == NxRepositoryObjectUpdateState.Deleted &&
							!refObj.IsChildOf(this))
						{
							res.Add(refObj);
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Unloads children of current object.
		/// </summary>
		protected void InternalUnloadChildren()
		{
			DisposeChildren();
			SetChildrenLoaded(false);
		}

		/// <summary>
		/// Unloads children of current object and its loaded children.
		/// </summary>
		public void UnloadChildren()
		{
			// The HasChildren flags are refreshed from the stored row before unloading, so the
			// tree still reflects whether children exist.
			DataRow row = m_Repository.ReadObjectRow(this);

			if (row != null)
			{
				SetHasChildrenFlags(row); // update object HasChildren properties
			}
			InternalUnloadChildren();
		}

		/// <summary>
		/// Returns active child object of current object with the specified name.
		/// </summary>
		/// <param name="name">Searched object name.</param>
		/// <returns>
		/// Object with specified name, or null.
		/// </returns>
		protected CxRepositoryObject FindObjectByName(string name)
		{
			foreach (CxRepositoryObject obj in this.Objects)
			{
				if (CxUtils.Equals(obj.Name, name) && obj.IsActive)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns child object with the specified name.
		/// If <paramref name="obj"/> is not null, search in it, else search in root object. 
		/// </summary>
		/// <param name="obj">Object to search. If it is null, serch in root object.</param>
		/// <param name="name">Searched object name</param>
		/// <returns>
		/// Object with specified name, or null.
		/// </returns>
		protected CxRepositoryObject FindObjectByName(CxRepositoryObject obj, string name)
		{
			if (obj != null)
			{
				return obj.FindObjectByName(name);
			}
			else if (Application != null)
			{
				return Application.FindObjectByName(name);
			}
			return null;
		}

		/// <summary>
		/// Returns sibling object with the specified name (object with the specified name which is the child object of parent of current object).
		/// </summary>
		/// <param name="name">Name of searched object.</param>
		/// <returns>
		/// Searched object, or null.
		/// </returns>
		protected CxRepositoryObject FindSiblingByName(string name)
		{
			// Parent must not be null here. The object itself is excluded, and only objects active
			// in the current mode match.
			foreach (CxRepositoryObject obj in Parent.Objects)
			{
				if (obj.Name.Equals(name) && obj != (this) && obj.GetIsActiveInCurrentMode())
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds if the object or one of its parents is predefined by checking if "IsPredefined" property exists and its value is "Y".
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>
		/// True, if object is predefined.
		/// </returns>
		protected bool IsObjectPredefined(CxRepositoryObject obj)
		{
			while (obj != null)
			{
				CxAbstractProperty p = obj.FindProperty("IsPredefined");
				// The check climbs the parent chain, so any predefined ancestor makes the object
				// count as predefined.
				if (p != null && p.StorableValue == "Y")
				{
					return true;
				}
				obj = obj.Parent;
			}

			return false;
		}

		/// <summary>
		/// Performs actions on error while saving object.
		/// </summary>
		/// <param name="e">Exception raised by function CxRepositoryObject.Save.</param>
		/// <returns>
		/// Returns one of the following values:\n
		/// \arg NxErrorState.None - error processing was not performed;\n
		/// \arg NxErrorState.Handled - error was handled, original error exception must be catched further;\n
		/// \arg NxErrorState.Ignored - error was handled, original error exception must not be shown to the user.
		/// </returns>
		protected internal virtual NxErrorState DoOnSaveError(Exception e)
		{
			return NxErrorState.None;
		}

		/// <summary>
		/// Performs actions on notification about external changes in repository objects.
		/// </summary>
		/// <param name="cd">Description of changed object.</param>
		/// <remarks>
		/// Default function implementation performs nothig. It can be overriden in derived classes to control changed data.
		/// </remarks>
		protected internal virtual void DoOnExternalRepositoryChanged(CxChangeDesc cd)
		{
		}
		
		/// <summary>
		/// Adds object specified to imported id to table of resolved ids.
		/// </summary>
		/// <param name="id">Import id.</param>
		/// <param name="obj">Object, imported from element with id = importId attribute.</param>
		private void AddImportIdResolved(string id, CxRepositoryObject obj)
		{
			if (CxUtils.NotEmpty(id) && obj != null)
			{
				if (m_ImportIdsResolved == null)
				{
					m_ImportIdsResolved = new Hashtable();
				}
				m_ImportIdsResolved[id] = obj;
			}
		}

		/// <summary>
		/// Returns object, imported from element with id = <paramref name="id"/> attribute.
		/// </summary>
		/// <param name="id">Import id.</param>
		/// <returns>
		/// Object, imported from element with <paramref name="id"/> attribute.
		/// </returns>
		private CxRepositoryObject GetImportResolvedObjectById(string id)
		{
			if (CxUtils.NotEmpty(id) && m_ImportIdsResolved != null)
			{
				return (CxRepositoryObject)(m_ImportIdsResolved[id]);
			}
			return null;
		}

		/// <summary>
		/// Returns full name of scope class for specified lookup location. If l.ScopeClassCd specified, and
		/// l.ScopePropertyCd not specified, returns l.ScopeClassCd. If l.ScopeClassCd and l.ScopePropertyCd are specified
		/// function finds scope class name, based on ScopePropertyCd.
		/// </summary>
		/// <param name="l">Lookup location.</param>
		/// <returns>
		/// Scope class full name.
		/// </returns>
		protected string GetScopeClassCd(CxLookupLocation l)
		{
			if (l != null && CxUtils.NotEmpty(l.ScopeClassCd))
			{
				// With a scope property, the scope class is the class that property refers to,
				// read from the property description. Without one, the scope class itself is
				// returned.
				if (!CxUtils.IsEmpty(l.ScopePropertyCd))
				{
					return m_Repository.GetPropertyDescField(l.ScopeClassCd, l.ScopePropertyCd, "Ref_Class_Cd");
				}
				else
				{
					return l.ScopeClassCd;
				}
			}
			return "";
		}

		/// <summary>
		/// Returns true, if the specified property can not be imported.
		/// </summary>
		/// <param name="p">Property.</param>
		/// <returns>
		/// True, if the specified property can not be imported.
		/// </returns>
		protected virtual bool GetIsPropertyNotImported(CxAbstractProperty p)
		{
			// The ImportAllProperties option overrides the not-imported mark.
			return p.IsNotImported && (m_ImportOptions & NxImportOptions.ImportAllProperties) == 0;
		}

		/// <summary>
		/// Returns true, if the specified property can not be exported.
		/// </summary>
		/// <param name="p">Property.</param>
		/// <returns>
		/// True, if the specified property can not be exported.
		/// </returns>
		protected virtual bool GetIsPropertyNotExported(CxAbstractProperty p)
		{
			// Uses the same IsNotImported mark as import, so a property is excluded from both
			// directions together unless ExportAllProperties is set.
			return p.IsNotImported && (m_ExportOptions & NxExportOptions.ExportAllProperties) == 0;
		}

		/// <summary>
		/// Fills element with object properties and its' attribute names.
		/// </summary>
		/// <param name="element">Element to export to.</param>
		protected virtual void FillXmlElementWithProperties(XmlElement element)
		{
			// Id and order are written before the properties. A property named like these
			// attributes would overwrite them.
			element.SetAttribute(EXPORT_OBJECT_ID, Id);
			element.SetAttribute(EXPORT_OBJECT_SQK, Order.ToString());

			foreach (CxAbstractProperty prop in m_Properties)
			{
				// && binds tighter than ||, so "Name" is always exported, even if it is
				// calculated, not storable or excluded from export.
				if (!prop.IsCalculated && prop.IsStorable && !(this.GetIsPropertyNotExported(prop)) || prop.Name == "Name")
				{
					if (prop is CxObjectReferenceProperty)
					{
						CxObjectReferenceProperty refProp = (CxObjectReferenceProperty)prop;
						element.SetAttribute(prop.Name, refProp.Object != null ? refProp.Object.Id : "");
						element.SetAttribute(prop.Name + EXPORT_REF_TEXT, refProp.Object != null ? refProp.Object.GetDisplayPath() : "");
						// The path attribute is written empty first, so the attribute is present
						// even when the reference is null.
						element.SetAttribute(prop.Name + EXPORT_REF_PATH, "");
						if (refProp.Object != null)
						{
							string refObjectName = refProp.Object.Name;
							if (refProp.LookupLocations.Length > 0)
							{
								foreach (CxLookupLocation l in refProp.LookupLocations)
								{
									// When several lookup locations fit, the last matching one
									// decides the exported path. Without a match the plain object
									// name is exported.
									if (refProp.Object.IsCorrectLookupLocation(l))
									{
										refObjectName = refProp.Object.GetPath(GetScopeClassCd(l), true, false);
									}
								}
							}
							element.SetAttribute(prop.Name + EXPORT_REF_PATH, refObjectName);
						}
					}
					else
					{
						element.SetAttribute(prop.Name, prop.StorableValue);
					}
				}
			}
		}

		/// <summary>
		/// Loads all storable object properties from xml element attributes.
		/// </summary>
		/// <param name="element">Element to import from.</param>
		/// <remarks> 
		/// Only properties of current class, which must be exported/imported must be specified.
		/// Not exported/imported properties are not specified in description.
		/// Object list dependency must be set in m_Desc.LookupLocations map for each class. If there is no
		/// file for current class name, only object Id is exported/imported.
		/// </remarks>
		protected virtual void LoadPropertiesFrom(XmlElement element)
		{
			LoadPropertiesFrom(element, null, false);
		}

		/// <summary>
		/// Loads storable object properties from xml element attributes, except properties, whose names are specified
		/// in <paramref name="excludedProperties"/>.
		/// </summary>
		/// <param name="element">Element to import from.</param>
		/// <param name="excludedProperties">Array of property names, which attributes must not be imported.
		/// Can be null.</param>
		/// <remarks> 
		/// Only properties of current class, which must be exported/imported must be specified.
		/// Not exported/imported properties are not specified in description.
		/// Object list dependency must be set in m_Desc.LookupLocations map for each class. If there is no
		/// file for current class name, only object Id is exported/imported.
		/// </remarks>
		protected virtual void LoadPropertiesFrom(XmlElement element, string[] excludedProperties)
		{
			LoadPropertiesFrom(element, excludedProperties, false);
		}
		 
		/// <summary>
		/// Loads only object reference properties from xml element attributes.
		/// </summary>
		/// <param name="element">Element to import from.</param>
		/// <remarks> 
		/// Only properties of current class, which must be exported/imported must be specified.
		/// Not exported/imported properties are not specified in description.
		/// Object list dependency must be set in m_Desc.LookupLocations map for each class. If there is no
		/// file for current class name, only object Id is exported/imported.
		/// </remarks>
		protected virtual void LoadRefPropertiesFrom(XmlElement element)
		{
			LoadPropertiesFrom(element, null, true);
		}

		protected void ImportAddObjectToMap(CxObjectReferenceProperty prop, string val, string path, string text, bool isDoubtful)
		{
			if (m_ImportObjectsToMap == null)
			{
				m_ImportObjectsToMap = new ArrayList();
			}
			if (m_ImportObjectsToMapTable == null)
			{
				m_ImportObjectsToMapTable = new Hashtable();
			}
			// At most one map entry is kept per property. Later calls update that entry instead of
			// adding a duplicate, and the list keeps the order of first addition.
			CxImportObjectToMap o = (CxImportObjectToMap)m_ImportObjectsToMapTable[prop];
			if (o == null)
			{
				o = new CxImportObjectToMap(prop, val, path, text, isDoubtful);
				m_ImportObjectsToMap.Add(o);
				m_ImportObjectsToMapTable[prop] = o;
			}
			else
			{
				o.Update(prop, val, path, text, isDoubtful);
			}
		}

		public CxRepositoryObject ImportFindRefPropertyValueByPath(CxObjectReferenceProperty prop, string importId, string path)
		{
			if (CxUtils.NotEmpty(path))
			{
				CxRepositoryObject[] searchObjects = FindLookupListObjects(prop);
				if (searchObjects != null)
				{
					foreach(CxRepositoryObject obj in searchObjects)
					{
						// The first lookup candidate whose path is valid wins.
						if (obj.IsPathValid(path))
						{
							AddImportIdResolved(importId, obj);
							return obj;
						}
					}
				}
			}
			return null;
		}

		public CxRepositoryObject ImportFindRefPropertyValueByName(CxObjectReferenceProperty prop, string name)
		{
			if (CxUtils.NotEmpty(name))
			{
				CxRepositoryObject[] searchObjects = FindLookupListObjects(prop);

				if (searchObjects != null)
				{
					foreach(CxRepositoryObject obj in searchObjects)
					{
						// Exact, case-sensitive name match. The first candidate wins, and the
						// match is not recorded by id.
						if (obj.Name == name)
						{
							return obj;
						}
					}
				}
			}
			return null;
		}

		private string ImportFindRefPropertyChangedName(CxObjectReferenceProperty prop, string val)
		{
			if (m_ImportObjectNamesChanged != null)
			{
				foreach (CxImportObjectNameChanged nameChange in m_ImportObjectNamesChanged)
				{
					foreach (CxLookupLocation l in prop.LookupLocations)
					{
						string scope = l.ScopeClassCd;
						scope += (scope == "" ? "" : "\\") + CxUtils.ComposeWithSeparator(l.Path, @"\");
						// Applies a rename when the change's class path ends with this location's
						// scope and its object path ends with val. The suffix tests use
						// LastIndexOf, so an empty scope or empty val counts as a match. For
						// example, val "A\B" with NewName "C" becomes "A\C". Every matching change
						// applies in turn, so later renames see earlier results.
						if (nameChange.ClassPath.LastIndexOf(scope) == nameChange.ClassPath.Length - scope.Length && nameChange.Path.LastIndexOf(val) == nameChange.Path.Length - val.Length)
						{
							if (val.LastIndexOf("\\") >= 0)
							{
								val = val.Substring(0, val.LastIndexOf("\\") + 1) + nameChange.NewName;
							}
							else
							{
								val = nameChange.NewName;
							}
						}
					}
				}
			}
			return val;
		}

		protected internal CxRepositoryObject ImportFindRefPropertyValue(CxObjectReferenceProperty prop, string importId)
		{
			return GetImportResolvedObjectById(importId);
		}
	



		protected string ExtractRefObjectName(XmlElement element, string propName)
		{
			string path = CxXmlUtils.GetAttr(element, propName + EXPORT_REF_PATH);
			return ExtractObjectName(path);
		}

		protected virtual bool GetIsPropertyAddedToImportMap(CxObjectReferenceProperty p)
		{
			return true;
		}

		protected virtual void DoAfterImportRefPropValueFound(CxObjectReferenceProperty p, ref CxRepositoryObject foundValue)
		{
		}

		#region private

		/// <summary>
		/// Loads all storable object properties and/or object reference properties from xml element attributes,
		/// ignoring not exported/imported properties, except properties, whose names are specified in <paramref name="excludedProperties"/>.
		/// </summary>
		/// <param name="element">Element to import from.</param>
		/// <param name="excludedProperties">Array of property names, which attributes must not be imported.
		/// Can be null.</param>
		/// <param name="onlyProcessReferences">If true, only object reference properties are imported.</param>
		/// <remarks> 
		/// Only properties of current class, which must be exported/imported must be specified.
		/// Not exported/imported properties are not specified in description.
		/// Object list dependency must be set in m_Desc.LookupLocations map for each class. If there is no
		/// file for current class name, only object Id is exported/imported.
		/// </remarks>
		private void LoadPropertiesFrom(XmlElement element, string[] excludedProperties, bool onlyProcessReferences)
		{
			// Loads storable, importable properties plus "Name", which is loaded even when it is
			// not storable or is marked as not imported. A reference is resolved in this order: by
			// import id already resolved, then by path, and on pass 2 only by the last name in the
			// path. A match found by name alone is flagged as doubtful.
			for (int i = 0; i < m_Properties.Length; i ++)
			{	
 				CxAbstractProperty prop = GetProperty(i);

 				// && binds tighter than ||, so "Name" passes even if it is not storable or is
 				// marked not imported.
 				if (prop.IsStorable && !GetIsPropertyNotImported(prop) || prop.Name == "Name")
				{
					if (excludedProperties == null || System.Array.IndexOf(excludedProperties, prop.Name) < 0)
					{
						if (prop is CxObjectReferenceProperty)
						{
							CxObjectReferenceProperty refProp = prop as CxObjectReferenceProperty;

							string val = CxXmlUtils.GetAttr(element, prop.Name);
							string text = CxXmlUtils.GetAttr(element, prop.Name + EXPORT_REF_TEXT);
							string path = CxXmlUtils.GetAttr(element, prop.Name + EXPORT_REF_PATH);

							CxRepositoryObject foundValue = null;
							bool isDoubtful = false;

							if (CxUtils.NotEmpty(val))
							{
								// Only ids already resolved earlier in this import are found here.
								// An id never resolved yet falls through to the path lookup.
								foundValue = ImportFindRefPropertyValue(refProp, val);
							}
							if (foundValue == null && CxUtils.NotEmpty(val) && CxUtils.NotEmpty(path))
							{
								// A path match records val in the resolved-id table, so later
								// references with the same import id are resolved by id without
								// searching again.
								foundValue = ImportFindRefPropertyValueByPath(refProp, val, path);
								// The name fallback runs only on pass 2, after pass 1 has had the
								// chance to resolve every id and path. A name match is less
								// certain, so it is marked doubtful.
								if (foundValue == null && m_Pass == 2)
								{
									foundValue = ImportFindRefPropertyValueByName(refProp, ExtractObjectName(path));
									isDoubtful = foundValue != null;
								}
							}

							// Derived classes may replace or clear the found value before it is
							// assigned. A null result leaves the current property value unchanged.
							DoAfterImportRefPropValueFound(refProp, ref foundValue);
							if (foundValue != null)
							{
								prop.Value = foundValue;
							}

							// On pass 2, entries go to the import map for user mapping: 'M'
							// objects that are not inside the element being imported, unresolved
							// non-empty ids, and doubtful name matches. ImportAddObjectToMap
							// merges repeated calls for the same property into one entry.
							if (m_Pass == 2 && GetIsPropertyAddedToImportMap(refProp))
							{
								if (foundValue != null && foundValue.ImportBehavior == 'M')
								{
									CxImportObjectProcessed op = FindImportObjectProcessed(foundValue);
									if (op == null || !IsChildOfImportingElement(op.Element))
									{
										ImportAddObjectToMap(refProp, val, path, text, isDoubtful);
									}
								}
								if (foundValue == null && CxUtils.NotEmpty(val))
								{
									ImportAddObjectToMap(refProp, val, path, text, isDoubtful);
								}
								if (isDoubtful)
								{
									ImportAddObjectToMap(refProp, val, path, text, isDoubtful);
								}
							}
						}
						else if (element.Attributes[prop.Name] != null && !onlyProcessReferences)
						{
							prop.StorableValue = element.Attributes[prop.Name].Value;
						}
					}
				}
			}
			// Runs once after all properties are set, even when onlyProcessReferences is true.
			DoAfterLoadProperties();
		}

		private CxObjectReferenceProperty GetObjectReferencesProperty(CxRepositoryObject referencedObject)
		{
			foreach (CxAbstractProperty prop in m_Properties)
			{
				if (prop is CxObjectReferenceProperty)
				{
					CxObjectReferenceProperty refProp = (CxObjectReferenceProperty)prop;
				
					if (refProp.Object == referencedObject)
					{
						return refProp;						
					}
				}
			}
			return null;
		}

		protected IList GetObjectReferenceProperties(CxRepositoryObject referencedObject)
		{
			ArrayList al = new ArrayList();

			foreach (CxAbstractProperty prop in m_Properties)
			{
				if (prop is CxObjectReferenceProperty)
				{
					CxObjectReferenceProperty refProp = (CxObjectReferenceProperty)prop;
				
					if (refProp.Object == referencedObject)
					{
						al.Add(refProp);						
					}
				}
			}
			return al;
		}

		private CxRepositoryObject FindImportDependencyLocation(string scopeClassCd, string scopePropertyCd, string path, string classPath)
		{
			// Walks the path one name per level. Where a name is not found and the class at that
			// level has import behavior 'S', it falls back to the single object of that class
			// under the current parent. Zero or several candidates end the search with null.
			IList al = CxUtils.DecomposeWithSeparator(path, @"\");
			IList aClasses = CxUtils.DecomposeWithSeparator(classPath, @"\");
			CxRepositoryObject loc = null;
			
			if (CxUtils.NotEmpty(scopeClassCd))
			{
				// The scope is the nearest ancestor, starting with this object, that inherits from
				// scopeClassCd. A scope property then redirects the search to the object that
				// property references.
				for (CxRepositoryObject obj = this; obj != null; obj = obj.Parent)
				{
					if (obj.IsInheritedFrom(scopeClassCd))
					{
						loc = obj;
						break;
					}
				}
				if (loc != null && CxUtils.NotEmpty(scopePropertyCd))
				{
					CxAbstractProperty p = loc.FindProperty(scopePropertyCd);
					if (p != null && p is CxObjectReferenceProperty)
					{
						loc = ((CxObjectReferenceProperty)p).Object;
					}
					else
					{
						loc = null;
					}
				}
				if (loc == null)
				{
					return null;
				}
			}
			// With no scope class, loc is null, so the first lookup searches the application's
			// root objects.
			CxRepositoryObject parent = loc;
			for (int i = 0; i < al.Count; i ++)
			{
				loc = FindObjectByName(loc, al[i].ToString());
				if (loc == null && i < aClasses.Count)
				{
					string cName = aClasses[i].ToString();
					if (GetImportBehavior(cName) == 'S')
					{
						CxRepositoryObject[] objects = m_Repository.FindObjectsByClass(parent != null ? parent.Objects : this.Application.Objects, cName);
                        // The class fallback needs exactly one candidate. With several it cannot
                        // tell which one is meant, so it returns null.
                        if (objects != null && objects.Length == 1)
						{
							loc = objects[0];
						}
					}
				}
				if (loc == null)
				{
					return null;
				}
				// parent follows loc so the class fallback on the next level searches under the
				// object just found.
				parent = loc;
			}
			return loc;
		}
		#endregion // private
	}
	#endregion // Repository object class
}
