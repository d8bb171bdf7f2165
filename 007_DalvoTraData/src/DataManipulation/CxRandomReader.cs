/*
 * Wraps a data reader and exposes a uniform random sample of at most a fixed number of its rows.
 * The first Read drains the wrapped reader into a buffer using reservoir sampling. Each later Read
 * moves an index through the buffered rows, and the typed getters read the current buffered row,
 * converting it with Convert.ChangeType. Schema, names and ordinals come straight from the wrapped
 * reader. NextResult clears the counters so the next result set is sampled afresh. Rows come out
 * in slot order, which after replacements no longer follows source order.
 */
using System;
using System.Data;

namespace DalvoTra.Data.DataManipulation
{
	// ============================================================================

	public class CxRandomReader : IDataReader
	{
		private	int	m_RecordCount;
		private	IDataReader	m_Reader;
		private	object[]	m_Buffer;
		private	int	m_TotalCount;
		private	int	m_CurrentInx;
		private	Random	m_Random;

		//----------------------------------------------------------------------
		
		public		IDataReader	OriginalReader 
{get { return m_Reader; } }

		/// <summary>
		/// recordCount sizes the buffer and is the sample size. random may be null, in which case
		/// FillBuffer creates one on first use. The value -1 in both counters marks a buffer not
		/// yet filled for the current result set.
		/// </summary>
		public CxRandomReader(IDataReader reader, int recordCount, Random random)
	{
	
		m_Reader			= reader;
		
		m_RecordCount		= recordCount;
		m_Buffer			= new object[m_RecordCount];
		
		m_TotalCount		= -1;
		
		m_CurrentInx		= -1;
		
		m_Random			= random;
	}
		
		
#region IDataReader Members

public int Depth
{
	get	{ return m_Reader.Depth; }
}

public bool IsClosed
{
	get	{ return m_Reader.IsClosed; }
}

public int RecordsAffected
{
	// Reports the requested sample size, not the number of rows actually buffered.
	get	{ return m_RecordCount; }
}

public void Close()
{
	m_Reader.Close();
}

public DataTable GetSchemaTable()
{
	return m_Reader.GetSchemaTable();
}

public bool NextResult()
{
	m_TotalCount		= -1;
	m_CurrentInx		= -1;
	return m_Reader.NextResult();
}

public bool Read()
{
	// On the first call per result set, the buffer is filled and the index is set to slot 0. With
	// an empty source FillBuffer returns 0, so Read returns false at once. Example: sampling 3
	// from 2 rows gives a total of 2, so Read returns true, true, false.
	if (m_TotalCount < 0)
	{
		m_TotalCount	= FillBuffer(m_Reader, m_RecordCount);
		m_CurrentInx	= 0;
	}
	else
		m_CurrentInx ++;
	
	return m_CurrentInx < m_TotalCount;
}

#endregion
//----------------------------------------------------------------------

#region IDataRecord Members

public int FieldCount
{
	get	{ return m_Reader.FieldCount; }
}

public object this[string columnName]
{
	get
	{
		// The ordinal comes from the wrapped reader, and buffered rows keep its column order
		// because each was copied with GetValues.
		int inx = m_Reader.GetOrdinal(columnName);
		return GetCurrentRecord()[inx];
	}
}

public object this[int inx]
{
	get	{ return GetCurrentRecord()[inx];}
}

public bool GetBoolean(int i)
{
	return (bool)Convert.ChangeType(GetCurrentRecord()[i], typeof(bool));
}

public byte GetByte(int i)
{
	return (byte)Convert.ChangeType(GetCurrentRecord()[i], typeof(Byte));
}

public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
{
	return m_Reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
}

public char GetChar(int i)
{
	return (char)Convert.ChangeType(GetCurrentRecord()[i], typeof(char));
}

public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
{
	return m_Reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
}

public IDataReader GetData(int i)
{
	return m_Reader.GetData(i);
}

public string GetDataTypeName(int i)
{
	return m_Reader.GetDataTypeName(i);
}

public DateTime GetDateTime(int i)
{
	return (DateTime)Convert.ChangeType(GetCurrentRecord()[i], typeof(DateTime));
}

public decimal GetDecimal(int i)
{
	return (decimal)Convert.ChangeType(GetCurrentRecord()[i], typeof(decimal));
}

public double GetDouble(int i)
{
	return (double)Convert.ChangeType(GetCurrentRecord()[i], typeof(double));
}

public Type GetFieldType(int i)
{
	return m_Reader.GetFieldType(i);
}

public float GetFloat(int i)
{
	return (float)Convert.ChangeType(GetCurrentRecord()[i], typeof(float));
}

public Guid GetGuid(int i)
{
	return (Guid)Convert.ChangeType(GetCurrentRecord()[i], typeof(Guid));
}

public short GetInt16(int i)
{
	return (short)Convert.ChangeType(GetCurrentRecord()[i], typeof(short));
}

public int GetInt32(int i)
{
	return (int)Convert.ChangeType(GetCurrentRecord()[i], typeof(int));
}

public long GetInt64(int i)
{
	return (long)Convert.ChangeType(GetCurrentRecord()[i], typeof(long));
}

public string GetName(int i)
{
	return m_Reader.GetName(i);
}

public int GetOrdinal(string name)
{
	return m_Reader.GetOrdinal(name);
}

public string GetString(int i)
{
	return (string)Convert.ChangeType(GetCurrentRecord()[i], typeof(string));
}

public object GetValue(int i)
{
	return GetCurrentRecord()[i];
}

public int GetValues(object[] values)
{
	// Copies the whole buffered row into values from index 0 and reports values.Length, not the
	// row's field count.
	GetCurrentRecord().CopyTo(values, 0);
	return values.Length;
}

public bool IsDBNull(int i)
{
	return GetCurrentRecord()[i] is DBNull;
}

#endregion

public void Dispose()
{
	m_Reader.Dispose();
}

/// <summary>
/// Meaningful only after a Read that returned true, when m_CurrentInx lies between 0 and
/// m_TotalCount-1.
/// </summary>
private object[] GetCurrentRecord()
{		return (object[])m_Buffer[m_CurrentInx];	}

//----------------------------------------------------------------------

private int	FillBuffer(IDataReader reader, int recordCount)
{
	int				i		= 0;
	int				n;
	int				seen	= 0;
	
	// Kept in the field, so later result sets reuse the same generator.
	if (m_Random == null)
		m_Random	= new Random();
	
	// The first recordCount rows fill the buffer in order; each later row replaces a random
	// slot with a chance that shrinks as more rows are seen.
	for (n = -1; reader.Read(); seen ++)
	{
		// In the filling phase n walks 0, 1, 2, ... so the first recordCount rows land in order. i
		// ends as the number of filled slots, which is min(rows, recordCount).
		if (i < recordCount)
		{
			i ++;
			n ++;
		}
		else
		{
			// seen is the zero-based index of the current row, so n is uniform over 0..seen and
			// the row is kept with probability recordCount/(seen+1). Example: with recordCount 3,
			// the fifth row (seen 4) draws n from 0..4 and overwrites slot n only for n of 0, 1 or
			// 2, a chance of 3/5.
			n = m_Random.Next(0, seen + 1);
			if (n >= recordCount)
				continue;
		}
		
	// Each row needs a fresh array because slots hold references; reusing one array would make
	// every slot show the last row read.
	object[] row = new object[reader.FieldCount];
		reader.GetValues(row);
		m_Buffer[n] = row;
	}

	return i;
}

//----------------------------------------------------------------------
}

// ============================================================================
}
