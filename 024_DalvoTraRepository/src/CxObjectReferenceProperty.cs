/*
 * Holds a property whose value is a reference to another repository object. Setting the value
 * calls RemoveFromRefTable on the old target and AddToRefTable on the new one, passing the owner.
 * The stored form is the target's Id, looked up again through the repository when loaded. The
 * display form is the target's Name and cannot be set. Lookup lists are filled into one cached
 * DataTable that is reused on later calls. Dispose unregisters from the target and disposes that
 * table.
 */
using System;
using DalvoTra.Utils;
using System.Data;
using System.Collections;

namespace DalvoTra.Repository {
	public class CxObjectReferenceProperty : CxAbstractProperty {
		/// <summary>
		/// The base class reaches these three slots through the Internal* properties. Their setters
		/// cast, so a value of another type throws InvalidCastException.
		/// </summary>
		private CxRepositoryObject m_Value;
		private CxRepositoryObject m_OldValue;
		private CxRepositoryObject m_SavedValue;
		protected DataTable m_LookupListDataTable;
		protected CxLookupLocation[] m_LookupLocations;

		protected override object InternalValue {
			get {
				return m_Value;
			}
			set {
				m_Value = (CxRepositoryObject) value;
			}
		}
		protected override object InternalOldValue {
			get {
				return m_OldValue;
			}
			set {
				m_OldValue = (CxRepositoryObject) value;
			}
		}
		protected override object InternalSavedValue {
			get {
				return m_SavedValue;
			}
			set {
				m_SavedValue = (CxRepositoryObject) value;
			}
		}

		public CxObjectReferenceProperty(CxRepositoryObject owner, CxPropertyDesc desc) : 
			base(owner, desc ) {
			// Lookup locations are fetched once, at construction, by class code and property name.
			m_LookupLocations = Repository.GetLookupLocationArray(ClassCd, Name);
		}

		protected internal override void Dispose() {
			// The target is unregistered first, while m_Value still points at it.
			RemoveFromRefTable();
			DisposeLookupListDataTable();
			base.Dispose();
		}

		public override Type GetValueType() {
			return typeof (CxRepositoryObject);
		}

		protected void AddToRefTable() {
			if (m_Value != null) {
				m_Value.AddToRefTable(Owner);
			}
		}
		
		protected void RemoveFromRefTable() {
			if (m_Value != null) {
				m_Value.RemoveFromRefTable(Owner);
			}
		}

		protected internal override void InternalSetValue(object objectValue) {
			// Null is allowed. Any other non-CxRepositoryObject value is rejected.
			if (!CxUtils.IsNull(objectValue) && !(objectValue is CxRepositoryObject)) {
				throw new ExRepositoryPropertyException(this, "Invalid object reference value type.");
			}
			if (CxUtils.NotEmpty(objectValue)) {
				CxRepositoryObject ref_obj = (CxRepositoryObject) objectValue;
				if (ref_obj.IsDisposed) {
					// A disposed target is an error, except during cancelling, when the property
					// is cleared instead.
					if (!m_PropertyBase.Cancelling) {
						throw new ExRepositoryPropertyException(this, "Disposed object cannot be referenced by property.");
					}
					else {
						objectValue = null;
					}
				}
			}
			// The old target is unregistered before m_Value changes, so the new target is the one
			// registered afterwards. For null, both calls do nothing.
			RemoveFromRefTable();
			if (CxUtils.IsEmpty(objectValue)) {
				m_Value = null;
			}
			else {
				m_Value = (CxRepositoryObject) objectValue;
			}
			AddToRefTable();
		}

		protected internal override void InternalSetStorableValue(string strValue) {
			CxRepositoryObject ref_value = null;
			// An empty stored string yields a null reference. Otherwise the Id is resolved through
			// the owner's repository.
			if (CxUtils.NotEmpty(strValue)) {
				ref_value = m_Owner.Repository.GetObjectById(strValue);	
			}
			InternalSetValue(ref_value);
		}

		public override string GetStorableValue() {
			if (Object != null) {
				return Object.Id;
			}
			else {
				return "";
			}
		}

		/// <summary>
		/// Display text is derived from the referenced object's Name. This is why SetDisplayText
		/// below always throws.
		/// </summary>
		protected override string GetDisplayText() {
			if (Object != null) {
				return Object.Name;
			}
			else {
				return "";
			}
		}

		protected override void SetDisplayText(string displayText) {
			throw new ExRepositoryPropertyException(this, "SetDisplayText method cannot be called.");
		}

		protected override void Init(CxPropertyDesc desc) {
			base.Init(desc);
			// The descriptor must mark this property as an object reference, or Init throws.
			if (!IsObjectReference) {
				throw new ExRepositoryPropertyException(this, "Field IS_OBJECT_REF should be 'Y'");
			}
		}

		public CxRepositoryObject Object {
			get {
				if (m_Value != null) {
					return m_Value;
				}
				else {
					return null;
				}
			}
		}

		public CxLookupLocation[] LookupLocations {
			get {
				return m_LookupLocations;
			}
		}

		protected void DisposeLookupListDataTable() {
			if (m_LookupListDataTable != null) {
				m_LookupListDataTable.Dispose();
				m_LookupListDataTable = null;
			}
		}

		/// <summary>
		/// Candidates are requested from the owner on every call. The first call creates the table,
		/// and later calls refill the same instance, so LookupListDataTable returns the last filled
		/// table.
		/// </summary>
		public virtual DataTable GetLookupListDataTable() {
			CxRepositoryObject[] ref_objects = Owner.FindLookupListObjects(this);
			if (m_LookupListDataTable == null) {
				m_LookupListDataTable = 
					Repository.ObjectListToDataTable(ref_objects, RefClassCd,
					NxObjectTableFillOptions.UseDisplayText | NxObjectTableFillOptions.ActiveObjectsOnly);
			}
			else {
				Repository.FillDataTableFromObjectList(m_LookupListDataTable, ref_objects,
					NxObjectTableFillOptions.UseDisplayText | NxObjectTableFillOptions.ActiveObjectsOnly);
			}
			// Column visibility comes from the first candidate. A column matching one of its
			// properties is hidden unless that property's IsInLookupList is true. Other columns
			// are left as they are.
			if (m_LookupListDataTable != null && ref_objects != null && ref_objects.Length > 0) {
				CxRepositoryObject tst_obj = ref_objects[0];
				for (int i = 0; i < m_LookupListDataTable.Columns.Count; i++) {
					DataColumn col = m_LookupListDataTable.Columns[i];
					if (tst_obj.Contains(col.ColumnName)) {
						CxUtils.SetDataColumnHidden(col, !tst_obj.GetProperty(col.ColumnName).IsInLookupList);
					}
				}
				// The empty row goes at position 0 with a DBNull key. This happens only for a
				// non-empty list on a non-mandatory property that allows an empty value.
				if (IsEmptyValueInList && !IsMandatory) {
					DataRow empty_row = m_LookupListDataTable.NewRow();
					empty_row["SYS_ObjectRef"] = DBNull.Value;
					empty_row["Name"] = "NO VALUE SELECTED";
					empty_row["SYS_ObjectIsVisible"] = "Y";
					empty_row["SYS_ObjectIsVisibleInEditMode"] = "Y";
					m_LookupListDataTable.Rows.InsertAt(empty_row, 0);
				}
			}
			CxUtils.CalculateMaxColumnWidth(m_LookupListDataTable);
			// The owner's hook sees the finished table, after the empty row and the width pass.
			Owner.DoAfterLookupListDataTableFilled(this, m_LookupListDataTable);
			return m_LookupListDataTable;
		}

		/// <summary>
		/// These field names match the columns filled in the empty row above.
		/// </summary>
		public virtual string GetLookupKeyField() {
			return "SYS_ObjectRef";
		}

		public virtual string GetLookupDisplayField() {
			return "Name";
		}

		public DataTable LookupListDataTable {
			get {
				return m_LookupListDataTable;
			}
		}

		/// <summary>
		/// A non-object value sorts as -1. Objects compare by Name ignoring case, so "alpha"
		/// against "Beta" gives a negative result.
		/// </summary>
		protected override int CompareForSortNotNull(object value) {
			if (!(value is CxRepositoryObject) ) {
				return -1;
			}
			return System.Collections.CaseInsensitiveComparer.Default.Compare(Object.Name, 
				((CxRepositoryObject) value).Name);
		}
	}
}
