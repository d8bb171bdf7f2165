/*
 * Reads delimited text rows with configurable column separator, row separator, quote and null
 * marker. The constructor first settles the column list: from a header line, from caller-supplied
 * columns, or, lacking both, by reading the first line as data just to count its fields. ReadRow
 * then pulls one row at a time through ReadColumn, which decodes quoting with ReadTillTheLastQuote
 * and ReadTillStopString; these scan character by character, advance CurrentOffset for error
 * messages and report through foundStop which separator ended each piece. Short or long rows and
 * unterminated fields raise messager errors.
 */
using System;
using System.Collections;
using System.IO;
using DalvoTra.Data.Formating;

namespace DalvoTra.Data.File
{
	public class CxCSVFileReader: CxAbstractFileReader
	{
		private CxCSVFileInfo m_FileInfo;
		private CxCSVFileInfo FileInfo
		{
			get
			{
				return m_FileInfo;
			}	
		}

		/// <summary>
		/// Longest stretch one header field may be scanned; reaching it makes ReadColumn raise the
		/// separator-not-found error unless the input has ended.
		/// </summary>
		private int m_MaxColumnNameLookLength = 65536;
		/// <summary>
		/// Header names longer than this are cut to this length.
		/// </summary>
		private int m_MaxColumnNameLength = 256;
		// Set while the first line, read for the column count, waits to be returned as a row.
		private bool m_FirstRowPending = false;

		public CxCSVFileReader(CxFileConnection connection, System.IO.StreamReader reader, CxCSVFileInfo fileInfo):base(connection, reader, fileInfo)
		{
			m_FileInfo = fileInfo;
			// Supplied columns only refine header columns with the same name ignoring case; header
			// order and count stay as read, and supplied columns with no header match are ignored.
			if (fileInfo.HasHeader)
			{
				this.InternalColumns = ReadHeader(m_MaxColumnNameLength);
				// let's fill in all the informationthat user could give us
				if (fileInfo.Columns != null)
				{
					foreach (CxFormattedColumn myCol in this.InternalColumns)
					{
						foreach (IxField myField in fileInfo.Columns)
						{
							if (myCol.Name.ToUpper() == myField.Name.ToUpper())
							{
								myCol.LogicalDataType = myField.LogicalDataType;
								myCol.AllowNulls = myField.AllowNulls;
								myCol.Length = myField.Length;
								myCol.Precision = myField.Precision;
								myCol.Scale = myField.Scale;
								if (myField is IxFormattedField)
								{
									CxFormattedColumn myNewCol = new CxFormattedColumn((IxFormattedField)myField);  
									myCol.FormatInfo = myNewCol.FormatInfo;
								}
								break;
							}	
						}
					}
				}
			} 
			else
			{
				if (fileInfo.Columns != null)
				{
					InternalColumns = CxFileConnection.ConvertIxFieldToCxFormattedColumn(fileInfo.Columns);
				}
				else
				{
					// -1 turns off truncation and default naming in ReadHeader, since these names
					// are really the first row's values.
					InternalColumns = ReadHeader(-1);
					m_CurrentRow = new object[this.InternalColumns.Length];
					// we need to name all columns - no header, no clue. 
					// let's all call them colXXX
					int colCount = InternalColumns.Length.ToString().Length;
					int i = 0;
					foreach (CxFormattedColumn myCol in this.InternalColumns)
					{
						m_CurrentRow[i] = myCol.Name;
						string newName = "Col" + i.ToString().PadLeft(colCount, '0');
						myCol.Name = newName;
						i++;
					}
					m_FirstRowPending = InternalColumns.Length > 0;
				}
			}
			// The other branches leave the row buffer unset, so it is sized here to the final
			// column count.
			if (m_CurrentRow == null)
			{
				m_CurrentRow = new object[this.InternalColumns.Length];
			}
		}

		/// <summary>
		/// Reads one line as String columns. An empty field ended by the row separator stops the
		/// line without adding a column, so an empty line yields none and a trailing empty field is
		/// dropped; with a positive limit, long names are cut and empty ones get Col plus a padded
		/// position, e.g. 'a,,c' gives a, Col1, c.
		/// </summary>
		private CxFormattedColumn[] ReadHeader(int maxColNameLength)
		{
			ArrayList myCl = new ArrayList();
			string foundStop = null;
			
			bool notEOF= false; 
			string colName;
			int column = 0;

			while ((foundStop != FileInfo.RowSeparator) && ! notEOF)
			{
				colName = ReadColumn(this.Reader, ref foundStop, FileInfo, column + 1, m_MaxColumnNameLookLength);
				column ++;
				if (colName == null)
				{
					notEOF = true;
				}
				else if ((colName.Length == 0) && (foundStop == FileInfo.RowSeparator)) // The case of the empty line
				{
					continue;
				}
				else
				{
					if (colName.Length > maxColNameLength && maxColNameLength > 0)
					{
						colName = colName.Substring(0, maxColNameLength);
					}
					CxFormattedColumn newCol = new CxFormattedColumn(colName);  
					newCol.LogicalDataType = NxLogicalDataType.String;
					myCl.Add(newCol);
				}
			}

			// assign default name to nameless fields when the line is a real header
			int colCount = myCl.Count.ToString().Length;
			int j = 0;
			foreach (CxFormattedColumn myCol in myCl)
			{
				if (myCol.Name.Length == 0 && maxColNameLength > 0)
					myCol.Name = "Col" + j.ToString().PadLeft(colCount, '0');
				j++;
			}

			return (CxFormattedColumn[]) myCl.ToArray(typeof(CxFormattedColumn));
		}
    
		/// <summary>
		/// Fills row with the next record and returns false only at end of input with nothing read;
		/// fields equal to NullReplace become null, too few fields raise WRITER_021, extra ones
		/// WRITER_023.
		/// </summary>
		protected override bool ReadRow(object[] row)
		{
			RowCounter ++;
			if (m_FirstRowPending)
			{
				// row is m_CurrentRow, which already holds the first line's values.
				m_FirstRowPending = false;
				return true;
			}
			string foundStop = null;
			string colVal;
			int column = 0; 

			while(foundStop != FileInfo.RowSeparator && Reader.Peek() != -1 && column < row.Length)
			{
				colVal = ReadColumn(this.Reader, ref foundStop, FileInfo, column + 1);  
				if (colVal != null) // we do not expect it to be null - we've already checked the eof
				{
					// An empty line among rows of several columns is skipped, as in the header.
					if (column == 0 && colVal.Length == 0 && foundStop == FileInfo.RowSeparator && row.Length > 1)
					{
						foundStop = null;
						continue;
					}
					if (colVal == FileInfo.NullReplace)
					{
						row[column] = null;
					}
					else
					{						
						row[column] = colVal; 
					}
					column ++;
					// After the last expected field ends at a column separator, the rest of the
					// line is read and any text there means extra columns.
					if (column == row.Length && foundStop == FileInfo.ColumnSeparator)
					{
						string mTrailCol = ReadTillStopString(Reader, ref foundStop, new string[]{FileInfo.RowSeparator});
						if (mTrailCol.Length > 0) // too many columns - raise an error
						{
							throw Connection.Messager.BuildErrorMessage("WRITER_023", "ROW_COUNT", RowCounter.ToString(),
								"COLUMN_COUNT", column.ToString(), "OFFSET", CurrentOffset.ToString());
						}
						break;
					}
				}
			}
			// End of input with no field read, e.g. after a final row separator, ends the data.
			if (column == 0 && Reader.Peek() == -1)
			{
				return false; // eof
			}
			if (column < row.Length)
			{
				throw Connection.Messager.BuildErrorMessage("WRITER_021", "ROW_COUNT", RowCounter.ToString(),
					"COLUMN_COUNT", column.ToString(), "OFFSET", CurrentOffset.ToString());
			}
			// A full row must end at a row separator or at end of input; anything else counts as
			// extra columns.
			if (foundStop != FileInfo.RowSeparator && Reader.Peek() != -1)
			{
				throw Connection.Messager.BuildErrorMessage("WRITER_023", "ROW_COUNT", RowCounter.ToString(),
					"COLUMN_COUNT", column.ToString(), "OFFSET", CurrentOffset.ToString());
			}
			return true;
		}
   
		private string ReadColumn(StreamReader reader, ref string foundStop, CxCSVFileInfo fileInfo, int currentColumn)
		{
			return ReadColumn(reader, ref foundStop, fileInfo, currentColumn, -1);
		}
	
		/// <summary>
		/// The first pass stops at a quote, column separator or row separator; when a quote stopped
		/// it, quoteCount is the length of that quote run and one of three branches decodes the
		/// field. Returns null only at end of input.
		/// </summary>
		private string ReadColumn(StreamReader reader, ref string foundStop, CxCSVFileInfo fileInfo, int currentColumn, int maxPeekLength)
		{
			if (reader.Peek() == -1)
			{
				return null;
			}
			int quoteCount = 0;
			string columnValue = this.ReadTillTheLastQuote(reader, fileInfo.QuoteCharacter, 
				ref foundStop, ref quoteCount, maxPeekLength,
				fileInfo.QuoteCharacter, fileInfo.ColumnSeparator, fileInfo.RowSeparator);

			// An empty foundStop before end of input means the scan hit maxPeekLength.
			if (reader.Peek() != -1 && foundStop == "")
			{
				RaiseNotFound(fileInfo, currentColumn);
			}
			if (foundStop != fileInfo.QuoteCharacter)
			{
				return columnValue;
			}

			// OK, we've got a quote here - something is wrong
			// case 1 - the column value is '""' - this means we have an empty string surrounded by quotes
			if (columnValue.Length == 0 && (quoteCount % 2) != 0)
			{
				// Case 1 
				// it turned out that this is not the only case - 3 quotes stands for ""\", 5 - for ""\"\", and so with. 
				// Let's go until we find column or row ending
				do
				{
					// Example for this branch: for '"a""b",' quoteCount is 1; the loop reads a up
					// to a run of two quotes, adds one quote for that even run, then reads b up to
					// the single closing quote, giving a"b.
					for (int i = quoteCount/2, j = 0; j != i; j++)
					{
						columnValue = columnValue + fileInfo.QuoteCharacter;
					}
					columnValue = columnValue + this.ReadTillTheLastQuote(reader, fileInfo.QuoteCharacter,
						ref foundStop, ref quoteCount, maxPeekLength, fileInfo.QuoteCharacter);
					if (foundStop == "")
					{
						RaiseNotFound(fileInfo, currentColumn);
					}
				}
				while((quoteCount % 2) == 0);
				// The last run of quotes holds the closing quote after its doubled ones.
				for (int i = quoteCount/2, j = 0; j != i; j++) columnValue = columnValue + fileInfo.QuoteCharacter;
				// After the closing quote only a separator may follow; other text before it raises
				// the not-found error unless input ends.
				string trash = this.ReadTillStopString(reader, ref foundStop, maxPeekLength, fileInfo.ColumnSeparator, fileInfo.RowSeparator);
				// if we read trash until the EOF - that means we haven't found width stopper - something is wrong
				if (reader.Peek() != -1)
				{
					if (trash.Length > 0 || foundStop == "")
					{
						RaiseNotFound(fileInfo, currentColumn);
					}
				}
				return columnValue;
			}
			else if ((columnValue.Length == 0) && (quoteCount > 0) && 
				((quoteCount % 2) == 0)) // case 2
			{
				// An even run with nothing before it is a quoted field of doubled quotes only: two
				// quotes give an empty string, four give one quote.
				for (int i = quoteCount/2 - 1, j = 0; j != i; j++)
				{
					columnValue = columnValue + fileInfo.QuoteCharacter;
				}
				string trash = this.ReadTillStopString(reader, ref foundStop, maxPeekLength, fileInfo.ColumnSeparator, fileInfo.RowSeparator);
				if (reader.Peek() != -1)
				{
					if (trash.Length > 0 || foundStop == "")
					{
						RaiseNotFound(fileInfo, currentColumn);
					}
				}
				return columnValue;
			}
			else
			{
				// Text came before the quote, so the field is unquoted and its quotes are kept
				// literally, e.g. ab""c reads as ab""c.
				for (int i = 0; i != quoteCount; i++)
				{
					columnValue = columnValue + fileInfo.QuoteCharacter;
				}
				columnValue = columnValue + this.ReadTillStopString(reader, ref foundStop, maxPeekLength,
					fileInfo.ColumnSeparator, fileInfo.RowSeparator);
			
				if (reader.Peek() != -1 && foundStop == "")
				{
					RaiseNotFound(fileInfo, currentColumn);
				}
				return columnValue;
			}
		}

		private void RaiseNotFound(CxCSVFileInfo fileInfo, int currentColumn)
		{
			throw Connection.Messager.BuildErrorMessage("WRITER_022", 
				"COLUMN_SEPARATOR", fileInfo.ColumnSeparator, "ROW_SEPARATOR", 
				fileInfo.RowSeparator, "COLUMN_COUNT", currentColumn.ToString(), 
				"ROW_COUNT", this.RowCounter.ToString(), 
				"OFFSET", this.CurrentOffset.ToString());
		}
	
		/// <summary>
		/// Reads to the first stop string and, when that stop is the quote, keeps consuming
		/// directly following quotes, counting the whole run in quoteCount. Example: '"""abc"'
		/// returns nothing before the run, with quoteCount 3 and abc" left to read.
		/// </summary>
		public string ReadTillTheLastQuote(System.IO.StreamReader reader, string quote, 
			ref string foundStopString, ref int quoteCount, 
			int maxPeekLength, 
			params string[] stopStrings)
		{
			string retString = "";
			quoteCount = 0;
			string newPart = "";
			do
			{
				foundStopString = "";
				newPart = this.ReadTillStopString(reader, ref foundStopString, maxPeekLength, stopStrings);
				retString = retString + newPart;
				// Leaves early when a scan hit maxPeekLength.
				if (reader.Peek() != -1 && foundStopString == "")
				{
					return retString;
				}
				if (foundStopString == quote)
				{
					quoteCount ++;
				}
			}
			while (foundStopString == quote && reader.Peek() == quote[0]);
			return retString;
		}

		private string ReadTillStopString(System.IO.StreamReader reader, ref string foundStopString, params string[] stopStrings)
		{
			return this.ReadTillStopString(reader, ref foundStopString, -1, stopStrings);
		}

		/// <summary>
		/// Consumes input until one stop string matches in full, consuming that separator too but
		/// not returning it; characters of a partial match that breaks off go back into the result.
		/// Sets foundStopString to the matched separator.
		/// </summary>
		private string ReadTillStopString(System.IO.StreamReader reader, ref string foundStopString, int maxPeekLength, params string[] stopStrings)
		{
			int startOffset = CurrentOffset;

			string retString = "";
			bool inStoppersProcess = false;
			// stopCounts[i] is how many leading characters of stopStrings[i] the latest input has
			// matched.
			int[] stopCounts = new int[stopStrings.Length];
			while (reader.Peek() != -1)
			{
				bool inStoppers = false;
				for (int i = 0; i != stopStrings.Length; i ++)
				{
					if (stopStrings[i].Length == 0)
					{
						continue;
					}
					if (reader.Peek() == stopStrings[i][stopCounts[i]])
					{
						inStoppers = true;
						stopCounts[i]++;
					}
					if (stopCounts[i] == stopStrings[i].Length)
					{
						foundStopString = stopStrings[i];
						// skip the separator
						reader.Read();
						this.CurrentOffset ++;
						return retString;
					}
				}
				if (inStoppers)
				{
					inStoppersProcess = true;
					// skip the character
					reader.Read();
					this.CurrentOffset ++;
					// A maxPeekLength of -1 never equals the positive distance scanned, so it
					// means no limit; hitting the limit returns an empty string and an empty stop.
					if (this.CurrentOffset - startOffset == maxPeekLength)
					{
						foundStopString = "";
						return ""; 
					}
				}
				else
				{
					// Example with stops ',' and CR LF: for ab, CR, c, ',' the CR starts a CR LF
					// match; at c it breaks, CR is copied back, and the call returns ab CR c with
					// foundStopString ','.
					if (inStoppersProcess)
					{
						CopyStopStringPart(stopStrings, stopCounts, ref retString, ref foundStopString);
						inStoppersProcess = false;
					}
					retString = retString + (char) reader.Read();
				
					this.CurrentOffset ++;
					if (this.CurrentOffset - startOffset == maxPeekLength)
					{
						foundStopString = "";
						return ""; 
					}
				}
			}
			if (inStoppersProcess)
			{
				CopyStopStringPart(stopStrings, stopCounts, ref retString, ref foundStopString);
			}
			return retString;
		}

		/// <summary>
		/// Puts the characters of broken partial matches back into val without repeating overlap:
		/// each stop string adds only the characters beyond the longest prefix already copied, then
		/// its count resets. A copied prefix that is a whole stop string is recorded in
		/// foundStopString.
		/// </summary>
		private void CopyStopStringPart(string[] stopStrings, int[] stopCounts, ref string val, ref string foundStopString)
		{
			int copyStart = 0;
			for (int i = 0; i != stopStrings.Length; i++)
			{
				if (stopCounts[i] <= copyStart)
				{
					stopCounts[i] = 0;
					continue;
				}
				for (int j = copyStart; j != stopCounts[i]; j++)
				{
					val = val + stopStrings[i][j];
				}
			
				copyStart = stopCounts[i];
				stopCounts[i] = 0;
				if (copyStart == stopStrings[i].Length)
				{
					foundStopString = stopStrings[i];
				}
			}
		}
	}
}
