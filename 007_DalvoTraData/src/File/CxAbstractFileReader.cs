/*
 * Provides an IDataReader over a text file read through a StreamReader. Subclasses supply the
 * column array through InternalColumns, allocate m_CurrentRow with one slot per column, and
 * implement ReadRow to fill that array with raw field values. Read calls ReadRow, counts the row,
 * turns the file's null-replacement text into DBNull and converts the other values through each
 * column's format info. The typed getters, indexers and schema table all work on the column array
 * and on the most recently read row. Close drops the StreamReader, and IsClosed reports whether it
 * is still held.
 */
using System;
using System.Data;
using System.IO;

using DalvoTra.Utils;

using DalvoTra.Data.Formating;

namespace DalvoTra.Data.File {
				/// <summary>
				/// Summary description for CxAbstractFileReader.
				/// </summary>
				public abstract class CxAbstractFileReader : IDataReader {
								/// <summary>
								/// Supplies the Messager used to build every error this reader and
								/// its subclasses throw.
								/// </summary>
								private CxFileConnection m_Connection;

								private CxAbstractFileInfo m_FileInfo;

								/// <summary>
								/// Set to null by Close; IsClosed and Dispose test this field for
								/// null.
								/// </summary>
								private StreamReader m_Reader;
								
								/// <summary>
								/// Built on the first GetSchemaTable call and then reused, so later
								/// changes to the column array are not reflected in it.
								/// </summary>
								private DataTable m_SchemaTable;
								private CxFormattedColumn[] m_FormattedColumns;
								/// <summary>
								/// Allocated by the subclass; Read converts values in place and
								/// every getter reads from it.
								/// </summary>
								protected object[] m_CurrentRow;
								private int m_RowCounter;
								/// <summary>
								/// Count of characters consumed so far, advanced by subclasses as
								/// they read; it is used in error messages.
								/// </summary>
								private int m_CurrentOffset;
								
								/// <summary>
								/// Number of successful Read calls, meaning rows read from the
								/// file, not rows changed in a database.
								/// </summary>
								private int m_RecordsAffected;
								
								/// <summary>
								/// FormattedColumns, Columns and InternalColumns all expose the
								/// same array.
								/// </summary>
								public CxFormattedColumn[] FormattedColumns {
												get {
																return m_FormattedColumns;	
												}
								}

								public CxFileConnection Connection {
												get {
																return m_Connection;
												}
								}

								public StreamReader Reader {
												get {
																return m_Reader;
												}
								}
								
								private CxAbstractFileInfo FileInfo {
												get {
																return m_FileInfo;
												}
								}

								public CxFormattedColumn[] Columns {
												get {
																return m_FormattedColumns;
												}
								}

								/// <summary>
								/// The setter is how a subclass installs its columns; Read,
								/// FieldCount and GetSchemaTable need the array to be set first.
								/// </summary>
								protected CxFormattedColumn[] InternalColumns {
												get {
																return m_FormattedColumns;
												}
												set {
																m_FormattedColumns = value;
												}
								}

								protected int CurrentOffset {
												get {
																return m_CurrentOffset;
												}
												set {
																m_CurrentOffset = value;
												}
								}

								protected int RowCounter {
												get {
																return m_RowCounter;
												}
												set {
																m_RowCounter = value;
												}
								}

								/// <summary>
								/// Stores its arguments only; the subclass must still set the
								/// columns and allocate m_CurrentRow before Read is called.
								/// </summary>
								public CxAbstractFileReader(CxFileConnection connection,
																																			StreamReader reader,
																																			CxAbstractFileInfo fileInfo) {
												m_Connection = connection;
												m_Reader = reader;
												m_FileInfo = fileInfo;
												m_CurrentOffset = 0;
												m_RecordsAffected = 0;
								}

								/// <summary>
								/// Must return false at end of data, or fill one entry per column
								/// and return true.
								/// </summary>
								protected abstract bool ReadRow(object[] row);

								#region IDataReader Members

								public int Depth {
												get {
																return 0;
												}
								}

								public bool IsClosed {
												get {
																return m_Reader == null;
												}
								}

								public int RecordsAffected {
												get {
																return m_RecordsAffected;
												}
								}

								/// <summary>
								/// Closes the underlying StreamReader and marks this reader closed.
								/// </summary>
								public void Close() {
												m_Reader.Close();
												m_Reader = null;
								}

								/// <summary>
								/// Produces one schema row per column with name, .NET type, length,
								/// precision, scale and nullability. Integer columns appear here as
								/// Int64 through LogicalDataTypeToType, while GetFieldType reports
								/// Int32.
								/// </summary>
								public DataTable GetSchemaTable() {
												if (m_SchemaTable != null) {
																return m_SchemaTable;
												}
												m_SchemaTable = new DataTable();
												m_SchemaTable.Columns.Add("ColumnName", typeof(String));
												m_SchemaTable.Columns.Add("DataType", typeof(Type));
												m_SchemaTable.Columns.Add("ColumnSize", typeof(Int32));
												m_SchemaTable.Columns.Add("NumericPrecision", typeof(Int32));
												m_SchemaTable.Columns.Add("NumericScale", typeof(Int32));
												m_SchemaTable.Columns.Add("AllowDBNull", typeof(Boolean));
                
												foreach (IxField fld in Columns) {
																DataRow row = m_SchemaTable.NewRow();
																row[0] = fld.Name;
																row[1] = LogicalDataTypeToType(fld.LogicalDataType);
																row[2] = fld.Length;
																row[3] = fld.Precision;
																row[4] = fld.Scale;
																row[5] = fld.AllowNulls;
																m_SchemaTable.Rows.Add(row);
												}
												return m_SchemaTable;
								}

								/// <summary>
								/// Advances by one row through Read instead of moving to another
								/// result set.
								/// </summary>
								public bool NextResult() {
												return Read();
								}

								public bool Read() {
												// At end of data the counter is not incremented and
												// the previous row values stay in m_CurrentRow.
												if (!ReadRow(m_CurrentRow)) {
																return false;
												}
												m_RecordsAffected++;
												
												for (int inx=0; inx!=FormattedColumns.Length; inx++) {
																// Null entries stay null and skip conversion.
																if (m_CurrentRow[inx] == null) {
																				continue;
																}
																String strValue = m_CurrentRow[inx].ToString();
																// An exact, case-sensitive comparison: with
																// NullReplace "NULL", a cell "NULL" becomes DBNull
																// while "null" goes on to conversion.
																if (strValue == FileInfo.NullReplace) {
																				m_CurrentRow[inx] = DBNull.Value;
																}
																else {
																				CxAbstractFormatInfo formatInfo = FormattedColumns[inx].FormatInfo;
																				// A column without format info keeps the raw value
																				// the subclass stored.
																				if (formatInfo == null) {
																								continue;
																				}
																				else {
																								// ExResourceMsg errors are rethrown as they are. Any
																								// other conversion failure is rebuilt as WRITER_040,
																								// carrying the offending text and the original
																								// message.
																								try {
																												m_CurrentRow[inx] = formatInfo.ConvertToObject(strValue, Connection.Messager);	
																								}
																								catch(ExResourceMsg ex) {
																												throw ex;
																								}
																								catch(Exception ex) {
																												throw Connection.Messager.BuildErrorMessage("WRITER_040",
																																																						"STRING_VALUE", strValue,
																																																						"ERROR_TEXT", ex.Message);
																								}
																				}
																}
												}
												return true;
								}

								public int FieldCount {
												get {
																return Columns.Length;
												}
								}

								/// <summary>
								/// Case-insensitive linear search in which the first matching
								/// column wins when names repeat. An unknown name throws
								/// WRITER_024.
								/// </summary>
								public object this[string columnName] {
												get {
																int inx = 0;
																int colNumber = -1;
																
																foreach (IxField column in Columns) {
																				if (column.Name.ToUpper() == columnName.ToUpper()) {
																								colNumber = inx;
																								break;
																				}
																				inx++;
																}
																if (colNumber == -1) {
																				throw Connection.Messager.BuildErrorMessage("WRITER_024", "COLUMN_NAME", columnName);
																}
																return m_CurrentRow[colNumber];
												}
								}

								public object this[int inx] {
												get {
																return m_CurrentRow[inx];
												}
								}

								/// <summary>
								/// The typed getters rely on System.Convert, so a null entry
								/// converts to the type's default value (0, false, and so on),
								/// while a DBNull entry throws InvalidCastException.
								/// </summary>
								public bool GetBoolean(int i) {
												return System.Convert.ToBoolean(m_CurrentRow[i]);
								}

								public byte GetByte(int i) {
												return System.Convert.ToByte(m_CurrentRow[i]);
								}

								public long GetBytes(int i, long fieldOffset,
																											byte[] buffer, int bufferoffset, int length) {
												throw new Exception("GetBytes is not implemented");
								}

								public char GetChar(int i) {
												return System.Convert.ToChar(m_CurrentRow[i]);
								}

								public long GetChars(int i, long fieldoffset,
																											char[] buffer, int bufferoffset, int length) {
												throw new Exception("GetChars is not implemented");
								}

								public IDataReader GetData(int i) {
												return null;
								}

								/// <summary>
								/// Returns the name of the column's logical type enum value, such
								/// as "Decimal".
								/// </summary>
								public string GetDataTypeName(int i) {
												return Columns[i].LogicalDataType.ToString();
								}

								public DateTime GetDateTime(int i) {
												return System.Convert.ToDateTime(m_CurrentRow[i]);
								}

								public decimal GetDecimal(int i) {
												return System.Convert.ToDecimal(m_CurrentRow[i]);
								}

								public double GetDouble(int i) {
												return System.Convert.ToDouble(m_CurrentRow[i]);
								}

								/// <summary>
								/// Maps Integer to Int32 and any logical type not listed to String.
								/// </summary>
								public Type GetFieldType(int i) {
												NxLogicalDataType columnType = Columns[i].LogicalDataType;
												if (columnType == NxLogicalDataType.Binary) {
																return typeof(System.Byte[]);
												}
												else if (columnType == NxLogicalDataType.Boolean) {
																return typeof(System.Boolean);
												}
												else if (columnType == NxLogicalDataType.Datetime) {
																return typeof(System.DateTime);
												}
												else if (columnType == NxLogicalDataType.Decimal) {
																return typeof(System.Decimal);
												}
												else if (columnType == NxLogicalDataType.Integer) {
																return typeof(System.Int32);
												}

												else {
																return typeof(System.String);
												}
								}

								public float GetFloat(int i) {
												return System.Convert.ToSingle(m_CurrentRow[i]);
								}

								public Guid GetGuid(int i) {
												throw new Exception("GetGuid is not implemented");
								}

								public Int16 GetInt16(int i) {
												return System.Convert.ToInt16(m_CurrentRow[i]);
								}

								public Int32 GetInt32(int i) {
												return System.Convert.ToInt32(m_CurrentRow[i]);
								}

								public Int64 GetInt64(int i) {
												return System.Convert.ToInt64(m_CurrentRow[i]);
								}

								/// <summary>
								/// The name is upper-cased, so it can differ in case from
								/// Columns[i].Name; GetOrdinal compares without case, so the two
								/// round-trip.
								/// </summary>
								public string GetName(int i) {
												return Columns[i].Name.ToUpper();
								}

								/// <summary>
								/// Returns the first column whose name matches without regard to
								/// case, or throws WRITER_024.
								/// </summary>
								public int GetOrdinal(string name) {
												for (int inx=0; inx!=Columns.Length; inx++) {
																if (Columns[inx].Name.ToUpper() == name.ToUpper()) {
																				return inx;
																}
												}

												throw Connection.Messager.BuildErrorMessage("WRITER_024", "COLUMN_NAME", name);
								}

								public string GetString(int i) {
												// A null entry yields the literal text "null",
												// whereas a DBNull entry yields its ToString, which
												// is an empty string.
												if (m_CurrentRow[i] == null) {
																return "null";
												}
												return m_CurrentRow[i].ToString();
								}

								public object GetValue(int i) {
												return m_CurrentRow[i];
								}

								public int GetValues(object[] values) {
												// Copies the whole row, so values must be at least
												// as long as the row, otherwise Array.CopyTo throws.
												// The count returned is the row length regardless of
												// the size of values.
												m_CurrentRow.CopyTo(values, 0);
												return m_CurrentRow.Length;
								}

								public bool IsDBNull(int i) {
												// Both an unset entry and a converted
												// null-replacement count as null.
												return m_CurrentRow[i] == null || m_CurrentRow[i] == DBNull.Value;
								}

								#endregion

								#region IDisposable Members

								public void Dispose()
								{
												// Only closes while the reader is still held, so
												// Dispose can run after Close.
												if (m_Reader != null) {
																Close();
												}
								}

								#endregion

								/// <summary>
								/// Helper used only by GetSchemaTable; it differs from GetFieldType
								/// in mapping Integer to Int64.
								/// </summary>
								private Type LogicalDataTypeToType(NxLogicalDataType logicalType) {
												if (logicalType == NxLogicalDataType.Binary) {
																return typeof(System.Byte[]);
												}
												else if (logicalType == NxLogicalDataType.Boolean) {
																return typeof(System.Boolean);
												}
												else if (logicalType == NxLogicalDataType.Datetime) {
																return typeof(System.DateTime);
												}
												else if (logicalType == NxLogicalDataType.Decimal) {
																return typeof(System.Decimal);
												}
												else if (logicalType == NxLogicalDataType.Integer) {
																return typeof(System.Int64);
												}
												else {
																return typeof(System.String);
												}
								}
				}
}
