/*
 * Reads records in which each column occupies exactly its declared number of characters. Padding
 * is stripped from the left or the right depending on the file's alignment, and an optional row
 * separator must follow every record except the last. The constructor checks the column
 * definitions, builds the formatted columns, and sizes one shared character buffer that both
 * fields and separators are read into. It also allocates the row, and when the file has a header
 * it consumes the first record as column names. ReadRow and ReadColumn advance CurrentOffset by
 * every character they consume.
 */
using System;

using System.IO;

namespace DalvoTra.Data.File {
				/// <summary>
				/// Summary description for CxFixedLengthReader.
				/// </summary>
				public class CxFixedLengthReader : CxAbstractFileReader {
								/// <summary>
								/// Typed reference to the same file info object the base class
								/// holds, giving access to the fixed-length settings.
								/// </summary>
								private CxFixedLengthFileInfo m_FileInfo;

								private CxFixedLengthFileInfo FileInfo {
												get {
																return m_FileInfo;
												}
								}

								public CxFixedLengthReader(CxFileConnection connection,
																										StreamReader reader,
																										CxFixedLengthFileInfo fileInfo)
												:base(connection,
															reader,
															fileInfo) {
												m_FileInfo = fileInfo;
												// At least one column is required; otherwise
												// WRITER_025 is thrown.
												if (m_FileInfo.Columns == null || m_FileInfo.Columns.Count == 0) {
																throw Connection.Messager.BuildErrorMessage("WRITER_025");
												}
												
												InternalColumns = new Data.Formating.CxFormattedColumn[m_FileInfo.Columns.Count];
												int colNumber = 0;
												int maxFieldLen = 0;
												foreach (IxField column in m_FileInfo.Columns) {
																// Negative widths are rejected; the reported column
																// number counts from zero here.
																if (column.Length < 0) {
																				throw Connection.Messager.BuildErrorMessage("WRITER_026", "COLUMN_NUMBER", colNumber.ToString());
																}
																if (column.Length > maxFieldLen) {
																				maxFieldLen = column.Length;
																}
																// Fields that carry formatting keep their format
																// info, which Read later uses for conversion; plain
																// fields get no conversion.
																if (column is Data.Formating.IxFormattedField) {
																				InternalColumns[colNumber] = new Data.Formating.CxFormattedColumn((Data.Formating.IxFormattedField)column);
																}
																else {
																				InternalColumns[colNumber] = new Data.Formating.CxFormattedColumn(column);
																}
																colNumber++;
												}

												// The buffer must fit both the widest field and the
												// separator. For example, widths 10 and 4 with
												// separator "\r\n" give a buffer of 10.
												if (FileInfo.RowSeparator != null && maxFieldLen < FileInfo.RowSeparator.Length) {
																maxFieldLen = FileInfo.RowSeparator.Length;
												}
												m_FieldBuffer = new char[maxFieldLen];
												m_CurrentRow = new object[InternalColumns.Length];

												// The header is read with the same widths and
												// padding rules, and through ReadRow rather than
												// Read, so it is not counted in RecordsAffected. An
												// empty file returns here and leaves the declared
												// names unchanged.
												if (fileInfo.HasHeader) {
																if (!ReadRow(m_CurrentRow)) {
																				return;
																}
																for (int inx=0; inx!=m_CurrentRow.Length; inx++) {
																				InternalColumns[inx].Name = m_CurrentRow[inx].ToString();
																}
												}
								}

								#region		protected override ReadRow()
								
								private char[] m_FieldBuffer;

								protected override bool ReadRow(object[] row) {
												// End of stream before the first column is the
												// normal end of data.
												if (Reader.Peek() == -1) {
																return false;
												}
												for (int inx=0; inx!=row.Length; inx++) {
																int colNumber = inx + 1;
																row[inx] = this.ReadColumn(Reader, InternalColumns[inx], FileInfo, colNumber);
																// Running out of data before the last column throws
																// WRITER_027 with a 1-based column number.
																if (Reader.Peek() == -1 && inx < row.Length - 1) {
																				throw Connection.Messager.BuildErrorMessage("WRITER_027", "COLUMN_NUMBER", colNumber.ToString());
																}
												}
												
												// No separator is expected when none is configured
												// or after the final record.
												if (FileInfo.RowSeparator == null || Reader.Peek() == -1) {
																return true;
												}
												// The separator must match exactly. A short read or
												// a mismatch throws WRITER_029, which reports the
												// number of rows read before this one and the
												// current offset.
												int charsRead = Reader.ReadBlock(m_FieldBuffer, 0, FileInfo.RowSeparator.Length);
												if (charsRead < FileInfo.RowSeparator.Length
																|| new String(m_FieldBuffer, 0, FileInfo.RowSeparator.Length) != FileInfo.RowSeparator) {
																throw Connection.Messager.BuildErrorMessage("WRITER_029",
																																														"ROW_COUNT", RecordsAffected.ToString(),
																																														"OFFSET", CurrentOffset.ToString());
												}
												CurrentOffset += charsRead;
												return true;
								}
								
								private String ReadColumn(StreamReader reader, CxColumn column, 
																													CxFixedLengthFileInfo fileInfo,
																													int colNumber) {
												// A short read means the record is cut off and
												// throws WRITER_028; a column of width 0 returns an
												// empty string.
												int charsRead = reader.ReadBlock(m_FieldBuffer, 0, column.Length);
												CurrentOffset += charsRead;
												if (charsRead < column.Length) {
																throw Connection.Messager.BuildErrorMessage("WRITER_028",
																																														"ROW_NUMBER", RecordsAffected.ToString(),
																																														"COLUMN_NUMBER", colNumber.ToString());
												}
												if (charsRead == 0) {
																return "";
												}
												int firstChar = 0;
												int lastChar = 0;
												// Right alignment strips leading padding and left
												// alignment strips trailing padding. For example,
												// width 6 with pad '0' and right alignment turns
												// "000123" into firstChar 3 and lastChar 5, giving
												// "123". A field made only of padding yields a
												// length of 0 either way, so the result is an empty
												// string.
												if (fileInfo.Alingment == NxFileFieldAlignment.Right) {
																int inx;
																for (inx=0; inx<charsRead; inx++) {
																				if (m_FieldBuffer[inx] != fileInfo.PaddingCharacter) {
																								break;
																				}
																}
																firstChar = inx;
																lastChar = charsRead - 1;
												}
												else {
																int inx;
																for (inx=charsRead-1; inx>=0; inx--) {
																				if (m_FieldBuffer[inx] != fileInfo.PaddingCharacter) {
																								break;
																				}
																}
																firstChar = 0;
																lastChar = inx;
												}
												return new String(m_FieldBuffer, firstChar, lastChar - firstChar + 1);
								}
								#endregion

				}
}
