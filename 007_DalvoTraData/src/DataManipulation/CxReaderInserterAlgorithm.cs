/*
 * Copies rows into a target storage, either from a query run on SourceConnection or from an
 * already open reader. Both paths prepare the target through GetInserter, which drops, creates,
 * checks or empties it, and then pass rows to the inherited Process with an optional column
 * remapper. On any failure the inserter is rolled back before it is closed. TargetConnection and
 * TargetStorageName must be set before either call, and SourceConnection before InsertFromQuery.
 */
using System.Collections;
using System.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.Data.DataManipulation
{
    public class CxReaderInserterAlgorithm : CxReaderModifierAlgorithm
    {
        private bool m_CreateIfNotExists;
        private bool m_DropIfExists;
        private int m_CommandTimeout;
        private string m_TargetStorageName;
        private CxAbstractConnection m_SourceConnection;
        private CxAbstractConnection m_TargetConnection;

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

        public string TargetStorageName
        {
            get { return m_TargetStorageName; }
            set { m_TargetStorageName = value; }
        }

        public CxAbstractConnection SourceConnection
        {
            get { return m_SourceConnection; }
            set { m_SourceConnection = value; }
        }

        public CxAbstractConnection TargetConnection
        {
            get { return m_TargetConnection; }
            set { m_TargetConnection = value; }
        }

        public CxReaderInserterAlgorithm(IxMessager messager)
            : base(messager)
        {
            m_CreateIfNotExists = false;
            m_DropIfExists = false;
            // Default timeout passed to OpenReader; its unit is whatever the source connection
            // uses.
            m_CommandTimeout = 3000;
        }

        public void InsertFromQuery(string query, CxColumn[] fetchedColumns, CxColumn[] insertColumns,
            NxInsertType insertType, object readerInfo, object inserterInfo)
        {
            if (fetchedColumns != null)
            {
                // Given fetchedColumns, the server rewrites the query for those columns before it
                // runs.
                query = SourceConnection.Server.TransformQuery(query, fetchedColumns);
            }
            // The reader is opened before the try block, so it is closed in finally only once the
            // try has been entered.
            IDataReader reader = SourceConnection.OpenReader(query, CommandTimeout, readerInfo);
            CxColumn[] readerColumns = SourceConnection.GetSchema(reader);

            // When the server demands column mapping, reader rows are remapped to fetchedColumns,
            // and these then become the input layout for GetInserter.
            DxRowRemapFunction mapper = null;
            // remap columns
            if (SourceConnection.Server.IsColMapDemanding && fetchedColumns != null)
            {
                mapper = GetColumnMapper(readerColumns, fetchedColumns);
                readerColumns = fetchedColumns;
            }
            // get
            IxStorageModifier inserter = null;
            // The flag is set only after Process returns, so an exception from GetInserter or
            // Process makes finally roll back.
            bool insertFinishedSuccefully = false;
            try
            {
                inserter = GetInserter(readerColumns, insertColumns, insertType, inserterInfo);
                // insert
                Process(reader, inserter, mapper);
                insertFinishedSuccefully = true;
            }
            finally
            {
                // The inserter is null when GetInserter threw; then only the reader is closed.
                if (inserter != null)
                {
                    if (!insertFinishedSuccefully)
                        inserter.RollBack();
                    inserter.Close();
                }
                reader.Close();
            }
        }

        public void InsertFromReader(IDataReader reader, ICollection readerColumns, ICollection insertColumns,
            NxInsertType insertType, object inserterInfo)
        {

            // insertColumns serves as both input and insert layout. GetInserter runs outside the
            // try, so a failure while preparing the storage causes no rollback.
            IxStorageModifier inserter = GetInserter(insertColumns, insertColumns, insertType, inserterInfo);

            // The mapper reorders reader values from readerColumns into the insertColumns order.
            DxRowRemapFunction mapper = GetColumnMapper(readerColumns, insertColumns);


            bool insertFinishedSuccefully = false;
            try
            {
                Process(reader, inserter, mapper);
                insertFinishedSuccefully = true;
            }
            finally
            {
                if (!insertFinishedSuccefully)
                    inserter.RollBack();
                inserter.Close();
            }
        }

        /// <summary>
        /// Must be called before insert with any insertType.
        /// Create/Drop/Check storage, and make storage ready for insert
        /// </summary>
        private IxStorageModifier GetInserter(ICollection inputColumns, ICollection insertColumns,
            NxInsertType insertType, object storageInfo)
        {
            // Decides how to prepare the target. If it exists and DropIfExists is set, it is
            // dropped and recreated. If it exists and insertColumns are given, they are checked.
            // If it exists without insertColumns, its schema is used. If it is missing, it is
            // created only when CreateIfNotExists is set.
            bool storageNeedBeCreated = false;

            if (TargetConnection.IsStorageExists(TargetStorageName))
            {
                if (DropIfExists)
                {
                    TargetConnection.DropStorage(TargetStorageName);
                    storageNeedBeCreated = true;
                }
                else if (insertColumns != null)
                {
                    insertColumns = CheckStorage(TargetConnection, TargetStorageName, insertColumns, storageInfo);
                }
                else
                {
                    insertColumns = TargetConnection.GetSchema(TargetStorageName, storageInfo);
                }
            }
            else
            {
                storageNeedBeCreated = CreateIfNotExists;
            }

            // Still null here means the input layout also defines the target, for example when a
            // dropped storage is recreated without insert columns.
            if (insertColumns == null)
            {
                insertColumns = inputColumns;
            }

            // Input and insert lists must have equal counts; 3 input columns against a 4-column
            // target schema throws WRITER_005.
            if (insertColumns.Count != inputColumns.Count)
            {
                throw Messager.BuildErrorMessage("WRITER_005");
            }
            if (storageNeedBeCreated)
            {
                TargetConnection.CreateStorage(TargetStorageName, insertColumns, storageInfo);
                // The schema is read back after creation, so the inserter gets the column
                // definitions the storage really has.
                insertColumns = TargetConnection.GetSchema(TargetStorageName, storageInfo);
            }
            // Catches a missing storage when CreateIfNotExists is false.
            if (!TargetConnection.IsStorageExists(TargetStorageName))
            {
                throw Messager.BuildErrorMessage("WRITER_007", "STORAGE_NAME", TargetStorageName);
            }
            // Delete and Truncate both try TruncateStorage first and, if it throws anything, fall
            // back to DeleteStorage.
            if (insertType == NxInsertType.Delete || insertType == NxInsertType.Truncate)
            {
                try
                {
                    TargetConnection.TruncateStorage(TargetStorageName, storageInfo);
                }
                catch
                {
                    TargetConnection.DeleteStorage(TargetStorageName, storageInfo);
                }
            }

            IxStorageModifier inserter = TargetConnection.OpenInserter(TargetStorageName, insertColumns, storageInfo);
            // With parallelism on, the inserter is wrapped in CxThreadModifier before it is
            // returned.
            if (UseParallelism)
                inserter = new CxThreadModifier(inserter);

            return inserter;
        }
    }

}
