/*
 * Imports repository objects from XML export documents and writes them back out as XML. PutXml
 * resets the import state, checks the main element, and places each object from the document's
 * Dependencies section at a lookup location. It then adds the main element, or each of its
 * children, through PutXmlElement and AddXmlChild, which recurse via LoadFromXml. A per-object
 * import behaviour character decides whether each element reuses, merges with or copies an
 * existing object, or creates a new one. Objects met on this pass are recorded with their elements
 * so a second pass can load reference properties, apply object mappings and call DoAfterImport
 * once everything exists. Export goes the other way: GetXmlElement recurses over active children
 * and shortens each child's display path relative to its parent.
 */
using System;
using System.Collections;
using System.Data.OracleClient;
using System.Xml;
using DalvoTra.Utils;
using DalvoTra.Data;

namespace DalvoTra.Repository
{
	public partial class CxRepositoryObject: IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, DalvoTra.Utils.IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
	{
		/// <summary>
		/// Matches Path entries from last to first against this object's ancestors, starting at
		/// Parent. For Path [A, B] the parent must inherit from B and the grandparent from A. The
		/// ancestor left after that decides the result: with none left it succeeds only when
		/// ScopeClassCd is empty. With one left it succeeds when ScopePropertyCd is set, or when
		/// ScopeClassCd is set and that ancestor inherits from it. A null location is never
		/// correct.
		/// </summary>
		bool IsCorrectLookupLocation(CxLookupLocation l)
		{
			if(l == null) return false;
			CxRepositoryObject p = this.Parent;
			for(int i = l.Path.Count-1; i >= 0; i--)
			{
				if(p == null) return false;
				if(!p.IsInheritedFrom(l.Path[i].ToString())) return false;
				p = p.Parent;
			}
			if(p == null && CxUtils.IsEmpty(l.ScopeClassCd)) return true;
			if(p != null && CxUtils.IsEmpty(l.ScopePropertyCd) && CxUtils.NotEmpty(l.ScopeClassCd) && p.IsInheritedFrom(l.ScopeClassCd)) return true;
			if(p != null && CxUtils.NotEmpty(l.ScopePropertyCd)) return true;
			return false;
		}

		/// <summary>
		/// Splits the path at backslashes from the end and compares each segment with the Name of
		/// this object, then its parent, and so on. "A\\B\\C" needs this object named C, its parent
		/// B and its grandparent A. If the ancestor chain ends first, the remaining segments are
		/// not compared and the result is true. An empty path is false.
		/// </summary>
		public bool IsPathValid(string path)
		{
			if(CxUtils.IsEmpty(path)) return false;
			CxRepositoryObject p = this;
			string name = "";
			while(path != "" && p != null)
			{
				if(path.LastIndexOf("\\") >= 0)
				{
					name = path.Substring(path.LastIndexOf("\\")+1);
					path = path.Substring(0, path.LastIndexOf("\\"));
				}
				else
				{
					name = path;
					path = "";
				}
				if(p.Name != name) return false;
				p = p.Parent;
			}
			return true;
		}

		/// <summary>
		/// Climbs until it reaches an ancestor inheriting from parentClassCd, or the root, and
		/// prepends the names of the ancestors passed on the way. The stopping ancestor's name is
		/// added only when inclParentName is set. For C under B under A, where only A inherits,
		/// (inclName true, inclParentName false) gives "B\\C". If this object already inherits, the
		/// loop does not run and the result is its own name or "".
		/// </summary>
		public string GetPath(string parentClassCd, bool inclName, bool inclParentName)
		{
			CxRepositoryObject p = this;
			string path = inclName? p.Name: "";
			while(!p.IsInheritedFrom(parentClassCd) && p.Parent != null)
			{
				p = p.Parent;
				if(!p.IsInheritedFrom(parentClassCd) || inclParentName) path = (path == "")? p.Name: p.Name + "\\" + path;
			}
			return path;
		}

		/// <summary>
		/// Same climb as GetPath but joins class codes instead of names; it is used to record
		/// renamed objects.
		/// </summary>
		string GetClassPath(string parentClassCd, bool inclName, bool inclParentName)
		{
			CxRepositoryObject p = this;
			string path = inclName? p.ClassCd: "";
			while(!p.IsInheritedFrom(parentClassCd) && p.Parent != null)
			{
				p = p.Parent;
				if(!p.IsInheritedFrom(parentClassCd) || inclParentName) path = (path == "")? p.ClassCd: p.ClassCd + "\\" + path;
			}
			return path;
		}

		/// <summary>
		/// Treats the rename as a duplicate, so a unique name is generated from the imported one.
		/// </summary>
		protected void DoOnImportNameChanged(string oldName)
		{
			DoOnImportNameChanged(oldName, NxNameChangeReason.Duplicated, null);
		}

		/// <summary>
		/// For duplicates, first derives a unique name; an exception there is swallowed and the
		/// name stays as it was. The `if` covers only the try statement. The repository handler and
		/// then the ai event may each replace newName, and the object is renamed only if the final
		/// value differs.
		/// </summary>
		protected virtual void DoOnImportNameChanged(string oldName, NxNameChangeReason changeReason, Exception incorrectNameException)
		{
			if(changeReason == NxNameChangeReason.Duplicated)
			try
			{
				this.Name = this.GetUniqueName(oldName);
			}
			catch(Exception ex)
			{
			}
			string newName = this.Name;
			this.Repository.DoOnImportNameChanged(this, oldName, ref newName, changeReason, incorrectNameException);
			if(this.ai != null)
			{
				CxRepositoryObjectImportNameChangedEventArgs e = new CxRepositoryObjectImportNameChangedEventArgs(this, oldName, newName, changeReason, incorrectNameException);
				this.ai(this, e);
				newName = e.NewName;
			}
			if(this.Name != newName) this.Name = newName;
			if(m_ImportObjectNamesChanged == null) m_ImportObjectNamesChanged = new ArrayList();
			// Records the rename for the current import, pairing the class path with the path the
			// object would have had under its old name.
			m_ImportObjectNamesChanged.Add(new CxImportObjectNameChanged(this.GetClassPath("", false, true), this.GetPath("", false, false) + "\\" + oldName, oldName, newName));
		}

		/// <summary>
		/// The repository handler runs first; the ak event can then supply a location, which
		/// replaces the one already in dependencyLocation only when it is non-null.
		/// </summary>
		protected internal virtual void DoOnImportDependencyLocationNotFound(XmlDocument document, IList lookupLocationElements, XmlElement dependencyElement, ref CxRepositoryObject dependencyLocation)
		{
			this.Repository.DoOnImportDependencyLocationNotFound(this, document, lookupLocationElements, dependencyElement, ref dependencyLocation);
			if(this.ak != null)
			{
				CxImportDependencyLocationNotFoundEventArgs e = new CxImportDependencyLocationNotFoundEventArgs(this, document, lookupLocationElements, dependencyElement);
				this.ak(this, e);
				if(e.DependencyLocation != null) dependencyLocation = e.DependencyLocation;
			}
		}

		/// <summary>
		/// Hook run after a child is created from XML, before it is posted and before its
		/// properties are loaded.
		/// </summary>
		protected virtual void DoAfterChildCreatedXml(CxRepositoryObject obj)
		{
		}

		/// <summary>
		/// Registers each object once per import, keeping the element for the reference-fixing pass
		/// and mapping its export id. A repeated call for the same object is ignored, so the first
		/// element stays in effect.
		/// </summary>
		private void ImportProcessObject(CxRepositoryObject obj, XmlElement element)
		{
			if(m_ImportObjectsProcessed == null) m_ImportObjectsProcessed = new ArrayList();
			if(m_ImportObjectsProcessedTable == null) m_ImportObjectsProcessedTable = new Hashtable();
			if(!m_ImportObjectsProcessedTable.ContainsKey(obj))
			{
				CxImportObjectProcessed r = new CxImportObjectProcessed(obj, element);
				m_ImportObjectsProcessed.Add(r);
				m_ImportObjectsProcessedTable.Add(obj, r);
				AddImportIdResolved(CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID), obj);
			}
		}

		/// <summary>
		/// Lets a subclass pick the class code used for a child element; by default it is the
		/// element name.
		/// </summary>
		protected virtual string GetClassCodeForXmlChild(XmlElement element, string classCd)
		{
			return classCd;
		}

		private bool GetIsExportedIdRestored()
		{
			return ((m_ImportOptions & NxImportOptions.RestoreExportedId) != 0);
		}

		/// <summary>
		/// Called only when the RestoreExportedId option is set; an empty id leaves the current Id
		/// untouched.
		/// </summary>
		private void RestoreExportedId(XmlElement element)
		{
			string id = CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID);
			if(CxUtils.NotEmpty(id)) SetId(id);
		}

		/// <summary>
		/// Only for elements whose class import behaviour is 'S': it reuses the first active
		/// application-level object with the same class code and maps the export id to it;
		/// otherwise it returns null.
		/// </summary>
		private CxRepositoryObject ResolveApplicationRootDependencyObject(XmlElement element)
		{
			if(element != null && this.Application != null)
			{
				char importBehavior = this.GetImportBehavior(element.Name);
				if(importBehavior == 'S')
				{
					foreach(CxRepositoryObject o in this.Application.Objects)
						if(o.IsActive && o.ClassCd == element.Name)
						{
							string id = CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID);
							AddImportIdResolved(id, o);
							return o;
						}
				}
			}
			return null;
		}

		/// <summary>
		/// By default an existing object can stand in for a dependency element only when its class
		/// code equals the element name.
		/// </summary>
		protected virtual bool GetCanBeUsedAsImportDependencyObject(XmlElement dependencyElement)
		{
			return dependencyElement != null && this.ClassCd == dependencyElement.Name;
		}
		
		/// <summary>
		/// Looks for an existing child with the element's Name and decides whether to reuse it,
		/// load into it or create a new child. Every route that yields an object maps the export id
		/// to it, so later reference fixing can resolve it.
		/// </summary>
		private CxRepositoryObject AddXmlChild(XmlElement element)
		{
			if(element == null) return null;
			string exportId = CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID);
			bool isChildOfImportingElement = this.IsChildOfImportingElement(element);
			char importBehavior = this.GetImportBehavior(element.Name);
			CxRepositoryObject addedObj = FindObjectByName(CxXmlUtils.GetAttr(element, "Name"));
			if(IsObjectPredefined(addedObj))
			{
				AddImportIdResolved(exportId, addedObj);
				return addedObj;
			}
			// With no child of that name and behaviour 'S', the only child of the element's class
			// is reused, but only when exactly one exists.
			if(addedObj == null && importBehavior == 'S')
			{
				CxRepositoryObject[] objs = this.m_Repository.FindObjectsByClass(this.Objects, element.Name);
				if(objs != null && objs.Length == 1) 
					addedObj = objs[0];
			}
			// A dependency element from outside the importing element with behaviour 'D' gives up
			// the match unless the found object accepts it; a new child is then created in the
			// else branch.
			if(addedObj != null && !isChildOfImportingElement && importBehavior == 'D' && !addedObj.GetCanBeUsedAsImportDependencyObject(element)) addedObj = null;
			if(addedObj != null)
			{
				// From here on, the found object's own behaviour replaces the one looked up from
				// the element name.
				importBehavior = addedObj.ImportBehavior;
				if(importBehavior == 'M')
				{
					AddImportIdResolved(exportId, addedObj);
					return addedObj;
				}
				if(importBehavior == 'S')
				{
					if(isChildOfImportingElement) addedObj.LoadFromXml(element, new string[] {"Name"});
					else addedObj.LoadDependencyChildrenFromXml(element);
				}
				// At the root of a "Dep" section the object is only mapped; anywhere else it
				// continues as if its behaviour were 'D'.
				if(importBehavior == 'R')
				{
					if(IsRootDependencyElement(element))
					{
						AddImportIdResolved(exportId, addedObj);
						return addedObj;
					}
					importBehavior = 'D';
				}
				// Outside the importing element the existing object is reused and only the
				// children the import actually references are loaded. Inside it, a new child is
				// created instead, and the duplicate-name handler gives it a unique name derived
				// from the imported one.
				if(importBehavior == 'D')
				{
					if(!isChildOfImportingElement)
					{
						AddImportIdResolved(exportId, addedObj);
						addedObj.LoadDependencyChildrenFromXml(element);
						return addedObj;
					}

					addedObj = this.NewChild(GetClassCodeForXmlChild(element, element.Name));
					if(GetIsExportedIdRestored()) addedObj.RestoreExportedId(element);
					this.DoAfterChildCreatedXml(addedObj);
					addedObj.Post();
					addedObj.LoadFromXml(element, new string[] {"Name"});
					addedObj.DoOnImportNameChanged(CxXmlUtils.GetAttr(element, "Name"));
				}
			}
			else
			{
				// Elements matching no existing object are skipped here without mapping their
				// export id.
				if(importBehavior == 'M' && !isChildOfImportingElement) return null;
				if(importBehavior == 'R' && IsRootDependencyElement(element)) return null;

				addedObj = this.NewChild(GetClassCodeForXmlChild(element, element.Name));
				if(GetIsExportedIdRestored()) addedObj.RestoreExportedId(element);
				this.DoAfterChildCreatedXml(addedObj);
				addedObj.Post();

				// If the imported name is already used elsewhere, the new object is loaded without
				// Name and renamed as a duplicate.
				CxRepositoryObject objFromOtherApp = FindUsedObjectName(this, CxXmlUtils.GetAttr(element, "Name"), addedObj);
				if(objFromOtherApp == null)
				{
					try
					{
						addedObj.LoadFromXml(element);
					}
					catch(ExRepositoryObjectIncorrectNameException e)
					{
						// An invalid name is reported with reason Incorrect, so no unique name is
						// generated; handlers and the event may still supply one.
						addedObj.LoadFromXml(element, new string[] {"Name"});
						addedObj.DoOnImportNameChanged(CxXmlUtils.GetAttr(element, "Name"), NxNameChangeReason.Incorrect, e);
					}
				}
				else
				{
					addedObj.LoadFromXml(element, new string[] {"Name"});
					addedObj.DoOnImportNameChanged(CxXmlUtils.GetAttr(element, "Name"));
				}
			}
			AddImportIdResolved(exportId, addedObj);
			return addedObj;
		}

		private void LoadFromXml(XmlElement element)
		{
			LoadFromXml(element, null);
		}

		/// <summary>
		/// Registers the object, loads its properties and, when RestoreOrder is set, reads the
		/// order attribute, falling back to the current m_Order. Each child element is then added
		/// recursively before the after-children hook runs.
		/// </summary>
		private void LoadFromXml(XmlElement element, string[] excludedProperties)
		{
			if(element == null) return;
			ImportProcessObject(this, element);
			LoadPropertiesFrom(element, excludedProperties);
			if(     (m_ImportOptions & NxImportOptions.RestoreOrder) != 0
				&&  ImportBehavior != 'S'
				&&  ImportBehavior != 'M')
				SetOrder(CxUtils.ParseInt(CxXmlUtils.GetAttr(element, EXPORT_OBJECT_SQK), m_Order));

			foreach(XmlElement propertyElement in element.ChildNodes)
				AddXmlChild(propertyElement);
			DoAfterChildrenImported();
		}

		/// <summary>
		/// Adds only those child elements that the importing element references, directly or
		/// through a descendant; the hook runs only if at least one was added.
		/// </summary>
		private void LoadDependencyChildrenFromXml(XmlElement element)
		{
			if(element != null)
			{
				bool childrenImported = false;
				foreach(XmlElement child in element.ChildNodes)
				{
					if(GetIsDependencyUsed(child))
					{
						AddXmlChild(child);
						childrenImported = true;
					}
				}
				if(childrenImported) DoAfterChildrenImported();
			}
		}

		/// <summary>
		/// True when the element's class can be referenced and reference properties inside the
		/// importing element use its export id, or when any descendant qualifies. It is always
		/// false while no importing element is set.
		/// </summary>
		private bool GetIsDependencyUsed(XmlElement element)
		{
			if(element != null && m_ImportingElement != null)
			{
				string className = element.Name;
				if(this.Repository.CanBeReferenced(className))
				{
					string id = CxXmlUtils.GetAttr(element, EXPORT_OBJECT_ID);
					if(CxUtils.NotEmpty(id))
					{
						ArrayList p = new ArrayList();
						FindXmlReferenceProperties(m_ImportingElement, id, p);
						if(p.Count > 0)
						{
							return true;
						}
					}
				}
				foreach(XmlElement child in element.ChildNodes)
				{
					if(this.GetIsDependencyUsed(child))
					{
						return true;
					}
				}
			}
			return false;
		}

		protected virtual void DoAfterChildrenImported()
		{
		}

		/// <summary>
		/// Makes the same class decision as PutXmlElement without adding anything, throwing the
		/// same exceptions, so PutXml can reject the main element before any object is created.
		/// </summary>
		private void CheckXmlElementBeforePut(XmlElement element)
		{
			string classCd = GetClassCodeForXmlChild(element, element.Name);
			if((m_ImportOptions & NxImportOptions.NoChildClassChecking) != 0 || this.m_Repository.IsInheritedFrom(classCd, this.ChildClassCd))
				return;
			if(this.Parent != null) classCd = this.Parent.GetClassCodeForXmlChild(element, element.Name);
			else classCd = element.Name;
			if(this.ImportBehavior == 'S' && this.m_Repository.IsInheritedFrom(classCd, this.ClassCd)) return;
			if(this.ImportBehavior == 'D' || this.ImportBehavior == 'R')
				if(this.Parent != null)
				{
					if(this.m_Repository.IsInheritedFrom(classCd, this.Parent.ChildClassCd)) return;
					else throw new ExImportInvalidChildClassException(this.Parent, GetExportDisplayPath(element));
				}
				else throw new ExImportNewObjectException(this, GetExportDisplayPath(element), "Object could not be added, parent object could not be found.");
			else throw new ExImportInvalidChildClassException(this, GetExportDisplayPath(element));
		}

		protected virtual void ValidateXmlElementBeforePut(XmlElement element)
		{
		}

		/// <summary>
		/// Routes an element one of three ways. It is added as a child when its class fits
		/// ChildClassCd, or when class checking is off. It is merged into this object itself when
		/// this object's behaviour is 'S' and the class inherits from its own. Otherwise it is
		/// added to Parent as a sibling when behaviour is 'D' or 'R'. In the fallback the class
		/// code is re-derived through the parent's hook.
		/// </summary>
		private CxRepositoryObject PutXmlElement(XmlElement element)
		{
			CxRepositoryObject addedObj = null;
			if(element == null) return addedObj;
			string classCd = GetClassCodeForXmlChild(element, element.Name);
			if((m_ImportOptions & NxImportOptions.NoChildClassChecking) != 0 || this.m_Repository.IsInheritedFrom(classCd, this.ChildClassCd))
				addedObj = AddXmlChild(element);
			else
			{
				if(this.Parent != null) classCd = this.Parent.GetClassCodeForXmlChild(element, element.Name);
				else classCd = element.Name;
				if(this.ImportBehavior == 'S' && this.m_Repository.IsInheritedFrom(classCd, this.ClassCd))
				{
					this.LoadFromXml(element, new string[] {"Name"});
					addedObj = this;
				}
				else if(this.ImportBehavior == 'D' || this.ImportBehavior == 'R')
					if(this.Parent != null)
					{
						if(this.m_Repository.IsInheritedFrom(classCd, this.Parent.ChildClassCd))
							addedObj = this.Parent.AddXmlChild(element);
						else throw new ExImportInvalidChildClassException(this.Parent, GetExportDisplayPath(element));
					}
					else throw new ExImportNewObjectException(this, GetExportDisplayPath(element), "Object could not be added, parent object could not be found.");
				else throw new ExImportInvalidChildClassException(this, GetExportDisplayPath(element));
			}
			return addedObj;
		}

		protected static bool ImportIsObjectProcessed(CxRepositoryObject obj)
		{
			return (FindImportObjectProcessed(obj) != null);
		}

		/// <summary>
		/// Returns null unless an import has filled the processed tables.
		/// </summary>
		protected static CxImportObjectProcessed FindImportObjectProcessed(CxRepositoryObject obj)
		{
			if(m_ImportObjectsProcessed != null && m_ImportObjectsProcessedTable != null)
				return (CxImportObjectProcessed)m_ImportObjectsProcessedTable[obj];
			return null;
		}

		/// <summary>
		/// The repository handler runs before the aj event; both receive the same list of objects
		/// to map.
		/// </summary>
		protected virtual void DoImportMapObjects()
		{
			m_Repository.DoOnImportMapObjects(this, m_ImportObjectsToMap);
			if(this.aj != null)
			{
				CxRepositoryObjectImportMapObjectsEventArgs e = new CxRepositoryObjectImportMapObjectsEventArgs(this, m_ImportObjectsToMap);
				this.aj(this, e);
			}
		}
		
		/// <summary>
		/// Second pass: reference properties are loaded only after every imported object exists, so
		/// references between objects in the same document can resolve through the mapped export
		/// ids.
		/// </summary>
		private void ImportFixReferences()
		{
			m_Pass = 2;
			if(m_ImportObjectsProcessed == null || m_ImportObjectsProcessed.Count == 0) return;
			foreach(CxImportObjectProcessed p in m_ImportObjectsProcessed)
				if(p.Object != null) 
					p.Object.LoadRefPropertiesFrom(p.Element);
		}

		/// <summary>
		/// A mapped value is assigned only when the property's current object differs from it.
		/// </summary>
		private void ImportFixMapedReferences()
		{
			if(m_ImportObjectsToMap != null)
				foreach(CxImportObjectToMap r in m_ImportObjectsToMap)
				{
					if(r.Property.Object != r.NewValue)
						r.Property.Value = r.NewValue;
				}
		}

		/// <summary>
		/// True when the element is the importing element or lies anywhere below it.
		/// </summary>
		private bool IsChildOfImportingElement(XmlElement element)
		{
			if(m_ImportingElement != null)
				for(XmlNode n = element; n != null; n = n.ParentNode)
					if(n == m_ImportingElement)
						return true;
			return false;
		}

		private bool IsRootDependencyElement(XmlElement element)
		{
			// A root dependency element sits directly under an element named "Dep".
			return element != null && element.ParentNode != null && element.ParentNode.Name == "Dep";
		}

		public static string GetXmlClassCd(XmlDocument doc)
		{
			if(doc != null)
			{
				XmlElement docElement = doc.DocumentElement;
				if(docElement != null)
				{
					string classCd = CxXmlUtils.GetAttr(docElement, "ObjectClassCd");
					// The class code is returned only if the document element also has a child
					// with that name; otherwise the result is "".
					if(CxUtils.NotEmpty(classCd) && docElement[classCd] != null) return classCd;
				}
			}
			return "";
		}

		protected XmlElement GetMainExportObjectElement(XmlDocument doc)
		{
			if(doc != null && doc.DocumentElement != null)
			{
				string classCd = CxXmlUtils.GetAttr(doc.DocumentElement, "ObjectClassCd");
				if(CxUtils.NotEmpty(classCd)) return doc.DocumentElement[classCd];
			}
			return null;
		}
		
		/// <summary>
		/// Runs a whole import and returns the number of objects processed. Step order matters:
		/// dependencies are placed before the main content, and references are fixed only after all
		/// objects are added.
		/// </summary>
		public virtual int PutXml(XmlDocument doc, NxImportOptions options)
		{
			if(this.Application != null  &&  doc != null)
			{
				string appCd = CxXmlUtils.GetAttr(doc.DocumentElement, "ApplicationCd");
				// A document stamped with another application's code is rejected before any state
				// changes.
				if(CxUtils.NotEmpty(appCd) && appCd != this.Application.Code) throw new ExInvalidImportSourceException("Import of an object is not allowed.\r\nObject was exported from another application.");
				this.Application.DoBeforePutXml(doc);
			}
			// Clears everything left by an earlier import, including one that ended with an
			// exception.
			m_ImportOptions = options;
			this.m_ImportedObjects.Clear();
			m_ImportObjectNamesChanged = null;
			m_ImportObjectsProcessed = null;
			m_ImportObjectsProcessedTable = null;
			m_ImportObjectsToMap = null;
			m_ImportObjectsToMapTable = null;
			m_ImportIdsResolved = null;
			m_ImportingElement = null;
			m_Pass = 1;
			m_IsImportExecuting = true;
			try
			{
				XmlElement mainElement = this.GetMainExportObjectElement(doc);
				// Returning here still runs the finally block below.
				if(mainElement == null) return 0;
				if((options & NxImportOptions.ChildrenOnly) == 0)
				{
					CheckXmlElementBeforePut(mainElement);
					ValidateXmlElementBeforePut(mainElement);
				}

				m_ImportingElement = mainElement;

				// Each dependency names its class in ObjectClassCd. Its LookupLocation children
				// are tried in order, and the first location whose ChildClassCd is empty or fits
				// the class wins. A location with neither scope class nor path may instead resolve
				// to an application-level object, and then the dependency is not added at all.
				XmlElement depsElement = doc.DocumentElement["Dependencies"];
				if(depsElement != null)
				{
					foreach(XmlElement depElement in depsElement.ChildNodes)
					{
						string depClassCd = CxXmlUtils.GetAttr(depElement, "ObjectClassCd");
						XmlElement objElement = CxUtils.NotEmpty(depClassCd)? depElement[depClassCd]: null;
						if(objElement != null)
						{
							CxRepositoryObject depLocation = null;
							bool depLocationFoundInElement = false;
							bool isRootDependency = false;
							ArrayList lookupLocationElements = new ArrayList();
							foreach(XmlElement lookupLocationElement in depElement.ChildNodes)
								if(lookupLocationElement.Name == "LookupLocation")
								{
									lookupLocationElements.Add(lookupLocationElement);
									string scopeClassCd = CxXmlUtils.GetAttr(lookupLocationElement, "ScopeClassCd");
									string scopePropertyCd = CxXmlUtils.GetAttr(lookupLocationElement, "ScopePropertyCd");
									string path = CxXmlUtils.GetAttr(lookupLocationElement, "Path");
									string classPath = CxXmlUtils.GetAttr(lookupLocationElement, "ClassPath");
									depLocation = FindImportDependencyLocation(scopeClassCd, scopePropertyCd, path, classPath);
									if(depLocation != null && (CxUtils.IsEmpty(depLocation.ChildClassCd) || this.m_Repository.IsInheritedFrom(depClassCd, depLocation.ChildClassCd)))
									{
										depLocationFoundInElement = true;
										break;
									}
									if(CxUtils.IsEmpty(scopeClassCd) && CxUtils.IsEmpty(path))
									{
										CxRepositoryObject appRootDepLocation = ResolveApplicationRootDependencyObject(objElement);
										if(appRootDepLocation != null)
										{
											isRootDependency = true;
											break;
										}
									}
								}
							if(!isRootDependency)
							{
								// Unresolved dependencies go to the not-found handler unless their
								// class behaviour is 'R'. The result is added only if it fits the
								// class.
								if(depLocation == null || !depLocationFoundInElement)
									if(this.GetImportBehavior(depClassCd) != 'R')
										DoOnImportDependencyLocationNotFound(doc, lookupLocationElements, objElement, ref depLocation);
								if(depLocation != null && (CxUtils.IsEmpty(depLocation.ChildClassCd) || this.m_Repository.IsInheritedFrom(depClassCd, depLocation.ChildClassCd)))
									depLocation.AddXmlChild(objElement);
							}
						}
					}
				}

				CxRepositoryObject addedObj = null;
				if((options & NxImportOptions.ChildrenOnly) == 0)
				{
					addedObj = PutXmlElement(mainElement);
					if(addedObj != null) m_ImportedObjects.Add(addedObj);
				}
				else
				foreach(XmlElement childElement in mainElement.ChildNodes)
				{
					addedObj = PutXmlElement(childElement);
					if(addedObj != null) m_ImportedObjects.Add(addedObj);
				}
				ImportFixReferences();
				DoImportMapObjects();
				ImportFixMapedReferences();
			}
			finally
			{
				// The nested finally clears the executing flag and importing element even if an
				// after-import hook throws.
				try
				{
					DoAfterPutXml();
				}
				finally
				{
					m_IsImportExecuting = false;
					m_ImportingElement = null;
				}
			}
			int result;
			// These clean-up steps run only when the import completes normally.
			result = (m_ImportObjectsProcessed != null? m_ImportObjectsProcessed.Count: 0);
			m_ImportObjectNamesChanged = null;
			m_ImportObjectsProcessed = null;
			m_ImportObjectsProcessedTable = null;
			m_ImportObjectsToMap = null;
			m_ImportObjectsToMapTable = null;
			m_ImportIdsResolved = null;
			m_ImportOptions = NxImportOptions.None;
			return result;
		}

		public virtual int PutXml(XmlDocument doc)
		{
			return PutXml(doc, NxImportOptions.None);
		}

		/// <summary>
		/// Calls DoAfterImport on each processed object that is still active, in the order the
		/// objects were processed.
		/// </summary>
		protected void DoAfterPutXml()
		{
			if(m_ImportObjectsProcessed != null)
				for(int i = 0; i < m_ImportObjectsProcessed.Count; i++)
				{
					CxImportObjectProcessed r = (CxImportObjectProcessed)m_ImportObjectsProcessed[i];
					CxRepositoryObject obj = (r != null)? r.Object: null;
					if(obj != null && obj.IsActive) obj.DoAfterImport();
				}
		}

		protected virtual void DoAfterImport()
		{
		}

		/// <summary>
		/// Builds a path by walking up the element's ancestors, prepending each display name, or
		/// else the Name attribute. It stops at the first element carrying a full display path.
		/// Name "C" under an element with display path "A\\B" gives "A\\B\\C". A display-name
		/// attribute that is present but empty contributes nothing.
		/// </summary>
		protected string GetExportDisplayPath(XmlElement element)
		{
			string displayPath = "";
			for(XmlNode n = element; n != null; n = n.ParentNode)
				if(n is XmlElement)
				{
					XmlElement e = (XmlElement)n;
					string displayName = CxXmlUtils.GetAttr(e, EXPORT_DISPLAY_PATH);
					if(CxUtils.NotEmpty(displayName))
						return displayName + (displayPath != ""? "\\": "") + displayPath;
					else
					{
						if(e.HasAttribute(EXPORT_DISPLAY_NAME))
							displayName = CxXmlUtils.GetAttr(e, EXPORT_DISPLAY_NAME);
						else
							displayName = CxXmlUtils.GetAttr(e, "Name");
						if(CxUtils.NotEmpty(displayName))
							displayPath = displayName + (displayPath != ""? "\\": "") + displayPath;
					}
				}
			return displayPath;
		}

		/// <summary>
		/// Shortens a child's exported display information relative to its parent's path. For
		/// parent "A\\B" and child path "A\\B\\C", named C, both attributes are removed and readers
		/// fall back to Name. A different last segment is stored as the display name, and a path
		/// outside the parent's keeps the full display path.
		/// </summary>
		private void SetXmlChildDisplayPath(XmlElement element, string parentPath)
		{
			string objPath = this.GetDisplayPath();
			if(objPath == parentPath)
			{
				element.RemoveAttribute(EXPORT_DISPLAY_PATH);
				element.SetAttribute(EXPORT_DISPLAY_NAME, "");
			}
			if(objPath.StartsWith(parentPath + "\\"))
			{
				element.RemoveAttribute(EXPORT_DISPLAY_PATH);
				string name = objPath.Substring(parentPath.Length+1);
				if(name != this.Name) element.SetAttribute(EXPORT_DISPLAY_NAME, name);
				else element.RemoveAttribute(EXPORT_DISPLAY_NAME);
			}
			else
			{
				element.SetAttribute(EXPORT_DISPLAY_PATH, objPath);
				element.RemoveAttribute(EXPORT_DISPLAY_NAME);
			}
		}

		/// <summary>
		/// Minimal element carrying only class code, id, name and full display path, without
		/// properties or children.
		/// </summary>
		protected virtual XmlElement GetXmlStub(XmlDocument doc)
		{
			XmlElement result = doc.CreateElement(ClassCd);
			result.SetAttribute(EXPORT_OBJECT_ID, Id);
			result.SetAttribute("Name", Name);
			result.SetAttribute(EXPORT_DISPLAY_PATH, this.GetDisplayPath());
			return result;
		}
		/// <summary>
		/// Each active child's element starts with its full display path, and
		/// SetXmlChildDisplayPath then shortens it against this object's path.
		/// </summary>
		public virtual XmlElement GetXmlElement(XmlDocument doc)
		{
			XmlElement result = doc.CreateElement(ClassCd);
			FillXmlElementWithProperties(result);
			string path = this.GetDisplayPath();
			result.SetAttribute(EXPORT_DISPLAY_PATH, path);
			
			XmlElement child;
			
			foreach(CxRepositoryObject obj in Objects)
				if(obj.IsActive)
				{
					child = obj.GetXmlElement(doc);
					result.AppendChild(child);
					obj.SetXmlChildDisplayPath(child, path);
				}
			return result;
		}

		/// <summary>
		/// Depth-first; the table check keeps any object from being added or descended into twice,
		/// and inactive children are skipped along with their subtrees.
		/// </summary>
		public void AddActiveChildrenToHashtable(Hashtable t)
		{
			CxRepositoryObject childObj;
			for(int i = 0; i < Objects.Count; i++)
			{
				childObj = Objects[i];
				if(childObj.IsActive && !t.ContainsKey(childObj))
				{
					t.Add(childObj, childObj);
					childObj.AddActiveChildrenToHashtable(t);
				}
			}
		}

		public Hashtable GetAllActiveChildrenHashtable()
		{
			Hashtable result = new Hashtable();
			AddActiveChildrenToHashtable(result);
			return result;
		}

		/// <summary>
		/// The options hold only while GetXml runs and are reset afterwards, even on an exception.
		/// </summary>
		public XmlDocument GetXml(NxExportOptions options)
		{
			m_ExportOptions = options;
			try
			{
				return GetXml();
			}
			finally
			{
				m_ExportOptions = NxExportOptions.None;
			}
		}
	}
}
