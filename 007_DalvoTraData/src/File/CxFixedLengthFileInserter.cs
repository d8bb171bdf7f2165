/*
 * Writes rows to a fixed-width text file. Process formats each value of the current record, cuts
 * or pads it to its column width, and places it at its file column position through the column
 * mapper; it then writes the whole line followed by the row separator. File columns that get no
 * value from the record are filled with the null replacement at their width. CreateFileStructure
 * writes an optional header of column names in the same widths and is to run before the first
 * Process.
 */
using System;
using System.IO;
using System.Collections;

using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.Formating;
using DalvoTra.Data.File;

namespace DalvoTra.Data.File
{
	/// <summary>
	/// Writes a file and splits columns on fixed positions.
	/// </summary>
	public class CxFixedLengthFileInserter : CxFileAbstractInserter
	{
		/// <summary>
		/// Counts the truncation warnings sent so far, across all rows.
		/// </summary>
		private int m_TruncationWarningCount;
		/// <summary>
		/// Same object passed to the base, kept with its fixed-length type for alignment and
		/// padding.
		/// </summary>
		private CxFixedLengthFileInfo m_FileInfo;
		private CxFixedLengthFileInfo FileInfo
		{
			get
			{
				return m_FileInfo;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="connection">Used file connection.</param>
		/// <param name="storageName">Destinat=tion file name.</param>
		/// <param name="columns">Columns to be copied.</param>
		/// <param name="writer">Initializer for ConvertedWriter.</param>
		/// <param name="info">File information.</param>
		/// <seealso cref="DalvoTra.Data.File.CxFileConnection" />
		/// <seealso cref="System.IO.StreamWriter"/>
		/// <seealso cref="DalvoTra.Data.File.CxFixedLengthFileInfo"/>
		public CxFixedLengthFileInserter(CxFileConnection connection, String storageName, ICollection columns, StreamWriter writer, CxFixedLengthFileInfo info) : base(connection, storageName, columns, writer, info)
		{
			m_FileInfo = info;
			m_TruncationWarningCount = 0;
		}

		/// <summary>
		/// Inserts the current row.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.Transfer.CxAbstractProcessor.Process"/>
		public override void Process ()
		{
			for (int columnInx = 0; columnInx < m_CurrentRecord.Length; columnInx ++)
			{
				String fieldValue;
				try
				{
					fieldValue = FormatColumnValue (m_CurrentRecord[columnInx], m_AffectedFormattedColumns[columnInx].FormatInfo);
				}
				catch (Exception x)
				{
					throw Connection.Messager.BuildErrorMessage ("WRITER_045", new string[] {"FIELD_NAME", m_AffectedFormattedColumns[columnInx].Name, "ERROR_TEXT", x.Message});
				}
				
				// A warning is sent only while fewer than 17 have been sent or the count is still
				// below the record's column count; the value is cut by AdjustLength either way.
				if (m_TruncationWarningCount < 17 || m_CurrentRecord.Length > m_TruncationWarningCount)
				{
					if (fieldValue.Length > m_AffectedColumns[columnInx].Length)
					{
						// The row number is 1-based because m_ProcessedRows is only incremented
						// after the row is written.
						Connection.Messager.SendDetailMessage ("WRITER_020", new String[] {"ROW_NUMBER", (m_ProcessedRows + 1).ToString(), "COLUMN_NUMBER", (columnInx + 1).ToString()});
						m_TruncationWarningCount ++;
					}
				}
				// The mapper gives the file column index, so output order follows the storage
				// columns, not the record.
				m_StringFieldValues [Mapper.GetOriginalInx (columnInx)] = AdjustLength (fieldValue, m_AffectedColumns[columnInx].Length);
			}

			// A slot still null belongs to a file column that no record column maps to.
			for (int i = 0; i != m_StringFieldValues.Length; i ++)
			{
				if (m_StringFieldValues[i] != null)
					Writer.Write (m_StringFieldValues[i]);
				else
				{
					String colValue = null;
					try
					{
						// With both arguments null the base formatter returns the file's
						// NullReplace.
						colValue = base.FormatColumnValue (null, null);
					}
					catch (Exception x)
					{
						throw Connection.Messager.BuildErrorMessage ("WRITER_045", new string[] {"FIELD_NAME", m_AffectedFormattedColumns[i].Name, "ERROR_TEXT", x.Message});
					}
					Writer.Write ( AdjustLength (colValue, m_StorageColumns[i].Length));
				}
			}
			Writer.Write (FileInfo.RowSeparator);

			m_ProcessedRows ++;
		}
		/// <summary>
		/// Writes a file header based on the file information.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.Transfer.CxAbstractProcessor.Process"/>
		public override void CreateFileStructure()
		{
			if (!FileInfo.HasHeader)
				return;

			// Header widths come from the storage columns, so names line up with the data below.
			for (int i = 0; i < m_StorageColumns.Length; i++)
			{
				String fieldValue;
				try
				{
					fieldValue = this.FormatColumnValue (m_StorageColumns[i].Name, null);
				}
				catch (Exception x)
				{
					throw Connection.Messager.BuildErrorMessage ("WRITER_045", new string[] {"FIELD_NAME", m_AffectedFormattedColumns[i].Name, "ERROR_TEXT", x.Message});
				}
				Writer.Write (AdjustLength (fieldValue, m_StorageColumns[i].Length));
			}

			if (FileInfo.RowSeparator != null)
				Writer.Write (FileInfo.RowSeparator);

			Writer.Flush ();
		}

		/// <summary>
		/// A negative width leaves the value unchanged. With width 4, "abcdef" becomes "abcd"
		/// left-aligned or "cdef" otherwise, and "ab" becomes "ab  " or "  ab" with a space as
		/// padding.
		/// </summary>
		private String AdjustLength (String colVal, int length)
		{
			if (length < 0)
				return colVal;
 
			if (length <= colVal.Length)
			{
				if (FileInfo.Alingment == NxFileFieldAlignment.Left)
					return colVal.Substring (0, length);

				return colVal.Substring (colVal.Length - length, length);
			}

			if (FileInfo.Alingment == NxFileFieldAlignment.Left)
				return colVal.PadRight (length, FileInfo.PaddingCharacter);

			return colVal.PadLeft (length, FileInfo.PaddingCharacter);
		}
	}
}
