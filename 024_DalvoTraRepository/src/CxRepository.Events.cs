/*
 * Turns lists of repository objects into DataTables and keeps such tables in step with the lists.
 * It also reads and writes export documents as text or files and declares the repository-wide
 * events. The table methods share two steps: the columns come from a class description, then
 * FillDataTableFromObjectList adds, updates and deletes rows by matching each row's object
 * reference. The Allow methods raise an "-ing" event and report whether handlers left Cancel
 * unset. The DoOn methods raise the matching notifications afterwards, and the import ones also
 * hand back values that handlers changed.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public partial class CxRepository : IEnumerable, IxValidatable
	{
		#region Object tables

		/// <summary>
		/// A table of the objects with the columns SYS_ObjectRef, SYS_ObjectId,
		/// SYS_ObjectIsVisible, SYS_ObjectIsVisibleInEditMode ('Y' or 'N') and one column per
		/// property of the class (the class of the first object when none is given).
		/// </summary>
		public DataTable ObjectListToDataTable(IEnumerable objectList)
		{
			return ObjectListToDataTable(objectList, null, NxObjectTableFillOptions.None);
		}

		public DataTable ObjectListToDataTable(IEnumerable objectList, string tableClassCd)
		{
			return ObjectListToDataTable(objectList, tableClassCd, NxObjectTableFillOptions.None);
		}

		/// <summary>
		/// The array overload is public so callers can pass options; it forwards to the protected
		/// IEnumerable version.
		/// </summary>
		public DataTable ObjectListToDataTable(CxRepositoryObject[] objectList, string classCd, NxObjectTableFillOptions options)
		{
			return ObjectListToDataTable((IEnumerable)objectList, classCd, options);
		}

		/// <summary>
		/// With UseDisplayText every property column holds the display text.
		/// </summary>
		protected DataTable ObjectListToDataTable(IEnumerable objectList, string classCd, NxObjectTableFillOptions options)
		{
			DataTable table = new DataTable();
			table.Columns.Add("SYS_ObjectRef", typeof(CxRepositoryObject));
			table.Columns.Add("SYS_ObjectId", typeof(string));
			table.Columns.Add("SYS_ObjectIsVisible", typeof(string));
			table.Columns.Add("SYS_ObjectIsVisibleInEditMode", typeof(string));
			// When classCd is empty, the first object of the list serves as the sample and its
			// ClassCd picks the class. When classCd is given, no sample is taken.
			CxRepositoryObject sample = null;
			if (CxUtils.IsEmpty(classCd) && objectList != null)
			{
				foreach (CxRepositoryObject obj in objectList)
				{
					sample = obj;
					break;
				}
			}
			// With no class code and an empty or null list, only the four SYS columns are made.
			if (CxUtils.NotEmpty(classCd) || sample != null)
			{
				CxClassDesc desc = GetClassDesc(sample != null ? sample.ClassCd : classCd);
				foreach (CxPropertyDesc prop in desc.Properties)
				{
					// Without a sample every property column is typed object, so a table built
					// from a given classCd has object columns unless UseDisplayText makes them all
					// string.
					Type type = (options & NxObjectTableFillOptions.UseDisplayText) != 0 ? typeof(string) : GetPropertyValueType(sample, prop);
					table.Columns.Add(prop.Name, type).Caption = prop.Caption;
				}
			}
			FillDataTableFromObjectList(table, objectList, options);
			return table;
		}

		/// <summary>
		/// A property's own value type is used when the sample has the property and that type is
		/// more specific than object. A null sample or a missing property gives object.
		/// </summary>
		protected static Type GetPropertyValueType(CxRepositoryObject sample, CxPropertyDesc prop)
		{
			CxAbstractProperty p = sample != null ? sample.FindProperty(prop.Name) : null;
			return p != null && p.GetValueType() != typeof(object) ? p.GetValueType() : typeof(object);
		}

		public void FillDataTableFromObjectList(DataTable table, IEnumerable objectList)
		{
			FillDataTableFromObjectList(table, objectList, NxObjectTableFillOptions.None);
		}

		public void FillDataTableFromObjectList(DataTable table, CxRepositoryObject[] objectList, NxObjectTableFillOptions options)
		{
			FillDataTableFromObjectList(table, (IEnumerable)objectList, options);
		}

		/// <summary>
		/// Updates the rows of the listed objects, adds rows for new ones and, unless AppendTable
		/// is given, deletes the rows of objects no longer listed. The objects included are those
		/// meant for tables (IsIncludedToDataTable), narrowed by ActiveObjectsOnly and
		/// VisibleObjectsOnly.
		/// </summary>
		protected void FillDataTableFromObjectList(DataTable table, IEnumerable objectList, NxObjectTableFillOptions options)
		{
			// A null table is ignored and nothing is raised.
			if (table == null) return;
			// This holds the objects kept in this pass and is used below to find stale rows. An
			// object listed twice just updates its one row again.
			Hashtable listed = new Hashtable();
			if (objectList != null)
			{
				foreach (CxRepositoryObject obj in objectList)
				{
					// Objects not meant for tables are always skipped, and the Active and Visible
					// filters apply only when their option bit is set.
					if (!obj.IsIncludedToDataTable ||
						((options & NxObjectTableFillOptions.ActiveObjectsOnly) != 0 && !obj.IsActive) ||
						((options & NxObjectTableFillOptions.VisibleObjectsOnly) != 0 && !obj.IsVisible))
						continue;
					listed[obj] = true;
					// The lookup skips deleted rows, so an object whose row is pending deletion
					// gets a fresh row.
					DataRow row = FindObjectDataRow(table, obj);
					if (row == null)
					{
						row = table.NewRow();
						table.Rows.Add(row);
					}
					UpdateObjectDataRow(row, obj);
				}
			}
			// Rows are walked from the end because Delete removes a newly added row from the
			// collection at once, which would shift the later indexes.
			if ((options & NxObjectTableFillOptions.AppendTable) == 0)
			{
				for (int i = table.Rows.Count - 1; i >= 0; i--)
				{
					DataRow row = table.Rows[i];
					if (row.RowState == DataRowState.Deleted) continue;
					CxRepositoryObject obj = CxRepositoryObject.GetObjectReference(row);
					// A row with no object reference is deleted too.
					if (obj == null || !listed.ContainsKey(obj)) row.Delete();
				}
			}
			// This commits the adds, edits and deletes, so deleted rows leave the table and every
			// remaining row is Unchanged.
			table.AcceptChanges();
		}

		/// <summary>
		/// The row of the object, or null.
		/// </summary>
		public DataRow FindObjectDataRow(DataTable table, CxRepositoryObject obj)
		{
			// The search is a linear scan comparing references, so its cost grows with the row
			// count on every call.
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState != DataRowState.Deleted && CxRepositoryObject.GetObjectReference(row) == obj) return row;
			}
			return null;
		}

		/// <summary>
		/// Writes the object and its property values into the row; string columns get the display
		/// text.
		/// </summary>
		public void UpdateObjectDataRow(DataRow row, CxRepositoryObject obj)
		{
			obj.SetObjectReference(row);
			DataColumnCollection columns = row.Table.Columns;
			// The flag columns are optional, so a table made elsewhere without them is filled
			// without error. When present they hold 'Y' or 'N'.
			if (columns.Contains("SYS_ObjectIsVisible")) row["SYS_ObjectIsVisible"] = obj.IsVisible ? "Y" : "N";
			if (columns.Contains("SYS_ObjectIsVisibleInEditMode")) row["SYS_ObjectIsVisibleInEditMode"] = obj.IsVisibleInEditMode ? "Y" : "N";
			// Every column whose name matches a property of the object is filled, and columns
			// naming no property are skipped.
			foreach (DataColumn col in columns)
			{
				CxAbstractProperty prop = obj.FindProperty(col.ColumnName);
				if (prop == null) continue;
				// String columns, which include every property column made with UseDisplayText,
				// receive DisplayText. Other columns receive the value passed through
				// GetValueForField.
				object value = col.DataType == typeof(string) ? prop.DisplayText : CxUtils.GetValueForField(prop.Value);
				// A cell is written only when its new value differs, so cells that already match
				// are left as they are.
				if (!CxUtils.CompareObjects(row[col], value)) row[col] = value;
			}
		}

		#endregion

		#region Import and export data

		/// <summary>
		/// The text of an export document: the XML, encrypted unless
		/// IsNonEncryptedImportExportDataUsed is set.
		/// </summary>
		public string GetExportDataText(XmlDocument doc)
		{
			// Encryption follows m_IsNonEncryptedImportExportDataUsed, so reading the text back
			// needs the same setting.
			string xml = CxXmlUtils.DocToString(doc);
			return m_IsNonEncryptedImportExportDataUsed ? xml : CxUtils.EncryptString(xml);
		}

		/// <summary>
		/// The export document of a text made by GetExportDataText.
		/// </summary>
		public XmlDocument LoadExportDataFromText(string text)
		{
			// Decryption is skipped only when plain text is in use. The setting must match the one
			// in force when the text was written for the document to round-trip.
			return CxXmlUtils.StringToDoc(m_IsNonEncryptedImportExportDataUsed ? text : CxUtils.DecryptString(text));
		}

		public XmlDocument LoadExportDataFromFile(string fileName)
		{
			// The whole file is read as text and goes through the same decryption rule as
			// LoadExportDataFromText.
			return LoadExportDataFromText(File.ReadAllText(fileName));
		}

		public void SaveExportDataToFile(XmlDocument doc, string fileName)
		{
			// The file is overwritten with the text from GetExportDataText.
			File.WriteAllText(fileName, GetExportDataText(doc));
		}

		#endregion

		#region Events

		public event CxRepositoryObjectAddingHandler ObjectAdding;
		public event CxRepositoryEventHandler ObjectAdded;
		public event CxRepositoryObjectPropertyChangeHandler ObjectPropertyChanging;
		public event CxRepositoryObjectPropertyChangeHandler ObjectPropertyChanged;
		public event CxRepositoryEventHandler ObjectChanging;
		public event CxRepositoryObjectChangeHandler ObjectChanged;
		public event CxRepositoryEventHandler ObjectDeleting;
		public event CxRepositoryEventHandler ObjectDeleted;
		public event CxRepositoryObjectParentChangeHandler ObjectParentChanging;
		public event CxRepositoryObjectParentChangeHandler ObjectParentChanged;
		public event CxRepositoryEventHandler ObjectPosting;
		public event CxRepositoryEventHandler ObjectPosted;
		public event CxRepositoryEventHandler ObjectCancelled;
		public event CxRepositoryEventHandler ObjectChildrenOrderChanged;
		public event CxRepositoryEventHandler ObjectNewUnposted;
		public event CxRepositoryEventHandler ObjectAddUnposted;
		public event CxRepositoryObjectChangeHandler ObjectChangeUnposted;
		public event CxRepositoryEventHandler ObjectDeleteUnposted;
		public event CxRepositoryEventHandler ObjectMoved;
		public event CxRepositoryObjectStateChangeHandler ObjectStateChanged;
		public event CxExclusiveLockFailedHandler ObjectExclusiveLockFailed;
		public event CxRepositoryObjectImportNameChangedHandler ObjectImportNameChanged;
		public event CxRepositoryObjectImportMapObjectsHandler ObjectImportMapObjects;
		public event CxImportDependencyLocationNotFoundHandler ObjectImportDependencyLocationNotFound;

		#endregion

		#region Vetoes and notifications passed up by objects and applications

		/// <summary>
		/// Handlers of ObjectAdding share one args object, so the value of Cancel left after the
		/// last handler decides. The parent object is the sender.
		/// </summary>
		protected internal bool AllowObjectAdd(CxRepositoryObject parent, string newClassCd)
		{
			CxRepositoryObjectAddingEventArgs e = new CxRepositoryObjectAddingEventArgs(parent, newClassCd);
			if (ObjectAdding != null) ObjectAdding(parent, e);
			return !e.Cancel;
		}

		/// <summary>
		/// This is the same veto for an object added directly under an application, with the
		/// application as sender.
		/// </summary>
		protected internal bool AllowObjectAdd(CxRepositoryApplication app, string newClassCd)
		{
			CxRepositoryObjectAddingEventArgs e = new CxRepositoryObjectAddingEventArgs(app, newClassCd);
			if (ObjectAdding != null) ObjectAdding(app, e);
			return !e.Cancel;
		}

		/// <summary>
		/// This returns true when no handler is attached, since Cancel then keeps its initial
		/// value.
		/// </summary>
		protected internal bool AllowObjectChange(CxRepositoryObject obj)
		{
			CxRepositoryEventArgs e = new CxRepositoryEventArgs(obj);
			if (ObjectChanging != null) ObjectChanging(obj, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Delete is vetoed the same way, with the object as both sender and args subject.
		/// </summary>
		protected internal bool AllowObjectDelete(CxRepositoryObject obj)
		{
			CxRepositoryEventArgs e = new CxRepositoryEventArgs(obj);
			if (ObjectDeleting != null) ObjectDeleting(obj, e);
			return !e.Cancel;
		}

		/// <summary>
		/// The args carry both parents, so a handler can refuse a move to one particular parent.
		/// </summary>
		protected internal bool AllowObjectParentChange(CxRepositoryObject obj, CxRepositoryObject oldParent, CxRepositoryObject newParent)
		{
			CxRepositoryObjectParentChangeEventArgs e = new CxRepositoryObjectParentChangeEventArgs(obj, oldParent, newParent);
			if (ObjectParentChanging != null) ObjectParentChanging(obj, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Posting can be refused in the same way; callers are expected to stop when false is
		/// returned.
		/// </summary>
		protected internal bool AllowObjectPost(CxRepositoryObject obj)
		{
			CxRepositoryEventArgs e = new CxRepositoryEventArgs(obj);
			if (ObjectPosting != null) ObjectPosting(obj, e);
			return !e.Cancel;
		}

		/// <summary>
		/// The sender is the property's Owner, and the args carry the old and new values so
		/// handlers can refuse that specific change.
		/// </summary>
		protected internal bool AllowObjectPropertyChange(CxAbstractProperty property, object oldValue, object newValue)
		{
			CxRepositoryObjectPropertyChangeEventArgs e = new CxRepositoryObjectPropertyChangeEventArgs(property, oldValue, newValue);
			if (ObjectPropertyChanging != null) ObjectPropertyChanging(property.Owner, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Notifications run only when a handler is attached, and each call builds fresh args.
		/// </summary>
		protected internal void DoOnObjectAdded(CxRepositoryObject obj)
		{
			if (ObjectAdded != null) ObjectAdded(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
		{
			if (ObjectPropertyChanged != null) ObjectPropertyChanged(property.Owner, new CxRepositoryObjectPropertyChangeEventArgs(property, oldValue, newValue));
		}

		/// <summary>
		/// The props array is passed on as given.
		/// </summary>
		protected internal void DoOnObjectChanged(CxRepositoryObject obj, CxAbstractProperty[] props)
		{
			if (ObjectChanged != null) ObjectChanged(obj, new CxRepositoryObjectChangeEventArgs(obj, props));
		}

		protected internal void DoOnObjectDeleted(CxRepositoryObject obj)
		{
			if (ObjectDeleted != null) ObjectDeleted(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectParentChanged(CxRepositoryObject obj, CxRepositoryObject oldParent, CxRepositoryObject newParent)
		{
			if (ObjectParentChanged != null) ObjectParentChanged(obj, new CxRepositoryObjectParentChangeEventArgs(obj, oldParent, newParent));
		}

		protected internal void DoOnObjectPosted(CxRepositoryObject obj)
		{
			if (ObjectPosted != null) ObjectPosted(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectCancelled(CxRepositoryObject obj)
		{
			if (ObjectCancelled != null) ObjectCancelled(obj, new CxRepositoryEventArgs(obj));
		}

		/// <summary>
		/// sender is the child whose move changed the order of obj's children.
		/// </summary>
		protected internal void DoOnObjectChildrenOrderChanged(CxRepositoryObject sender, CxRepositoryObject obj)
		{
			// The args carry obj, the parent whose children were reordered, while the sender stays
			// the moved child.
			if (ObjectChildrenOrderChanged != null) ObjectChildrenOrderChanged(sender, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectNewUnposted(CxRepositoryObject obj)
		{
			if (ObjectNewUnposted != null) ObjectNewUnposted(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectAddUnposted(CxRepositoryObject obj)
		{
			if (ObjectAddUnposted != null) ObjectAddUnposted(obj, new CxRepositoryEventArgs(obj));
		}

		/// <summary>
		/// This carries the changed properties like DoOnObjectChanged, but for a change not yet
		/// posted.
		/// </summary>
		protected internal void DoOnObjectChangeUnposted(CxRepositoryObject obj, CxAbstractProperty[] props)
		{
			if (ObjectChangeUnposted != null) ObjectChangeUnposted(obj, new CxRepositoryObjectChangeEventArgs(obj, props));
		}

		protected internal void DoOnObjectDeleteUnposted(CxRepositoryObject obj)
		{
			if (ObjectDeleteUnposted != null) ObjectDeleteUnposted(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectMoved(CxRepositoryObject obj)
		{
			if (ObjectMoved != null) ObjectMoved(obj, new CxRepositoryEventArgs(obj));
		}

		protected internal void DoOnObjectStateChanged(CxRepositoryObject obj, NxRepositoryObjectStateKind stateKind)
		{
			// stateKind tells handlers which state of the object changed.
			if (ObjectStateChanged != null) ObjectStateChanged(obj, new CxRepositoryObjectStateChangeEventArgs(obj, stateKind));
		}

		protected internal void DoOnExclusiveLockFailed(CxRepositoryObject obj, CxExclusiveLockFailedEventArgs args)
		{
			// The caller's own args object is passed on, so whatever handlers set in it is visible
			// to the caller afterwards.
			if (ObjectExclusiveLockFailed != null) ObjectExclusiveLockFailed(obj, args);
		}

		/// <summary>
		/// Handlers may change the name an imported object gets.
		/// </summary>
		protected internal void DoOnImportNameChanged(CxRepositoryObject obj, string oldName, ref string newName,
			NxNameChangeReason changeReason, Exception incorrectNameException)
		{
			// Without handlers, newName keeps the value the caller passed.
			if (ObjectImportNameChanged == null) return;
			CxRepositoryObjectImportNameChangedEventArgs e = new CxRepositoryObjectImportNameChangedEventArgs(obj, oldName, newName, changeReason, incorrectNameException);
			ObjectImportNameChanged(obj, e);
			// The handler's choice is copied back through the ref parameter.
			newName = e.NewName;
		}

		/// <summary>
		/// Handlers may set NewValue of the references to map.
		/// </summary>
		protected internal void DoOnImportMapObjects(CxRepositoryObject obj, ArrayList objectsToMap)
		{
			// The list itself is handed over, so changes handlers make to its entries are seen by
			// the caller.
			if (ObjectImportMapObjects != null) ObjectImportMapObjects(obj, new CxRepositoryObjectImportMapObjectsEventArgs(obj, objectsToMap));
		}

		/// <summary>
		/// Handlers may give the object under which an imported dependency is placed.
		/// </summary>
		protected internal void DoOnImportDependencyLocationNotFound(CxRepositoryObject obj, XmlDocument document, IList lookupLocationElements,
			XmlElement dependencyElement, ref CxRepositoryObject dependencyLocation)
		{
			// Without handlers, dependencyLocation keeps what the caller put in it.
			if (ObjectImportDependencyLocationNotFound == null) return;
			CxImportDependencyLocationNotFoundEventArgs e = new CxImportDependencyLocationNotFoundEventArgs(obj, document, lookupLocationElements, dependencyElement);
			ObjectImportDependencyLocationNotFound(obj, e);
			// Only a non-null location from the handlers replaces the caller's value.
			if (e.DependencyLocation != null) dependencyLocation = e.DependencyLocation;
		}

		#endregion
	}
}
