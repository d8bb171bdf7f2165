/*
 * Reads rows from a source storage, lets a caller-supplied function scramble each row in a shared
 * "all columns" layout, and writes the result into a target storage. Source and target column
 * lists are passed with allColumns to the inherited CheckColumns. The target may be dropped or
 * created, and two CxColumnMapper instances are built that ScrambleRowFunction uses to move rows
 * from source layout to the full layout and on to target layout. ScrambleRowFunction is installed
 * as RowFunction for the inherited Process. The mappers and scramble function live in fields, so
 * each ScrambleStorage call replaces the previous call's state.
 */
using System;
using System.Data;
using System.Collections;

namespace DalvoTra.Data.DataManipulation
{
    public class CxScramblingAlgorithm : CxReaderModifierAlgorithm
    {
        private bool m_CreateIfNotExists;
        private bool m_DropIfExists;
        private CxAbstractConnection m_SourceConnection;
        private CxAbstractConnection m_TargetConnection;
        private int m_CommandTimeout;
        private int m_RandomCount;
        private Random m_Random;

        private CxColumnMapper m_SourceToAllMapper;
        private CxColumnMapper m_AllToTargetMapper;
        private DxRowFunction m_ScrambleFunction;

        public bool CreateIfNotExists
        {
            get { return m_CreateIfNotExists; }
            set { m_CreateIfNotExists = value; }
        }

        public bool DropIfExists
        {
            get { return m_DropIfExists; }
            set { m_DropIfExists = value; }
        }

        public int CommandTimeout
        {
            get { return m_CommandTimeout; }
            set { m_CommandTimeout = value; }
        }

        public int RandomCount
        {
            get { return m_RandomCount; }
            set { m_RandomCount = value; }
        }

        public Random Random
        {
            get { return m_Random; }
            set { m_Random = value; }
        }

        public CxAbstractConnection SourceStorageConnection
        {
            get { return m_SourceConnection; }
            set { m_SourceConnection = value; }
        }

        public CxAbstractConnection TargetStorageConnection
        {
            get { return m_TargetConnection; }
            set { m_TargetConnection = value; }
        }

        public CxScramblingAlgorithm(IxMessager messager)
            : base(messager)
        {
            m_CommandTimeout = 3000;
            ResultType = NxResultType.ResultOnly;

            m_SourceToAllMapper = null;
            m_AllToTargetMapper = null;
            // -1 disables sampling; only a positive RandomCount wraps the reader, and a null
            // m_Random is passed on unchanged.
            m_RandomCount = -1;
            m_Random = null;
        }

        public void ScrambleStorage(string sourceStorageName, string targetStorageName, ICollection allColumns,
            ICollection sourceColumns, ICollection targetColumns, DxRowFunction scrambleAlgorithm,
            object sourceStorageInfo, object targetStorageInfo)
        {
            CheckColumns(allColumns, sourceColumns);
            CheckColumns(allColumns, targetColumns);

            ICollection realSourceColumns = null;
            ICollection realTargetColumns = null;

            // The source must exist; the CheckStorage override throws WRITER_007 otherwise.
            realSourceColumns = CheckStorage(SourceStorageConnection, sourceStorageName,
                sourceColumns, sourceStorageInfo);

            // With DropIfExists the target is dropped and recreated only when CreateIfNotExists is
            // also set; with DropIfExists alone, CheckStorage below throws WRITER_007 for the
            // dropped storage. With only CreateIfNotExists, it is created only if missing, and
            // with neither flag it must already exist.
            bool needCreate = false;
            if (DropIfExists)
            {
                TargetStorageConnection.DropStorage(targetStorageName);
                needCreate = CreateIfNotExists;
            }
            else if (CreateIfNotExists)
                needCreate = !TargetStorageConnection.IsStorageExists(targetStorageName);

            if (!needCreate)
                realTargetColumns = CheckStorage(TargetStorageConnection, targetStorageName,
                    targetColumns, targetStorageInfo);
            else
            {
                TargetStorageConnection.CreateStorage(targetStorageName, targetColumns, targetStorageInfo);
                // The schema is read back after creation, so the mapper and inserter use the real
                // target columns.
                realTargetColumns = TargetStorageConnection.GetSchema(targetStorageName, targetStorageInfo);
            }

            // Built before Process starts, because ScrambleRowFunction reads both mappers for
            // every row.
            m_SourceToAllMapper = new CxColumnMapper(allColumns, realSourceColumns, Messager);
            m_AllToTargetMapper = new CxColumnMapper(allColumns, realTargetColumns, Messager);
            m_ScrambleFunction = scrambleAlgorithm;
            // ReturnedColumns exposes the target layout that the produced rows follow.
            ReturnedColumns = new CxColumn[realTargetColumns.Count];
            realTargetColumns.CopyTo(ReturnedColumns, 0);

            IDataReader reader = null;
            IxStorageModifier inserter = null;

            bool insertSucceed = false;
            try
            {
                reader = SourceStorageConnection.OpenReader(
                    sourceStorageName, realSourceColumns, CommandTimeout, sourceStorageInfo);
                inserter = TargetStorageConnection.OpenInserter(
                    targetStorageName, realTargetColumns, targetStorageInfo);
                if (UseParallelism)
                { 
                    inserter = new CxThreadModifier(inserter);
                }

                ResultType = NxResultType.ResultOnly;
                RowFunction = new DxRowFunction(ScrambleRowFunction);
                
                if( RandomCount > 0 )
                {
                    // Sampling wraps the reader after the inserter has opened; since the variable
                    // is replaced, finally closes the wrapper.
                    reader = new CxRandomReader(reader, RandomCount, Random);
                }
                Process(reader, inserter, null);
                insertSucceed = true;
            }
            finally
            {
                // Rollback happens only when the inserter opened and processing did not finish.
                if (!insertSucceed && inserter != null)
                    inserter.RollBack();
                if (inserter != null)
                    inserter.Close();
                // The IsClosed check avoids closing a reader that is already closed.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
        }

        /// <summary>
        /// Adds an existence check with WRITER_007 before the base validation, which the base
        /// method is not shown to do here.
        /// </summary>
        protected override CxColumn[] CheckStorage(CxAbstractConnection connection,
            string storageName, ICollection columns, object storageInfo)
        {
            if (!connection.IsStorageExists(storageName))
            {
                throw Messager.BuildErrorMessage("WRITER_007", "STORAGE_NAME", storageName);
            }
            return base.CheckStorage(connection, storageName, columns, storageInfo);
        }

        /// <summary>
        /// The row goes source layout to full layout through ReverseColumnMapper, then to the
        /// scramble function, then to target layout. The scramble function's return value is
        /// discarded, so it must change allValue in place, and its result flag is passed straight
        /// back.
        /// </summary>
        private object[] ScrambleRowFunction(object[] sourceValues, out NxRowFuncResult result)
        {
            object[] allValue = m_SourceToAllMapper.ReverseColumnMapper(sourceValues);

            m_ScrambleFunction(allValue, out result);

            return m_AllToTargetMapper.ColumnMapper(allValue);
        }
    }
}
