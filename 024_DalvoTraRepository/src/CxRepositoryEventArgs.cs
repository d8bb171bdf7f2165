/*
 * Defines the argument classes and matching delegate types for repository events. The base class
 * records the repository, application, object, property and action an event concerns, and fills
 * the wider context from whichever narrower item its constructor receives. It also carries a
 * settable Cancel flag. Each derived class passes an object, property or application to a base
 * constructor and adds the data of one kind of event: parent change, adding a child, property
 * change, object change, state change, import renaming and mapping, an unresolved import
 * dependency, property table filtering and a failed exclusive lock.
 */
using System;
using System.Collections;
using System.Xml;

namespace DalvoTra.Repository {
  public delegate void CxRepositoryEventHandler(object sender, CxRepositoryEventArgs e);

  /// <summary>
  /// Base of every argument class here. Each constructor fills only the context reachable from the
  /// item it gets, so the narrower fields stay null; for example, the application form leaves
  /// Object, Property and Action null.
  /// </summary>
  public class CxRepositoryEventArgs : EventArgs {
    protected CxRepository m_Repository;
    protected CxRepositoryApplication m_Application;
    protected CxRepositoryObject m_Object;
    protected CxAbstractProperty m_Property;
    protected CxRepositoryAction m_Action;
    /// <summary>
    /// Starts false and changes only when a handler sets Cancel.
    /// </summary>
    protected bool m_Cancel = false;

    public CxRepositoryEventArgs() {
    }

    public CxRepositoryEventArgs(CxRepository rep) {
      m_Repository = rep;
    }

    /// <summary>
    /// app must not be null, since its Repository is read at once.
    /// </summary>
    public CxRepositoryEventArgs(CxRepositoryApplication app) {
      m_Repository = app.Repository;
      m_Application = app;
    }

    public CxRepositoryEventArgs(CxRepositoryObject obj) {
      m_Repository = obj.Repository;
      m_Application = obj.Application;
      m_Object = obj;
    }

    /// <summary>
    /// Reads prop.Owner for the repository, application and object, so the property passed must
    /// have an owner.
    /// </summary>
    public CxRepositoryEventArgs(CxAbstractProperty prop) {
      m_Repository = prop.Owner.Repository;
      m_Application = prop.Owner.Application;
      m_Object = prop.Owner;
      m_Property = prop;
    }

    /// <summary>
    /// Takes the application from the action, or from the action's object when the action has none.
    /// Object stays null when the action has no object.
    /// </summary>
    public CxRepositoryEventArgs(CxRepositoryAction action) {
      m_Repository = action.Repository;
      m_Application = action.Application;
      if (m_Application == null && action.Object != null)
        m_Application = action.Object.Application;
      m_Object = action.Object;
      m_Action = action;
    }

    public CxRepository Repository {
      get { return m_Repository; }
    }

    public CxRepositoryApplication Application {
      get { return m_Application; }
    }

    public CxRepositoryObject Object {
      get { return m_Object; }
    }

    public CxAbstractProperty Property {
      get { return m_Property; }
    }

    public CxRepositoryAction Action {
      get { return m_Action; }
    }

    public bool Cancel {
      get { return m_Cancel; }
      set { m_Cancel = value; }
    }
  }

  public delegate void CxRepositoryObjectParentChangeHandler(object sender, CxRepositoryObjectParentChangeEventArgs e);

  public class CxRepositoryObjectParentChangeEventArgs : CxRepositoryEventArgs {
    protected CxRepositoryObject m_OldParent;
    protected CxRepositoryObject m_NewParent;

    /// <summary>
    /// Records the object's parent before and after the change exactly as the caller passes them.
    /// </summary>
    public CxRepositoryObjectParentChangeEventArgs(CxRepositoryObject obj, CxRepositoryObject oldParent, CxRepositoryObject newParent)
      : base(obj) {
      m_OldParent = oldParent;
      m_NewParent = newParent;
    }

    public CxRepositoryObject OldParent { get { return m_OldParent; } }
    public CxRepositoryObject NewParent { get { return m_NewParent; } }
  }

  public delegate void CxRepositoryObjectAddingHandler(object sender, CxRepositoryObjectAddingEventArgs e);

  /// <summary>
  /// Names the class code of an object about to be added. It is built from either an existing
  /// object or an application, and the application form leaves Object null.
  /// </summary>
  public class CxRepositoryObjectAddingEventArgs : CxRepositoryEventArgs {
    protected string m_NewClassCd = "";

    public CxRepositoryObjectAddingEventArgs(CxRepositoryObject obj, string newClassCd)
      : base(obj) {
      m_NewClassCd = newClassCd;
    }

    public CxRepositoryObjectAddingEventArgs(CxRepositoryApplication app, string newClassCd)
      : base(app) {
      m_NewClassCd = newClassCd;
    }

    public string NewClassCd { get { return m_NewClassCd; } }
  }

  public delegate void CxRepositoryObjectPropertyChangeHandler(object sender, CxRepositoryObjectPropertyChangeEventArgs e);

  public class CxRepositoryObjectPropertyChangeEventArgs : CxRepositoryEventArgs {
    protected object m_OldValue;
    protected object m_NewValue;

    /// <summary>
    /// Stores the property's value before and after the change as plain object references, so value
    /// types arrive boxed.
    /// </summary>
    public CxRepositoryObjectPropertyChangeEventArgs(CxAbstractProperty prop, object oldValue, object newValue)
      : base(prop) {
      m_OldValue = oldValue;
      m_NewValue = newValue;
    }

    public object OldValue { get { return m_OldValue; } }
    public object NewValue { get { return m_NewValue; } }
  }

  public delegate void CxRepositoryObjectChangeHandler(object sender, CxRepositoryObjectChangeEventArgs e);

  public class CxRepositoryObjectChangeEventArgs : CxRepositoryEventArgs {
    protected CxAbstractProperty[] m_ChangedProperties;

    /// <summary>
    /// Takes the list from obj.GetChangedProperties() when the args are built, not when
    /// ChangedProperties is read.
    /// </summary>
    public CxRepositoryObjectChangeEventArgs(CxRepositoryObject obj)
      : base(obj) {
      m_ChangedProperties = obj.GetChangedProperties();
    }

    /// <summary>
    /// Uses the caller's array as given instead of asking the object for its changed properties.
    /// </summary>
    public CxRepositoryObjectChangeEventArgs(CxRepositoryObject obj, CxAbstractProperty[] propArray)
      : base(obj) {
      m_ChangedProperties = propArray;
    }

    public CxAbstractProperty[] ChangedProperties {
      get { return m_ChangedProperties; }
    }
  }

  public delegate void CxRepositoryObjectStateChangeHandler(object sender, CxRepositoryObjectStateChangeEventArgs e);

  public class CxRepositoryObjectStateChangeEventArgs : CxRepositoryEventArgs {
    protected NxRepositoryObjectStateKind m_StateKind;

    /// <summary>
    /// Carries the kind of state involved, one of the NxRepositoryObjectStateKind members.
    /// </summary>
    public CxRepositoryObjectStateChangeEventArgs(CxRepositoryObject obj, NxRepositoryObjectStateKind stateKind)
      : base(obj) {
      m_StateKind = stateKind;
    }

    public NxRepositoryObjectStateKind StateKind { get { return m_StateKind; } }
  }

  public delegate void CxRepositoryObjectImportNameChangedHandler(object sender, CxRepositoryObjectImportNameChangedEventArgs e);

  /// <summary>
  /// Exposes its data as public fields rather than read-only properties, so handlers can assign
  /// OldName, NewName and the rest directly.
  /// </summary>
  public class CxRepositoryObjectImportNameChangedEventArgs : CxRepositoryEventArgs {
    public string OldName;
    public string NewName;
    public NxNameChangeReason ChangeReason;
    public Exception IncorrectNameException;

    /// <summary>
    /// This short form leaves ChangeReason at Duplicated, the enum's 0 value, and
    /// IncorrectNameException null.
    /// </summary>
    public CxRepositoryObjectImportNameChangedEventArgs(CxRepositoryObject obj, string oldName, string newName)
      : base(obj) {
      OldName = oldName;
      NewName = newName;
    }

    public CxRepositoryObjectImportNameChangedEventArgs(CxRepositoryObject obj, string oldName, string newName, NxNameChangeReason changeReason, Exception nameException)
      : this(obj, oldName, newName) {
      ChangeReason = changeReason;
      IncorrectNameException = nameException;
    }
  }

  public delegate void CxRepositoryObjectImportMapObjectsHandler(object sender, CxRepositoryObjectImportMapObjectsEventArgs e);

  public class CxRepositoryObjectImportMapObjectsEventArgs : CxRepositoryEventArgs {
    /// <summary>
    /// Holds the caller's ArrayList itself, so handlers see and change the same list the caller
    /// has.
    /// </summary>
    public ArrayList ObjectsToMap;

    public CxRepositoryObjectImportMapObjectsEventArgs(CxRepositoryObject obj, ArrayList objectsToMap)
      : base(obj) {
      ObjectsToMap = objectsToMap;
    }
  }

  public delegate void CxImportDependencyLocationNotFoundHandler(object sender, CxImportDependencyLocationNotFoundEventArgs e);

  /// <summary>
  /// The constructor does not set DependencyLocation, so it starts null until a handler assigns an
  /// object to it.
  /// </summary>
  public class CxImportDependencyLocationNotFoundEventArgs : CxRepositoryEventArgs {
    public XmlDocument Document;
    public IList LookupLocationElements;
    public XmlElement DependencyElement;
    public CxRepositoryObject DependencyLocation;

    public CxImportDependencyLocationNotFoundEventArgs(CxRepositoryObject obj, XmlDocument document, IList lookupLocationElements, XmlElement dependencyElement)
      : base(obj) {
      Document = document;
      LookupLocationElements = lookupLocationElements;
      DependencyElement = dependencyElement;
    }
  }

  public delegate void CxPropertiesTableFilterHandler(object sender, CxPropertiesTableFilterEventArgs e);

  public class CxPropertiesTableFilterEventArgs : CxRepositoryEventArgs {
    /// <summary>
    /// Starts true; only a handler setting IsVisible to false changes it.
    /// </summary>
    protected bool m_IsVisible = true;

    public CxPropertiesTableFilterEventArgs(CxAbstractProperty prop)
      : base(prop) {
    }

    public bool IsVisible {
      get { return m_IsVisible; }
      set { m_IsVisible = value; }
    }
  }

  public delegate void CxExclusiveLockFailedHandler(object sender, CxExclusiveLockFailedEventArgs e);

  /// <summary>
  /// Records the lock that failed and the holder reported for it; OverrideLock starts false until a
  /// handler sets it.
  /// </summary>
  public class CxExclusiveLockFailedEventArgs : CxRepositoryEventArgs {
    protected bool m_OverrideLock = false;
    protected CxLockAbstract m_LockInfo;
    protected CxLockerInfo m_LockedBy;

    public CxExclusiveLockFailedEventArgs(CxRepositoryObject obj, CxLockAbstract lockInfo, CxLockerInfo lockedBy)
      : base(obj) {
      m_LockInfo = lockInfo;
      m_LockedBy = lockedBy;
    }

    public bool OverrideLock {
      get { return m_OverrideLock; }
      set { m_OverrideLock = value; }
    }

    public CxLockAbstract LockInfo {
      get { return m_LockInfo; }
    }

    public CxLockerInfo LockedBy {
      get { return m_LockedBy; }
    }
  }
}
