/*
 * Handles the persistence and lifecycle side of a repository object. It packs storable property
 * values into a binary blob and reads them back, and it deletes an object and its subtree after
 * veto and reference checks. It also commits saved state, loads children lazily, and exposes
 * properties and children as DataTables. While Delete runs, m_Deleting is set, so GetIsDeleting
 * lets references from inside the deleting subtree pass; objects left in the Deleted state are
 * disposed later by Commit. The properties DataTable works both ways: refreshes write property
 * data into rows with table events disabled, and user edits to the value or text columns are
 * pushed back into the properties. The Allow* event methods run a veto chain (the repository
 * first, then the object's own handler through Cancel), and most DoOn* methods notify both the
 * repository and the handler; both are skipped while events are disabled.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.IO;

using DalvoTra.Utils;
using DalvoTra.Data;
using IsolationLevel = System.Data.IsolationLevel;

namespace DalvoTra.Repository
{
    public partial class CxRepositoryObject : IEnumerable, IComparable, IxDisplayable, IxRepositoryActionOwner, IxDefinition, IxRepositoryObjectsTableOwner, IxValidatable
    {
        /// <summary>
        /// Restricts what DeserializePropertyValues may materialise to the two types
        /// SerializePropertyValues writes: a string array and its string elements. Any other type
        /// name in the stream aborts deserialization with a SerializationException instead of being
        /// resolved.
        /// </summary>
        private sealed class CxPropertyValuesBinder : SerializationBinder
        {
            /// <summary>
            /// Compares the full type name only and ignores assemblyName, resolving the type
            /// through Type.GetType.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string[]).FullName || typeName == typeof(string).FullName)
                {
                    return Type.GetType(typeName);
                }
                throw new SerializationException("Unexpected type in stored property values: " + typeName);
            }
        }

        /// <summary>
        /// Packs every storable, non-null property into one flat string array of name/value pairs
        /// and serializes it. Returns null rather than an empty blob when nothing qualifies.
        /// </summary>
        protected byte[] SerializePropertyValues()
        {
            // Counting first lets the array be allocated at its exact size before filling it in a
            // second pass with the same filter.
            int cnt = 0;
            foreach (CxAbstractProperty prop in m_Properties)
            {
                if (prop.IsStorable && !prop.IsNull) cnt++;
            }

            if (cnt == 0) return null;

            // Even slots hold names and odd slots hold values. For example, storable A="1", null B
            // and storable C="x" give cnt = 2 and the array ["A","1","C","x"].
            string[] ss = new string[2*cnt];

            int j = 0;
            foreach (CxAbstractProperty prop in m_Properties)
            {
                if (prop.IsStorable && !prop.IsNull)
                {
                    ss[2*j] = prop.Name;
                    ss[2*j+1] = prop.StorableValue;
                    j++;
                }
            }

            IFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, ss);

            return stream.ToArray();
        }

        /// <summary>
        /// Reverses SerializePropertyValues and loads each stored value into the property with the
        /// same name through LoadValue. Names the descriptor no longer knows are skipped silently,
        /// so blobs written under an older property set still load.
        /// </summary>
        protected void DeserializePropertyValues(byte[] byteArray)
        {
            MemoryStream stream = new MemoryStream(byteArray);

            IFormatter formatter = new BinaryFormatter();
            // Without the binder, the formatter would resolve any type named in the stream; with
            // it, only string and string[] are accepted.
            formatter.Binder = new CxPropertyValuesBinder();
            string[] ss = (string[]) formatter.Deserialize(stream);

            // The j + 1 bound stops at the last complete pair, so a trailing name without a value
            // is ignored instead of indexing past the end.
            for (int j = 0; j + 1 < ss.Length; j += 2)
            {
                // The index lookup yields an object; a null result means the name is not mapped,
                // and that pair is skipped.
                object propInx = m_Desc.PropertyNameToInx[ss[j]];
                if (propInx != null)
                {
                    CxAbstractProperty prop = m_Properties[(int) propInx];
                    prop.LoadValue(ss[j + 1]);
                }
            }
        }

        /// <summary>
        /// Builds an empty table whose columns give the row layout for stored objects.
        /// Property_Values is a byte[] column, the same type SerializePropertyValues produces.
        /// </summary>
        public static DataTable CreateDataTable()
        {
            DataTable table = new DataTable();

            table.Columns.Add(new DataColumn("Object_Id", typeof (string)));
            table.Columns.Add(new DataColumn("Class_Cd", typeof (string)));
            table.Columns.Add(new DataColumn("Parent_Id", typeof (string)));
            table.Columns.Add(new DataColumn("Object_Name", typeof (string)));
            table.Columns.Add(new DataColumn("Object_Sqk", typeof (int)));
            table.Columns.Add(new DataColumn("Creation_Date", typeof (DateTime)));
            table.Columns.Add(new DataColumn("Modification_Date", typeof (DateTime)));
            table.Columns.Add(new DataColumn("Invalid_State", typeof (string)));
            table.Columns.Add(new DataColumn("Property_Values", typeof (byte[])));

            return table;
        }

        public void DeleteChildren()
        {
            DeleteChildren(true);
        }

        /// <summary>
        /// Loads the whole subtree first so that every descendant exists in memory before deletion
        /// starts.
        /// </summary>
        protected virtual void DeleteChildren(bool checkBeforeDelete)
        {
            LoadAllChildren();
            // Runs from the last index down, so if a Delete removes its object from Objects, the
            // indices still to visit do not shift.
            for (int j = Objects.Count - 1; j >= 0; j--)
            {
                Objects[j].Delete(checkBeforeDelete);
            }
        }

        /// <summary>
        /// Throws ExDeleteObjectReferenceFoundException when other objects still refer to this one.
        /// Only referrers that are active and not part of a deletion in progress (themselves or
        /// through an ancestor, per GetIsDeleting) count.
        /// </summary>
        protected virtual void CheckReferencesBeforeDelete()
        {
            CxRepositoryObject[] references = FindReferences();

            // Blocking referrers are collected first so the exception can report all of them at
            // once, not just the first found.
            ArrayList o = new ArrayList();

            if (references != null && references.Length > 0)
            {
                for (int j = 0; j < references.Length; j++)
                {
                    if (references[j].IsActive && !references[j].GetIsDeleting())
                    {
                        o.Add(references[j]);
                    }
                }
            }

            if (o.Count > 0)
            {
                CxRepositoryObject[] os = new CxRepositoryObject[o.Count];
                o.CopyTo(os);
                throw new ExDeleteObjectReferenceFoundException(this, os);
            }
        }

        /// <summary>
        /// Checks references for this object, then recurses depth-first through its active
        /// children. Reading Objects loads each level's children on demand, and the first object
        /// with a live referrer ends the walk with the exception.
        /// </summary>
        protected void CheckReferencesBeforeDeleteRecurrentOld()
        {
            CheckReferencesBeforeDelete();
            foreach (CxRepositoryObject obj in Objects)
            {
                if (obj.IsActive)
                {
                    obj.CheckReferencesBeforeDeleteRecurrentOld();
                }
            }
        }

        /// <summary>
        /// Subtree-wide reference check. It gathers the Ids of all active, referenceable objects in
        /// the subtree. Small sets go through the per-object recursive check; large sets are
        /// resolved with one bulk repository query and then checked object by object.
        /// </summary>
        protected void CheckReferencesBeforeDeleteRecurrent()
        {
            // AutoLoadObjects makes the enumerator load children as it walks, so unloaded branches
            // are still covered.
            var e = new CxRepositoryObjectEnumerator(this);
            e.AutoLoadObjects = true;

            var ids = new Hashtable();
            if (IsActive && CanBeReferenced)
            {
                // Every object in the subtree only needs to be active and referenceable; referrers
                // inside the subtree are recognised by GetIsDeleting.
                ids.Add(Id, null);
            }

            CxRepositoryObject r = null;

            while (e.MoveNext())
            {
                r = e.Object;
                if (r.IsActive && r.CanBeReferenced)
                {
                    ids.Add(r.Id, null);
                }
            }

            // The threshold decides between the two paths. A subtree with 400 referenceable
            // objects uses the recursive per-object check; one with 1500 uses a single
            // FindDbReferencesBulk call.
            if (ids.Count < 1000)
            {
                CheckReferencesBeforeDeleteRecurrentOld();
                return;
            }

            // After this call, the code reads each Id's entry in ids as an array of referring
            // objects, or null when there are none.
            Repository.FindDbReferencesBulk(ids);

            var os = new ArrayList();

            // The second pass starts with this object itself, because its Id was added separately
            // above. The do-while then takes the enumerator's items one by one.
            e.Reset();

            bool first = true;
            r = this;

            do
            {
                if (!first) r = e.Object;
                first = false;

                if (r.IsActive && r.CanBeReferenced)
                {
                    var refs = (CxRepositoryObject[]) ids[r.Id];
                    if (refs != null)
                    {
                        foreach (CxRepositoryObject t in refs)
                        {
                            // A database referrer counts only if it is active (or active in edit
                            // mode) and still holds a reference to r in memory. Referrers found in
                            // r.m_RefTable are left to the next loop, so none is reported twice.
                            if (t != null && (t.IsActive || t.IsActiveInEditMode) && t.HasReferenceTo(r))
                            {
                                if (r.m_RefTable == null || !r.m_RefTable.Contains(t))
                                {
                                    if (!t.GetIsDeleting()) os.Add(t);
                                }
                            }
                        }
                    }
                    // Referrers recorded in memory count even when the database query did not
                    // return them, provided they are active and not being deleted.
                    if (r.m_RefTable != null)
                    {
                        foreach (CxRepositoryObject t in r.m_RefTable.Values)
                        {
                            if ((t.IsActive || t.IsActiveInEditMode) && !t.GetIsDeleting())
                            {
                                os.Add(t);
                            }
                        }
                    }
                    // os is not cleared between objects, but it only grows just before this throw.
                    // So the exception names the first object, in enumeration order, that has
                    // blocking referrers.
                    if (os.Count > 0)
                    {
                        var refOS = new CxRepositoryObject[os.Count];
                        os.CopyTo(refOS);
                        throw new ExDeleteObjectReferenceFoundException(r, refOS);
                    }
                }
            } while (e.MoveNext());
        }

        /// <summary>
        /// Asks this object's AllowDelete veto chain, then that of each active direct child. Any
        /// refusal makes the whole delete fail; deeper descendants are not asked here.
        /// </summary>
        protected bool AllowDeleteRecurrent()
        {
            if (AllowDelete())
            {
                foreach (CxRepositoryObject obj in Objects)
                {
                    if (obj.IsActive && !obj.AllowDelete())
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        
        public void Delete()
        {
            Delete(true);
        }
        
        /// <summary>
        /// Deletes the object and its subtree. The flow depends on the update state: a Deleted
        /// object is left alone; a Created object is discarded and disposed at once; otherwise
        /// checks run, children go, and the object is either disposed or marked Deleted for Commit
        /// to finish. m_Deleting is set for the whole call and reset in finally even when a check
        /// throws.
        /// </summary>
        protected virtual void Delete(bool checkBeforeDelete)
        {
            if (m_IsDisposed) return;

            // Set before any checks, so GetIsDeleting in descendants, and in referrers inside this
            // subtree, reports true during the reference checks.
            m_Deleting = true;
            try
            {
                if (UpdateState == NxRepositoryObjectUpdateState.Deleted)
                {
                    return;
                }

                // For a Created object, children are deleted without checks, observers are told it
                // will be disposed, and the object is disposed immediately.
                if (UpdateState == NxRepositoryObjectUpdateState.Created)
                {
                    DeleteChildren(false);
                    DoOnDeleteUnposted(true);
                    Dispose();
                    return;
                }

                // A veto from AllowDeleteRecurrent returns silently, while a live reference
                // throws; in both cases nothing has been deleted yet.
                if (checkBeforeDelete)
                {
                    if (!AllowDeleteRecurrent())
                    {
                        return;
                    }
                    CheckReferencesBeforeDeleteRecurrent();
                }

                // Checks already covered the whole subtree, so children are deleted without
                // repeating them.
                DeleteChildren(false);

                if (UpdateState == NxRepositoryObjectUpdateState.Inserted)
                {
                    // An Inserted object that is already posted is disposed right away, with both
                    // delete notifications flagged toBeDisposed. An unposted one is marked Deleted
                    // and only the unposted notification is raised.
                    if (m_IsPosted)
                    {
                        DoOnDeleteUnposted(true);
                        DoOnDeleted(true);
                        Dispose();
                    }
                    else
                    {
                        SetUpdateState(NxRepositoryObjectUpdateState.Deleted);
                        DoOnDeleteUnposted();
                    }
                }
                else
                {
                    // Any other state is marked Deleted, to be disposed when Commit runs. The
                    // final delete notification is raised only if the object was posted.
                    SetUpdateState(NxRepositoryObjectUpdateState.Deleted);
                    if (m_IsPosted)
                    {
                        DoOnDeleteUnposted();
                        DoOnDeleted();
                    }
                    else
                    {
                        DoOnDeleteUnposted();                        
                    }
                }
            }
            finally
            {
                m_Deleting = false;
            }
        }

        /// <summary>
        /// Returns true if this object or any ancestor is in the middle of Delete. For example,
        /// while folder F is being deleted, a child C of F reports true, so C's references into F's
        /// subtree are not treated as blocking.
        /// </summary>
        protected bool GetIsDeleting()
        {
            CxRepositoryObject r = this;
            while (r != null)
            {
                if (r.m_Deleting) return true;
                r = r.Parent;
            }

            return false;
        }

        protected internal virtual void DoBeforeSave()
        {
        }

        protected internal virtual void DoBeforeCommit()
        {
        }

        /// <summary>
        /// Called after a successful save; DoBeforeSave and DoBeforeCommit are empty hooks for
        /// subclasses. Deleted objects are disposed. Inserted or Modified ones commit their
        /// properties, become Unchanged, record the parent Id as now stored, and count as posted.
        /// The modification date is copied from m_SaveDate in every state, including Unchanged.
        /// </summary>
        protected internal virtual void Commit()
        {
            m_OldName = m_Name;

            if (UpdateState == NxRepositoryObjectUpdateState.Deleted)
            {
                Dispose();
            }
            else if (UpdateState == NxRepositoryObjectUpdateState.Inserted ||
                     UpdateState == NxRepositoryObjectUpdateState.Modified)
            {
                CommitProperties();
                SetUpdateState(NxRepositoryObjectUpdateState.Unchanged);
                m_DbParentId = Parent != null ? Parent.Id : null;
                m_IsPosted = true;
            }

            m_ModificationDate = m_SaveDate;
        }

        protected void CommitProperties()
        {
            for (int j = 0; j < PropertyCount; j++)
            {
                GetProperty(j).Commit();
            }
        }

        /// <summary>
        /// Joining a collection places the object after every existing sibling by taking the next
        /// order value. Setting null clears the link and keeps the current order.
        /// </summary>
        protected internal void SetParentCollection(CxRepositoryObjectCollection collection)
        {
            m_ParentCollection = collection;
            if (m_ParentCollection != null) m_Order = GetNewOrder();
        }

        /// <summary>
        /// Returns one more than the highest order in the parent collection. Orders 0, 3 and 1 give
        /// 4; an empty collection, or none, gives 0.
        /// </summary>
        protected int GetNewOrder()
        {
            int newOrder = -1;
            if (m_ParentCollection != null)
            {
                for (int j = 0; j < m_ParentCollection.Count; j++)
                {
                    if (m_ParentCollection[j].Order > newOrder)
                    {
                        newOrder = m_ParentCollection[j].Order;
                    }
                }
            }

            return (newOrder + 1);
        }

        /// <summary>
        /// Reading children always triggers the lazy load first.
        /// </summary>
        protected virtual CxRepositoryObjectCollection GetObjects()
        {
            LoadChildren();
            return m_Objects;
        }

        /// <summary>
        /// Loads children once. The loaded flag is set even when m_Application is null and nothing
        /// was fetched, so later calls do not retry.
        /// </summary>
        public void LoadChildren()
        {
            if (!ChildrenLoaded)
            {
                DoBeforeLoadChildren();

                if (m_Application != null)
                {
                    m_Repository.LoadObjectChildren(m_Application, this);
                }
                SetChildrenLoaded(true);
            }
        }

        protected internal void SetChildrenLoaded(bool isLoaded)
        {
            m_ChildrenLoaded = isLoaded;
        }

        /// <summary>
        /// Recursively loads the entire subtree. It walks LoadedObjects after LoadChildren, so it
        /// covers exactly the children just loaded.
        /// </summary>
        public void LoadAllChildren()
        {
            LoadChildren();
            for (int j = 0; j < LoadedObjects.Count; j++)
            {
                LoadedObjects[j].LoadAllChildren();
            }
        }

        // DataTables

        protected virtual DataTable CreatePropertiesDataTable()
        {
            // Builds one row per property. Column 0 holds the property's position, and
            // SYS_PropertyRef holds the property instance itself so rows can be mapped back.
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("SYS_PropertyIndex", typeof (int)));
            table.Columns.Add(new DataColumn("SYS_PropertyName", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyRef", typeof (CxAbstractProperty)));
            table.Columns.Add(new DataColumn("SYS_PropertyGroupOrder", typeof (int)));
            table.Columns.Add(new DataColumn("SYS_PropertyGroupName", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyDesc", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyObjectDesc", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyCaption", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyValue", typeof (object)));
            table.Columns.Add(new DataColumn("SYS_PropertyText", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyIsVisible", typeof (string)));
            table.Columns.Add(new DataColumn("SYS_PropertyIsFiltered", typeof (string)));
            for (int j = 0; j < PropertyCount; j++)
            {
                CxAbstractProperty prop = GetProperty(j);
                DataRow row = table.NewRow();
                row[0] = j;
                RefreshPropertiesDataTableRow(row, prop);
                table.Rows.Add(row);
            }
            // The change handler is attached only after the rows are filled, so the initial
            // population does not write values back into the properties.
            table.ColumnChanging += DoOnPropertiesDataTableColumnChange;
            return table;
        }

        /// <summary>
        /// Writes a cell only when the new value differs, so unchanged cells do not raise DataTable
        /// change notifications. Strings compare by text and two Int32 values compare by value.
        /// Anything else, including a null string, falls back to reference comparison, so boxed
        /// non-int values such as a bool are always rewritten.
        /// </summary>
        protected void UpdateDataRow(DataRow row, string fieldName, object fieldValue)
        {
            bool equal = false;

            var ov = row[fieldName];

            if (fieldValue is String)
            {
                equal = ov.ToString() == (string)fieldValue;
            }
            else if (fieldValue is Int32 && ov is Int32)
            {
                equal = (int)ov == (int)fieldValue;
            }
            else
            {
                equal = ov == fieldValue;
            }

            if (!equal)
            {
                row[fieldName] = fieldValue;
            }
        }
        
        /// <summary>
        /// Copies every displayed attribute of prop into its row, with table events disabled so the
        /// writes are not taken as user edits and fed back by DoOnPropertiesDataTableColumnChange.
        /// SYS_PropertyIsFiltered is computed with the object's own objectPropertiesTableFilter
        /// member, not a caller-supplied filter.
        /// </summary>
        protected void RefreshPropertiesDataTableRow(DataRow row, CxAbstractProperty prop)
        {
            if (row != null && prop != null)
            {
                DisablePropertiesDataTableEvents();
                try
                {
                    UpdateDataRow(row, "SYS_PropertyName", prop.Name);
                    UpdateDataRow(row, "SYS_PropertyRef", prop);
                    UpdateDataRow(row, "SYS_PropertyGroupOrder", prop.GroupOrder);
                    UpdateDataRow(row, "SYS_PropertyGroupName", prop.GroupName);
                    UpdateDataRow(row, "SYS_PropertyDesc", prop.Description);
                    UpdateDataRow(row, "SYS_PropertyObjectDesc", Description);
                    UpdateDataRow(row, "SYS_PropertyCaption", prop.Caption);
                    UpdateDataRow(row, "SYS_PropertyIsVisible", prop.IsHidden ? "N" : "Y");
                    UpdateDataRow(row, "SYS_PropertyValue", CxUtils.GetValueForField(prop.Value));
                    UpdateDataRow(row, "SYS_PropertyText", prop.DisplayText);
                    UpdateDataRow(row, "SYS_PropertyIsFiltered", GetIsPropertyVisibleInTable(prop, objectPropertiesTableFilter) ? "Y" : "N");
                }
                finally
                {
                    EnablePropertiesDataTableEvents();
                }
            }
        }
        
        /// <summary>
        /// Builds a view that combines two filters. Rows must already be marked visible in
        /// SYS_PropertyIsFiltered, and rows that the caller's handler hides are excluded by index.
        /// For example, if the handler hides properties 2 and 5, the row filter becomes
        /// "SYS_PropertyIsFiltered = 'Y' AND SYS_PropertyIndex NOT IN(2,5)".
        /// </summary>
        protected DataView CreatePropertiesDataTableView(DataTable table, CxPropertiesTableFilterHandler objectPropertiesTableFilter)
        {
            DisablePropertiesDataTableEvents();
            string s = "";
            try
            {
                foreach (DataRow row in m_PropertiesDataTable.Rows)
                {
                    bool b = GetIsPropertyVisibleInTable(GetPropertyReference(row), objectPropertiesTableFilter);
                    if (!b)
                    {
                        if (CxUtils.NotEmpty(s)) s += ",";
                        s += row["SYS_PropertyIndex"];
                    }
                }
            }
            finally
            {
                EnablePropertiesDataTableEvents();
            }
            DataView view = new DataView(table);
            {
                string filter = "SYS_PropertyIsFiltered = 'Y'";
                if (CxUtils.NotEmpty(s)) filter += " AND SYS_PropertyIndex NOT IN(" + s + ")";
                view.RowFilter = filter;
                return view;
            }
        }

        /// <summary>
        /// Re-syncs every row from the property its SYS_PropertyRef points to. It does nothing when
        /// the table has never been created.
        /// </summary>
        public void RefreshPropertiesDataTable()
        {
            if (m_PropertiesDataTable == null) return;
            DisablePropertiesDataTableEvents();
            try
            {
                foreach (DataRow row in m_PropertiesDataTable.Rows)
                {
                    RefreshPropertiesDataTableRow(row, GetPropertyReference(row));
                }
            }
            finally
            {
                EnablePropertiesDataTableEvents();
            }
        }

        /// <summary>
        /// Refreshes only the first row whose SYS_PropertyName matches prop.Name, and does nothing
        /// when there is no match.
        /// </summary>
        protected void RefreshPropertiesDataTableRow(CxAbstractProperty prop)
        {
            if (m_PropertiesDataTable != null && prop != null)
            {
                DisablePropertiesDataTableEvents();
                try
                {
                    DataRow[] rows = m_PropertiesDataTable.Select("SYS_PropertyName = '" + prop.Name + "'");
                    if (rows.Length > 0)
                    {
                        RefreshPropertiesDataTableRow(rows[0], prop);
                    }
                }
                finally
                {
                    EnablePropertiesDataTableEvents();
                }
            }
        }
        
        /// <summary>
        /// Pushes user edits from the grid back into the object. A new SYS_PropertyValue sets the
        /// property's Value, and a new SYS_PropertyText sets its DisplayText; other columns are
        /// ignored. The early return skips the changes the code makes itself during refreshes.
        /// </summary>
        protected void DoOnPropertiesDataTableColumnChange(object sender, DataColumnChangeEventArgs e)
        {
            if (IsPropertiesDataTableEventsDisabled()) return;
            DataRow row = e.Row;
            if (e.Column.ColumnName == "SYS_PropertyValue")
            {
                GetProperty(row["SYS_PropertyName"].ToString()).Value = e.ProposedValue;
            }
            else if (e.Column.ColumnName == "SYS_PropertyText")
            {
                GetProperty(row["SYS_PropertyName"].ToString()).DisplayText = e.ProposedValue.ToString();
            }
        }

        /// <summary>
        /// By default, a property is visible when it is not hidden and is not named
        /// "ClassDescription". A handler receives that default in IsVisible and may override it. A
        /// null property is never visible.
        /// </summary>
        protected virtual bool GetIsPropertyVisibleInTable(CxAbstractProperty prop, CxPropertiesTableFilterHandler objectPropertiesTableFilter)
        {
            if (prop != null)
            {
                bool result = !prop.IsHidden && prop.Name != "ClassDescription";
                if (objectPropertiesTableFilter != null)
                {
                    CxPropertiesTableFilterEventArgs e = new CxPropertiesTableFilterEventArgs(prop);
                    e.IsVisible = result;
                    objectPropertiesTableFilter(this, e);
                    result = e.IsVisible;                    
                }
                return result;
            }
            return false;
        }
        
        /// <summary>
        /// Creates the table on first use and refreshes it on every call, so the returned view
        /// reflects current values and the filter given now.
        /// </summary>
        public virtual DataView GetPropertiesDataTableView(CxPropertiesTableFilterHandler objectPropertiesTableFilter)
        {
            if (m_PropertiesDataTable == null) m_PropertiesDataTable = CreatePropertiesDataTable();
            RefreshPropertiesDataTable();
            return CreatePropertiesDataTableView(m_PropertiesDataTable, objectPropertiesTableFilter);
        }

        /// <summary>
        /// Returns null when the table has no SYS_PropertyRef column or the cell does not hold a
        /// property, for example DBNull.
        /// </summary>
        public static CxAbstractProperty GetPropertyReference(DataRow row)
        {
            int c = row.Table.Columns.IndexOf("SYS_PropertyRef");
            if (c >= 0)
            {
                object obj = row[c];
                if (obj != null && obj is CxAbstractProperty)
                {
                    return (CxAbstractProperty) obj;
                }
            }
            return null;
        }

        /// <summary>
        /// The children table is created once and cached. Each call increments
        /// m_ChildrenTableUseCount, which is reset to 0 only when the table is first built.
        /// </summary>
        public virtual CxRepositoryObjectsTable CreateChildrenTable()
        {
            if (m_ChildrenTable == null)
            {
                m_ChildrenTable = new CxRepositoryObjectsTable(Repository, Objects, this);
                m_ChildrenTableUseCount = 0;
            }
            m_ChildrenTableUseCount++;
            return m_ChildrenTable;
        }
        
        /// <summary>
        /// Reverse lookup from a row to its object through the SYS_ObjectRef column. A missing row,
        /// table or column, or an empty cell, gives null.
        /// </summary>
        public static CxRepositoryObject GetObjectReference(DataRow row)
        {
            if (row != null && row.Table != null && row.Table.Columns.Contains("SYS_ObjectRef") && !CxUtils.IsNull(row["SYS_ObjectRef"]))
            {
                return (CxRepositoryObject) row["SYS_ObjectRef"];
            }
            return null;
        }
        
        /// <summary>
        /// Stamps the row with this object and its Id, writing only the columns the table actually
        /// has.
        /// </summary>
        protected internal void SetObjectReference(DataRow row)
        {
            if (row.Table.Columns.Contains("SYS_ObjectRef"))
            {
                row["SYS_ObjectRef"] = this;
            }
            if (row.Table.Columns.Contains("SYS_ObjectId"))
            {
                row["SYS_ObjectId"] = Id;
            }
        }

        /// <summary>
        /// Unknown names and read-only properties are ignored silently, so a row with extra columns
        /// can be applied as is.
        /// </summary>
        protected internal void UpdateProperty(string name, object value)
        {
            CxAbstractProperty prop = FindProperty(name);
            if (prop != null && !prop.IsReadOnly)
            {
                prop.Value = value;
            }
        }

        /// <summary>
        /// Data-row columns map to properties by column name.
        /// </summary>
        protected internal void UpdateObjectFromDataRow(DataRow row, DataColumn col)
        {
            UpdateProperty(col.ColumnName, row[col]);
        }

        protected internal void UpdateObjectFromDataRow(DataRow row)
        {
            for (int j = 0; j < row.Table.Columns.Count; j++)
            {
                UpdateObjectFromDataRow(row, row.Table.Columns[j]);
            }
        }

        /// <summary>
        /// Like UpdateObjectFromDataRow, but empty cells are skipped so a new object keeps its
        /// default values instead of being overwritten with blanks.
        /// </summary>
        protected void UpdateObjectFromNewDataRow(DataRow row)
        {
            for (int j = 0; j < row.Table.Columns.Count; j++)
            {
                var value = row[j];
                if (!CxUtils.IsEmpty(value)) UpdateProperty(row.Table.Columns[j].ColumnName, value);
            }
        }

        /// <summary>
        /// Creates a child only for rows added through this object's own children table. Rows from
        /// any other table return null with no object created.
        /// </summary>
        public CxRepositoryObject AddObjectFromDataTable(CxRepositoryObjectsTable sender, DataRow row)
        {
            CxRepositoryObject o = null;
            if (sender == m_ChildrenTable)
            {
                o = NewChild();
                o.UpdateObjectFromNewDataRow(row);
            }
            return o;
        }

        public virtual string GetObjectsTableClassCd()
        {
            return ChildClassCd;
        }

        // Event methods

        protected internal virtual bool AllowAdd(string newClassCd)
        {
            // When events are disabled, every add is allowed. Otherwise the repository decides
            // first, and the handler is consulted only when the repository allowed it; setting
            // Cancel turns the answer into false.
            if (IsEventsDisabled()) return true;
            bool result = Repository.AllowObjectAdd(this, newClassCd);
            if (objectAdding != null)
            {
                if (result)
                {
                    CxRepositoryObjectAddingEventArgs e = new CxRepositoryObjectAddingEventArgs(this, newClassCd);
                    objectAdding(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Re-sorts the parent's children before refreshing the parent's table, so the table shows
        /// the final order. The order-changed notification comes last and passes false because that
        /// refresh already happened; temporary objects never trigger a sort.
        /// </summary>
        protected internal virtual void DoOnAdded()
        {
            bool sortChildren = false;
            if (!IsTemporary && Parent != null && Parent.IsChildrenHaveSortOrder)
            {
                sortChildren = Parent.InternalSortChildren();
            }
            RefreshParentChildrenTable();
            if (!IsEventsDisabled())
            {
                if (objectAdded != null)
                {
                    objectAdded(this, new CxRepositoryEventArgs(this));
                }
                Repository.DoOnObjectAdded(this);
            }
            if (sortChildren && Parent != null)
            {
                Parent.DoOnChildrenOrderChanged(this, false);
            }
        }
        
        protected internal virtual bool AllowPropertyChange(CxAbstractProperty property, object oldValue, object newValue)
        {
            // A posted object must also pass AllowChange. An unposted one goes straight to the
            // repository and handler checks.
            if (IsEventsDisabled()) return true;
            bool result = true;
            if (m_IsPosted)
            {
                result = AllowChange();
            }
            if (result)
            {
                result = Repository.AllowObjectPropertyChange(property, oldValue, newValue);
            }
            if (objectPropertyChanging != null)
            {
                if (result) 
                {
                    CxRepositoryObjectPropertyChangeEventArgs e = new CxRepositoryObjectPropertyChangeEventArgs(property, oldValue, newValue);
                    objectPropertyChanging(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        /// <summary>
        /// The update state becomes Modified even when events are disabled, so saving still sees
        /// the change. Unposted objects refresh the parent's children table. Posted ones end by
        /// raising the full DoOnChanged for this single property.
        /// </summary>
        protected internal virtual void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
        {
            SetUpdateState(NxRepositoryObjectUpdateState.Modified);
            if (IsEventsDisabled()) return;
            if (!m_IsPosted)
            {
                RefreshParentChildrenTable();
            }
            Repository.DoOnObjectPropertyChanged(property, oldValue, newValue);
            if (objectPropertyChanged != null)
            {
                objectPropertyChanged(this, new CxRepositoryObjectPropertyChangeEventArgs(property, oldValue, newValue));
            }
            if (m_IsPosted) DoOnChanged(new CxAbstractProperty[] { property });
        }

        protected virtual bool AllowChange()
        {
            if (IsEventsDisabled()) return true;
            bool result = Repository.AllowObjectChange(this);
            if (objectChanging != null)
            {
                if (result) 
                {
                    CxRepositoryEventArgs e = new CxRepositoryEventArgs(this);
                    objectChanging(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Refreshes the properties table every time. The parent is re-sorted only when a changed
        /// property is one of the parent's sort keys and InternalSortChildren reports true; for
        /// example, changing Name when the parent sorts by Name. The parent's children table is
        /// refreshed only when propArray is non-empty.
        /// </summary>
        protected virtual void DoOnChanged(CxAbstractProperty[] propArray)
        {
            RefreshPropertiesDataTable();
            bool sortChildren = false;
            if (propArray.Length > 0)
            {
                if (!IsTemporary && Parent != null && Parent.IsChildrenHaveSortOrder)
                {
                    for (int j = 0; j < propArray.Length; j++)
                    {
                        if (Array.IndexOf(Parent.ChildrenSortPropertyNames, propArray[j].Name) >= 0)
                        {
                            sortChildren = true;
                            break;
                        }
                    }
                    if (sortChildren)
                    {
                        sortChildren = Parent.InternalSortChildren();
                    }
                }
                RefreshParentChildrenTable();
            }
            if (!IsEventsDisabled())
            {
                Repository.DoOnObjectChanged(this, propArray);
                if (objectChanged != null)
                {
                    objectChanged(this, new CxRepositoryObjectChangeEventArgs(this, propArray));
                }
            }
            if (sortChildren && Parent != null)
            {
                Parent.DoOnChildrenOrderChanged(this, false);
            }
        }
        
        protected virtual bool AllowDelete()
        {
            if (IsEventsDisabled()) return true;
            bool result = Repository.AllowObjectDelete(this);
            if (objectDeleting != null)
            {
                if (result) 
                {
                    CxRepositoryEventArgs e = new CxRepositoryEventArgs(this);
                    objectDeleting(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        protected void DoOnDeleted()
        {
            DoOnDeleted(false);
        }
        
        /// <summary>
        /// The parent's children table is refreshed even when events are disabled; toBeDisposed is
        /// passed along for that refresh.
        /// </summary>
        protected virtual void DoOnDeleted(bool toBeDisposed)
        {
            RefreshParentChildrenTable(toBeDisposed);
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectDeleted(this);
            if (objectDeleted != null)
            {
                objectDeleted(this, new CxRepositoryEventArgs(this));
            }
        }
        
        protected virtual bool AllowParentChange(CxRepositoryObject oldParent, CxRepositoryObject newParent)
        {
            if (IsEventsDisabled()) return true;
            bool result = Repository.AllowObjectParentChange(this, oldParent, newParent);
            if (objectParentChanging != null)
            {
                if (result) 
                {
                    CxRepositoryObjectParentChangeEventArgs e = new CxRepositoryObjectParentChangeEventArgs(this, oldParent, newParent);
                    objectParentChanging(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        protected virtual void DoBeforeLoadChildren()
        {
        }

        protected virtual void DoOnParentChanged(CxRepositoryObject oldParent, CxRepositoryObject newParent)
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectParentChanged(this, oldParent, newParent);
            if (objectParentChanged != null)
            {
                objectParentChanged(this, new CxRepositoryObjectParentChangeEventArgs(this, oldParent, newParent));
            }
        }
        
        protected virtual bool AllowPost()
        {
            if (IsEventsDisabled()) return true;
            bool result = Repository.AllowObjectPost(this);
            if (objectPosting != null)
            {
                if (result) 
                {
                    CxRepositoryEventArgs e = new CxRepositoryEventArgs(this);
                    objectPosting(this, e);
                    result = !e.Cancel;
                }
            }
            return result;
        }
        
        protected virtual void DoOnPosted()
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectPosted(this);
            if (objectPosted != null)
            {
                objectPosted(this, new CxRepositoryEventArgs(this));
            }
        }

        protected virtual void DoOnCancelled()
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectCancelled(this);
            if (objectCancelled != null)
            {
                objectCancelled(this, new CxRepositoryEventArgs(this));
            }
        }

        /// <summary>
        /// For a posted parent, the repository and handler are notified. For an unposted parent,
        /// only m_ChildrenOrderChanged is recorded and no event is raised.
        /// </summary>
        protected virtual void DoOnChildrenOrderChanged(CxRepositoryObject sender, bool refreshChilrenTable)
        {
            if (refreshChilrenTable)
            {
                RefreshChildrenTable();
            }
            if (IsEventsDisabled()) return;
            if (m_IsPosted)
            {
                Repository.DoOnObjectChildrenOrderChanged(sender, this);
                if (objectChildrenOrderChanged != null)
                {
                    objectChildrenOrderChanged(sender, new CxRepositoryEventArgs(this));
                }
            }
            else
            {
                m_ChildrenOrderChanged = true;
            }
        }

        protected virtual void DoOnChildrenOrderChanged(CxRepositoryObject sender)
        {
            DoOnChildrenOrderChanged(sender, true);
        }

        // Action events

        protected internal virtual void DoOnNewUnposted()
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectNewUnposted(this);
            if (objectNewUnposted != null)
            {
                objectNewUnposted(this, new CxRepositoryEventArgs(this));
            }
        }
        
        /// <summary>
        /// The parent's children table is refreshed only when it exists and is in edit state.
        /// </summary>
        protected virtual void DoOnAddUnposted()
        {
            if (Parent != null && Parent.IsChildrenTableCreated && Parent.m_ChildrenTable.IsInEditState) RefreshParentChildrenTable();
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectAddUnposted(this);
            if (objectAddUnposted != null)
            {
                objectAddUnposted(this, new CxRepositoryEventArgs(this));
            }
        }
        
        /// <summary>
        /// Unlike the add and delete variants, here the table refresh is also skipped while events
        /// are disabled, and it needs a non-empty property list.
        /// </summary>
        protected virtual void DoOnChangeUnposted(CxAbstractProperty[] propArray)
        {
            if (IsEventsDisabled()) return;
            if (propArray != null && propArray.Length > 0) RefreshParentChildrenTable();
            Repository.DoOnObjectChangeUnposted(this, propArray);
            if (objectChangeUnposted != null)
            {
                objectChangeUnposted(this, new CxRepositoryObjectChangeEventArgs(this, propArray));
            }
        }

        protected virtual void DoOnDeleteUnposted()
        {
            DoOnDeleteUnposted(false);
        }

        protected virtual void DoOnDeleteUnposted(bool toBeDisposed)
        {
            if (Parent != null && Parent.IsChildrenTableCreated && Parent.m_ChildrenTable.IsInEditState) RefreshParentChildrenTable(toBeDisposed);
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectDeleteUnposted(this);
            if (objectDeleteUnposted != null)
            {
                objectDeleteUnposted(this, new CxRepositoryEventArgs(this));
            }
        }
        
        protected virtual void DoOnMoved()
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectMoved(this);
            if (objectMoved != null)
            {
                objectMoved(this, new CxRepositoryEventArgs(this));
            }
        }

        protected virtual void DoOnStateChanged(NxRepositoryObjectStateKind stateKind)
        {
            if (IsEventsDisabled()) return;
            Repository.DoOnObjectStateChanged(this, stateKind);
            if (objectStateChanged != null)
            {
                objectStateChanged(this, new CxRepositoryObjectStateChangeEventArgs(this, stateKind));
            }
        }

        protected virtual void RaiseChildrenOrderChangedEvent()
        {
            if (Parent != null) Parent.DoOnChildrenOrderChanged(this);
        }

        public void RaiseStateChangedEvent(NxRepositoryObjectStateKind stateKind)
        {
            DoOnStateChanged(stateKind);
        }

        /// <summary>
        /// Collects properties flagged IsChangedAfterEdit in property order. Returns an empty
        /// array, never null, when nothing changed.
        /// </summary>
        protected internal CxAbstractProperty[] GetChangedProperties()
        {
            ArrayList list = new ArrayList();
            for (int j = 0; j < PropertyCount; j++)
            {
                CxAbstractProperty prop = GetProperty(j);
                if (prop.IsChangedAfterEdit)
                {
                    list.Add(prop);
                }
            }
            CxAbstractProperty[] propArray = new CxAbstractProperty[list.Count];
            list.CopyTo(propArray);
            return propArray;
        }


        /// <summary>
        /// Children are loaded before adding, so the new object joins a fully loaded collection.
        /// </summary>
        public CxRepositoryObject AddChild(string classCd)
        {
            LoadChildren();
            return m_Repository.AddObject(classCd, this);
        }

        /// <summary>
        /// The new child gets the source's class code and a copy of its properties. When the
        /// repository returns no object, null is passed through.
        /// </summary>
        public CxRepositoryObject AddChild(CxRepositoryObject copyFrom)
        {
            CxRepositoryObject newObject = AddChild(copyFrom.ClassCd);
            if (newObject != null)
            {
                newObject.LoadPropertiesFrom(copyFrom);
            }
            return newObject;
        }

        public CxRepositoryObject NewChild(string classCd)
        {
            LoadChildren();
            return m_Repository.NewObject(classCd, this);
        }

        public CxRepositoryObject NewChild(CxRepositoryObject copyFrom)
        {
            CxRepositoryObject newObject = NewChild(copyFrom.ClassCd);
            if (newObject != null)
            {
                newObject.LoadPropertiesFrom(copyFrom);
            }
            return newObject;
        }

        public CxRepositoryObject AddTempChild(string classCd)
        {
            LoadChildren();
            return m_Repository.AddTempObject(classCd, this);
        }

        /// <summary>
        /// The new child is named after its class caption.
        /// </summary>
        public CxRepositoryObject AddStaticChild(string classCd)
        {
            CxRepositoryObject newObject = AddChild(classCd);
            if (newObject != null)
            {
                newObject.Name = newObject.ClassCaption;
            }
            return newObject;
        }

        /// <summary>
        /// Copies only active children. With recurrent set, each copy is filled depth-first from
        /// its source before the next sibling is copied.
        /// </summary>
        public void CopyChildrenFrom(CxRepositoryObject copyFrom, bool recurrent)
        {
            foreach (CxRepositoryObject obj in copyFrom.Objects)
            {
                if (obj.IsActive)
                {
                    CxRepositoryObject newObject = AddChild(obj);
                    if (newObject != null)
                    {
                        if (recurrent) newObject.CopyChildrenFrom(obj, true);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when no child class code is configured, so the parameterless AddChild fails with
        /// a clear message instead of passing an empty code to the repository.
        /// </summary>
        protected void CheckChildClassCd()
        {
            if (CxUtils.IsEmpty(ChildClassCd))
            {
                throw new ExRepositoryObjectException(this, "Cannot create new object. Child class code is not specified");
            }
        }

        public CxRepositoryObject AddChild()
        {
            CheckChildClassCd();
            return AddChild(ChildClassCd);
        }
    }
}
