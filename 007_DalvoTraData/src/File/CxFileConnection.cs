/*
 * Implements the connection contract over a folder of text files: the initial catalog is the
 * folder, and each storage name is a file in it, joined with a backslash. Reading opens a shared
 * stream through GetFileStreamReader and wraps it in a fixed-length or CSV reader, chosen by the
 * file info's IsFixedLength flag. OpenReader with a column list adds a column mapper on top of
 * that reader. Writing opens an appending stream through GetFileStreamWriter and builds the
 * matching inserter, which CreateStorage and TruncateStorage also use, through
 * CreateFileStructure, to write a file's structure. Metadata, constraint and update operations
 * return null or defaults, do nothing, or throw.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Text;

using DalvoTra.Utils;
using DalvoTra.Data.Formating;
using DalvoTra.Data.DataManipulation;

namespace DalvoTra.Data.File
{	
	/// <summary>
    /// Connection to delimited and fixed-length text files stored in a folder.
	/// </summary>
	public class CxFileConnection: CxAbstractConnection
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CxFileConnection class.
        /// </summary>
        public CxFileConnection(IxMessager messager):base(messager,"CSV")
        {
            m_IsOpened = false;
        }
        /// <summary>
        /// Initializes a new instance of the CxFileConnection class.
        /// </summary>
        public CxFileConnection(IxMessager messager, string connectionString) : base(messager, "CSV", "") {
            // Takes the argument as the folder path itself instead of parsing it as a connection
            // string; the stored connection string is built around it, and the provider, server
            // and credential fields are set directly.
            m_IsOpened = false;
            //Take it from connection string
            m_ConnectionString = "Provider=TEXT;InitialCatalog=" + connectionString;
            m_Provider = "TEXT";
            m_InitialCatalog = connectionString;
            m_DataSource = null;
            m_User = null;
            m_Password = null;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Property to set and get connection string
        /// </summary> 
        public override String ConnectionString {
            get {
                return m_ConnectionString;
            }
            set {
                m_ConnectionString = value;
                // Only the catalog is read from the new string; the provider is forced to TEXT,
                // and the server and credential fields are cleared.
                m_Provider = "TEXT";
                m_DataSource = null;
                m_User = null;
                m_Password = null;
                
                m_InitialCatalog = CxUtils.GetKeyValue(m_ConnectionString, "Initial Catalog");
                // When the string has no "Initial Catalog" key, the folder falls back to ".", the
                // current working directory, so file names resolve against it.
                if (m_InitialCatalog==null) {
                    m_InitialCatalog = ".";
                }
                
            }
        }
        public override bool IsOpened {
            get {
                return m_IsOpened;
            }
        }
        #endregion

        #region Methods
        #region Connection access
        public override void Close()
        {
            // Only clears the flag; this connection keeps no reference to the streams that its
            // readers and inserters hold, so they are not closed here.
            m_IsOpened = false;
        }
        public override bool IsValidConnection(out String mes)
        {
            // Validity depends only on the folder, checked by CxUtils.IsValidTextConnection, which
            // also supplies the message text through mes.
            return CxUtils.IsValidTextConnection(InitialCatalog, out mes);
        }
        #endregion

        #region Obtaining database metadata
        public override IDataReader OpenForeignKeyConstraintInfoReader
            (String pkTableCatalog, String pkTableSchema, String pkTableName,
              String fkTableCatalog, String fkTableSchema, String fkTableName)
        {
            // Each metadata reader in this region, and the types reader below, returns null, so a
            // caller must test for null before reading.
            return null;
        }

        public override IDataReader OpenConstraintsInfoReader
            (String constraintCatalog, String constraintSchema,
              String tableCatalog, String tableSchema, String tableName,
              String  constraintName, String constraintType)
        {
            return null;
        }
        public override IDataReader OpenCheckConstraintsInfoReader
            (String constraintCatalog, String constraintSchema, 
              String constraintName)
        {
            return null;
        }
        public override IDataReader OpenConstraintColumnInfoReader
            (String tableCatalog, String tableSchema, String tableName, String columnName,
              String constraintCatalog, String constraintSchema, String constraintName)
        {
            return null;
        }
        public override IDataReader OpenColumnInfoReader
            (String tableCatalog, String tableSchema, System.String tableName,
              String columnName)
        {
            return null;
        }
        public override IDataReader OpenTablesInfoReader
            (String tableCatalog, String userSchemaName)
        {
            return null;
        }

        public override IDataReader OpenUserSchemasInfoReader
            (String catalogName) {
            return null;
        }

        public override IDataReader OpenCatalogReader()
		{
            return null;
        }
        #endregion

        #region Obtaining database features
        public override IDataReader OpenTypesReader()
		{
			return null;
		}
        #endregion
        #region Opening data retrieving access for server side queries
        public override IDataReader OpenStorageReader(string storageName, int timeOut, Object fileInfo, bool forUpdate)
        {
            // The file info is required because it carries the layout flag and the buffer size,
            // and it validates itself; without it, error WRITER_015 is raised.
            if(fileInfo == null)
                throw Messager.BuildErrorMessage("WRITER_015");

            CxAbstractFileInfo fileInfoBuf = (CxAbstractFileInfo)fileInfo;
            // Validate runs before the file is opened, so an invalid file info fails without
            // opening a stream.
            fileInfoBuf.Validate(Messager);
            //Ensure performing read-only operations

            StreamReader reader = GetFileStreamReader(InitialCatalog, storageName,
                fileInfoBuf.BufferSize, Messager);
            
            CxAbstractFileReader returnedReader = null;
            // The concrete info type must match the flag: a fixed-length flag needs a
            // CxFixedLengthFileInfo, and otherwise a CxCSVFileInfo is needed, or the cast throws
            // InvalidCastException.
            if (fileInfoBuf.IsFixedLength) {
                returnedReader = new CxFixedLengthReader(this,reader, (CxFixedLengthFileInfo)fileInfoBuf);
            }
            else {
                returnedReader = new CxCSVFileReader(this,reader, (CxCSVFileInfo)fileInfoBuf);
            }
            // Records that the connection was last opened for reading; OpenInserter records Insert
            // the same way.
            m_OpenType = NxConnectionOpenType.Select;
            return returnedReader;
        }
        public override IDataReader OpenReader
            (string storageName, ICollection columns,
              int timeOut, Object fileInfo, bool forUpdate) {

            // Opens the raw file reader through the three-argument overload and reads its schema
            // from it, then passes that schema and the requested columns to CxColumnMapper; the
            // returned CxRemappingReader reads through the raw reader using that mapping.
            IDataReader inResult = OpenStorageReader(storageName, timeOut, fileInfo);

            CxColumn[] storageSchema = GetSchema(inResult);

            CxColumnMapper mapper = new CxColumnMapper(storageSchema,columns,Messager);
            
            IDataReader outResult = new DalvoTra.Data.DataManipulation.CxRemappingReader(inResult,mapper,Messager);

            return outResult;
        }

        public override IDataReader OpenReader(String query, int timeOut, Object fileInfo)
        {
            //Parse the query and take file name from it
            int startRecordNumber=0, stopRecordNumber = 0;
            // Takes the file name from the FROM clause and the record numbers from TOP or RANGE;
            // ParseSQL lists the accepted forms.
            String storageName = ParseSQL(query, out startRecordNumber, out stopRecordNumber);
            if(fileInfo == null)
                throw Messager.BuildErrorMessage("WRITER_015");

            CxAbstractFileInfo fileInfoBuf = (CxAbstractFileInfo)fileInfo;
            fileInfoBuf.Validate(Messager);

            //Ensure performing read-only operations
            StreamReader reader = GetFileStreamReader(InitialCatalog, storageName,
                fileInfoBuf.BufferSize, Messager);
            
            m_OpenType = NxConnectionOpenType.Select;

            return null;
        }
        public override bool IsStorageExists(String storageName)
        {
            // Storage names are relative to the folder; any exception here becomes WRITER_019 with
            // the system message.
            String fileName = InitialCatalog + "\\" + storageName;
            try {
                return System.IO.File.Exists(fileName);
            } catch (Exception e) {
                throw Messager.BuildErrorMessage("WRITER_019", "MESSAGE", e.Message);
            }

        }
        #endregion
        #region Obtaining simple information about data
        public override Object GetMaxColumnValue(String storageName, IxField field, int timeOut, Object storageInfo)
        {
            return 0;
        }
        public override int GetRecordCount(String storageName, int timeOut, Object storageInfo)
        {
            return -1;
        }
        #endregion
		#region Opening methods
        public override IxStorageModifier OpenInserter(String storageName, ICollection columns, Object fileInfo)
        {
            if(fileInfo == null)
                throw Messager.BuildErrorMessage("WRITER_015");

            CxAbstractFileInfo fileInfoBuf = (CxAbstractFileInfo)fileInfo;
            fileInfoBuf.Validate(Messager);

            // The writer opens in append mode, so inserted rows go after any existing content, and
            // a missing file is created.
            StreamWriter writer = GetFileStreamWriter(InitialCatalog, storageName, 
                fileInfoBuf.BufferSize, Messager);
            
            // Source fields are wrapped as formatted columns, so the inserter gets the same column
            // type whether or not a field carried formatting.
            ICollection sourceColumns = ConvertIxFieldToCxFormattedColumn(columns);

            IxStorageModifier returnedInserter = null;
            // The same type rule as for readers holds: a fixed-length flag needs a
            // CxFixedLengthFileInfo, and otherwise a CxCSVFileInfo is needed.
            if (fileInfoBuf.IsFixedLength) {

                returnedInserter = new CxFixedLengthFileInserter(this,storageName, sourceColumns, writer,
                         (CxFixedLengthFileInfo)fileInfoBuf);
            }
            else {
                returnedInserter = new CxCSVFileInserter(this,storageName, sourceColumns, writer,
                    (CxCSVFileInfo)fileInfoBuf);
            }
            m_OpenType = NxConnectionOpenType.Insert;
            return returnedInserter;
        }

        public override IxStorageModifier OpenUpdater(String storageName, ICollection modifiedColumns, ICollection pkColumns, Object updaterInfo)
        {
            // Every call raises WRITER_016; only inserting is offered for files.
            throw Messager.BuildErrorMessage("WRITER_016");
        }
        #endregion

        #region Storage operations
        public override void DeleteStorage(String storageName, Object storageInfo)
        {
            // Deleting only empties the file through TruncateStorage; the file stays in the
            // folder, unlike with DropStorage, which removes it.
            TruncateStorage(storageName, storageInfo);
            
        }
        public override void TruncateStorage(String storageName, Object storageInfo)
        {
            String fileName = InitialCatalog + "\\" + storageName;
            try {
                // FileMode.Truncate needs an existing file, so a missing file throws, and that
                // exception is reported as WRITER_019; the stream is closed at once because only
                // the truncation is wanted.
                FileStream fs = System.IO.File.Open(fileName, FileMode.Truncate);
                fs.Close();

                // With no storage info, or with info that lists no columns, the file is left
                // empty; otherwise the structure is rewritten from the info's own column list.
                if(storageInfo==null) {
                    return;
                }
                CxAbstractFileInfo fileInfo = 
                    (CxAbstractFileInfo)storageInfo;
                if(fileInfo.Columns==null || fileInfo.Columns.Count ==0) {
                    return;
                }
                fileInfo.Validate(Messager);
                ICollection columns =
                    ConvertIxFieldToCxFormattedColumn(fileInfo.Columns);
                // Failures inside CreateFileStructure, including validation errors, are also
                // caught below and reported as WRITER_019.
                CreateFileStructure(storageName, columns, storageInfo);
            } catch (Exception e) {
                throw Messager.BuildErrorMessage("WRITER_019", "MESSAGE", e.Message);
            }

        }
        public override void CreateStorage(String storageName, ICollection columns, Object storageInfo)
        {
            String fileName = InitialCatalog + "\\" + storageName;
            try {
                // File.Create cuts an existing file to zero length, and its handle is closed
                // before the inserter reopens the file for appending.
                FileStream fs = System.IO.File.Create(fileName);
                fs.Close();

                // A null storageInfo makes OpenInserter raise WRITER_015 inside this try, which is
                // then reported as WRITER_018 with that message; the empty file created above
                // stays in place.
                CreateFileStructure(storageName, columns, storageInfo);
            } catch (Exception e) {
                throw Messager.BuildErrorMessage("WRITER_018",
                    "FILE", fileName, "MESSAGE", e.Message);
            }
        }

        public override void CreateStorage(String storageName, ICollection columns, ICollection servers, Object storageInfo)
        {
            // The server list is ignored.
            CreateStorage(storageName, columns, storageInfo);
        }
        public override void DropStorage(String storageName)
        {
            String fileName = InitialCatalog + "\\" + storageName;
            try {
                // File.Delete raises no error when the file is absent, so dropping a missing
                // storage succeeds; other failures become WRITER_017 with the full path.
                System.IO.File.Delete(fileName);
            } catch (Exception e) {
                throw Messager.BuildErrorMessage("WRITER_017",
                    "FILE", fileName, "MESSAGE", e.Message);
            }
        }
        public override void CreateStoragePk(String storageName, ICollection pkColumns, Object storageInfo)
        {
            // Primary keys, unique constraints and foreign keys are not recorded for files; this
            // method and the two below do nothing.
            return;
        }
        public override void CreateUnique(String storageName,
                                    ICollection uniqueColumns, Object storageInfo)
        {
        }
        public override void CreateStorageFk(String fkStorageName, String pkStorageName,
            ICollection fkColumns, ICollection pkColumns, Object pkStorageInfo, Object fkStorageInfo)
        {
        }
        #endregion

        #region Executing non-query commands
        public override bool ExecuteNonQuery(String statement)
        {
            return false;
        }
        #endregion

        #region Opening methods for staging
        public override IxField CheckStorageStructure(String storageName, ICollection columns, Object storageInfo)
        {
            return null;
        }
        #endregion
		#region Type conversion methods
        public override CxColumn ConvertToNativeColumn(IxField column)
        {
            // The field is wrapped unchanged; the overload below ignores its source server.
            return new CxColumn(column);
        }
        public override CxColumn ConvertToNativeColumn(IxField column, IxServer fromServer)
        {
            return new CxColumn(column);
        }
        #endregion

        #region Schema loading methods

        public override CxColumn[] GetSchema(IDataReader reader)
        {
            // Schema rows are read by position: cell 0 is the name, cells 2 to 4 are length,
            // precision and scale, cell 5 is the null flag, and cell 1 is not used, so the file
            // readers' schema tables must keep that order. The data type comes from GetFieldType
            // on the reader, not from the row.
            DataTable schemaTable = reader.GetSchemaTable();
            CxColumn[] retval = new CxColumn[schemaTable.Rows.Count];
            for(int i = 0; i < schemaTable.Rows.Count; i++)
            {
                DataRow row = schemaTable.Rows[i];
                CxColumn column = new CxColumn();
                retval[i] = column;
                column.Name = (String)row[0];
                column.LogicalDataType = TypeToLogicalDataType(reader.GetFieldType(i));
                // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so these schema cells
                // must hold values.
                column.Length = Convert.ToInt32(row[2]);
                column.Precision = Convert.ToInt32(row[3]);
                column.Scale = Convert.ToInt32(row[4]);
                column.AllowNulls = Convert.ToBoolean(row[5]);
            }
            return retval;
        }
        

        public override CxColumn[] GetSchema(String storageName, Object storageInfo)
        {
            // Opens a reader with timeout -1 only to read its schema and then closes it, so each
            // call reopens the file.
            IDataReader reader = OpenStorageReader(storageName, -1, storageInfo);
            CxColumn[] retval = GetSchema(reader);
            reader.Close();
            return retval;
        }
        #endregion

        public override CxAbstractConnection Clone()
        {
            // The clone is built from the folder path alone, through the second constructor, so it
            // starts closed and carries that constructor's connection string, not the one set on
            // this instance.
            return new CxFileConnection(Messager, InitialCatalog);
        }

        #region Tools
        public static StreamReader GetFileStreamReader(String catalog, String fileName,
             int bufferSize, IxMessager messager) {
             // The path is the catalog, a backslash and the file name, as everywhere in this
             // class.
             String filePath = catalog + "\\" + fileName;
            return GetFileStreamReader(filePath, bufferSize, messager);
        }
        public static StreamReader GetFileStreamReader(String fullFileName, int bufferSize,
            IxMessager messager)
        {
            StreamReader reader=null;
            try {
                // FileShare.ReadWrite lets the file be read while another stream, such as an
                // inserter's appending writer with FileShare.Read, has it open.
                FileStream fileDescr
                    = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Text is decoded with the system default encoding, and no other encoding is
                // detected from byte order marks.
                reader = new StreamReader(fileDescr, System.Text.Encoding.Default, false, bufferSize);
                reader.BaseStream.Seek(0L, SeekOrigin.Begin);
            } catch(Exception e) {
                // Any open failure, such as a missing or locked file, becomes WRITER_010 with the
                // full path and the system message; the caller owns the returned reader and must
                // close it.
                throw messager.BuildErrorMessage("WRITER_010",
                    "FILE", fullFileName, "MESSAGE", e.Message);
            }
            return reader;
        }

        public static StreamWriter GetFileStreamWriter(String catalog, String fileName,
            int bufferSize, IxMessager messager) {
            String filePath = catalog + "\\" + fileName;
            return GetFileStreamWriter(filePath, bufferSize, messager);
        }

        public static StreamWriter GetFileStreamWriter(String fullFileName, int bufferSize,
            IxMessager messager)
        {
            StreamWriter writer = null;
            try {
                // Append mode creates the file when it is missing and writes at its end;
                // FileShare.Read lets readers open the file while it is written, but refuses a
                // second writer.
                FileStream fileDescr
                    = new FileStream(fullFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                // Where the default encoding is UTF-8 (Mono), it is written without a byte order mark.
                writer = new StreamWriter(fileDescr, System.Text.Encoding.Default.GetPreamble().Length > 0
                    ? new System.Text.UTF8Encoding(false) : System.Text.Encoding.Default, bufferSize);
            } catch(Exception e) {
                // Writer failures raise the same WRITER_010 error as reader failures.
                throw messager.BuildErrorMessage("WRITER_010",
                    "FILE", fullFileName, "MESSAGE", e.Message);
            }
            return writer;
        }
        private String ParseSQL(String sql, out int startRecordNumber, out int stopRecordNumber) {
            sql = sql.Trim();
            String selectName = "SELECT ";
            String fromName = "FROM ";
            String topName = "TOP ";
            String rangeName = "RANGE";

            startRecordNumber = 0;
            stopRecordNumber = 0;

            //keyword SELECT should be the first
            if (sql.Substring(0, selectName.Length)!=selectName) {
                throw new Exception("Incorrect query syntax:'"+sql+"'");
            }
            sql = sql.Substring(selectName.Length, sql.Length-selectName.Length);

            int searchStartPosition=0, indexOfFrom=0;
            String fileNamePart="", top="";
            while (searchStartPosition!=-1) {
                //searching FROM word
                indexOfFrom = sql.IndexOfAny(new Char[]{'F','f'}, searchStartPosition);
                if(indexOfFrom == -1)
                {
                    throw new Exception("Incorrect query syntax:'FROM clause is not found'");
                }
                if(sql.Substring(indexOfFrom, fromName.Length).ToUpper() != fromName) {
                    searchStartPosition = indexOfFrom + 1;
                    continue;
                }
                int fileNamePartStartPosition = indexOfFrom + fromName.Length;   
                // Everything after "FROM " is the file name with outer spaces trimmed, so it may
                // contain inner spaces.
                fileNamePart  = sql.Substring(fileNamePartStartPosition, sql.Length-fileNamePartStartPosition).Trim();
                // The select list is the text before FROM minus one character, taken as the
                // separating space, then trimmed and upper-cased; for "* FROM a.csv" it is "*".
                top = sql.Substring(0, indexOfFrom-1).Trim().ToUpper();

                searchStartPosition=-1;
            }

            if(fileNamePart=="") {
                throw new Exception("Incorrect file query syntax: file name was expceted after FROM");
            }


            // "*" means all records: start 0 and stop -1.
            if( top=="*") {
                startRecordNumber = 0;
                stopRecordNumber = -1;
            }
            else if (top.Substring(0, topName.Length).ToUpper() ==topName) {
                // TOP n stores n as startRecordNumber, clamped to at least 0, with stop -1; "TOP
                // 10" gives 10 and -1, and "TOP -3" gives 0 and -1.
                top = top.Substring(topName.Length, top.Length-topName.Length).Trim();
                if( top=="") {
                    throw new Exception("Incorrect file query syntax: number was expceted after TOP");
                }
                if(!ConvertInt(top, out startRecordNumber)) {
                    throw new Exception("Incorrect file query syntax: number was expceted after TOP");
                }
                startRecordNumber = startRecordNumber < 0? 0: startRecordNumber;
                stopRecordNumber = -1;
            }
            else if (top.Substring(0, rangeName.Length).ToUpper() == rangeName) {
                // RANGE [m,n] sets start to m, clamped at 0, and stop to n unchanged; "RANGE
                // [-2,7]" gives 0 and 7.
                top = top.Substring(rangeName.Length, top.Length-rangeName.Length).Trim();
                if( top=="" || top[0]!='[' || top[top.Length-1]!=']' ) {
                    throw new Exception("Incorrect file query syntax: '[m,n]' was expected after RANGE");
                }
                top = top.Substring(1, top.Length - 2);
                int indexOfComma = top.IndexOf(',');
                // The comma needs at least one character before it and one after it inside the
                // brackets, so "[1,2]" and "[1,20]" are accepted while "[1,]" is rejected.
                if( indexOfComma <1 || indexOfComma >= top.Length - 1  ) {
                    throw new Exception("Incorrect file query syntax: '[m,n]' was expected after RANGE");
                }
                String bufTop = top.Substring(0, indexOfComma);
                if(!ConvertInt(bufTop, out startRecordNumber)) {
                    throw new Exception("Incorrect file query syntax: '[m,n]' was expected after RANGE");
                }
                startRecordNumber = startRecordNumber < 0? 0: startRecordNumber;
                bufTop = top.Substring(indexOfComma+1, top.Length-indexOfComma-1);
                if(!ConvertInt(bufTop, out stopRecordNumber)) {
                    throw new Exception("Incorrect file query syntax: '[m,n]' was expected after RANGE");
                }
            }
            // A select list of five or more characters that starts with neither keyword is
            // accepted, with both numbers left at 0.
            return fileNamePart;
        }
        private bool ConvertInt(String str, out int val) {
            try {
                // Convert.ToInt32 returns 0 for a null string, allows spaces around the digits,
                // and throws on text that is not a number or that overflows Int32; a throw is
                // reported as false with val 0.
                val = Convert.ToInt32(str);
            } catch(Exception) {
                val = 0;
                return false;
            }
            return true;
        }
        #endregion
        #region IxSource implementation
        #region Conversion
        public static DalvoTra.Data.Formating.CxFormattedColumn[] ConvertIxFieldToCxFormattedColumn(ICollection fields) {
            // The array is sized from fields.Count and filled in enumeration order, so the
            // collection must hold only IxField items; a formatted field keeps its formatting
            // through the IxFormattedField constructor.
            DalvoTra.Data.Formating.CxFormattedColumn[] retValue=new DalvoTra.Data.Formating.CxFormattedColumn[fields.Count];
            int i=0;
            foreach(IxField sourceField in fields) {
                if(sourceField is IxFormattedField) {
                    retValue[i++] = new CxFormattedColumn((DalvoTra.Data.Formating.IxFormattedField)sourceField);
                }
                else {
                    retValue[i++] = new CxFormattedColumn(sourceField);
                }
            }
            return retValue;
        }
        #endregion
        #endregion
        public void CreateFileStructure(string storageName, ICollection columns, Object storageInfo) {
            // Needs a non-null storageInfo, because OpenInserter raises WRITER_015 otherwise; the
            // returned inserter must be a CxFileAbstractInserter for the cast to succeed.
            CxFileAbstractInserter inserter = (CxFileAbstractInserter)OpenInserter(storageName, columns, storageInfo);
            try {
                inserter.CreateFileStructure();
            } finally {
                // Close runs in finally, so the inserter is closed even when writing the structure
                // fails.
                inserter.Close();
            }
        }
        #endregion

        #region Protected members
        protected override IxServer GetServer() {
            return null;
        }
        #endregion
        /// <summary>
        /// Reported by IsOpened; both constructors and Close set it to false.
        /// </summary>
        private bool m_IsOpened=false;
	}
}
