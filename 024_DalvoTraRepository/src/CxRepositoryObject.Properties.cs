using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Collections.Specialized;
using System.Data.Common;

using DalvoTra.Utils;
using DalvoTra.Data;

namespace DalvoTra.Repository {
  /// <summary>
  /// Represents any repository object. There are only two properties are mandatory: Id and ObjectTypeId.
  /// </summary>
  public partial class CxRepositoryObject: IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable {
    public virtual XmlDocument GetXml() {
      XmlDocument result = new XmlDocument();
      result.AppendChild(result.CreateXmlDeclaration("1.0", "", null));
      result.AppendChild(result.CreateDocumentType(EXPORT_DOCUMENT_TYPE, null, null, null));
      string cmtVal = Application != null? Application.DisplayNameAndVersion: "TELSALIA Repository";
      result.AppendChild(result.CreateComment("Export XML created by " + cmtVal));
      XmlElement el = result.CreateElement("Export");
      // Local time formatted with the current culture, so the value depends on the machine's
      // regional settings.
      el.SetAttribute("Date", DateTime.Now.ToString());
      el.SetAttribute("ObjectClassCd", ClassCd);
      if(Application != null) {
        el.SetAttribute("ApplicationCd", Application.Code);
      }
      if(Application != null) {
        NameValueCollection custAttrs = Application.GetExportFileCustomAttributes();
        if(custAttrs != null) {
          foreach(string attrName in custAttrs.AllKeys) {
            // Each custom attribute from the application is written on the Export element; a null
            // value becomes the result of CxUtils.Nvl instead of being skipped.
            el.SetAttribute(attrName, CxUtils.Nvl(custAttrs[attrName]));
          }
        }
      }
      result.AppendChild(el);
      XmlElement depEl = result.CreateElement("Dependencies");
      el.AppendChild(depEl);
      IList depList = FindDependsFromExternalList(true);
      #region remove objects which are the others children
      // A dependency that is an active child of another dependency is dropped here, because it is
      // already exported inside that object's XML. Removal runs backwards so RemoveAt does not
      // shift indexes still to be visited.
      Hashtable depObjects = new Hashtable();
      foreach(CxRepositoryObject obj in depList) {
        obj.AddActiveChildrenToHashtable(depObjects);
      }
      for(int i = depList.Count - 1; i >= 0; i--) {
        if(depObjects.ContainsKey(depList[i])) {
          depList.RemoveAt(i);
        }
      }
      depObjects.Clear();
      #endregion
      foreach (CxRepositoryObject obj in depList) {
        XmlElement subEl = result.CreateElement("Dep");
        subEl.SetAttribute("ObjectClassCd", obj.ClassCd);
        ArrayList lookupLocations = new ArrayList();
        CxRepositoryObject[] objRefs = obj.FindReferences();
        foreach (CxRepositoryObject subObjRef in objRefs) {
          //add lookup information for objects from the list
          if(subObjRef == this || subObjRef.IsChildOf(this) || depList.IndexOf(subObjRef) >= 0 || subObjRef.IsChildOf(depList)) {
            CxObjectReferenceProperty prop = subObjRef.GetObjectReferencesProperty(obj);
            if(prop != null) {
              foreach(CxLookupLocation l in prop.LookupLocations) {
                // Lookup locations are compared with IndexInList rather than reference equality,
                // so equal locations reached through several referencing objects are written once.
                if(l.IndexInList(lookupLocations) < 0) {
                  lookupLocations.Add(l);
                }
              }
            }
          }
        }
        //add lookup locations
        foreach(CxLookupLocation l in lookupLocations) {
          if(obj.IsCorrectLookupLocation(l)) {
            XmlElement locEl = result.CreateElement("LookupLocation");
            locEl.SetAttribute("ScopeClassCd", l.ScopeClassCd);
            locEl.SetAttribute("ScopePropertyCd", l.ScopePropertyCd);
            locEl.SetAttribute("Path", obj.GetPath(l.ScopeClassCd, false, false));
            locEl.SetAttribute("ClassPath", CxUtils.ComposeWithSeparator(l.Path, "\\"));
            subEl.AppendChild(locEl);
          }
        }
        // A dependency is written only if at least one of its lookup locations passed
        // IsCorrectLookupLocation; otherwise the whole Dep element is discarded.
        if(subEl["LookupLocation"] != null) {
          // Predefined objects get only a stub, so the import can find them without their full
          // definition being exported.
          if (!IsObjectPredefined(obj)) {
            subEl.AppendChild(obj.GetXmlElement(result));
          }
          else {
            subEl.AppendChild(obj.GetXmlStub(result));
          }
          depEl.AppendChild(subEl);
        }
      }
      // The exported object itself goes after the Dependencies element, so a reader meets every
      // dependency before the object that uses it.
      el.AppendChild(GetXmlElement(result));
      // Runs last, after the document is complete, so overrides see the whole export.
      DoAfterGetXml(result);
      return result;
    }
    /// <summary>
    /// Allows to change or extend info for an exported XML document.
    /// </summary>
    /// <param name="doc"></param>
    protected virtual void DoAfterGetXml(XmlDocument doc) {
    }

    public static void EditChildObjects(CxRepositoryObject parentObj, string childClass) {
      // Inactive children are included too, so hidden or disabled children are switched into edit
      // mode together with active ones.
      CxRepositoryObject[] objs = parentObj.Repository.FindObjectsByClass(parentObj, childClass, NxRepositoryObjectFindOptions.Active | NxRepositoryObjectFindOptions.Inactive);
      if(objs != null) {
        foreach(CxRepositoryObject obj in objs) {
          // Temporary objects are never edited, posted or cancelled here, and only objects in the
          // opposite state are touched, so repeated calls are harmless.
          if(obj.IsPosted && !obj.IsTemporary) {
            obj.Edit();
          }
        }
      }
    }
    public static void PostChildObjects(CxRepositoryObject parentObj, string childClass) {
      CxRepositoryObject[] objs = parentObj.Repository.FindObjectsByClass(parentObj, childClass, NxRepositoryObjectFindOptions.Active | NxRepositoryObjectFindOptions.Inactive);
      if(objs != null) {
        foreach(CxRepositoryObject obj in objs) {
          if(!obj.IsPosted && !obj.IsTemporary) {
            obj.Post();
          }
        }
      }
    }
    public static void CancelChildObjects(CxRepositoryObject parentObj, string childClass) {
      CxRepositoryObject[] objs = parentObj.Repository.FindObjectsByClass(parentObj, childClass, NxRepositoryObjectFindOptions.Active | NxRepositoryObjectFindOptions.Inactive);
      if(objs != null) {
        foreach(CxRepositoryObject obj in objs) {
          if(!obj.IsPosted && !obj.IsTemporary) {
            obj.Cancel();
          }
        }
      }
    }
    /// <summary>
    /// Returns null, if there is no parent object of a specified type.
    /// </summary>
    /// <param name="type">A type of a parent object to search. This type and its children can be searched for.</param>
    /// <returns></returns>
    public CxRepositoryObject FindParentByType(Type type) {
      // The search starts at this object itself, so an object of the requested type returns
      // itself.
      for(CxRepositoryObject obj = this; obj != null; obj = obj.Parent) {
        if(obj.GetType() == type || obj.GetType().IsSubclassOf(type)) {
          return obj;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns null, if there is no parent object found.
    /// </summary>
    /// <param name="classCd">Type of a parent object to search. Also its children classes can be searched for.</param>
    /// <returns></returns>
    public CxRepositoryObject FindParentByClassCd(string classCd) {
      for(CxRepositoryObject obj = this; obj != null; obj = obj.Parent) {
        if(obj.IsInheritedFrom(classCd)) {
          return obj;
        }
      }
      return null;
    }
    public static void FindXmlReferenceProperties(XmlElement element, string objectId, IList propertyList) {
      foreach(XmlAttribute attr in element.Attributes) {
        // The object's own id attribute is skipped so the element that defines the object is not
        // reported as a reference to it. Results are "ElementName.AttributeName", e.g.
        // "Table.LookupId".
        if(attr.Value == objectId && attr.Name != EXPORT_OBJECT_ID) {
          string s = element.Name + "." + attr.Name;
          if(propertyList.IndexOf(s) < 0) {
            propertyList.Add(s);
          }
        }
      }
      foreach(XmlNode node in element.ChildNodes) {
        if(node is XmlElement) {
          FindXmlReferenceProperties((XmlElement)node, objectId, propertyList);
        }
      }
    }
    public static void FindXmlReferenceProperties(XmlDocument doc, string objectId, IList propertyList) {
      FindXmlReferenceProperties(doc.DocumentElement, objectId, propertyList);
    }
    public IList FindImportDependencyLocations(XmlDocument doc, string objectId, string classCd) {
      ArrayList result = new ArrayList();
      // Any null document or empty id or class returns an empty list, never null.
      if(doc != null && !CxUtils.IsEmpty(objectId) && !CxUtils.IsEmpty(classCd)) {
        ArrayList refList = new ArrayList();
        FindXmlReferenceProperties(doc, objectId, refList);
        foreach(string s in refList) {
          // Splits at the first dot: "Table.LookupId" gives class "Table" and property "LookupId".
          // Element names therefore must not contain a dot.
          string refClassCd = s.Substring(0, s.IndexOf("."));
          string refPropCd = s.Substring(s.IndexOf(".") + 1);
          CxLookupLocation[] locations = m_Repository.GetLookupLocationArray(refClassCd, refPropCd);
          CxRepositoryObject[] objs = m_Repository.FindLookupListParentObjects(this, locations);
          foreach(CxRepositoryObject obj in objs) {
            if(result.IndexOf(obj) < 0) {
              // A parent whose child class is empty accepts any class; otherwise the imported
              // class must inherit from the parent's child class.
              if(CxUtils.IsEmpty(obj.ChildClassCd) || m_Repository.IsInheritedFrom(classCd, obj.ChildClassCd)) {
                result.Add(obj);
              }
            }
          }
        }        
      }
      return result;
    }
    protected virtual void DoAfterLoadProperties() {
    }
    public static string ExtractObjectName(string path) {
      // A trailing backslash is stripped and the search repeated, so "A\B\" gives "B"; a path with
      // no backslash is returned unchanged.
      if(path.IndexOf("\\") >= 0) {
        if(!path.EndsWith("\\")) {
          return path.Substring(path.LastIndexOf("\\") + 1);
        }
        return ExtractObjectName(path.Substring(0, path.Length - 1));
      }
      return path;
    }
    ///<param name="element">it's important to search for an object in the document, not in an external element</param>
    public static XmlElement FindXmlObjectElement(XmlElement element, string objectId) {
      if(element != null && !CxUtils.IsEmpty(objectId)) {
        if(CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID) == objectId) {
          return element;
        }
        foreach(XmlNode node in element.ChildNodes) {
          if(node is XmlElement) {
            XmlElement subEl = FindXmlObjectElement((XmlElement)node, objectId);
            if(subEl != null) {
              return subEl;
            }
          }
        }
      }
      return null;
    }
    public static XmlElement FindXmlObjectElement(XmlDocument doc, string objectId) {
      if(doc != null && !CxUtils.IsEmpty(objectId)) {
        return FindXmlObjectElement(doc.DocumentElement, objectId);
      }
      return null;
    }
    /// <param name="separator">string separating each property including the last</param>
    public virtual string GetPropertyListDescription(string separator, bool addCaptions) {
      StringBuilder result = new StringBuilder();
      for(int i = 0; i < PropertyCount; i++) {
        CxAbstractProperty prop = GetProperty(i);
        if(!prop.IsHidden && !prop.IsPredefined) {
          result.Append(addCaptions? prop.Caption + ": ": "");
          result.Append(prop.Value != null? prop.Value.ToString(): "");
          result.Append(separator);
        }
      }
      string s = result.ToString();
      // Each kept property is followed by the separator, and the final one is trimmed. Hidden and
      // predefined properties are left out.
      return CxUtils.TrimSuffix(s, separator);
    }
    protected internal virtual object ChangePropertyValue(CxAbstractProperty p, object newValue) {
      return newValue;
    }
    protected void SetModificationDate(DateTime newValue) {
    }
    protected internal void SetSaveDate(DateTime newValue) {
      m_SaveDate = newValue;
    }
    /// <summary>
    /// This is important to prohibit dependencies for the object while searching for all references. For example, if this flag is false, the field Application in this class will not be included to the list of references even if it set to any possible app.
    /// </summary>
    /// <returns></returns>
    protected virtual bool GetCanBeReferenced() {
      return Repository.CanBeReferenced(ClassCd);
    }
    /// <summary>
    /// Contains all groupped global own actions. Includes also a list for the application. Every group contains at least one action.
    /// </summary>
    /// <returns>A list of CxRepositoryAction lists.</returns>
    public IList GetGlobalActions() {
      IList result = new ArrayList();
      Hashtable ht = new Hashtable();
      // Walks from this object up through its parents; the first action with a given code wins, so
      // a child's action hides a parent's or the application's action with the same code.
      for(CxRepositoryObject obj = this; obj != null; obj = obj.Parent) {
        foreach(CxRepositoryAction action in obj.GetOwnGlobalActions()) {
          if(!ht.ContainsKey(action.Code)) {
            result.Add(action);
            ht[action.Code] = action;
          }
        }
      }
      // Application actions are added last and only for codes not already taken by the object
      // chain.
      if(Application != null) {
        foreach(CxRepositoryAction action in Application.GetGlobalActions()) {
          if(!ht.ContainsKey(action.Code)) {
            result.Add(action);
            ht[action.Code] = action;
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Contains all own global actions. Does not include actions list for the application.
    /// </summary>
    /// <returns>A list of CxRepositoryAction objects.</returns>
    protected IList GetOwnGlobalActions() {
      //! do not call here GetActions because for this list can be requested for an object class before the repository is fully constructed
      return m_GlobalActions;
    }
    /// <summary>
    /// Is needed to make the object persistent or not for the Undo/Redo purpose. Should not take in account an object's status - is it copy, template etc. If the object is stored, then its state can be persisted if a corresponding global flag is on.
    /// </summary>
    /// <returns></returns>
    protected virtual bool GetIsValidStatePersistent() {
      // Objects that are not storable, or have no application, never keep their state for
      // Undo/Redo.
      if(!IsStorable || Application == null) {
        return false;
      }
      return Application.IsValidStatePersistent;
    }

    #region validations
    public static IList FindValidationMessages(IList validationResult, CxRepositoryObject obj, NxValidationMessageFilter filter) {
      IList result = new ArrayList();
      if(validationResult != null && obj != null) {
        foreach(CxValidationResultRecord rec in validationResult) {
          if(rec.Object == obj) {
            // Records are matched by reference to the object; errors are added before warnings.
            if((filter & NxValidationMessageFilter.Error) != 0 && rec.Errors != null && rec.Errors.Count > 0) {
              ((ArrayList)result).AddRange(rec.Errors);
            }
            if((filter & NxValidationMessageFilter.Warning) != 0 && rec.Warnings != null && rec.Warnings.Count > 0) {
              ((ArrayList)result).AddRange(rec.Warnings);
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Returns a list of message IDs, enabling to use CxMessages.GetMessageText to obtain a readable String. There can be several validation which were executed consequently for the object and for its' parents. This method searches for the results and for the objects' parents results as well. The most common filter will be (NxValidationMessageFilter.Error | NxValidationMessageFilter.Warning).
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    public IList FindValidationMessages(NxValidationMessageFilter filter) {
      Hashtable ht = new Hashtable();
      ArrayList result = new ArrayList();
      for(CxRepositoryObject obj = this; obj != null; obj = obj.Parent) {
        // Every ancestor's result is searched for messages about this object, not about the
        // ancestor. Duplicate message ids are kept once, in first-found order.
        IList msgs = FindValidationMessages(obj.ValidateResult, this, filter);
        foreach(string s in msgs) {
          if(ht[s] == null) {
            result.Add(s);
            ht[s] = true;
          }
        }
      }
      return result;
    }
    #endregion
    public virtual bool GetIsActionInitiallyChecked(CxRepositoryAction action, bool currentState) {
      return currentState;
    }
    public string ReplaceCaptionParams(string caption) {
      // Replacement values are computed once and cached; later changes to the class, child class
      // or application caption are not picked up.
      if(m_ReplacementValues == null) {
        string clsVal = ClassCaption;
        string childClsVal = "";
        string appVal = Application != null? Application.MarketName: "";
        if(!CxUtils.IsEmpty(ChildClassCd)) {
          childClsVal = Repository.GetClassCaption(ChildClassCd);
        }
        m_ReplacementValues = new string[] {clsVal, childClsVal, appVal};
      }
      return CxUtils.Replace(caption, m_ReplacementNames, m_ReplacementValues);
    }
    public static string ReplaceCaptionParams(CxRepositoryObject obj, string caption) {
      if(obj != null) {
        return obj.ReplaceCaptionParams(caption);
      } else {
        // With no object every placeholder is replaced by an empty string.
        string[] emptyArr = new string[m_ReplacementNames.Length];
        for(int i = 0; i < emptyArr.Length; i++) {
          emptyArr[i] = "";
        }
        return CxUtils.Replace(caption, m_ReplacementNames, emptyArr);
      }
    }
    public static bool ContainsPlaceholders(string caption) {
      return CxUtils.Contains(caption, m_ReplacementNames);
    }

    #region additional loops for all children and references
    /// <summary>
    /// Returns a list of recurrently loaded children for the object. References are not searched for here. The result list is new for every call.
    /// </summary>
    /// <returns></returns>
    public IList GetAllChildren() {
      ArrayList result = new ArrayList();
      // Only active children are followed. Children come before grandchildren at each level: a
      // child is added, then after all siblings the subtrees follow.
      CxRepositoryObject[] children = ActiveObjects;
      if(children != null) {
        result.AddRange(children);
        foreach(CxRepositoryObject child in children) {
          result.AddRange(child.GetAllChildren());
        }
      }
      return result;
    }
    public IList GetSelfAndChildren() {
      ArrayList result = new ArrayList();
      result.Add(this);
      result.AddRange(GetAllChildren());
      return result;
    }
    /// <summary>
    /// To get a list of all repository objects which this object and its' children are referenced to. This list might have repetitions, so it's recommended to make it distinct. Usually, this method is called for a big repository object: all objects which are stored inside - are searched for references. Usually used for dependency reports, to obtain all the objects which will be exported to XML. 
    /// </summary>
    public ICollection FindReferencesForAllChildren() {
      return FindReferencesForList(GetAllChildren());
    }
    /// <summary>
    /// Uses also recursive method.
    /// </summary>
    /// <returns></returns>
    public ICollection FindReferencesForSelfAndChildren() {
      return FindReferencesForList(GetSelfAndChildren());
    }
    /// <summary>
    /// Uses also recursive method.
    /// </summary>
    /// <returns></returns>
    public ICollection FindReferencesForList(IList objList) {
      ArrayList result = new ArrayList();
      if(objList != null) {
        foreach(CxRepositoryObject obj in objList) {
          result.AddRange(obj.FindReferences());
        }
      }
      return result;
    }
    public ICollection FindReferencePropertiesForAllChildren() {
      return FindReferencePropertiesForList(GetAllChildren());
    }
    public ICollection FindReferencePropertiesForSelfAndChildren() {
      return FindReferencePropertiesForList(GetSelfAndChildren());
    }
    public ICollection FindReferencePropertiesForList(IList objList) {
      ArrayList result = new ArrayList();
      if(objList != null) {
        foreach(CxRepositoryObject obj in objList) {
          result.AddRange(obj.FindReferenceProperties());
        }
      }
      return result;
    }
    /// <summary>
    /// Builds a recurrent list of references. Object itself does not present in the result.
    /// </summary>
    /// <returns></returns>
    public ICollection FindReferencesRecurrent() {
      Hashtable foundRefs = new Hashtable();
      return FindReferencesRecurrent(foundRefs);
    }
    public ICollection FindReferencePropertiesRecurrent() {
      Hashtable foundRefs = new Hashtable();
      return FindReferencePropertiesRecurrent(foundRefs);
    }
    /// <summary>
    /// foundRefs is shared through the whole walk, so each object is added and descended once; this
    /// stops cycles between references. The object itself can still appear if it is referenced
    /// back.
    /// </summary>
    protected ICollection FindReferencesRecurrent(Hashtable foundRefs) {
      ArrayList result = new ArrayList();
      IList refs = FindReferences();
      if(refs != null) {
        ArrayList currList = new ArrayList();
        foreach(CxRepositoryObject obj in refs) {
          if(!foundRefs.ContainsKey(obj)) {
            currList.Add(obj);
            foundRefs.Add(obj, true);
          }
        }
        result.AddRange(currList);
        foreach(CxRepositoryObject obj in currList) {
          result.AddRange(obj.FindReferencesRecurrent(foundRefs));
        }
      }
      return result;
    }
    protected ICollection FindReferencePropertiesRecurrent(Hashtable foundRefs) {
      ArrayList result = new ArrayList();
      IList refs = FindReferenceProperties();
      if(refs != null) {
        ArrayList currList = new ArrayList();
        foreach(CxAbstractProperty prop in refs) {
          // Properties without an owner are skipped, since the walk continues through the owner.
          if(!foundRefs.ContainsKey(prop) && prop.Owner != null) {
            currList.Add(prop);
            foundRefs.Add(prop, true);
          }
        }
        result.AddRange(currList);
        foreach(CxAbstractProperty prop in currList) {
          result.AddRange(prop.Owner.FindReferencePropertiesRecurrent(foundRefs));
        }
      }
      return result;
    }
    /// <summary>
    /// Builds a list of repository objects, which are referenced to objects from the list. References to internal list objects (children of each object) are also included.
    /// </summary>
    /// <param name="objList"></param>
    /// <returns></returns>
    public ICollection FindReferencesRecurrentForList(IList objList) {
      // One shared table across the whole list, so an object referenced from several list members
      // appears only once in the result.
      Hashtable foundRefs = new Hashtable();
      ArrayList result = new ArrayList();
      if(objList != null) {
        foreach(CxRepositoryObject obj in objList) {
          result.AddRange(obj.FindReferencesRecurrent(foundRefs));
        }
      }
      return result;
    }
    public ICollection FindReferencePropertiesRecurrentForList(IList objList) {
      Hashtable foundRefs = new Hashtable();
      ArrayList result = new ArrayList();
      if(objList != null) {
        foreach(CxRepositoryObject obj in objList) {
          result.AddRange(obj.FindReferencePropertiesRecurrent(foundRefs));
        }
      }
      return result;
    }
    /// <summary>
    /// To get a list of all repository objects which this object and its' children are referenced to. Reference can be found for the objects themselves: a reference is for a source object itself rather than to its children. The list is constructed in such a way, that each reference is included only one time.
    /// </summary>
    public ICollection FindReferencesRecurrentForAllChildren() {
      return FindReferencesRecurrentForList(GetAllChildren());
    }
    /// <returns>IList plus doesn't allow to recurrently add references to already added object - prevents cyclic</returns>
    public ICollection FindReferencePropertiesRecurrentForAllChildren() {
      return FindReferencePropertiesRecurrentForList(GetAllChildren());
    }
    public ICollection FindReferencePropertiesRecurrentForSelfAndChildren() {
      return FindReferencePropertiesRecurrentForList(GetSelfAndChildren());
    }
    #endregion

    #region property friendly accessors
    /// <summary>
    /// Unknown property names give null on read and are silently ignored on write, unlike the
    /// indexers.
    /// </summary>
    public object GetPropertyValue(string propName) {
      CxAbstractProperty prop = FindProperty(propName);
      if(prop == null) {
        return null;
      } else {
        return prop.Value;
      }
    }
    public void SetPropertyValue(string propName, object propValue) {
      CxAbstractProperty prop = FindProperty(propName);
      if(prop != null) {
        prop.Value = propValue;
      }
    }
    #endregion

    #region lock/unlock
    public bool GetIsObjectAvailable(CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options) {
      return this.Repository.Reader.GetIsObjectAvailable(Id, lockInfo, lockedByInfo, options);
    }
    public bool GetIsObjectAvailable(CxLockAbstract lockInfo, CxLockerInfo lockedByInfo) {
      return GetIsObjectAvailable(lockInfo, lockedByInfo, lockInfo.Options);
    }
    /// <summary>
    /// Method attempts to lock an object in the repository.
    /// </summary>
    /// <returns>True if an attempt was successfull.</returns>
    public bool Lock(CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options) {
      bool result;
      // Objects never stored in the database need no lock and always count as locked successfully;
      // UnLock likewise does nothing for them.
      if(IsPresentInRepository) {
        try {
          result = this.Repository.Reader.LockObject(Id, lockInfo, lockedByInfo, options);
        }
        catch(Exception x) {
          //the object might have been deleted by another user and it cannot be shown to the current user
          if (x.Message.IndexOf("R_Object_Locks_Objects") >= 0) {
            throw new ExIncapsulatedException(DisplayCaption + " was deleted by another user.", x);
          }
          else {
            throw;
          }
        }
      }
      else {
        result = true;
      }
      return result;
    }
    ///<remarks>
    ///The options are default ones from lockInfo.
    ///</remarks>
    public bool Lock(CxLockAbstract lockInfo, CxLockerInfo lockedByInfo) {
      return Lock(lockInfo, lockedByInfo, lockInfo.Options);
    }
    public void UnLock(CxLockAbstract lockInfo, NxLockOptions options) {
      if(IsPresentInRepository) {
        this.Repository.Reader.UnLockObject(Id, lockInfo, options);
      }
    }
    public void UnLock(CxLockAbstract lockInfo) {
      UnLock(lockInfo, lockInfo.Options);
    }
    /// <summary>
    /// Returns false for a new object and always true for an object loaded from the database.
    /// </summary>
    /// <returns></returns>
    protected bool GetIsPresentInRepository() {
      // Created and Inserted states mean the object has no database row yet.
      return IsStorable && (UpdateState != NxRepositoryObjectUpdateState.Created && UpdateState != NxRepositoryObjectUpdateState.Inserted);
    }
    /// <summary>
    /// Typically for requests from the intranet user interface.
    /// Attempts to lock an object itself and its children.
    /// Throws exception when fails to lock.
    /// </summary>
    public void ReloadRecurrentWithLock() {
      CxLockerInfo lockerInfo = new CxLockerInfo();
      // A read lock is held only while refreshing and loading children, and is always released in
      // the finally block, even if loading fails.
      if(!Lock(new CxLockRead(), lockerInfo)) {
        throw new ExException(DisplayCaption + " cannot be loaded from the repository database, because it is locked by another user" + (CxUtils.NotEmpty(lockerInfo.WorkstationName)? " (workstation '" + lockerInfo.WorkstationName + "')": "") + ".\r\nPlease wait few minutes and try again.");
      }
      try {
        Refresh();
        LoadAllChildren();
      }
      finally {
        UnLock(new CxLockRead());
      }
    }
    protected bool GetIsLockedByAnotherUser() {
      // A lock held by another user on any ancestor makes this object read only as well.
      for(CxRepositoryObject obj = this; obj != null; obj = obj.Parent) {
        if(obj.m_IsLockedByAnotherUser) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Locks the object exclusively and reloads it with its children.
    /// Use the recusive method sparingly.
    /// </summary>
    public void LockExclusive() {
      // Calling again while already locked, or after disposal, does nothing.
      if(!IsDisposed && !this.m_IsExclusivelyLocked) {
        // Cleared first so a previous failure does not keep the object read only if this attempt
        // succeeds.
        m_IsLockedByAnotherUser = false;
        bool lockOk = false;
        CxLockerInfo lockerInfo = new CxLockerInfo();
        CxLockExclusive l = new CxLockExclusive();
        lockOk = Lock(l, lockerInfo);
        if(!lockOk) {
          bool doOverride = false;
          if(this.Repository != null) {
            CxExclusiveLockFailedEventArgs args = new CxExclusiveLockFailedEventArgs(this, l, lockerInfo);
            // Listeners may set OverrideLock; then the lock is retried once with the Override
            // option, taking the lock from its current holder.
            this.Repository.DoOnExclusiveLockFailed(this, args);
            doOverride = args.OverrideLock;
          }
          if(doOverride) {
            lockOk = Lock(l, lockerInfo, l.Options | NxLockOptions.Override);
          }
        }
        if(lockOk) {
          // Reloaded after locking so edits start from the current database state and not from
          // data another user may have changed.
          ReloadRecurrentWithLock();
          // The static table records every exclusively locked object, so ReleaseAllExclusiveLocks
          // can free them all.
          m_ExclusiveLocks[this] = true;
          m_IsExclusivelyLocked = true;
        } else {
          // Marks the object and, through GetIsLockedByAnotherUser, all its children as read only
          // before throwing.
          m_IsLockedByAnotherUser = true;
          throw new ExExclusiveLockException(this,
            this.DisplayCaption + " cannot be exclusively locked, because it is already locked by another user" + (CxUtils.NotEmpty(lockerInfo.WorkstationName)? " (workstation '" + lockerInfo.WorkstationName + "')": "") + ".\r\n" + this.DisplayCaption + " is available in readonly mode."
          );
        }
      }
    }

    /// <summary>
    /// Unlike LockExclusive there is no override attempt and no reload, as a new object has nothing
    /// to reload.
    /// </summary>
    public void LockNewObjectExclusive() {
      if(!IsDisposed && !this.m_IsExclusivelyLocked) {
        m_IsLockedByAnotherUser = false;
        bool lockOk = false;
        CxLockerInfo lockerInfo = new CxLockerInfo();
        CxLockExclusive l = new CxLockExclusive();
        lockOk = Lock(l, lockerInfo);
        if(lockOk) {
          m_ExclusiveLocks[this] = true;
          m_IsExclusivelyLocked = true;
        } else {
          m_IsLockedByAnotherUser = true;
          throw new ExExclusiveLockException(this,
            this.DisplayCaption + " cannot be exclusively locked, because it is already locked by another user" + (CxUtils.NotEmpty(lockerInfo.WorkstationName)? " (workstation '" + lockerInfo.WorkstationName + "')": "") + ".\r\n" + this.DisplayCaption + " is available in readonly mode."
          );
        }
      }
    }

    /// <summary>
    /// Do not call directly! See LockExclusive for details.
    /// </summary>
    public void UnLockExclusive() {
      if(m_IsExclusivelyLocked) {
        // Flags are cleared before the database call, so if UnLock throws the object is no longer
        // tracked as locked.
        m_IsExclusivelyLocked = false;
        m_ExclusiveLocks.Remove(this);
        UnLock(new CxLockExclusive());
      }
    }
    /// <summary>
    /// Releases the exclusive lock and suppresses any exceptions.
    /// </summary>
    public void ReleaseExclusiveLock() {
      try {
        UnLockExclusive();
      }
      catch {
      }
    }
    public static void ReleaseAllExclusiveLocks() {
      // Keys are copied first because each release removes its entry from m_ExclusiveLocks during
      // the loop.
      ArrayList keys = new ArrayList(m_ExclusiveLocks.Keys);
      foreach(CxRepositoryObject o in keys) {
        o.ReleaseExclusiveLock();
      }
    }
    #endregion

    #region properties
    public int PropertyCount {
      get {
        return m_Properties.Length;
      }
    }
    public object this[string name] {
      get {
        // GetProperty is used directly, so an unknown name is not turned into null as in
        // GetPropertyValue.
        return GetProperty(name).Value;
      }
      set {
        GetProperty(name).Value = value;
      }
    }
    public object this[int index] {
      get {
        return GetProperty(index).Value;
      }
      set {
        GetProperty(index).Value = value;
      }
    }
    public string Id {
      get {
        return m_Id;
      }
    }
    public string Name {
      get {
        return m_Name;
      }
      set {
        SetName(value);
      }
    }
    public string Description {
      get {
        return GetDescription();
      }
    }
    public string ClassCd {
      get {
        return m_Desc.ClassCd;
      }
    }
    public CxRepositoryObjectCollection LoadedObjects {
      get {
        return m_Objects;
      }
    }
    public CxRepositoryObjectCollection Objects {
      get {
        return GetObjects();
      }
    }
    public CxRepositoryObject[] VisibleObjects {
      get {
        return GetVisibleObjects();
      }
    }
    public CxRepositoryObject[] ActiveObjects {
      get {
        return GetActiveObjects();
      }
    }
    public CxRepositoryObject[] ActiveInEditModeObjects {
      get {
        return GetActiveInEditModeObjects();
      }
    }
    public NxRepositoryObjectUpdateState UpdateState {
      get {
        return m_UpdateState;
      }
    }
    public int Order {
      get {
        return m_Order;
      }
      set {
        SetOrder(value);
      }
    }
    public CxRepositoryObjectCollection ParentCollection {
      get {
        return m_ParentCollection;
      }
    }
    public bool ChildrenLoaded {
      get {
        // An object with nothing to load counts as loaded.
        return m_ChildrenLoaded || !m_HasChildrenToLoad;
      }
    }
    public bool HasChildrenToLoad {
      get {
        return m_HasChildrenToLoad;
      }
    }
    public bool HasVisibleChildrenToLoad {
      get {
        return m_HasVisibleChildrenToLoad;
      }
    }
    public bool HasChildren {
      get {
        return GetHasChildren();
      }
    }
    public bool HasVisibleChildren {
      get {
        return GetHasVisibleChildren();
      }
    }
    public bool HasLoadedChildren {
      get {
        return GetHasLoadedChildren();
      }
    }
    public bool HasVisibleLoadedChildren {
      get {
        return GetHasVisibleLoadedChildren();
      }
    }
    public NxChildrenLoadLevel ChildrenLoadLevel {
      get {
        return m_ChildrenLoadLevel;
      }
    }
    public DateTime CreationDate {
      get {
        return m_CreationDate;
      }
    }
    public DateTime ModificationDate {
      get {
        return m_ModificationDate;
      }
    }
    public string ClassCaption {
      get {
        return m_Desc.ClassCaption;
      }
    }
    public CxRepositoryApplication Application {
      get {
        return GetApplication();
      }
    }
    public object Tag {
      get {
        return m_Tag;
      }
      set {
        m_Tag = value;
      }
    }
    public string ChildClassCd {
      get {
        return GetChildClassCd();
      }
    }
    public string AssemblyName {
      get {
        return m_Desc.AssemblyName;
      }
    }
    public CxRepositoryObject Parent {
      get {
        return m_Parent;
      }
      set {
        SetParent(value);
      }
    }
    public CxRepository Repository {
      get {
        return m_Repository;
      }
    }
    public bool IsReadOnly {
      get {
        // Read only either by its own setting or because it or any ancestor is locked by another
        // user; the setter only changes the first.
        return GetIsReadOnly() || GetIsLockedByAnotherUser();
      }
      set {
        SetIsReadOnly(value);
      }
    }
    public bool IsPermanentReadOnly {
      get {
        return GetIsReadOnly();
      }
    }
    public char ImportBehavior {
      get {
        return GetImportBehavior();
      }
    }
    public bool IsHidden {
      get {
        return GetIsHidden();
      }
      set {
        SetIsHidden(value);
      }
    }
    public bool IsVisible {
      get {
        return GetIsVisible();
      }
    }
    public bool IsVisibleInEditMode {
      get {
        return GetIsVisibleInEditMode();
      }
    }
    public CxRepositoryActionCollection Actions {
      get {
        // Actions are built lazily on first access.
        if(m_Actions == null) {
          m_Actions = new CxRepositoryActionCollection();
          InitActions(m_Desc);
        }
        return m_Actions;
      }
    }
    public Hashtable ExtendedProperties {
      get {
        if(m_ExtendedProperties == null) {
          m_ExtendedProperties = new Hashtable();
        }
        return m_ExtendedProperties;
      }
    }
    public IList AllProperties {
      get {
        return GetAllProperties();
      }
    }
    public IList VisibleProperties {
      get {
        return GetVisibleProperties();
      }
    }
    public IList EditableProperties {
      get {
        return GetEditableProperties();
      }
    }
    public IList StorableProperties {
      get {
        return GetStorableProperties();
      }
    }
    public bool IsPosted {
      get {
        return m_IsPosted;
      }
    }
    public bool IsTemporary {
      get {
        return m_IsTemporary;
      }
    }
    public bool IsStorable {
      get {
        return GetIsStorable();
      }
    }
    public bool IsIncludedToDataTable {
      get {
        return GetIsIncludedToDataTable();
      }
    }
    public bool IsActive {
      get {
        return GetIsActive();
      }
    }
    public bool IsActiveInEditMode {
      get {
        return GetIsActiveInEditMode();
      }
    }
    public bool IsModified {
      get {
        return GetIsModified();
      }
    }
    public bool IsModifiedObjectOrChildren {
      get {
        return GetIsModifiedObjectOrChildren();
      }
    }
    public int Index {
      get {
        return GetIndex();
      }
      set {
        SetIndex(value);
      }
    }
    public int MaxIndex {
      get {
        return GetMaxIndex();
      }
    }
    #endregion
  }
}
