using System;
using System.IO;
using System.Data;
using System.Collections;

using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.Formating;

namespace DalvoTra.Data.File
{
	/// <summary>
	/// Abstract class for file writers.
	/// </summary>
	public abstract class CxFileAbstractInserter : CxAbstractStorageModifier
	{
		
		private StreamWriter m_Writer;
		private CxAbstractFileInfo m_Info;
		/// <summary>
		/// Column information.
		/// </summary>
		protected CxFormattedColumn[] m_AffectedFormattedColumns;
		private CxColumnMapper m_Mapper;
		/// <summary>
		/// Formatted column data as string.
		/// </summary>
		protected string[] m_StringFieldValues;
		/// <summary>
		/// File columns.
		/// </summary>
		protected IxField[] m_StorageColumns;

		/// <summary>
		/// Column information.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.Formating.CxFormattedColumn"/>
		public CxFormattedColumn[] AffectedFormattedColumns
		{
			get
			{
				return m_AffectedFormattedColumns;
			}
		}

		/// <summary>
		/// File columns.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.File.IxFileField"/>
		protected IxField[] StorageColumns
		{
			get
			{
				return m_StorageColumns;
			}
		}

	

		/// <summary>
		/// Converted writer
		/// </summary>
		/// <seealso cref="System.IO.StreamWriter"/>
		protected StreamWriter Writer
		{
			get
			{
				return m_Writer;
			}
		}

		/// <summary>
		/// Connection information.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.File.CxAbstractFileInfo"/>
		private CxAbstractFileInfo FileInfo
		{
			get
			{
				return m_Info;
			}
		}

		/// <summary>
		/// Column mapper.
		/// <seealso cref="DalvoTra.Data.DataManipulation.CxColumnMapper"/>
		/// </summary>
		protected CxColumnMapper Mapper
		{
			get
			{
				return m_Mapper;
			}
		}

		/// <summary>
		/// Column data as string.
		/// </summary>
		protected String[] StringFieldValues
		{
			get
			{
				return m_StringFieldValues;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="connection">Used file connection.</param>
		/// <param name="storageName">Destinat=tion file name.</param>
		/// <param name="columns">Columns to be copied.</param>
		/// <param name="writer">Initializer for ConvertedWriter</param>
		/// <param name="info">Informations for the file.</param>
		/// <seealso cref="DalvoTra.Data.File.CxFileConnection" />
		/// <seealso cref="System.IO.StreamWriter"/>
		/// <seealso cref="DalvoTra.Data.File.CxAbstractFileInfo"/>
		public CxFileAbstractInserter(CxFileConnection connection, String storageName, ICollection columns, StreamWriter writer, CxAbstractFileInfo info) : base(connection, storageName)
		{
			// The inserter relies on every element of columns being both a CxColumn and a
			// CxFormattedColumn, because the same collection is copied into two typed arrays. The
			// cast happens inside CopyTo.
			m_AffectedColumns = new CxColumn[columns.Count];
			m_AffectedFormattedColumns = new CxFormattedColumn[columns.Count];

			columns.CopyTo (m_AffectedColumns, 0);
			columns.CopyTo (m_AffectedFormattedColumns, 0);
			// One slot per mapped column. Process reads the values to write from here, by mapped
			// index.
			m_CurrentRecord = new Object[columns.Count];

			m_Info = info;
			m_Writer = writer;

			// Without explicit file columns, the file layout is the mapped columns themselves, in
			// the same order.
			ICollection storages;
			if (m_Info.Columns == null)
				storages = columns;
			else
				storages = m_Info.Columns;

			// The mapper links file column positions (original index) to mapped column positions.
			// Process uses it to place each formatted value at its file position.
			m_Mapper = new CxColumnMapper (storages, columns, connection.Messager);

			// Starts at -1 so the increment at the top of the loop makes the first column index 0.
			int columnInx = -1;
			foreach (IxField curColumn in storages)
			{
				columnInx ++;
				// A formatted file column replaces the default format info of the mapped column it
				// feeds. File columns with no mapped column (negative index) are skipped.
				if ((curColumn is IxFormattedField))
				{
					IxFormattedField formattedColumn = (IxFormattedField)curColumn;
					int faInx = m_Mapper.MappedInxByOriginalInx (columnInx);
					if (faInx >= 0)
						m_AffectedFormattedColumns[faInx] = new CxFormattedColumn (formattedColumn);
				}
			}
			
			// Both arrays are sized by file columns, not mapped columns. Positions that no mapped
			// column fills stay null and are written with the null replacement.
			m_StringFieldValues = new string[storages.Count];
			m_StorageColumns = new IxField[storages.Count];
			storages.CopyTo (m_StorageColumns, 0);
		}

		/// <summary>
		/// Closes the inserter.
		/// </summary>
		/// <seealso cref="System.IO.StreamWriter.Close"/>
		public override void Close ()
		{
			m_Writer.Close ();
		}

		/// <summary>
		/// Commits the file.
		/// </summary>
		/// <param name="progress">Writer progress info.</param>
		/// <seealso cref="System.IO.StreamWriter.Flush"/>
		public override void Commit(CxWriterProgress progress)
		{
			m_Writer.Flush ();
			// Rows count as committed once the stream is flushed. Nothing undoes rows already
			// written, so RollBack has no effect.
			m_CommitedRows = m_ProcessedRows;
			if (progress != null) progress.CommitedRows = m_CommitedRows;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public override void WaitCommit()
		{
			return;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="timeOut">Timeout.</param>
		public override void WaitCommit(int timeOut)
		{
			return;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public override void RollBack()
		{
			return;
		}

		/// <summary>
		/// Converts the column value to String and adjust the value to the length defined in formatInfo.
		/// </summary>
		/// <param name="str">Column value.</param>
		/// <param name="formatInfo">Columns' formatting info.</param>
		/// <returns>Adjusted column value.</returns>
		protected virtual String FormatColumnValue(Object str, CxAbstractFormatInfo formatInfo)
		{
			// Null and DBNull both become NullReplace, which is an empty string by default.
			if ((str == null)||(System.Convert.IsDBNull(str)))
				return m_Info.NullReplace;

			// With no format info, the value is written with its default string form and no type
			// conversion.
			if (formatInfo == null)
				return System.Convert.ToString(str);

			Object okArgument = str;

			// The value is converted to the type the formatter expects only when its type differs.
			// For example, an Int32 going to a Decimal formatter is changed to Decimal first. A
			// failed conversion throws to the caller, which wraps it with the field name.
			if (str.GetType() != formatInfo.ConvertedType) 
				okArgument = System.Convert.ChangeType(str, formatInfo.ConvertedType );

			return formatInfo.ConvertToString(okArgument);
		}

		/// <summary>
		/// Creates the header of file. This method should be called directly after the insertar was created.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.File.CxFixedLengthFileInserter.CreateFileStructure"/>
		public virtual void CreateFileStructure()
		{
		}
	}
}
