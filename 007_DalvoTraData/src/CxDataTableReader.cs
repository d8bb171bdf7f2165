using System;
using System.Collections;
using System.Data;
using System.Data.Common;

using DalvoTra.Data.DemoProvider;

namespace DalvoTra.Data
{
	/// <summary>
	/// Reader over the rows of a DataTable, or of the table of a demo table handler, optionally
	/// restricted to given columns (IxField items, matched by name) in their order. Closing a
	/// reader over a handler lets the handler drop its table from memory.
	/// </summary>
	public class CxDataTableReader : IDataReader
	{
		private DataTableReader m_Reader;
		private CxDataTableHandler m_Handler;
		/// <summary>
		/// Table column of each reader column; null when all columns are read.
		/// </summary>
		private int[] m_Ordinals;

		public CxDataTableReader(DataTable table) : this(table, null)
		{
		}

		public CxDataTableReader(DataTable table, ICollection columns)
		{
			m_Reader = new DataTableReader(table);
			if (columns != null)
			{
				m_Ordinals = new int[columns.Count];
				int i = 0;
				foreach (IxField field in columns)
				{
					m_Ordinals[i] = table.Columns.IndexOf(field.Name);
					if (m_Ordinals[i++] < 0)
						throw new ArgumentException("The table has no column '" + field.Name + "'.");
				}
			}
		}

		public CxDataTableReader(CxDataTableHandler handler) : this(handler, null)
		{
		}

		public CxDataTableReader(CxDataTableHandler handler, ICollection columns) : this(handler.Table, columns)
		{
			m_Handler = handler;
		}

		private int Map(int i)
		{
			return m_Ordinals == null ? i : m_Ordinals[i];
		}

		#region IDataReader
		public void Close()
		{
			m_Reader.Close();
			if (m_Handler != null)
				m_Handler.CloseReader();
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// One row per reader column. Sizes the table does not know are 0, so that callers may
		/// read them as numbers.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			DataTable schema = m_Reader.GetSchemaTable();
			DataTable result = schema.Clone();
			for (int i = 0; i != FieldCount; i++)
			{
				result.ImportRow(schema.Rows[Map(i)]);
				DataRow row = result.Rows[i];
				row[SchemaTableColumn.ColumnOrdinal] = i;
				foreach (string size in new string[] {SchemaTableColumn.NumericPrecision, SchemaTableColumn.NumericScale})
				{
					if (row.IsNull(size))
						row[size] = 0;
				}
			}
			return result;
		}

		public bool NextResult() { return m_Reader.NextResult(); }
		public bool Read() { return m_Reader.Read(); }
		public int Depth { get { return m_Reader.Depth; } }
		public bool IsClosed { get { return m_Reader.IsClosed; } }
		public int RecordsAffected { get { return m_Reader.RecordsAffected; } }
		#endregion

		#region IDataRecord
		public int FieldCount { get { return m_Ordinals == null ? m_Reader.FieldCount : m_Ordinals.Length; } }
		public object this[int i] { get { return GetValue(i); } }
		public object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public string GetName(int i) { return m_Reader.GetName(Map(i)); }
		public string GetDataTypeName(int i) { return m_Reader.GetDataTypeName(Map(i)); }
		public Type GetFieldType(int i) { return m_Reader.GetFieldType(Map(i)); }
		public object GetValue(int i) { return m_Reader.GetValue(Map(i)); }
		public bool IsDBNull(int i) { return m_Reader.IsDBNull(Map(i)); }
		public bool GetBoolean(int i) { return m_Reader.GetBoolean(Map(i)); }
		public byte GetByte(int i) { return m_Reader.GetByte(Map(i)); }
		public char GetChar(int i) { return m_Reader.GetChar(Map(i)); }
		public Guid GetGuid(int i) { return m_Reader.GetGuid(Map(i)); }
		public short GetInt16(int i) { return m_Reader.GetInt16(Map(i)); }
		public int GetInt32(int i) { return m_Reader.GetInt32(Map(i)); }
		public long GetInt64(int i) { return m_Reader.GetInt64(Map(i)); }
		public float GetFloat(int i) { return m_Reader.GetFloat(Map(i)); }
		public double GetDouble(int i) { return m_Reader.GetDouble(Map(i)); }
		public string GetString(int i) { return m_Reader.GetString(Map(i)); }
		public decimal GetDecimal(int i) { return m_Reader.GetDecimal(Map(i)); }
		public DateTime GetDateTime(int i) { return m_Reader.GetDateTime(Map(i)); }
		public IDataReader GetData(int i) { return m_Reader.GetData(Map(i)); }

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			return m_Reader.GetBytes(Map(i), fieldOffset, buffer, bufferOffset, length);
		}

		public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			return m_Reader.GetChars(Map(i), fieldOffset, buffer, bufferOffset, length);
		}

		public int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i != count; i++)
				values[i] = GetValue(i);
			return count;
		}

		/// <summary>
		/// The position of the named reader column, ignoring case. A column that is not read throws
		/// IndexOutOfRangeException, as DataTableReader does.
		/// </summary>
		public int GetOrdinal(string name)
		{
			int ordinal = m_Reader.GetOrdinal(name);
			if (m_Ordinals == null)
				return ordinal;
			int i = Array.IndexOf(m_Ordinals, ordinal);
			if (i < 0)
				throw new IndexOutOfRangeException(name);
			return i;
		}
		#endregion
	}
}
