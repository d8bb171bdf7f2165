/*
 * Adapts a CxAbstractResultEnumerator to the ADO.NET IDataReader interface. The enumerator given
 * to the constructor is kept and exposed as En for subclasses. Subclasses supply Read, the schema
 * table and the positional indexer, and the typed getters here all read through that indexer.
 * Column count, names and type names come from the schema table's rows: there is one row per
 * column, with the name in the first cell and the type name in the second.
 */
using System;
using System.Data;

namespace DalvoTra.DataGenerator.Engine
{
	public abstract class CxAbstractResultReader : IDataReader, IDataRecord
	{
		#region fields
		private CxAbstractResultEnumerator m_En;
		#endregion
		
		#region abstract properties
		public abstract bool IsClosed {get;}
		public abstract int RecordsAffected {get;}
		#endregion
		#region abstract methods
		public abstract void Close();
		public abstract DataTable GetSchemaTable();
		public abstract bool NextResult();
		public abstract bool Read();
		#endregion
		
		#region properties
		#region abstract indexer
		public abstract object this[int i] {get;}
		#endregion			
		#region indexer
		public CxAbstractResultEnumerator En {get {return m_En;}}
		#endregion
		#endregion
		
		#region methods
		public CxAbstractResultReader(CxAbstractResultEnumerator en)
		{
			m_En = en;
		}

		public virtual int Depth {get {return 0;}}
		/// <summary>
		/// Calls GetSchemaTable on every access, so the count is the number of schema rows, one per
		/// column.
		/// </summary>
		public virtual int FieldCount {get {return GetSchemaTable().Rows.Count;}}

		public virtual double GetDouble(int i)
		{
			// This is an unboxing cast, so the boxed value must be exactly a double; a boxed int,
			// for example, throws InvalidCastException instead of being converted.
			return ((double)this[i]);
		}

		public virtual float GetFloat(int i)
		{
			return ((float)this[i]);
		}

		public virtual Int16 GetInt16(int i)
		{
			return ((Int16)this[i]);
		}

		public virtual int GetInt32(int i)
		{
			return ((int)this[i]);
		}

		public virtual Int64 GetInt64(int i)
		{
			return ((Int64)this[i]);
		}

		public virtual string GetString(int i)
		{
			return ((string)this[i]);
		}

		public virtual object GetValue(int i)
		{
			return this[i];
		}

		public virtual int GetValues(object[] values)
		{
			// Writes one entry per schema row, so the caller's array must be at least that long.
			// The value returned is the column count.
			int recordCount = this.GetSchemaTable().Rows.Count;
			for(int i = 0; i < recordCount; i++)
				values[i] = (object)this[i];
			return recordCount;
		}

		public virtual string GetName(int i)
		{
			// The name is the first cell of the i-th schema row, which is the ColumnName column
			// that CxRunResultEnumerator.Schema adds first.
			return GetSchemaTable().Rows[i].ItemArray[0].ToString();
		}

		public virtual string GetDataTypeName(int i)
		{
      		// The type name is the second cell, which is the ColumnType column in
      		// CxRunResultEnumerator.Schema.
      		return GetSchemaTable().Rows[i].ItemArray[1].ToString();
		}

		public virtual bool IsDBNull(int i)
		{
			// Only DBNull.Value counts as null here; a plain null returned by the indexer gives
			// false.
			return this[i] is DBNull;
		}
		#region IDataReader, IDataRecord stubs
		public object this[string name] {get {return null;}}

		public void Dispose()
		{
		}

		public Type GetFieldType(int i)
		{
			return null;
		}

		public int GetOrdinal(string i){return 0;}

		public bool GetBoolean(int i) {return true;}

		public byte GetByte(int i){return 0;}

		public long GetBytes(int i, long fieldOffset,
									byte[] buffer, int bufferoffset, int length)
		{
			return 0;
		}

		public char GetChar(int i){return '0';}

		public long GetChars(int i, long fieldoffset, char[] buffer,
			int bufferoffset, int length)
		{
			return 0;
		}

		public Guid GetGuid(int i)
		{
			return Guid.Empty;
		}


		public decimal GetDecimal(int i)
		{
			return new decimal(0);
		}

		public DateTime GetDateTime(int i)
		{
			return DateTime.Now;
		}

		public IDataReader GetData(int i)
		{
			return null;
		}

		#endregion
		#endregion
	}
}
