/*
 * Holds the static state that one import or export run shares across all objects, along with the
 * per-object events and the public properties of a repository object. Each event stores its
 * handlers in a private delegate field through explicit add and remove accessors, so code of this
 * class raises an event by invoking that field, which is null while nothing is attached. Most
 * properties hand off to Get and Set methods or read the class description m_Desc, so their values
 * come from that code rather than from a stored field.
 */
using System;
using System.Collections;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public partial class CxRepositoryObject : IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
	{
		#region Import and export state

		// One import or export runs at a time; its state is shared by every object it touches.
		private static ArrayList m_ImportObjectsProcessed;
		/// <summary>
		/// Like every field of this region, this one is static. It holds for all objects in the
		/// process and is not reset by creating or disposing an object.
		/// </summary>
		private static Hashtable m_ImportObjectsProcessedTable;
		private static ArrayList m_ImportObjectsToMap;
		private static Hashtable m_ImportObjectsToMapTable;
		private static Hashtable m_ImportIdsResolved;
		private static ArrayList m_ImportObjectNamesChanged;
		/// <summary>
		/// These are the options of the run in progress, kept for the whole run.
		/// </summary>
		private static NxImportOptions m_ImportOptions;
		/// <summary>
		/// Unlike the rest of this state it is protected, so derived classes can read the options
		/// of the running export.
		/// </summary>
		protected static NxExportOptions m_ExportOptions;
		private static XmlElement m_ImportingElement;
		/// <summary>
		/// It is exposed through IsImportExecuting so any code can check whether an import is under
		/// way.
		/// </summary>
		private static bool m_IsImportExecuting;
		private static int m_Pass;

		/// <summary>
		/// Placeholders of ReplaceCaptionParams, in the order of m_ReplacementValues.
		/// </summary>
		private static string[] m_ReplacementNames = new string[] { PARAM_CLASS_CAPTION, PARAM_CHILD_CLASS_CAPTION, PARAM_APP_NAME };

		/// <summary>
		/// The object whose Validate is running, null outside a validation.
		/// </summary>
		private static CxRepositoryObject m_RootValidatedObject;

		/// <summary>
		/// Every object locked exclusively in this process, as keys.
		/// </summary>
		private static Hashtable m_ExclusiveLocks = new Hashtable();

		#endregion

		#region Events

		/// <summary>
		/// These are the backing delegates of the events below. Each is null until a handler is
		/// added and becomes null again when the last one is removed.
		/// </summary>
		private CxRepositoryObjectAddingHandler objectAdding;
		private CxRepositoryEventHandler objectAdded;
		private CxRepositoryObjectPropertyChangeHandler objectPropertyChanging;
		private CxRepositoryObjectPropertyChangeHandler objectPropertyChanged;
		private CxRepositoryEventHandler objectChanging;
		private CxRepositoryObjectChangeHandler objectChanged;
		private CxRepositoryEventHandler objectDeleting;
		private CxRepositoryEventHandler objectDeleted;
		private CxRepositoryObjectParentChangeHandler objectParentChanging;
		private CxRepositoryObjectParentChangeHandler objectParentChanged;
		private CxRepositoryEventHandler objectPosting;
		private CxRepositoryEventHandler objectPosted;
		private CxRepositoryEventHandler objectCancelled;
		private CxRepositoryEventHandler objectChildrenOrderChanged;
		private CxRepositoryEventHandler objectNewUnposted;
		private CxRepositoryEventHandler objectAddUnposted;
		private CxRepositoryObjectChangeHandler objectChangeUnposted;
		private CxRepositoryEventHandler objectDeleteUnposted;
		private CxRepositoryEventHandler objectMoved;
		private CxRepositoryObjectStateChangeHandler objectStateChanged;
		/// <summary>
		/// This backs ObjectPropertiesTableFilter, the one event here with no repository-wide
		/// counterpart.
		/// </summary>
		private CxPropertiesTableFilterHandler objectPropertiesTableFilter;
		private CxRepositoryObjectImportNameChangedHandler ai;
		private CxRepositoryObjectImportMapObjectsHandler aj;
		private CxImportDependencyLocationNotFoundHandler ak;

		/// <summary>
		/// With explicit accessors, += and -= act on the backing field, so subscribers attach to
		/// this object alone and not to the repository.
		/// </summary>
		public event CxRepositoryObjectAddingHandler ObjectAdding { add { objectAdding += value; } remove { objectAdding -= value; } }
		public event CxRepositoryEventHandler ObjectAdded { add { objectAdded += value; } remove { objectAdded -= value; } }
		public event CxRepositoryObjectPropertyChangeHandler ObjectPropertyChanging { add { objectPropertyChanging += value; } remove { objectPropertyChanging -= value; } }
		public event CxRepositoryObjectPropertyChangeHandler ObjectPropertyChanged { add { objectPropertyChanged += value; } remove { objectPropertyChanged -= value; } }
		public event CxRepositoryEventHandler ObjectChanging { add { objectChanging += value; } remove { objectChanging -= value; } }
		public event CxRepositoryObjectChangeHandler ObjectChanged { add { objectChanged += value; } remove { objectChanged -= value; } }
		public event CxRepositoryEventHandler ObjectDeleting { add { objectDeleting += value; } remove { objectDeleting -= value; } }
		public event CxRepositoryEventHandler ObjectDeleted { add { objectDeleted += value; } remove { objectDeleted -= value; } }
		public event CxRepositoryObjectParentChangeHandler ObjectParentChanging { add { objectParentChanging += value; } remove { objectParentChanging -= value; } }
		public event CxRepositoryObjectParentChangeHandler ObjectParentChanged { add { objectParentChanged += value; } remove { objectParentChanged -= value; } }
		public event CxRepositoryEventHandler ObjectPosting { add { objectPosting += value; } remove { objectPosting -= value; } }
		public event CxRepositoryEventHandler ObjectPosted { add { objectPosted += value; } remove { objectPosted -= value; } }
		public event CxRepositoryEventHandler ObjectCancelled { add { objectCancelled += value; } remove { objectCancelled -= value; } }
		public event CxRepositoryEventHandler ObjectChildrenOrderChanged { add { objectChildrenOrderChanged += value; } remove { objectChildrenOrderChanged -= value; } }
		public event CxRepositoryEventHandler ObjectNewUnposted { add { objectNewUnposted += value; } remove { objectNewUnposted -= value; } }
		public event CxRepositoryEventHandler ObjectAddUnposted { add { objectAddUnposted += value; } remove { objectAddUnposted -= value; } }
		public event CxRepositoryObjectChangeHandler ObjectChangeUnposted { add { objectChangeUnposted += value; } remove { objectChangeUnposted -= value; } }
		public event CxRepositoryEventHandler ObjectDeleteUnposted { add { objectDeleteUnposted += value; } remove { objectDeleteUnposted -= value; } }
		public event CxRepositoryEventHandler ObjectMoved { add { objectMoved += value; } remove { objectMoved -= value; } }
		public event CxRepositoryObjectStateChangeHandler ObjectStateChanged { add { objectStateChanged += value; } remove { objectStateChanged -= value; } }
		/// <summary>
		/// Decides which rows the properties table marks as filtered (SYS_PropertyIsFiltered).
		/// </summary>
		public event CxPropertiesTableFilterHandler ObjectPropertiesTableFilter { add { objectPropertiesTableFilter += value; } remove { objectPropertiesTableFilter -= value; } }
		/// <summary>
		/// These three events keep their handlers in ai, aj and ak, and add and remove work as for
		/// the other events.
		/// </summary>
		public event CxRepositoryObjectImportNameChangedHandler ObjectImportNameChanged { add { ai += value; } remove { ai -= value; } }
		public event CxRepositoryObjectImportMapObjectsHandler ObjectImportMapObjects { add { aj += value; } remove { aj -= value; } }
		public event CxImportDependencyLocationNotFoundHandler ObjectImportDependencyLocationNotFound { add { ak += value; } remove { ak -= value; } }

		#endregion

		#region Properties

		public bool IsDisposed { get { return m_IsDisposed; } }
		public string DisplayName { get { return GetDisplayName(); } }
		public string DisplayCaption { get { return GetDisplayCaption(); } }
		public string OldName { get { return m_OldName; } }
		/// <summary>
		/// This is read from the class description m_Desc, as IsLockNode is.
		/// </summary>
		public string NamePropertyDescription { get { return m_Desc.NamePropertyDescription; } }
		/// <summary>
		/// IsClosed, IsValid and IsWarning go through Get and Set methods on both sides, so the
		/// value read back is whatever the Get method returns.
		/// </summary>
		public bool IsClosed { get { return GetIsClosed(); } set { SetIsClosed(value); } }
		public bool IsValid { get { return GetIsValid(); } set { SetIsValid(value); } }
		public bool IsWarning { get { return GetIsWarning(); } set { SetIsWarning(value); } }
		public bool IsDeleting { get { return GetIsDeleting(); } }
		public bool IsValidStatePersistent { get { return GetIsValidStatePersistent(); } }
		public bool IsPresentInRepository { get { return GetIsPresentInRepository(); } }
		public bool IsLockNode { get { return m_Desc.IsLockNode; } }
		public bool IsLockedByAnotherUser { get { return GetIsLockedByAnotherUser(); } }
		/// <summary>
		/// This tests the field only, so reading it never creates the children table.
		/// </summary>
		public bool IsChildrenTableCreated { get { return m_ChildrenTable != null; } }
		public bool IsChildrenHaveSortOrder { get { return GetIsChildrenHaveSortOrder(); } }
		/// <summary>
		/// The stored array itself is returned, and changing its elements changes the array this
		/// object holds; ChildrenSortPropertyDirections works the same way.
		/// </summary>
		public string[] ChildrenSortPropertyNames { get { return m_ChildrenSortPropertyNames; } }
		public NxSortDirection[] ChildrenSortPropertyDirections { get { return m_ChildrenSortPropertyDirections; } }
		public bool IsIncludedIntoDisplayPath { get { return GetIsIncludedIntoDisplayPath(); } }
		public bool CanBeReferenced { get { return GetCanBeReferenced(); } }
		public bool CanReference { get { return m_CanReference; } }
		/// <summary>
		/// This returns the list itself, not a copy.
		/// </summary>
		public IList ValidateResult { get { return m_ValidateResult; } }

		/// <summary>
		/// Objects placed by the last PutXml on this object.
		/// </summary>
		public IList ImportedObjects { get { return m_ImportedObjects; } }

		public CxRepositoryAction DefaultAction
		{
			get
			{
				// The default action is picked when the actions are built on first use.
				if (m_Actions == null && Actions == null) return null;
				// m_DefaultAction is read only after the check above. When m_Actions is already
				// set, the Actions getter is skipped by the short-circuit; otherwise it is called,
				// and null is returned only if it yields null.
				return m_DefaultAction;
			}
		}

		/// <summary>
		/// Because it is static, this reflects the one validation running in the process, whichever
		/// object asks.
		/// </summary>
		public static CxRepositoryObject RootValidatedObject { get { return m_RootValidatedObject; } }
		public static bool IsImportExecuting { get { return m_IsImportExecuting; } }

		#endregion
	}
}
