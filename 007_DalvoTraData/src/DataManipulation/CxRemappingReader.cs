/*
 * Wraps an IDataReader so that callers see a remapped set of its columns as described by a
 * CxColumnMapper. Every ordinal-based call translates the caller's index to the wrapped reader's
 * index through GetOriginalInx before delegating. Cursor movement, closing, depth and disposal go
 * straight to the wrapped reader, so both objects share one cursor. The schema table is built from
 * the original schema on first request and then reused. Name lookups resolve against the wrapped
 * reader, and GetOrdinal maps the result back. The messager is used only to raise the error for an
 * unmapped name.
 */
using System;
using System.Data;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.Data.DataManipulation
{	
	//-*************************************************************************************************	
	public class CxRemappingReader : IDataReader
	//-*************************************************************************************************	
	{
		/// <summary>
		/// Схема таблицы. Генирируется один раз при необходимости
		/// </summary>
		private DataTable m_SchemaTable;
		/// <summary>
		/// Оригинальный ридер
		/// </summary>
		private IDataReader m_Reader;
		/// <summary>
		/// Maps one column set to another.
		/// </summary>
		private CxColumnMapper m_Mapper;
		/// <summary>
		/// Used by GetOrdinal to build the exception for a name whose column is not among the
		/// mapped ones.
		/// </summary>
		private IxMessager m_Messager;

		/// <summary>
		/// Возвращает базовый reader
		/// </summary>
		public IDataReader OriginalReader
		{
			// Reading or closing this reader directly moves or closes the same cursor that the
			// wrapper uses.
			get { return m_Reader; }
		}
		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public CxRemappingReader(IDataReader reader, CxColumnMapper mapper, IxMessager messager)
		{
			// Nothing is checked here. The reader and the mapper must be non-null before any
			// member is used, and the schema cache starts empty.
			m_Reader = reader;
			m_Mapper = mapper;
			m_SchemaTable = null;
			m_Messager = messager;
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int Depth
		{
			get { return m_Reader.Depth; }
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Отображает информацию о том, является ли этот объект закрытым. 
		/// </summary>
		//--------------------------------------------------------------------------------
		public bool IsClosed
		{
			get { return m_Reader.IsClosed; }
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int RecordsAffected
		{
			get { return m_Reader.RecordsAffected; }
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public void Close()
		{
			// Closing the wrapper closes the wrapped reader itself.
			m_Reader.Close();
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public DataTable GetSchemaTable()
		{
			// The table is built once and the same instance is returned afterwards, so later
			// changes made to it by a caller persist.
			if (m_SchemaTable != null)
			{
				return m_SchemaTable;
			}

			m_SchemaTable = new DataTable();
			m_SchemaTable.Columns.Add("ColumnName", typeof (string));
			m_SchemaTable.Columns.Add("DataType", typeof (Type));
			m_SchemaTable.Columns.Add("ColumnSize", typeof (int));
			m_SchemaTable.Columns.Add("NumericPrecision", typeof (int));
			m_SchemaTable.Columns.Add("NumericScale", typeof (int));
			m_SchemaTable.Columns.Add("AllowDBNull", typeof (bool));
			
			// One row is produced per mapped column, copied from the original schema row at the
			// translated index. If mapped index 0 points to original index 2, the first row
			// describes original column 2. Only the six columns above are kept, and these are the
			// ones that CreateColumnByReaderRow reads.
			DataTable schTable = m_Reader.GetSchemaTable();
			for (int i = 0; i != m_Mapper.FieldsCount; ++i)
			{
				int origInx = m_Mapper.GetOriginalInx(i);
				DataRow origRow = schTable.Rows[origInx];
				
				DataRow row = m_SchemaTable.NewRow();
				row["ColumnName"] = origRow["ColumnName"].ToString();
				row["DataType"] = (Type)origRow["DataType"];
				// Null sizes become 0, as in the connection's column builder, so the int schema
				// columns never hold DBNull.
				row["ColumnSize"] = origRow.IsNull("ColumnSize") ? 0 : Convert.ToInt32(origRow["ColumnSize"]);
				row["NumericPrecision"] = origRow.IsNull("NumericPrecision") ? 0 : Convert.ToInt32(origRow["NumericPrecision"]);
				row["NumericScale"] = origRow.IsNull("NumericScale") ? 0 : Convert.ToInt32(origRow["NumericScale"]);
				row["AllowDBNull"] = Convert.ToBoolean(origRow["AllowDBNull"]);
				
				m_SchemaTable.Rows.Add(row);
			}
			return m_SchemaTable;
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public bool NextResult()
		{
			return m_Reader.NextResult();
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public bool Read()
		{
			return m_Reader.Read();
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int FieldCount
		{
			// Reports the number of mapped columns, not the wrapped reader's count; valid indexes
			// for the getters are 0 to FieldsCount - 1.
			get { return m_Mapper.FieldsCount; }
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public object this[string columnName]
		{
			// The name goes to the wrapped reader unchanged, so a column that is not mapped can
			// still be read by name.
			get { return m_Reader[columnName]; }
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public object this[int inx]
		{
			get
			{	
				// The caller's index is translated first. With mapped index 1 pointing to original
				// index 4, this[1] returns the wrapped reader's value at 4. Every typed getter
				// below follows this same translation.
				int origInx = m_Mapper.GetOriginalInx(inx);
                return m_Reader[origInx];
			}
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public bool GetBoolean(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetBoolean(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public byte GetByte(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetByte(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			// Only the column index is translated; the offsets, buffer and length pass through
			// unchanged.
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetBytes(origInx, fieldOffset, buffer, bufferoffset, length);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public char GetChar(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetChar(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetChars(origInx, fieldoffset, buffer, bufferoffset, length);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public IDataReader GetData(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetData(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public string GetDataTypeName(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetDataTypeName(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public DateTime GetDateTime(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetDateTime(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public decimal GetDecimal(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetDecimal(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public double GetDouble(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetDouble(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public Type GetFieldType(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetFieldType(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public float GetFloat(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetFloat(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public Guid GetGuid(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetGuid(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public Int16 GetInt16(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetInt16(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int GetInt32(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetInt32(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public Int64 GetInt64(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetInt64(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public string GetName(int i)
		{
			// The returned name is the wrapped reader's name for the translated column; no
			// renaming takes place.
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetName(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int GetOrdinal(string name)
		{
			// The name is first resolved in the wrapped reader and then mapped back. For example,
			// a name at original index 3 that is mapped to index 1 yields 1. A result of -1 means
			// the column is not mapped and raises WRITER_024 with the column name.
			int origInx = m_Reader.GetOrdinal(name);
			int mappedInx = m_Mapper.MappedInxByOriginalInx(origInx);
			if (mappedInx == -1)
			{
				throw m_Messager.BuildErrorMessage("WRITER_024", new string[] { "COLUMN_NAME", name });
			}
			return mappedInx;
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public string GetString(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetString(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public object GetValue(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.GetValue(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public int GetValues(object[] values)
		{
			// All original values are fetched into an array sized to the wrapped reader's
			// FieldCount, and the mapper then builds the remapped array from them.
			object[] origVals = new object[m_Reader.FieldCount];
						
			m_Reader.GetValues(origVals);
			object[] vals = m_Mapper.ColumnMapper(origVals);
			// The caller's array must hold at least the mapped count, otherwise Array.CopyTo
			// throws.
			vals.CopyTo(values, 0);
			// The return value is the number of mapped values copied into the caller's array,
			// not the wrapped reader's count.
			return vals.Length;
			
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public bool IsDBNull(int i)
		{
			int origInx = m_Mapper.GetOriginalInx(i);
			return m_Reader.IsDBNull(origInx);
		}
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public void Dispose()
		{
			// Disposing the wrapper disposes the wrapped reader.
			m_Reader.Dispose();
		}
	}
	
}
