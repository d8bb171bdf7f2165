/*
 * Keeps a DataTable view of a list of repository objects in step with those objects in both
 * directions. The table is built lazily on the first read of DataTable and refreshed from the
 * objects afterwards. Edits made in the table flow back through its event handlers, and new rows
 * become objects through the optional owner. Two nesting counters, one for events and one for
 * refresh, suppress this syncing while the class writes to the table or the objects, so each
 * Disable call must be matched by an Enable. Edit, Post and Cancel act on the non-temporary
 * objects and switch the row filter between normal and edit-mode visibility.
 */
using System;
using System.Collections;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository {
  public class CxRepositoryObjectsTable {
    protected DataTable m_DataTable;
    protected IEnumerable m_ObjectList;
    protected IxRepositoryObjectsTableOwner m_Owner;
    protected CxRepository m_Repository;
    protected bool m_IsInEditState = false;
    /// <summary>
    /// True outside edit mode. It chooses the row filter and whether objects created from added
    /// rows are posted at once.
    /// </summary>
    protected bool m_IsPosted = true;
    /// <summary>
    /// Set once the table has been built; the Refresh overloads do nothing before then.
    /// </summary>
    protected bool m_IsFilled = false;
    /// <summary>
    /// Carries the object made in DoOnDataTableRowChanging over to DoOnDataTableRowChanged, which
    /// writes its values into the new row.
    /// </summary>
    protected CxRepositoryObject m_AddedObject;
    private int m_DisableRefreshCount = 0;
    /// <summary>
    /// Values for the refreshOption parameter of Post and Cancel: true skips the final whole-table
    /// Refresh.
    /// </summary>
    public const bool NO_REFRESH = true;
    public const bool DO_REFRESH = false;

    /// <summary>
    /// owner may be null. Then the table is built without a class code, and rows added in it create
    /// no objects.
    /// </summary>
    public CxRepositoryObjectsTable(CxRepository repository, IEnumerable objectList, IxRepositoryObjectsTableOwner owner) {
      m_Repository = repository;
      m_ObjectList = objectList;
      m_Owner = owner;
    }

    public CxRepositoryObjectsTable(CxRepository repository, IEnumerable objectList)
        : this(repository, objectList, null) {
    }

    /// <summary>
    /// Raises both counters and never lowers them, so later Refresh calls return early. All six
    /// handlers are detached before the table is disposed.
    /// </summary>
    protected internal void Dispose() {
      DisableRefresh();
      DisableEvents();

      if (m_DataTable != null) {
        m_DataTable.ColumnChanging -= new DataColumnChangeEventHandler(this.DoOnDataTableColumnChanging);
        m_DataTable.ColumnChanged -= new DataColumnChangeEventHandler(this.DoOnDataTableColumnChanged);
        m_DataTable.RowChanging -= new DataRowChangeEventHandler(this.DoOnDataTableRowChanging);
        m_DataTable.RowChanged -= new DataRowChangeEventHandler(this.DoOnDataTableRowChanged);
        m_DataTable.RowDeleting -= new DataRowChangeEventHandler(this.DoOnDataTableRowDeleting);
        m_DataTable.RowDeleted -= new DataRowChangeEventHandler(this.DoOnDataTableRowDeleted);
        m_DataTable.Dispose();
        m_DataTable = null;
      }
    }

    /// <summary>
    /// Builds the table on the first call and refreshes it on later calls. Events are off
    /// meanwhile, so filling the table does not feed values back into the objects. Every call
    /// reapplies the row filter.
    /// </summary>
    protected DataTable GetDataTable() {
      DisableEvents();

      try {
        if (m_DataTable == null) {
          string tableClassCd = m_Owner != null ? m_Owner.GetObjectsTableClassCd() : "";

          if (CxUtils.IsEmpty(tableClassCd))
            m_DataTable = m_Repository.ObjectListToDataTable(m_ObjectList);
          else
            m_DataTable = m_Repository.ObjectListToDataTable(m_ObjectList, tableClassCd);

          if (m_DataTable != null) {
            m_DataTable.ColumnChanging += new DataColumnChangeEventHandler(this.DoOnDataTableColumnChanging);
            m_DataTable.ColumnChanged += new DataColumnChangeEventHandler(this.DoOnDataTableColumnChanged);
            m_DataTable.RowChanging += new DataRowChangeEventHandler(this.DoOnDataTableRowChanging);
            m_DataTable.RowChanged += new DataRowChangeEventHandler(this.DoOnDataTableRowChanged);
            m_DataTable.RowDeleting += new DataRowChangeEventHandler(this.DoOnDataTableRowDeleting);
            m_DataTable.RowDeleted += new DataRowChangeEventHandler(this.DoOnDataTableRowDeleted);
          }

          m_IsFilled = true;
        }
        else {
          Refresh();
        }

        SetRowFilter();
      }
      finally {
        EnableEvents();
      }

      return m_DataTable;
    }

    /// <summary>
    /// Refills the whole table from the object list. It is skipped while refresh is disabled or
    /// before the table has been built.
    /// </summary>
    public void Refresh() {
      if (IsRefreshDisabled) return;

      if (m_IsFilled) {
        DisableEvents();

        try {
          m_Repository.FillDataTableFromObjectList(m_DataTable, m_ObjectList);
        }
        finally {
          EnableEvents();
        }
      }
    }

    /// <summary>
    /// Brings one object's row in line with it. A disposed object's row is deleted and an existing
    /// row is rewritten. An object with no row gets a new one only if it is not disposed and
    /// IsIncludedToDataTable is true.
    /// </summary>
    public void Refresh(CxRepositoryObject obj, bool isObjectDisposed) {
      if (IsRefreshDisabled) return;

      if (m_IsFilled && m_DataTable != null && obj != null) {
        DisableEvents();

        try {
          DataRow row = m_Repository.FindObjectDataRow(m_DataTable, obj);

          if (row != null) {
            if (isObjectDisposed) {
              row.Delete();
            }
            else {
              m_Repository.UpdateObjectDataRow(row, obj);
            }
          }
          else if (!isObjectDisposed && obj.IsIncludedToDataTable) {
            // Events are off, so adding this row returns early in DoOnDataTableRowChanging and the
            // owner is not asked to create another object.
            row = m_DataTable.NewRow();
            m_DataTable.Rows.Add(row);
            m_Repository.UpdateObjectDataRow(row, obj);
          }
        }
        finally {
          EnableEvents();
        }
      }
    }

    public void Refresh(CxRepositoryObject obj) {
      Refresh(obj, false);
    }

    /// <summary>
    /// A row with no object reference does nothing, because Refresh(obj, false) checks obj for
    /// null.
    /// </summary>
    public void Refresh(DataRow row) {
      Refresh(CxRepositoryObject.GetObjectReference(row));
    }

    /// <summary>
    /// Uses the edit-mode visibility column while m_IsPosted is false, and does nothing if the
    /// table has not been built.
    /// </summary>
    protected void SetRowFilter() {
      if (m_DataTable != null) {
        if (m_IsPosted) {
          m_DataTable.DefaultView.RowFilter = GetRowFilter();
        }
        else {
          m_DataTable.DefaultView.RowFilter = GetRowFilterForEditMode();
        }
      }
    }

    /// <summary>
    /// Nesting counter: two DisableEvents calls need two EnableEvents calls before handlers act
    /// again. An extra Enable drives it below zero, which also counts as enabled.
    /// </summary>
    private int m_DisableEventsCount = 0;

    public void DisableEvents() {
      m_DisableEventsCount++;
    }

    public void EnableEvents() {
      m_DisableEventsCount--;
    }

    protected bool GetIsEventsDisabled() {
      return m_DisableEventsCount > 0;
    }

    public void DisableRefresh() {
      m_DisableRefreshCount++;
    }

    public void EnableRefresh() {
      m_DisableRefreshCount--;
    }

    protected bool GetIsRefreshDisabled() {
      return m_DisableRefreshCount > 0;
    }

    #region Events handling

    /// <summary>
    /// Pushes the proposed cell value into the object's property of the same column name before the
    /// row accepts it. Events are off during the call, so table changes it causes are not fed back.
    /// </summary>
    protected void DoOnDataTableColumnChanging(object sender, DataColumnChangeEventArgs e) {
      if (IsEventsDisabled) return;

      DisableEvents();
      try {
        CxRepositoryObject obj = CxRepositoryObject.GetObjectReference(e.Row);
        if (obj != null)
          obj.UpdateProperty(e.Column.ColumnName, e.ProposedValue);
      }
      finally {
        EnableEvents();
      }
    }

    protected void DoOnDataTableColumnChanged(object sender, DataColumnChangeEventArgs e) {
      if (IsEventsDisabled) return;
    }

    protected void DoOnDataTableRowDeleting(object sender, DataRowChangeEventArgs e) {
      if (IsEventsDisabled) return;
    }

    protected void DoOnDataTableRowDeleted(object sender, DataRowChangeEventArgs e) {
      if (IsEventsDisabled) return;
    }

    /// <summary>
    /// For a row being added, asks the owner to build an object from it and, in posted mode, posts
    /// that object at once. Refresh is held off so the table is not refilled while the row is still
    /// being added.
    /// </summary>
    protected void DoOnDataTableRowChanging(object sender, DataRowChangeEventArgs e) {
      if (IsEventsDisabled) return;
      DisableRefresh();
      DisableEvents();

      try {
        if (e.Action == DataRowAction.Add && m_Owner != null) {
          m_AddedObject = null;
          CxRepositoryObject obj = m_Owner.AddObjectFromDataTable(this, e.Row);
          if (obj != null && m_IsPosted) {
            obj.Post();
          }
          m_AddedObject = obj;
        }
      }
      finally {
        EnableRefresh();
        EnableEvents();
      }

    }

    /// <summary>
    /// Once the added row is in the table, writes the object from DoOnDataTableRowChanging into it
    /// so the row shows that object's values, then clears the reference.
    /// </summary>
    protected void DoOnDataTableRowChanged(object sender, DataRowChangeEventArgs e) {
      if (IsEventsDisabled) return;

      DisableEvents();

      try {
        if (e.Action == DataRowAction.Add && m_Owner != null && m_AddedObject != null) {
          m_Repository.UpdateObjectDataRow(e.Row, m_AddedObject);
          m_AddedObject = null;
        }
      }
      finally {
        EnableEvents();
      }
    }

    #endregion

    #region Posting

    /// <summary>
    /// Puts each non-temporary object into edit mode and switches to the edit-mode row filter.
    /// Unlike Post and Cancel, it leaves events and refresh enabled and does not refresh.
    /// </summary>
    public void Edit() {
      m_IsInEditState = true;

      if (m_ObjectList != null) {
        // Copies the objects first, so the loop does not enumerate m_ObjectList while the calls on
        // each object run.
        ArrayList lst = new ArrayList();

        foreach (CxRepositoryObject obj in m_ObjectList)
          lst.Add(obj);

        for (int i = 0; i < lst.Count; i++) {
          CxRepositoryObject obj = (CxRepositoryObject)lst[i];
          if (!obj.IsTemporary)
            obj.Edit();
        }
      }

      m_IsPosted = false;
      SetRowFilter();
    }

    /// <summary>
    /// Posts each non-temporary object with syncing off, then refreshes the whole table unless
    /// refreshOption is NO_REFRESH (true). Post() passes DO_REFRESH.
    /// </summary>
    public void Post(bool refreshOption) {
      m_IsInEditState = false;

      if (m_ObjectList != null) {
        DisableEvents();
        DisableRefresh();
        try {
          ArrayList lst = new ArrayList();

          foreach (CxRepositoryObject obj in m_ObjectList)
            lst.Add(obj);

          for (int i = 0; i < lst.Count; i++) {
            CxRepositoryObject obj = (CxRepositoryObject)lst[i];
            if (!obj.IsTemporary)
              obj.Post();
          }
        }
        finally {
          EnableRefresh();
          EnableEvents();
        }

        if (!refreshOption)
          Refresh();
      }

      m_IsPosted = true;
      SetRowFilter();
    }

    public void Post() {
      Post(false);
    }

    /// <summary>
    /// Follows the same flow as Post but calls Cancel on each object; both leave the table in
    /// posted mode.
    /// </summary>
    public void Cancel(bool refreshOption) {
      m_IsInEditState = false;
      if (m_ObjectList != null) {
        DisableEvents();
        DisableRefresh();
        try {
          ArrayList lst = new ArrayList();

          foreach (CxRepositoryObject obj in m_ObjectList)
            lst.Add(obj);

          for (int i = 0; i < lst.Count; i++) {
            CxRepositoryObject obj = (CxRepositoryObject)lst[i];
            if (!obj.IsTemporary)
              obj.Cancel();
          }
        }
        finally {
          EnableRefresh();
          EnableEvents();
        }

        if (!refreshOption)
          Refresh();
      }

      m_IsPosted = true;
      SetRowFilter();
    }

    public void Cancel() {
      Cancel(false);
    }

    #endregion

    #region Statics
    /// <summary>
    /// Rows show only where SYS_ObjectIsVisible holds 'Y', so the table must have that column.
    /// </summary>
    public static string GetRowFilter() {
      return "SYS_ObjectIsVisible = 'Y'";
    }

    public static string GetRowFilterForEditMode() {
      return "SYS_ObjectIsVisibleInEditMode = 'Y'";
    }

    /// <summary>
    /// Deletes the object behind the row rather than the row itself, and ignores a row with no
    /// object reference.
    /// </summary>
    public static void DeleteRow(DataRow row) {
      CxRepositoryObject obj = CxRepositoryObject.GetObjectReference(row);
      if (obj != null) {
        obj.Delete();
      }
    }
    #endregion

    #region properties
    /// <summary>
    /// Each read rebuilds or refreshes the table and resets its row filter.
    /// </summary>
    public DataTable DataTable {
      get { return GetDataTable(); }
    }

    public bool IsEventsDisabled {
      get { return GetIsEventsDisabled(); }
    }

    public bool IsRefreshDisabled {
      get { return GetIsRefreshDisabled(); }
    }

    public bool IsPosted {
      get { return m_IsPosted; }
    }

    public bool IsInEditState {
      get { return m_IsInEditState; }
    }
    #endregion
  }

  /// <summary>
  /// Implemented by the owner of a table. It supplies a class code used when the table is built and
  /// creates an object for each row added in the table.
  /// </summary>
  public interface IxRepositoryObjectsTableOwner {
    CxRepositoryObject AddObjectFromDataTable(CxRepositoryObjectsTable sender, DataRow row);
    string GetObjectsTableClassCd();
  }
}
