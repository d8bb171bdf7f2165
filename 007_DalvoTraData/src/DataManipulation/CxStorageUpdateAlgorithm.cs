/*
 * Runs a row-by-row update of a named storage. It validates the requested column sets and narrows
 * them to the checked storage columns. It reads the fetched columns through a cloned connection
 * and writes through an updater opened on StorageConnection. UpdateStorage stores the per-call
 * state and installs UpdateRowFunction as RowFunction before handing the reader, updater and
 * remapper to the inherited Process. Each updater input holds the modified values followed by the
 * primary-key values, in the same order as ReturnedColumns. The updater is rolled back unless
 * Process returns normally, and everything opened is closed.
 */
using System;
using System.Collections;
using System.Data;

namespace DalvoTra.Data.DataManipulation {
  public class CxStorageUpdateAlgorithm : CxReaderModifierAlgorithm {
    CxAbstractConnection m_Connection;
    int m_CommandTimeout;
    ICollection m_FetchedColumns;
    ICollection m_ModifiedColumns;
    DxRowFunction m_UpdateAlgorithm;
    DxRowRemapFunction m_FetchToModifiedMapper;
    DxRowRemapFunction m_FetchToPkMapper;
    /// <summary>
    /// Reused buffer of modified plus key slots; UpdateRowFunction returns this same array for
    /// every row.
    /// </summary>
    object[] m_ModiferInput;

    public int CommandTimeout {
      get {
        return m_CommandTimeout;
      }
      set {
        m_CommandTimeout = value;
      }
    }

    public CxAbstractConnection StorageConnection {
      get {
        return m_Connection;
      }
      set {
        m_Connection = value;
      }
    }

    public CxStorageUpdateAlgorithm(IxMessager messager)
      : base(messager) {
      CommandTimeout = 3000;
      ResultType = NxResultType.DataOnly;
    }

    public void UpdateStorage(string storageName, ICollection fetchedColumns, ICollection pkColumns,
      ICollection modifiedColumns, DxRowFunction updateAlgorithm, object storageInfo) {
      CheckColumns(fetchedColumns, pkColumns);
      CheckColumns(fetchedColumns, modifiedColumns);
      if (!StorageConnection.IsStorageExists(storageName)) {
        throw Messager.BuildErrorMessage("WRITER_007",
          "STORAGE_NAME", storageName);
      }
      // Later steps use the columns CheckStorage returns. GetColumnSubSet swaps the caller's key
      // and modified columns for their counterparts from this set.
      fetchedColumns = CheckStorage(StorageConnection, storageName, fetchedColumns, storageInfo);
      pkColumns = GetColumnSubSet(fetchedColumns, pkColumns);
      modifiedColumns = GetColumnSubSet(fetchedColumns, modifiedColumns);

      // Reading runs on a clone, apart from the updater opened on StorageConnection.
      CxAbstractConnection localConnection = StorageConnection.Clone();
      IDataReader sourceReader = null;
      IxStorageModifier updater = null;
      bool commited = false;

      try {
        sourceReader = localConnection.OpenReader(storageName, fetchedColumns, CommandTimeout,
          storageInfo, true);
        DxRowRemapFunction remapper = null;
        // A null reader falls back to reading the whole storage with no remapper. Otherwise the
        // reader's schema is mapped onto fetchedColumns.
        if (sourceReader == null) {
          sourceReader = localConnection.OpenStorageReader(storageName, CommandTimeout, storageInfo);
        } else {
          CxColumn[] columns = localConnection.GetSchema(sourceReader);
          remapper = GetColumnMapper(columns, fetchedColumns);
        }
        updater = StorageConnection.OpenUpdater(storageName, modifiedColumns,
           pkColumns, storageInfo);
        if (UseParallelism) {
          updater = new CxThreadModifier(updater);
        }

        m_FetchedColumns      = fetchedColumns;
        m_ModifiedColumns     = modifiedColumns;
        // Example: 2 modified and 1 key column give a 3-slot buffer, with the key value at index
        // 2.
        m_ModiferInput        = new object[modifiedColumns.Count + pkColumns.Count];
        m_UpdateAlgorithm     = updateAlgorithm;
        m_FetchToModifiedMapper = GetColumnMapper(fetchedColumns, modifiedColumns);
        m_FetchToPkMapper       = GetColumnMapper(fetchedColumns, pkColumns);

        ReturnedColumns       = new CxColumn[(modifiedColumns.Count + pkColumns.Count)];
        modifiedColumns.CopyTo(ReturnedColumns, 0);
        pkColumns.CopyTo(ReturnedColumns, modifiedColumns.Count);

        ResultType            = NxResultType.ResultOnly;
        RowFunction           = UpdateRowFunction;

        Process(sourceReader, updater, remapper);

        // Reached only when Process returns without throwing; otherwise the finally block rolls
        // the updater back before closing it.
        commited = true;
      } finally {
        if (updater != null) {
          if (!commited) {
            updater.RollBack();
          }
          updater.Close();
        }
        if ((sourceReader != null) && (!sourceReader.IsClosed)) {
          sourceReader.Close();
        }
        if (localConnection.IsOpened) {
          localConnection.Close();
        }
      }
    }

    /// <summary>
    /// Key slots are refilled for every row, but modified slots are overwritten only when the row
    /// function reports Modify. Other rows return whatever modified values the buffer already held.
    /// </summary>
    object[] UpdateRowFunction(object[] fetchedVals, out NxRowFuncResult result) {
      object[] pkValues = m_FetchToPkMapper(fetchedVals);
      pkValues.CopyTo(m_ModiferInput, m_ModifiedColumns.Count);
      m_UpdateAlgorithm(fetchedVals, out result);
      if (result == NxRowFuncResult.Modify) {
        object[] modifiedValues = m_FetchToModifiedMapper(fetchedVals);
        modifiedValues.CopyTo(m_ModiferInput, 0);
      }
      return m_ModiferInput;
    }

    /// <summary>
    /// Matches names case-insensitively and returns the set's own column objects in subset order,
    /// dropping names with no match. Example: set [ID, Name] and subset [name, x] give [Name].
    /// </summary>
    ICollection GetColumnSubSet(ICollection columnSet, ICollection columnSubSet) {
      ArrayList result = new ArrayList();
      foreach (CxColumn checkedColumn in columnSubSet) {
        foreach (CxColumn column in columnSet) {
          if (column.Name.ToUpper() == checkedColumn.Name.ToUpper()) {
            result.Add(column);
            break;
          }
        }
      }
      return result;
    }
  }
}
