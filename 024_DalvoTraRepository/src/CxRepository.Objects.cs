using System;
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public partial class CxRepository : IEnumerable, IxValidatable
	{
		#region Creating objects

		/// <summary>
		/// Creates the object through its application (CreateObject), or else as the class named in
		/// the repository.
		/// </summary>
		protected CxRepositoryObject CreateObject(CxRepositoryObjectDesc desc)
		{
			CxRepositoryObject obj = desc.Application != null ? desc.Application.CreateObject(desc) : null;
			return obj != null ? obj : CxRepositoryObject.Create(desc);
		}

		/// <summary>
		/// Creates a new, unposted object of the class under the parent, or at the root of the
		/// class's application when parent is null. Returns null when the parent or the application
		/// refuses the new object.
		/// </summary>
		protected CxRepositoryObject CreateNewObject(string classCd, CxRepositoryObject parent)
		{
			CxRepositoryApplication app = parent != null ? parent.Application : GetApplication(classCd);
			if (parent != null ? !parent.AllowAdd(classCd) : (app != null && !app.AllowAdd(classCd)))
				return null;
			CxRepositoryObjectDesc desc = app != null ? new CxRepositoryObjectDesc(app, parent, GetClassDesc(classCd)) :
				new CxRepositoryObjectDesc(this, GetClassDesc(classCd));
			CxRepositoryObject obj = CreateObject(desc);
			obj.Created();
			return obj;
		}

		/// <summary>
		/// Adds an object and posts it, so that it is saved with the next Save.
		/// </summary>
		public CxRepositoryObject AddObject(string classCd, CxRepositoryObject parent)
		{
			CxRepositoryObject obj = CreateNewObject(classCd, parent);
			if (obj != null) obj.Post();
			return obj;
		}

		/// <summary>
		/// Adds an object in edit state; Post adds it for good, Cancel drops it.
		/// </summary>
		public CxRepositoryObject NewObject(string classCd, CxRepositoryObject parent)
		{
			CxRepositoryObject obj = CreateNewObject(classCd, parent);
			if (obj != null) obj.DoOnNewUnposted();
			return obj;
		}

		/// <summary>
		/// Adds a temporary object: it raises no events, is never saved and reserves no name.
		/// </summary>
		public CxRepositoryObject AddTempObject(string classCd, CxRepositoryObject parent)
		{
			CxRepositoryObject obj = CreateNewObject(classCd, parent);
			if (obj != null) obj.SetIsTemporary(true);
			return obj;
		}

		/// <summary>
		/// Adds a posted object of a class that belongs to no application (NonApplicationObjects).
		/// </summary>
		public CxRepositoryObject AddNonApplicationObject(string classCd)
		{
			CxRepositoryObject obj = CreateObject(new CxRepositoryObjectDesc(this, GetClassDesc(classCd)));
			obj.Created();
			obj.Post();
			return obj;
		}

		#endregion

		#region Finding objects

		public static CxRepositoryObject[] ArrayListToArray(ArrayList objectList)
		{
			return (CxRepositoryObject[])objectList.ToArray(typeof(CxRepositoryObject));
		}

		/// <summary>
		/// The first active object of the list of the class or a class inheriting from it, or null.
		/// </summary>
		public CxRepositoryObject FindObjectByClass(IEnumerable objs, string classCd)
		{
			foreach (CxRepositoryObject obj in objs)
			{
				if (obj.IsActive && IsInheritedFrom(obj.ClassCd, classCd)) return obj;
			}
			return null;
		}

		public CxRepositoryObject FindObjectByClass(CxRepositoryObjectCollection objs, string classCd)
		{
			return FindObjectByClass((IEnumerable)objs, classCd);
		}

		public CxRepositoryObject FindObjectByClass(CxRepositoryObject[] objs, string classCd)
		{
			return FindObjectByClass((IEnumerable)objs, classCd);
		}

		/// <summary>
		/// The active objects of the list of the class or a class inheriting from it.
		/// </summary>
		public CxRepositoryObject[] FindObjectsByClass(CxRepositoryObjectCollection objs, string classCd)
		{
			ArrayList result = new ArrayList();
			foreach (CxRepositoryObject obj in objs)
			{
				if (obj.IsActive && IsInheritedFrom(obj.ClassCd, classCd)) result.Add(obj);
			}
			return ArrayListToArray(result);
		}

		public CxRepositoryObject[] FindObjectsByClass(CxRepositoryApplication app, string classCd)
		{
			return FindObjectsByClass(app.Objects, classCd);
		}

		/// <summary>
		/// The children of the parent of the class (or inheriting from it) that match the options.
		/// </summary>
		public CxRepositoryObject[] FindObjectsByClass(CxRepositoryObject parent, string childClass, NxRepositoryObjectFindOptions options)
		{
			ArrayList result = new ArrayList();
			foreach (CxRepositoryObject obj in parent.Objects)
			{
				if (IsInheritedFrom(obj.ClassCd, childClass) && obj.IsMatch(options)) result.Add(obj);
			}
			return ArrayListToArray(result);
		}

		/// <summary>
		/// The object with the id if it is in memory, else null.
		/// </summary>
		public CxRepositoryObject FindObjectById(string id)
		{
			return CxUtils.IsEmpty(id) ? null : (CxRepositoryObject)m_ObjectList[id];
		}

		/// <summary>
		/// The object with the id, loaded from the database with its ancestors when it is not in
		/// memory yet; null when the database has no such object.
		/// </summary>
		public CxRepositoryObject GetObjectById(string id)
		{
			CxRepositoryObject obj = FindObjectById(id);
			if (obj != null || CxUtils.IsEmpty(id)) return obj;
			// The path is [application code, root id, ..., id], or just [id] for an unknown object.
			string[] path = m_Reader.GetObjectPath(id);
			CxRepositoryApplication app = path.Length > 1 ? m_Applications.Find(path[0]) : null;
			if (app == null) return null;
			CxRepositoryObject parent = null;
			for (int i = 1; i < path.Length; i++)
			{
				obj = FindObjectById(path[i]);
				if (obj == null)
				{
					DataTable table = m_Reader.ReadObjectsTable(app.Code, null, path[i], false);
					if (table.Rows.Count == 0) return null;
					obj = LoadObject(app, parent, table.Rows[0]);
				}
				parent = obj;
			}
			return obj;
		}

		/// <summary>
		/// The objects under which values of a reference property are looked for, one list per
		/// lookup location merged: from the scope (the nearest ancestor of obj, or obj itself, of the
		/// scope class, or the object its scope property refers to, or the application root when no
		/// scope class is given) down the classes of the location path.
		/// </summary>
		public CxRepositoryObject[] FindLookupListParentObjects(CxRepositoryObject obj, CxLookupLocation[] locations)
		{
			ArrayList result = new ArrayList();
			if (locations == null) return ArrayListToArray(result);
			foreach (CxLookupLocation l in locations)
			{
				IEnumerable level = null;
				CxRepositoryObject scope = null;
				if (CxUtils.IsEmpty(l.ScopeClassCd))
				{
					if (obj.Application != null) level = obj.Application.Objects;
				}
				else
				{
					scope = obj.FindParentByClassCd(l.ScopeClassCd);
					if (scope != null && CxUtils.NotEmpty(l.ScopePropertyCd))
					{
						CxObjectReferenceProperty p = scope.FindObjectReferenceProperty(l.ScopePropertyCd);
						scope = p != null ? p.Object : null;
					}
					if (scope != null) level = scope.Objects;
				}
				if (level == null || l.Path.Count == 0)
				{
					if (scope != null && !result.Contains(scope)) result.Add(scope);
					continue;
				}
				ArrayList found = new ArrayList();
				for (int i = 0; i < l.Path.Count; i++)
				{
					found = new ArrayList();
					foreach (CxRepositoryObject o in level)
					{
						if (o.IsActive && IsInheritedFrom(o.ClassCd, l.Path[i].ToString())) found.Add(o);
					}
					ArrayList children = new ArrayList();
					if (i < l.Path.Count - 1)
					{
						foreach (CxRepositoryObject o in found) children.AddRange(o.Objects);
					}
					level = children;
				}
				foreach (CxRepositoryObject o in found)
				{
					if (!result.Contains(o)) result.Add(o);
				}
			}
			return ArrayListToArray(result);
		}

		public CxRepositoryObject[] FindLookupListParentObjects(CxObjectReferenceProperty prop)
		{
			return FindLookupListParentObjects(prop.Owner, prop.LookupLocations);
		}

		/// <summary>
		/// The objects a reference property may refer to: active children of the lookup parents
		/// (or application roots, for a location with neither scope class nor path) of the
		/// property's referenced class.
		/// </summary>
		public CxRepositoryObject[] FindLookupListObjects(CxObjectReferenceProperty prop)
		{
			ArrayList result = new ArrayList();
			ArrayList levels = new ArrayList();
			foreach (CxRepositoryObject parent in FindLookupListParentObjects(prop))
			{
				levels.Add(parent.Objects);
			}
			foreach (CxLookupLocation l in prop.LookupLocations)
			{
				if (CxUtils.IsEmpty(l.ScopeClassCd) && l.Path.Count == 0 && prop.Owner.Application != null)
					levels.Add(prop.Owner.Application.Objects);
			}
			foreach (IEnumerable level in levels)
			{
				foreach (CxRepositoryObject o in level)
				{
					if (o.IsActive && IsInheritedFrom(o.ClassCd, prop.RefClassCd) && !result.Contains(o)) result.Add(o);
				}
			}
			return ArrayListToArray(result);
		}

		/// <summary>
		/// Ids of the objects whose stored references point to the object, or null.
		/// </summary>
		public string[] FindDbReferences(CxRepositoryObject obj)
		{
			return m_Reader.FindReferences(obj.Id);
		}

		/// <summary>
		/// Replaces the value of each id key with the objects whose stored references point to it
		/// (null when none do).
		/// </summary>
		public void FindDbReferencesBulk(Hashtable ids)
		{
			DataTable table = m_Reader.FindReferencesAll(ids);
			Hashtable refs = new Hashtable();
			foreach (DataRow row in table.Rows)
			{
				string refId = row["RefObjectId"].ToString();
				CxRepositoryObject obj = GetObjectById(row["ObjectId"].ToString());
				if (obj == null) continue;
				if (refs[refId] == null) refs[refId] = new ArrayList();
				((ArrayList)refs[refId]).Add(obj);
			}
			foreach (string id in new ArrayList(ids.Keys))
			{
				ids[id] = refs[id] != null ? ArrayListToArray((ArrayList)refs[id]) : null;
			}
		}

		#endregion

		#region Loading

		protected internal void LoadApplication(CxRepositoryApplication app)
		{
			LoadObjects(app, null, m_Reader.ReadObjectsTable(app.Code, null, null, false));
		}

		protected internal void LoadObjectChildren(CxRepositoryApplication app, CxRepositoryObject obj)
		{
			LoadObjects(app, obj, m_Reader.ReadObjectsTable(app.Code, obj.Id, null, false));
		}

		/// <summary>
		/// Creates the objects of the rows under the parent, in Object_Sqk order. Objects already
		/// loaded on their own (through GetObjectById) are kept and put in their place.
		/// </summary>
		protected void LoadObjects(CxRepositoryApplication app, CxRepositoryObject parent, DataTable table)
		{
			CxRepositoryObjectCollection objs = parent != null ? parent.LoadedObjects : app.Objects;
			int inx = 0;
			foreach (DataRow row in table.Select("", "Object_Sqk"))
			{
				CxRepositoryObject obj = FindObjectById(row["Object_Id"].ToString());
				if (obj == null) obj = LoadObject(app, parent, row);
				objs.ChangeIndex(obj, inx++);
			}
			table.Dispose();
		}

		protected CxRepositoryObject LoadObject(CxRepositoryApplication app, CxRepositoryObject parent, DataRow row)
		{
			CxRepositoryObjectDesc desc = new CxRepositoryObjectDesc(app, parent, GetClassDesc(row["Class_Cd"].ToString()));
			desc.Options = NxRepositoryObjectDescOptions.Loading;
			CxRepositoryObject obj = CreateObject(desc);
			obj.SetValue(row);
			obj.Loaded();
			return obj;
		}

		/// <summary>
		/// The stored row of the object, or null when it is not (or no longer) in the database.
		/// </summary>
		public DataRow ReadObjectRow(CxRepositoryObject obj)
		{
			if (obj.Application == null) return null;
			DataTable table = m_Reader.ReadObjectsTable(obj.Application.Code, null, obj.Id, false);
			return table.Rows.Count > 0 ? table.Rows[0] : null;
		}

		/// <summary>
		/// Reloads the object's name, order, dates and properties from the database.
		/// </summary>
		public void RefreshObject(CxRepositoryObject obj)
		{
			DataRow row = ReadObjectRow(obj);
			if (row == null) throw new ExObjectRefreshException(obj, "It was deleted.");
			obj.SetValue(row);
			obj.Loaded();
		}

		#endregion

		#region Saving

		/// <summary>
		/// Writes the changed objects of the application.
		/// </summary>
		public void SaveObjects(CxRepositoryApplication app)
		{
			SaveObjectList(GetChangedObjects(app, null));
		}

		/// <summary>
		/// Writes the changed objects among the listed ones and their children.
		/// </summary>
		public void SaveObjectsTree(ArrayList list)
		{
			SaveObjectList(GetChangedObjects(null, list));
		}

		/// <summary>
		/// Changed objects of the application (any when null) that are in the list or below a
		/// member of it (any when null).
		/// </summary>
		protected ArrayList GetChangedObjects(CxRepositoryApplication app, IList roots)
		{
			ArrayList result = new ArrayList();
			foreach (CxRepositoryObject obj in m_ChangedObjects.Keys)
			{
				if (obj.IsModified && (app == null || obj.Application == app) &&
					(roots == null || roots.Contains(obj) || obj.IsChildOf(roots)))
					result.Add(obj);
			}
			return result;
		}

		protected static int GetDepth(CxRepositoryObject obj)
		{
			int depth = 0;
			for (CxRepositoryObject p = obj.Parent; p != null; p = p.Parent) depth++;
			return depth;
		}

		/// <summary>
		/// Writes the objects in one transaction: the stored references of changed and deleted
		/// objects are removed, deleted objects go (deepest first), new and changed ones are written
		/// (parents first), then their references. Only after the commit do the objects take the
		/// saved state. On an error the transaction is rolled back, and the error is thrown unless an
		/// object ignores it (DoOnSaveError).
		/// </summary>
		protected void SaveObjectList(ArrayList list)
		{
			if (list.Count == 0) return;
			CxRepositoryObject[] objs = ArrayListToArray(list);
			int[] depths = new int[objs.Length];
			for (int i = 0; i < objs.Length; i++) depths[i] = GetDepth(objs[i]);
			Array.Sort(depths, objs);

			DateTime saveDate = DateTime.Now;
			foreach (CxRepositoryObject obj in objs)
			{
				obj.DoBeforeSave();
				obj.SetSaveDate(saveDate);
			}
			DataTable objTable = CxRepositoryObject.CreateDataTable();
			DataTable refTable = CxAbstractProperty.CreateDataTable();
			m_Reader.BeginTransaction();
			try
			{
				foreach (CxRepositoryObject obj in objs)
				{
					if (obj.UpdateState != NxRepositoryObjectUpdateState.Inserted)
						WriteReferences(obj, refTable, false);
				}
				for (int i = objs.Length - 1; i >= 0; i--)
				{
					if (objs[i].UpdateState == NxRepositoryObjectUpdateState.Deleted)
					{
						m_Reader.DeleteObjectLocks(objs[i].Id);
						m_Reader.DeleteObjectRecord(GetObjectRow(objs[i], objTable));
					}
				}
				foreach (CxRepositoryObject obj in objs)
				{
					if (obj.UpdateState == NxRepositoryObjectUpdateState.Inserted)
						m_Reader.InsertObjectRecord(GetObjectRow(obj, objTable));
					else if (obj.UpdateState == NxRepositoryObjectUpdateState.Modified)
						m_Reader.UpdateObjectRecord(GetObjectRow(obj, objTable));
				}
				foreach (CxRepositoryObject obj in objs)
				{
					if (obj.UpdateState != NxRepositoryObjectUpdateState.Deleted)
						WriteReferences(obj, refTable, true);
					obj.DoBeforeCommit();
				}
				m_Reader.CommitTransaction();
			}
			catch (Exception e)
			{
				m_Reader.RollbackTransaction();
				bool ignored = false;
				foreach (CxRepositoryObject obj in objs)
				{
					if (obj.DoOnSaveError(e) == NxErrorState.Ignore) ignored = true;
				}
				if (ignored) return;
				throw;
			}
			foreach (CxRepositoryObject obj in objs)
			{
				obj.Commit();
			}
		}

		protected static DataRow GetObjectRow(CxRepositoryObject obj, DataTable table)
		{
			DataRow row = table.NewRow();
			obj.WriteValueToDataRow(row);
			return row;
		}

		/// <summary>
		/// Deletes the stored reference rows of the object's stored reference properties, or
		/// inserts one for each that has a value.
		/// </summary>
		protected void WriteReferences(CxRepositoryObject obj, DataTable table, bool insert)
		{
			for (int i = 0; i < obj.PropertyCount; i++)
			{
				CxAbstractProperty prop = obj.GetProperty(i);
				if (!(prop is CxObjectReferenceProperty) || !prop.IsStorable) continue;
				if (insert && ((CxObjectReferenceProperty)prop).Object == null) continue;
				DataRow row = table.NewRow();
				prop.WriteValueToDataRow(row);
				if (insert)
					m_Reader.InsertReferenceRecord(row);
				else
					m_Reader.DeleteReferenceRecord(row);
			}
		}

		#endregion

		#region Notifications from objects

		/// <summary>
		/// Forgets a disposed object.
		/// </summary>
		protected internal void ObjectDisposed(CxRepositoryObject obj)
		{
			if (CxUtils.NotEmpty(obj.Id) && m_ObjectList[obj.Id] == obj) m_ObjectList.Remove(obj.Id);
			m_ChangedObjects.Remove(obj);
		}

		/// <summary>
		/// Keeps the list of objects with changes to save.
		/// </summary>
		protected internal void ObjectUpdateStateChanged(CxRepositoryObject obj, NxRepositoryObjectUpdateState oldState,
			NxRepositoryObjectUpdateState newState)
		{
			NxRepositoryObjectUpdateState state = obj.UpdateState;
			if (state == NxRepositoryObjectUpdateState.Inserted || state == NxRepositoryObjectUpdateState.Modified ||
				state == NxRepositoryObjectUpdateState.Deleted)
				m_ChangedObjects[obj] = true;
			else
				m_ChangedObjects.Remove(obj);
		}

		#endregion
	}
}
