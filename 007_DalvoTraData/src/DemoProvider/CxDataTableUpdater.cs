/*
 * Updates rows of an in-memory DataTable by primary key. Process buffers the current record into a
 * private commit table whose columns are the modified columns followed by the key columns. Commit
 * copies the buffered modified values into every table row with equal key values, then clears the
 * buffer. RollBack only clears the buffer, so the table changes only at commit.
 */
using System;
using System.Collections;
using System.Data;

using DalvoTra.Data;
using DalvoTra.Data.DemoProvider;

namespace DalvoTra.Data.DemoProvider {
  public class CxDataTableUpdater : CxAbstractDataTableModifer {
    const string PkPrefix = "PK__";

    /// <summary>
    /// Maps each commit-table position to the ordinal of the same column in Table. Example:
    /// modified [Price] and key [Id] give commit columns Price and PK__Id, with indexes such as [2,
    /// 0].
    /// </summary>
    int[] m_ColumnIndexes;
    DataTable m_CommitDataTable;
    int m_ModifiedCount;
    int m_PkCount;

    public CxDataTableUpdater(CxDataTableHandler handler, ICollection modifiedColumns, ICollection pkColumns,
      CxDemoConnection connection, string storageName)
      : this(handler.Table, modifiedColumns, pkColumns, connection, storageName) {
      DataTableHandler = handler;
    }

    public CxDataTableUpdater(DataTable dt, ICollection modifiedColumns, ICollection pkColumns,
      CxDemoConnection connection, string storageName)
      : base(dt, connection, storageName) {
      m_ModifiedCount = modifiedColumns.Count;
      m_PkCount = pkColumns.Count;
      m_ColumnIndexes = new int[m_ModifiedCount + m_PkCount];
      m_AffectedColumns = new CxColumn[m_ModifiedCount + m_PkCount];
      modifiedColumns.CopyTo(m_AffectedColumns, 0);
      pkColumns.CopyTo(m_AffectedColumns, modifiedColumns.Count);
      m_CurrentRecord = new object[m_AffectedColumns.Length];

      m_CommitDataTable = new DataTable(dt.TableName);
      int destIndex = 0;
      foreach (CxColumn column in modifiedColumns) {
        DataColumn sourceColumn = Table.Columns[column.Name];
        m_ColumnIndexes[destIndex] = sourceColumn.Ordinal;
        DataColumn newColumn = new DataColumn(sourceColumn.ColumnName, sourceColumn.DataType);
        m_CommitDataTable.Columns.Add(newColumn);
        destIndex++;
      }
      foreach (CxColumn column in pkColumns) {
        DataColumn sourceColumn = Table.Columns[column.Name];
        m_ColumnIndexes[destIndex] = sourceColumn.Ordinal;
        // The prefix keeps names distinct when a key column is also modified, since a DataTable
        // rejects duplicate column names. Keeping the source DataType makes buffered values
        // convert to the table's types.
        DataColumn newColumn = new DataColumn(PkPrefix + sourceColumn.ColumnName, sourceColumn.DataType);
        m_CommitDataTable.Columns.Add(newColumn);
        destIndex++;
      }
    }

    public override void Process() {
      DataRow row = m_CommitDataTable.NewRow();
      int i = 0;
      try {
        for (i = 0; i != m_ModifiedCount + m_PkCount; i++) {
          row[i] = CurrentRecord[i];
        }
      } catch (Exception e) {
        string strVal;
        if (CurrentRecord[i] == null) {
          strVal = "NULL";
        } else {
          strVal = "'" + CurrentRecord[i].ToString() + "'";
        }

        throw Connection.Messager.BuildErrorMessage("WRITER_033",
          "COLUMN_NAME", m_AffectedColumns[i].Name,
          "COLUMN_VALUE", strVal,
          "MESSAGE", e.Message);
      }
      m_CommitDataTable.Rows.Add(row);
      m_ProcessedRows++;
    }

    public override void Commit(CxWriterProgress progress) {
      for (int i = 0; i != m_CommitDataTable.Rows.Count; i++) {
        DataRow commitRow = m_CommitDataTable.Rows[i];
        // Every row with matching keys is updated, not only the first.
        for (int j = 0; j != Table.Rows.Count; j++) {
          DataRow tableRow = Table.Rows[j];
          if (IsPkEqual(tableRow, commitRow)) {
            for (int k = 0; k != m_ModifiedCount; k++) {
              int tableColumnIndex = m_ColumnIndexes[k];
              tableRow[tableColumnIndex] = commitRow[k];
            }
          }
        }
      }
      base.Commit(progress);
      m_CommitDataTable.Clear();
    }

    public override void RollBack() {
      m_CommitDataTable.Clear();
    }

    bool IsPkEqual(DataRow tableRow, DataRow commitRow) {
      for (int i = m_ModifiedCount; i != m_ModifiedCount + m_PkCount; i++) {
        // Uses object.Equals on boxed values, so values of different runtime types never match,
        // even when numerically equal.
        if (!tableRow[m_ColumnIndexes[i]].Equals(commitRow[i])) {
          return false;
        }
      }
      return true;
    }
  }
}
