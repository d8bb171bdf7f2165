/*
 * Represents one object stored in the repository: its class description, its identity and name,
 * its typed properties, its children and its place in a parent, an application or the repository.
 * An object is built through Create or the constructor, registers itself with its owner, and fills
 * its properties from the class description; loading then copies a database row in through
 * SetValue and Loaded. Edits follow Edit, then Post or Cancel: Edit snapshots state and children
 * order, Post raises the add/change/delete notifications, and Cancel restores the snapshot. Names
 * stay unique among siblings through upper-cased used-name tables, and WriteValueToDataRow writes
 * the row that SetObjectValue reads back.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.OracleClient;

using DalvoTra.Utils;
using DalvoTra.Data;

namespace DalvoTra.Repository
{
	// Ca reprezinta generic un obiect care poate fi memorat in repository

	public partial class CxRepositoryObject :
		IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner,
		IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
	{
		/// <summary>
		/// Class description that fixes the property layout, the flags and the
		/// property-name-to-index map used by FindProperty.
		/// </summary>
		protected CxClassDesc m_Desc;

		protected CxRepository m_Repository;

		protected CxRepositoryApplication m_Application;

		protected string m_Id;

		protected string m_Name;

		/// <summary>
		/// Name before the current edit; while the object is Modified, AddUsedObjectNamesToTable
		/// keeps this name reserved as well as the current one.
		/// </summary>
		protected string m_OldName;

		// Proprietatile pot fi complet abstracte si sunt numai reprezentate prin valori stocate in BD.

		protected CxRepositoryObject m_Parent;

		protected DateTime m_CreationDate;

		/// <summary>
		/// Starts at MinValue and is set to the current time by SetUpdateState when the object
		/// turns Modified.
		/// </summary>
		protected DateTime m_ModificationDate = DateTime.MinValue;

		/// <summary>
		/// Date written to the Modification_Date column by WriteValueToDataRow; it is set from
		/// m_ModificationDate on init and on load.
		/// </summary>
		protected DateTime m_SaveDate;

		protected int m_Order;

		// Properties sunt referinte calculate pe baza sir-ului de caractere care defineste proprietatile si 
		// care are acelasi indice ca atribute ce definesc proprietatea in definitia clasei

		protected CxAbstractProperty[] m_Properties;

		/// <summary>
		/// Loaded children, in display order; RestoreChildrenOrder reorders this list in place.
		/// </summary>
		protected CxRepositoryObjectCollection m_Objects = new CxRepositoryObjectCollection();

		protected CxRepositoryObjectCollection m_ParentCollection;

		protected bool m_ChildrenLoaded;

		protected bool m_HasChildrenToLoad = false;

		protected bool m_HasVisibleChildrenToLoad = false;

		/// <summary>
		/// New objects start as Created; Post turns Created into Inserted, and Cancel deletes an
		/// object that is still Created.
		/// </summary>
		protected NxRepositoryObjectUpdateState m_UpdateState = NxRepositoryObjectUpdateState.Created;

		protected NxChildrenLoadLevel m_ChildrenLoadLevel = NxChildrenLoadLevel.NextLevel;

		protected object m_Tag;

		protected bool m_IsReadOnly;

		protected bool m_IsHidden;

		protected bool m_IsTemporary;

		protected bool m_IsClosed;

		protected bool m_CanReference;

		protected bool m_IsLockedByAnotherUser;

		protected bool m_IsExclusivelyLocked;

		private CxRepositoryActionCollection m_Actions;

		/// <summary>
		/// Actions from the class description flagged as valid for children, gathered by
		/// InitActions.
		/// </summary>
		protected ArrayList m_GlobalActions = new ArrayList();

		protected CxRepositoryAction m_DefaultAction;

		protected Hashtable m_ExtendedProperties;

		/// <summary>
		/// Parent id as read from the Parent_Id column on load, kept apart from the live m_Parent
		/// reference.
		/// </summary>
		protected string m_DbParentId;

		/// <summary>
		/// Maps property names to true (visible) or false (hidden); it stays null when the class
		/// sets neither visibility attribute.
		/// </summary>
		private Hashtable m_PropertyVisibilityMap;

		protected DataTable m_PropertiesDataTable;

		protected CxRepositoryObjectsTable m_ChildrenTable;

		protected int m_ChildrenTableUseCount;

		/// <summary>
		/// True when the object is not in edit state; Edit sets it to false, and Post or Cancel set
		/// it back to true.
		/// </summary>
		protected bool m_IsPosted;

		/// <summary>
		/// Position of this object among its parent's children when the parent last called
		/// SaveChildrenOrder; -1 means it was never recorded.
		/// </summary>
		protected int m_SavedIndex = -1;
		/// <summary>
		/// These fields hold the snapshot taken by Edit, which Cancel restores and which Post uses
		/// to detect delete transitions.
		/// </summary>
		protected NxRepositoryObjectUpdateState m_SavedUpdateState;
		protected CxRepositoryObject m_SavedParent;
		protected int m_SavedOrder;
		protected DateTime m_SavedModificationDate;
		protected bool m_SavedIsHidden;

		/// <summary>
		/// Set when the children order changes during an edit; Post then calls
		/// DoOnChildrenOrderChanged and Cancel restores the order.
		/// </summary>
		protected bool m_ChildrenOrderChanged = false;

		protected string[] m_ChildrenSortPropertyNames;

		protected NxSortDirection[] m_ChildrenSortPropertyDirections;

		private int m_EventsDisableCount = 0;

		private int m_PropertiesDataTableEventsDisableCount = 0;

		protected ArrayList m_ValidateResult = new ArrayList();

		protected bool m_IsValid = true;

		protected CxAbstractProperty m_DescriptionProperty = null;

		/// <summary>
		/// Keys are objects whose reference properties may point at this one; ClearReferences uses
		/// them to null those references on dispose.
		/// </summary>
		private Hashtable m_RefTable = null;

		protected bool m_IsWarning;

		protected bool m_IsDisposed = false;

		protected bool m_Deleting;

		protected ArrayList m_ImportedObjects = new ArrayList();

		/// <summary>
		/// Set by InitActions when any action is redirected to the parent, so callers can skip
		/// scanning the list otherwise.
		/// </summary>
		protected bool m_IsContainRedirectedActions = false;

		protected string[] m_ReplacementValues;

		public const bool LOAD_OBJECTS = true;

		public const string EXPORT_DOCUMENT_TYPE = "GS_Repository_Export";
		public const string EXPORT_OBJECT_ID       = "SYS_Object_Id";
		public const string EXPORT_OBJECT_SQK      = "SYS_Sqk";
		public const string EXPORT_DISPLAY_PATH    = "SYS_Display_Path";
		public const string EXPORT_DISPLAY_NAME    = "SYS_Display_Name";
		public const string EXPORT_REF_TEXT        = "SYS_Ref_Text";
		public const string EXPORT_REF_PATH        = "SYS_Ref_Path";
		
		public const string ATTR_HIDDEN_PROPERTIES = "HiddenProperties";
		public const string ATTR_VISIBLE_PROPERTIES = "VisibleProperties";

		public const string ATTR_VALIDATOR_ASSEMBLY_FOLDER = "ValidatorAssemblyFolder";
		public const string ATTR_VALIDATOR_ASSEMBLY_NAME = "ValidatorAssemblyName";
		public const string ATTR_VALIDATOR_CLASS_NAME = "ValidatorClassName";
		public const string ATTR_VALIDATOR_METHOD_NAME = "ValidatorMethodName";

		public const string PARAM_CLASS_CAPTION = "%class_caption%";
		public const string PARAM_CHILD_CLASS_CAPTION = "%child_class_caption%";
		public const string PARAM_APP_NAME = "%app_name%";

		/// <summary>
		/// Picks the concrete class to instantiate and calls its constructor that takes a
		/// CxRepositoryObjectDesc.
		/// </summary>
		protected internal static CxRepositoryObject Create(CxRepositoryObjectDesc objDesc)
		{
			CxRepository rep = objDesc.Application != null ? objDesc.Application.Repository : objDesc.Repository;

			// The application folder is used only when an application exists and neither
			// repository ignore flag is set; otherwise the folder is empty.
			string folder =
				(!rep.IgnoreApplicationAssemblyFolder) && (!rep.IgnoreClassNames) && (objDesc.Application != null) ?
				objDesc.Application.Folder : "";
			// With IgnoreClassNames set, every object is created as the base CxRepositoryObject
			// from its own assembly, whatever the class description names.
			string assemblyName =
				(!rep.IgnoreClassNames) ? objDesc.ClassDesc.AssemblyName : "DalvoTra.Repository.dll";
			string className =
				(!rep.IgnoreClassNames) ? objDesc.ClassDesc.ClassName : "DalvoTra.Repository.CxRepositoryObject";

			return (CxRepositoryObject)CxUtils.CreateInstance(folder, assemblyName, className, new Type[] { typeof(CxRepositoryObjectDesc) }, new object[] { objDesc });
		}

		protected CxRepositoryObject() {}

		/// <summary>
		/// The field order matters: SetId inside Init registers the id in m_Repository.ObjectList,
		/// and GetNewName reads m_Parent's children, so both must be set before Init runs.
		/// </summary>
		public CxRepositoryObject(CxRepositoryObjectDesc objDesc): this()
		{
			m_Application = objDesc.Application;
			m_Repository = (m_Application != null) ? m_Application.Repository : objDesc.Repository;
			m_Parent = objDesc.Parent;

			// Init sets m_Desc, which InitProperties and InitPropertyVisibilityMap both read, so
			// it must come first.
			Init(objDesc);

			InitProperties(objDesc);

			InitPropertyVisibilityMap();

			// The object is registered with exactly one owner: the parent's loaded children if
			// there is a parent, else the application's objects, else the repository's
			// non-application objects.
			if (m_Parent != null) 
			{
				m_Parent.LoadedObjects.Add(this);												// Adaug obiectul in lista de child
				}
			else
				if (m_Application != null)
			{
				m_Application.Objects.Add(this);
				}
			else
				if (m_Repository != null)
			{
				m_Repository.NonApplicationObjects.Add(this);
				}
		}

		/// <summary>
		/// Tears the object down once; repeated calls return at once because of the m_IsDisposed
		/// flag set at the end.
		/// </summary>
		protected internal virtual void Dispose()
		{
			if (m_IsDisposed) return;

			// The lock is released and the parent's children table is refreshed while the object's
			// fields are still intact.
			ReleaseExclusiveLock();

			RefreshParentChildrenTable(true);

			// If another object refers to this one, clear the reference
			ClearReferences();

			// The repository is told about the disposal before the collections, properties and
			// actions are dropped.
			m_Repository.ObjectDisposed(this);
			
			if (m_PropertiesDataTable != null)
			{
				m_PropertiesDataTable.Dispose();
				m_PropertiesDataTable = null;
			}

			DisposeChildrenTable();

			if (LoadedObjects != null) 
			{
				m_Objects.Dispose();
				m_Objects = null;
			}

			if (ParentCollection != null) 
			{
				ParentCollection.Remove(this);
				m_ParentCollection = null;
			}

			if (m_Properties != null) 
			{
				ClearProperties();
				m_Properties = null;
			}

			if(m_Actions != null)
			{
				m_Actions.Dispose();
				m_Actions = null;
			}
			
			if (m_RefTable != null)
			{
				m_RefTable.Clear();
				m_RefTable = null;
			}
			m_IsDisposed = true;
		}

		/// <summary>
		/// Drops the children table and empties the loaded children list; it does not dispose the
		/// children themselves.
		/// </summary>
		protected internal void DisposeChildren()
		{
			DisposeChildrenTable();
			LoadedObjects.Clear();
		}

		/// <summary>
		/// Disposes each property in turn but leaves the array in place; InitProperties and Dispose
		/// replace or null it afterwards.
		/// </summary>
		protected void ClearProperties()
		{
			if (m_Properties != null) 
				for (int i = 0; i < PropertyCount; i++)
					GetProperty(i).Dispose();
		}

// Special clear function to be called by Dispose.

		protected void ClearReferences()
		{
			// For every object that may refer here and is not yet disposed, each reference
			// property whose target is this object is set to null through InternalSetValue.
			if (m_RefTable == null) return;

			ICollection refs = m_RefTable.Keys;
			// Copy keys to a new array to avoid enumerator bug if ref changes
			CxRepositoryObject[] refArray =
				new CxRepositoryObject[refs.Count];
			refs.CopyTo(refArray, 0);
			foreach (CxRepositoryObject obj in refArray)
			{
				if (obj.IsDisposed)
					continue;
				// Modify setobject to avoid dealing with state and
				// to avoid clearing refs in disposed objects
				for (int i = 0; i < obj.PropertyCount; i++)
				{
					CxAbstractProperty prop = obj.GetProperty(i);
					if (prop is CxObjectReferenceProperty)
					{
						CxObjectReferenceProperty refProp = (CxObjectReferenceProperty)prop;
						if (refProp.Object == this)
							refProp.InternalSetValue(null);
					}
				}
			}
		}

		/// <summary>
		/// Sets the creation date to now and copies the read-only, hidden and closed flags from the
		/// class description.
		/// </summary>
		protected void Init(CxRepositoryObjectDesc objDesc)
		{
			m_Desc = objDesc.ClassDesc;

			m_CreationDate = DateTime.Now;
			m_ModificationDate = DateTime.MinValue;
			m_SaveDate = m_ModificationDate;

			m_IsReadOnly = m_Desc.IsReadOnly;
			m_IsHidden = m_Desc.IsHidden;
			m_IsClosed = m_Desc.IsClosed;

			// When loading, the id and name come later from the database row through
			// SetObjectValue, so no new ones are generated here.
			if ((objDesc.Options & NxRepositoryObjectDescOptions.Loading) == 0)	// ID si numele sunt calculate automat
				// numai dupa un create nou
			{
				SetId(GetNewId());
				m_Name    = GetNewName();
				m_OldName = m_Name;
			}
		}

		/// <summary>
		/// Each new object gets a fresh GUID string as its id; subclasses may override this.
		/// </summary>
		protected virtual string GetNewId()
		{
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Keeps the repository's id map in step: an empty id throws, and an earlier id is removed
		/// before the new one is added.
		/// </summary>
		protected void SetId(string id)
		{
			if (CxUtils.IsEmpty(id))
				throw new ExRepositoryObjectException(this, "Object ID cannot be empty");
			if (CxUtils.NotEmpty(m_Id))
			{
				m_Repository.ObjectList.Remove(m_Id);
			}

			m_Id = id;
			m_Repository.ObjectList.Add(m_Id, this);
		}

		/// <summary>
		/// Prefix for generated names, such as "Table " for a class captioned "Table", or "Object "
		/// when the class has no caption.
		/// </summary>
		protected virtual string GetNewNamePart()
		{
			return (CxUtils.IsEmpty( ClassCaption) ? "Object" : ClassCaption) + GetNameSequenceSeparator();
		}

		protected virtual string GetNameSequenceSeparator()
		{
			return " ";
		}

		protected string GetNewName()
		{
			return GetNewName(m_Parent);
		}
		
		/// <summary>
		/// Used names come from the parent's loaded children, excluding this object; with no parent
		/// the name is built with no used names.
		/// </summary>
		protected string GetNewName(CxRepositoryObject parent)
		{
			IEnumerable usedNames = 
				(parent != null) ? GetUsedObjectNames(parent.LoadedObjects, this).Keys : null;

			return GetNewName(usedNames);
		}

		/// <summary>
		/// Returns the prefix followed by one more than the highest number already used after it.
		/// Example: prefix "Table ", used keys "TABLE 2", "TABLE 7" and "TABLES" give 7 as the
		/// maximum and the result "Table 8".
		/// </summary>
		protected virtual string GetNewName(IEnumerable usedNames)
		{
			string name = GetNewNamePart();
			string nameUpper = CxUtils.ToUpper(name);

			int maxNo = 0;

			if (usedNames != null) 
			{			
				foreach(string n in usedNames)
				{				
					// Used names are upper-cased keys, so they are compared against the
					// upper-cased prefix.
					if (CxUtils.Nvl(n).StartsWith(nameUpper))
					{
						int nr = CxUtils.ParseInt(n.Substring(nameUpper.Length).Trim(), 0);
						if (nr > maxNo)
							maxNo = nr;
					}
				}	
			}

			return name + (maxNo + 1);
		}

		/// <summary>
		/// Tests whether the name matches a numbered pattern: space plus digits, underscore plus
		/// digits, digits in parentheses after a space, or the sequence separator plus digits.
		/// </summary>
		protected bool GetIsSequenceTemplate( string s)
		{
			return CxUtils.RegexValidate( s, @".* \d+") ||
				CxUtils.RegexValidate( s, @".*_\d+") ||
				CxUtils.RegexValidate( s, @".* \(\d+\)") ||
				CxUtils.RegexValidate( s, @".*" + System.Text.RegularExpressions.Regex.Escape( GetNameSequenceSeparator()) + @"\d+");
		}

		/// <summary>
		/// Returns the proposed name unchanged when it is not among the upper-cased used names;
		/// otherwise it appends a numeric suffix and keeps incrementing it until the name is free.
		/// </summary>
		public string GetUniqueName(string proposedName, string sequenceTemplate, Hashtable usedNames)
		{
			if (CxUtils.NotEmpty(proposedName))
			{
				string name = proposedName;
				if (usedNames != null && usedNames.ContainsKey(name.ToUpper()))
				{
					// A name with no numeric pattern first gets a suffix: the template if it holds
					// digits, otherwise the separator and "0", which is then incremented once.
					if (!GetIsSequenceTemplate( name))
					{
						bool hasDigitsAtBeg = CxUtils.GetHasDigits(sequenceTemplate);
						if (hasDigitsAtBeg)
							name = CxUtils.IncrementStringSequence(name + sequenceTemplate, 1, 100);
						else
							name = CxUtils.IncrementStringSequence(name + GetNameSequenceSeparator() + "0", 1, 100);
					}

					// Each step increments the sequence in the name and checks the upper-cased
					// result against the used names again.
					while(usedNames.ContainsKey(name.ToUpper()))
						name = CxUtils.IncrementStringSequence(name, 1, 100);
				}
				return name;
			}
			else
				return GetNewName();
		}

		public string GetUniqueName(string proposedName, Hashtable usedNames)
		{
			return GetUniqueName( proposedName, null, usedNames);
		}

		/// <summary>
		/// Checks the proposed name against this object's siblings, excluding the object itself.
		/// </summary>
		public string GetUniqueName(string proposedName, string sequenceTemplate)
		{
			if (CxUtils.NotEmpty(proposedName))
			{
				// Siblings are the parent's loaded children, or the application's objects when
				// there is no parent and the application is loaded; with neither, the proposal is
				// returned as is.
				IEnumerable parentLOList = 
					(Parent != null) ? Parent.LoadedObjects :
					(Application != null) && Application.IsLoaded ? Application.Objects :
					null;		
				
				if (parentLOList != null)
				{
					Hashtable usedNames = GetUsedObjectNames(parentLOList, this);
					return GetUniqueName( proposedName, sequenceTemplate, usedNames);
				}
				else
					return proposedName;
			}
			else
				return GetNewName();
		}

		public string GetUniqueName(string proposedName)
		{
			return GetUniqueName( proposedName, (string)null);
		}

		public string GetUniqueChildName( string proposedName, string sequenceTemplate)
		{
			return GetUniqueChildName( proposedName, sequenceTemplate, (CxRepositoryObject)null);
		}

		public string GetUniqueChildName(string proposedName, CxRepositoryObject excludedObject)
		{
			return GetUniqueChildName( proposedName, null, excludedObject);
		}

		/// <summary>
		/// Same as GetUniqueName, but checked against this object's own loaded children, with one
		/// child that can be left out of the comparison.
		/// </summary>
		public string GetUniqueChildName(string proposedName, string sequenceTemplate, CxRepositoryObject excludedObject)
		{
			if (CxUtils.NotEmpty(proposedName))
			{
				if (this.LoadedObjects != null)
				{
					Hashtable usedNames = GetUsedObjectNames(LoadedObjects, excludedObject);
					return GetUniqueName( proposedName, sequenceTemplate, usedNames);
				}
				else
					return proposedName;
			}
			else
				return GetNewName();
		}

		public string GetUniqueChildName(string proposedName)
		{
			return GetUniqueChildName( proposedName, (string)null);
		}

		/// <summary>
		/// Gets the name a new child would receive by adding a temporary child, reading its
		/// generated name and deleting it; returns an empty string if any step throws.
		/// </summary>
		public string GetNewChildName()
		{
			string ret = "";
			try
			{
			CxRepositoryObject child = AddTempChild();
			ret = child.Name;
			child.Delete();
			}
			catch
			{
			}
			return ret;
		}

		protected virtual void DoBeforeReadProperties()
		{
		}

		protected virtual void DoAfterReadProperties()
		{
		}

		/// <summary>
		/// Builds one property per property description, at the same index as in the class
		/// description.
		/// </summary>
		protected void InitProperties(CxRepositoryObjectDesc objDesc)
		{
			ClearProperties();

			m_Properties = new CxAbstractProperty[objDesc.ClassDesc.Properties.Length];

			DoBeforeReadProperties();

			CxAbstractProperty prop;
			for (int i = 0; i < objDesc.ClassDesc.Properties.Length; i++)
			{
				CxPropertyDesc propDesc = objDesc.ClassDesc.Properties[i]; 

				// The name, description, creation date and modification date properties get
				// dedicated classes and fixed orders from -4 to -1; every other property is built
				// from its description.
				if (objDesc.ClassDesc.NameInx == i)
				{
					prop = new CxObjectNameProperty(this);
					prop.Order = -4;
				}
				else
					if (objDesc.ClassDesc.DescriptionPropertyInx == i)
				{
					prop = new CxObjectDescriptionProperty(this);
					prop.Order = -3;
				}
				else
					if (objDesc.ClassDesc.CreationDateInx == i)
				{
					prop = new CxObjectCreationDateProperty(this);
					prop.Order = -2;
				}
				else
					if (objDesc.ClassDesc.ModificationDateInx == i)
				{
					prop = new CxObjectModificationDateProperty(this);
					prop.Order = -1;
				}
				else
					prop = CxAbstractProperty.Create(this, propDesc);

				m_Properties[i] = prop;

				// The object can hold references as soon as any one of its properties is an object
				// reference.
				if (propDesc.IsObjectReference)
					m_CanReference = true;
			}

			DoAfterReadProperties();

			m_DescriptionProperty = null;
			// The first property flagged as a description becomes m_DescriptionProperty.
			foreach (CxAbstractProperty itProp in m_Properties)
			{
				if ((m_DescriptionProperty == null) && itProp.IsDescription)
				{
					m_DescriptionProperty = itProp;
					break;
				}
			}

			UpdateChildrenSortOrderList();
		}

		/// <summary>
		/// Rebuilds the action lists from the class description. The default action is the first
		/// action whose code matches DefaultActionCode, and it is set only while no default exists
		/// yet.
		/// </summary>
		protected virtual void InitActions( CxClassDesc classDesc )
		{
			m_Actions.Clear();
			m_GlobalActions.Clear();
			m_IsContainRedirectedActions=false;

					// Se creeaza actiunile mostenite 
			CxRepositoryAction act;
			foreach(CxActionDesc actionDesc in classDesc.Actions)
			{
				act = new CxRepositoryAction( this, actionDesc);

				if( act.Code == m_Desc.DefaultActionCode && m_DefaultAction==null)
					m_DefaultAction = act;

				if( act.IsValidForChildren)
					m_GlobalActions.Add( act);

				if( act.IsRedirectedToParent) // daca nici una din actiune nu merge catre parinte nu mai trece prin toata lista
					m_IsContainRedirectedActions=true;
			}
		}

		/// <summary>
		/// Reads the hidden and visible property lists from the class attributes, as
		/// comma-separated property names.
		/// </summary>
		protected virtual void InitPropertyVisibilityMap()
		{
			string hiddenProps  = FindConsoleAttr(ATTR_HIDDEN_PROPERTIES);
			string visibleProps = FindConsoleAttr(ATTR_VISIBLE_PROPERTIES);
			// The map is created only when some list is present; when it already exists it is
			// cleared before being refilled.
			if ((CxUtils.NotEmpty(hiddenProps) || CxUtils.NotEmpty(visibleProps)) && m_PropertyVisibilityMap == null)
				m_PropertyVisibilityMap = new Hashtable();
			else if (m_PropertyVisibilityMap != null)
				m_PropertyVisibilityMap.Clear();

			if (CxUtils.NotEmpty(hiddenProps))
			{
				IList v = CxUtils.DecomposeWithSeparator(hiddenProps, ",");
				foreach (string s in v)
				{
					if (m_Desc.PropertyNameToInx.ContainsKey(s))
						m_PropertyVisibilityMap[s] = (bool)false;
				}
			}
			// The visible list is applied after the hidden one, so a name in both lists ends up
			// visible; names not in the class are ignored.
			if (CxUtils.NotEmpty(visibleProps))
			{
				IList v = CxUtils.DecomposeWithSeparator(visibleProps, ",");
				foreach (string s in v)
				{
					if (m_Desc.PropertyNameToInx.ContainsKey(s))
						m_PropertyVisibilityMap[s] = (bool)true;
				}
			}
		}

		protected internal virtual void Created()
		{
		}

		protected internal void SetValue(DataRow objValueRow)
		{
			SetObjectValue(objValueRow);
		}

		/// <summary>
		/// Called after loading: the object becomes posted and Unchanged, with no edit open.
		/// </summary>
		protected internal virtual void Loaded()	// Ca un fel de PST_LOAD din N32
		{
			m_IsPosted = true;
			InternalSetUpdateState(NxRepositoryObjectUpdateState.Unchanged); // am terminat de cargat obiectul

			// Need to call Commit here so that Imported values are committed if necessary

			for(int i=0; i<PropertyCount; i++)
			{
				CxAbstractProperty prop = GetProperty(i);
				prop.Post();
				// Calculated properties only get their modified flag cleared; every other property
				// is committed, so the loaded values count as unmodified.
				if (!prop.IsCalculated)
					prop.Commit();
				else
					prop.SetValueModified(false);
			}
		}

		/// <summary>
		/// Only "E" marks an object invalid and only "W" marks a warning;
		/// GetInvalidStateStorableValue writes "E", "W" or "V" back in the same way.
		/// </summary>
		protected bool StrToIsValid(string value)
		{
			return value != "E";
		}

		protected bool StrToIsWarning(string value)
		{
			return value == "W";
		}

		protected string GetInvalidStateStorableValue()
		{
			if (!IsValid) return "E";
			else if (IsWarning) return "W";
			else return "V";
		}

		/// <summary>
		/// Copies the object columns of a database row into the fields; SetId re-registers the
		/// object under the id read from the row.
		/// </summary>
		protected void SetObjectValue(DataRow objValueRow)
		{
			SetId(objValueRow["Object_Id"].ToString());
			m_Name = objValueRow["Object_Name"].ToString();
			m_OldName = m_Name;
			m_Order = Convert.ToInt32(objValueRow["Object_Sqk"]);
			m_CreationDate     = Convert.ToDateTime(objValueRow["Creation_Date"]);
			m_ModificationDate = Convert.ToDateTime(objValueRow["Modification_Date"]);
			m_SaveDate = m_ModificationDate;
			// When the valid state is not persisted, a loaded object always starts valid and
			// without a warning.
			if (IsValidStatePersistent)
			{
				string state = objValueRow["Invalid_State"].ToString();
				m_IsValid = StrToIsValid(state);
				m_IsWarning = StrToIsWarning(state);
			}
			else
			{
				m_IsValid = true;
				m_IsWarning= false;
			}

			m_DbParentId = objValueRow["Parent_Id"].ToString();

			SetHasChildrenFlags(objValueRow);

			// Properties are deserialized only when the column holds bytes; a DBNull value leaves
			// the properties at their defaults.
			object propertyValues = objValueRow["Property_Values"];
			if (propertyValues is byte[])	// Daca nu este un obiect nou (neafisat niciodata) este nevoie sa
				//	deserializez proprietatile
				DeserializePropertyValues((byte[])propertyValues);
		}

		/// <summary>
		/// The flags come from the child counts in the row, so the object knows whether it has
		/// children before they are loaded.
		/// </summary>
		protected void SetHasChildrenFlags(DataRow objValueRow)
		{
			m_HasChildrenToLoad = Convert.ToInt32(objValueRow["Children_Count"]) > 0;
			m_HasVisibleChildrenToLoad = Convert.ToInt32(objValueRow["Visible_Children_Count"]) > 0;
		}

		protected char GetImportBehavior(string ClassCd)
		{
			return GetImportBehavior(m_Repository.GetClassDescRow(ClassCd));
		}

		/// <summary>
		/// Returns the first character of the Import_Behavior column.
		/// </summary>
		protected internal static char GetImportBehavior(DataRow row)
		{
			return row["Import_Behavior"].ToString()[0];
		}

		protected internal static string GetClassCode(DataRow row)
		{
			return row["Class_Cd"].ToString();
		}

		protected internal static string GetClassName(DataRow row)
		{
			return row["Class_Name"].ToString();
		}

		protected internal static string GetAssemblyName(DataRow row)
		{
			return row["Class_Assembly"].ToString();
		}

		protected internal static string GetChildClassCode(DataRow row)
		{
			return row["Child_Class_Cd"].ToString();
		}

		/// <summary>
		/// Opens an edit. It throws if an edit is already open, and returns without starting one
		/// when AllowChange refuses.
		/// </summary>
		public virtual void Edit()
		{
			if(!m_IsPosted)
				throw new ExRepositoryObjectException(this, "Object is already in edit state");

			if(!AllowChange()) return;
					
			// Children are loaded first so that SaveChildrenOrder records every child's position.
			LoadChildren();

			//Save the data so that it can be restored
			m_SavedUpdateState = UpdateState;
			m_SavedOrder = Order;
			m_SavedModificationDate = m_ModificationDate;
			m_SavedIsHidden = m_IsHidden;
			
			for(int i=0;i<PropertyCount;i++) GetProperty(i).Edit();

			// The flag is reset here; any reordering during the edit sets it again.
			m_ChildrenOrderChanged = false;
            SaveChildrenOrder();

			m_IsPosted=false;
		}

		/// <summary>
		/// Closes an edit. When the parent's children table is in edit state, the changes are only
		/// reported as unposted and the object stays in edit state.
		/// </summary>
		public virtual void Post()
		{
			if (m_IsPosted)
				throw new ExRepositoryObjectException(this, "Object is not in edit state");

			if (Parent != null && Parent.IsChildrenTableCreated && Parent.m_ChildrenTable.IsInEditState)
			{
				if (UpdateState == NxRepositoryObjectUpdateState.Created)
				{
					DoOnAddUnposted();
				}
				else
				{
					CxAbstractProperty[] changedProperties = GetChangedProperties();
					DoOnChangeUnposted(changedProperties);
				}	
			}	
			else
			{
				// When AllowPost refuses, the method returns and the object stays in edit state.
				if (!AllowPost())	// Nu se permite operatia
					return;

				// A Created object becomes Inserted; for any other object only the properties that
				// changed are posted and reported.
				if(UpdateState == NxRepositoryObjectUpdateState.Created)	// Obiectul e nou creat
				{
					SetUpdateState(NxRepositoryObjectUpdateState.Inserted);
					DoOnAdded();
				}
				else			// e alt obiect
				{
					// verific mai intai daca a ramas ceva nemodificat si la urma obtin obiectele modificate

					CxAbstractProperty[] chgProp = GetChangedProperties();

					if(chgProp.Length > 0) 
					{
						// apelez postul ( daca e cazul)
						for(int i=0;i<chgProp.Length;i++)
							chgProp[i].Post();

						DoOnChanged(chgProp);
					}
				}

				// The delete notification fires only when the object became Deleted during this
				// edit, not when it was already Deleted at Edit time.
				if (UpdateState == NxRepositoryObjectUpdateState.Deleted && m_SavedUpdateState != NxRepositoryObjectUpdateState.Deleted)
					DoOnDeleted();
			
				DoOnPosted();
			
				m_IsPosted=true;								// obiectul are acum starea allungata

				if (m_ChildrenOrderChanged)
				{
					DoOnChildrenOrderChanged(this, false);//Forces update of parent children table with new order
				}

				// An object that was Inserted when the edit began and is Deleted now is disposed
				// at once.
				if (m_SavedUpdateState == NxRepositoryObjectUpdateState.Inserted &&
					UpdateState == NxRepositoryObjectUpdateState.Deleted)	// If object has been inserted and deleted,
					// it must be cleaned up
					Dispose();
			}
		}

		/// <summary>
		/// Throws unless an edit is open. A Created object is deleted; otherwise changed
		/// properties, order, modification date, hidden flag, children order and update state are
		/// restored from the Edit snapshot.
		/// </summary>
		public virtual void Cancel()
		{
			if(m_IsPosted) throw new ExRepositoryObjectException(this,"Object is not in edit state");
		
			if(UpdateState == NxRepositoryObjectUpdateState.Created)
			{
				Delete();
			}
			else
			{
				CxAbstractProperty[] propList;
				propList = GetChangedProperties();
				if (propList.Length > 0) 
				{
					for(int i=0;i<propList.Length;i++)	propList[i].Cancel();
				}
				InternalSetOrder(m_SavedOrder);
				m_ModificationDate = m_SavedModificationDate;
				m_IsHidden = m_SavedIsHidden;

				// Restore children order
				if (m_ChildrenOrderChanged)
				{
					RestoreChildrenOrder();
				}

				InternalSetUpdateState(m_SavedUpdateState);
			}

			m_IsPosted = true;
			DoOnCancelled();
		}

		/// <summary>
		/// Records each child's current index and order so that RestoreChildrenOrder can put them
		/// back.
		/// </summary>
		protected void SaveChildrenOrder()
		{
			for (int i = 0; i < LoadedObjects.Count; i++)
			{
				LoadedObjects[i].m_SavedIndex = i;
				LoadedObjects[i].m_SavedOrder = LoadedObjects[i].Order;
			}
		}

		/// <summary>
		/// Children with no saved index get indexes after the highest saved one, in list order.
		/// Example: saved indexes 1, -1 and 0 become 1, 2 and 0, so the order after sorting is
		/// third, first, second.
		/// </summary>
		protected void RestoreChildrenOrder()
		{
			int[] savedIndexes = new int[LoadedObjects.Count];
			CxRepositoryObject[] savedObjects = new CxRepositoryObject[LoadedObjects.Count];
			int maxIndex = -1;

			for (int i = 0; i < LoadedObjects.Count; i++)
			{
				savedIndexes[i] = LoadedObjects[i].m_SavedIndex;
				if (savedIndexes[i] > maxIndex) maxIndex = savedIndexes[i];
				savedObjects[i] = LoadedObjects[i];
			}

			for (int i = 0; i < savedIndexes.Length; i++)
			{				
				if (savedIndexes[i] < 0) 
				{
					maxIndex ++;
					savedIndexes[i] = maxIndex;
				}
			}

			// Sorts the objects by their saved indexes, then writes back only the positions that
			// differ.
			Array.Sort(savedIndexes, savedObjects);

			for (int i = 0; i < LoadedObjects.Count; i++)
			{
				if(LoadedObjects[i] != savedObjects[i])
					LoadedObjects[i] = savedObjects[i];
			}

			RefreshChildrenTable();
		}
		
		/// <summary>
		/// Null becomes empty and the name is trimmed; an empty name or one over 100 characters
		/// throws, and the name is assigned only when CheckUniqueName allows it.
		/// </summary>
		protected virtual void SetName(string name)						// Determina numele obiectului
		{
			name = CxUtils.Nvl(name).Trim();
			if (m_Name != name)
			{
				CxObjectNameProperty prop = (CxObjectNameProperty)GetProperty("Name");

				if (CxUtils.IsEmpty(name))
					throw new ExRepositoryPropertyMandatoryException(prop);

				if (name.Length > 100)
					throw new ExRepositoryPropertyLengthException(prop);

				if (CheckUniqueName(name))
				{
					string oldName = m_Name;

					m_Name = name;
					DoOnPropertyChanged(prop, oldName, m_Name);
				}
			}
		}	

		/// <summary>
		/// With no sibling using the name it returns true; otherwise DoOnDuplicateChildName decides
		/// whether the name may still be used.
		/// </summary>
		protected bool CheckUniqueName(string name)						// Verifica ca in acelasi context de nume sa nu
			// se gaseasca un alt nume
		{
			CxRepositoryObject foundObject = FindUsedObjectName(Parent, name, this);

			if(foundObject != null)
				return DoOnDuplicateChildName(Parent, this, foundObject, name);
			
			return true;
		}

		/// <summary>
		/// A Modified object reserves its old name, unless another object already holds it, as well
		/// as its current name; a Deleted object reserves neither.
		/// </summary>
		protected virtual void AddUsedObjectNamesToTable(Hashtable t)
		{
			if (UpdateState == NxRepositoryObjectUpdateState.Modified)
			{
				string oldId = CxUtils.ToUpper(OldName);
				if (t[oldId] == null) t[oldId] = this;
			}

			if (UpdateState != NxRepositoryObjectUpdateState.Deleted)
				t[CxUtils.ToUpper(Name)] = this;
		}

		/// <summary>
		/// Builds a table from upper-cased names to objects, skipping the excluded object and any
		/// temporary, non-storable or disposed object.
		/// </summary>
		public static Hashtable GetUsedObjectNames(IEnumerable objList, CxRepositoryObject excludedObject)
		{
			Hashtable ret = new Hashtable();

			if (objList != null)
				foreach(CxRepositoryObject obj in objList)
				{
					if(obj != excludedObject
						&& !obj.IsTemporary
						&& obj.IsStorable
						&& !obj.IsDisposed)
						obj.AddUsedObjectNamesToTable(ret);
				}

			return ret;
		}

		public static Hashtable GetUsedObjectNames(CxRepositoryObject parent, CxRepositoryObject excludedObject)
		{
			IEnumerable childList = (parent != null) ? parent.Objects : null;
			return GetUsedObjectNames(childList, excludedObject);
		}

		/// <summary>
		/// Case-insensitive lookup of a sibling that uses the name, through the upper-cased
		/// used-name table.
		/// </summary>
		public static CxRepositoryObject FindUsedObjectName(CxRepositoryObject parent, string name, CxRepositoryObject excludedObject)
		{
			Hashtable h = GetUsedObjectNames(parent, excludedObject);
			return (CxRepositoryObject)h[CxUtils.ToUpper(name)];
		}

		public static CxRepositoryObject FindUsedObjectName(CxRepositoryObject parent, string name)
		{
			return FindUsedObjectName(parent, name, null);
		}

		/// <summary>
		/// Looks up the index in the class description's name map; an unknown name gives null,
		/// while GetProperty throws for it.
		/// </summary>
		public CxAbstractProperty FindProperty(string name)
		{
			object propInx =  m_Desc.PropertyNameToInx[name];
			if (propInx != null)
				return m_Properties[(int)propInx];
			else
				return null;
		}

		public CxAbstractProperty GetProperty(string name)
		{
			CxAbstractProperty prop = FindProperty(name);
			if (prop == null)
				throw new ExRepositoryObjectException(this,"Property \"" + name + "\" not found.");
			return prop;
		}

		public CxAbstractProperty GetProperty(int index)
		{
			return m_Properties[index];
		}

		public bool Contains(string propName)
		{
			return m_Desc.PropertyNameToInx.ContainsKey(propName);
		}

		public CxObjectReferenceProperty FindObjectReferenceProperty(string name)
		{
			CxAbstractProperty prop = FindProperty(name);

			return (prop is CxObjectReferenceProperty) ? (CxObjectReferenceProperty)prop : null;
		}

		/// <summary>
		/// Changes the state and notifies the repository with the old and new states; setting the
		/// current state again does nothing.
		/// </summary>
		protected void InternalSetUpdateState(NxRepositoryObjectUpdateState state)
		{
			if (m_UpdateState != state)
			{
				NxRepositoryObjectUpdateState oldState = m_UpdateState;
				m_UpdateState = state;
				// The notification receives the previous state and the new state.
				m_Repository.ObjectUpdateStateChanged(this, oldState, state);
			}
		}

		/// <summary>
		/// A request to become Modified is ignored unless the object is Unchanged, so Created,
		/// Inserted and Deleted objects keep their state.
		/// </summary>
		protected internal void SetUpdateState(NxRepositoryObjectUpdateState state)
		{
			if (m_UpdateState != state)
			{
				//Specifically ignore updates to modified if anything but unchanged
				if (state == NxRepositoryObjectUpdateState.Modified 
					&& m_UpdateState != NxRepositoryObjectUpdateState.Unchanged)
					return;

				InternalSetUpdateState(state);
					
				// Becoming Modified stamps the modification date with the current time.
				if (m_UpdateState == NxRepositoryObjectUpdateState.Modified)
					SetModificationDate(DateTime.Now);
			}
		}

		/// <summary>
		/// Marks a live, Unchanged object as Modified; other objects are left as they are.
		/// </summary>
		public void MarkModified()
		{
			if (!IsDisposed
				&& UpdateState == NxRepositoryObjectUpdateState.Unchanged)
			{
				SetUpdateState(NxRepositoryObjectUpdateState.Modified);
			}
		}

		/// <summary>
		/// Writes the same columns that SetObjectValue reads; Parent_Id is DBNull for an object
		/// without a parent.
		/// </summary>
		public void WriteValueToDataRow(DataRow row)
		{
			row["Object_Id"] = m_Id;
			row["Class_Cd"]  = ClassCd;
			if(m_Parent       != null) 	row["Parent_Id"] = m_Parent.Id;
			else						row["Parent_Id"] = DBNull.Value;
			row["Object_Name"]       = m_Name;
			row["Object_Sqk"]        = m_Order;
			row["Creation_Date"]     = m_CreationDate;
			// The stored modification date is m_SaveDate, not m_ModificationDate.
			row["Modification_Date"] = m_SaveDate;
			row["Invalid_State"]     = IsValidStatePersistent ? CxUtils.GetValueForField(GetInvalidStateStorableValue()) : DBNull.Value;

			// A null serialization result is stored as DBNull, which SetObjectValue skips when
			// loading.
			byte[] serValues = SerializePropertyValues();
			if (serValues != null)
				row["Property_Values"] = serValues;
			else
				row["Property_Values"] = DBNull.Value;
		}
	}
}
