/*
 * Wraps an IDataReader and passes through only a random sample of its rows, while every other
 * member forwards to the wrapped reader. Read keeps pulling rows until one passes a draw against
 * SubsetPCT, so callers see a shorter stream with the same schema. The typed getters convert the
 * raw column value with Convert.ChangeType instead of calling the wrapped reader's typed getter.
 */
using System;
using System.Data;

namespace DalvoTra.Data.DataManipulation
{
	public class CxRandomSubsetPCTReader: IDataReader
	{
		private IDataReader m_Reader;
		private double m_SubsetPCT;
		private Random m_Random;

		public double SubsetPCT { get {return m_SubsetPCT;} }

		public IDataReader OriginalReader { get {return m_Reader;}	}

		/// <summary>
		/// Uses the Random passed to the constructor when one is given, so a seeded instance makes
		/// the sample repeatable; otherwise an instance is created on first use.
		/// </summary>
		private Random Random
		{
			get 
			{
				if (m_Random == null)
					m_Random = new Random();
				return m_Random;
			}
		}

		public CxRandomSubsetPCTReader(IDataReader reader,double subsetPCT,Random random)
		{
			m_Reader = reader;
			m_SubsetPCT = subsetPCT;
			m_Random = random;
		}



		#region IDataReader Members

		public int Depth
		{
			get	{return m_Reader.Depth;	}
		}

		public bool IsClosed
		{
			get	{return m_Reader.IsClosed;}
		}

		public int RecordsAffected
		{
			get {return m_Reader.RecordsAffected;}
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
			return m_Reader.NextResult();
		}

		/// <summary>
		/// A row is kept when NextDouble() &lt;= SubsetPCT, so the value is a fraction. E.g. 0.25
		/// keeps about a quarter of the rows, 1 or more keeps every row, and a negative value skips
		/// rows to the end and returns false.
		/// </summary>
		public bool Read()
		{
			bool returnResult = false;
			do
			{
				returnResult = m_Reader.Read();
			}
			while(returnResult && Random.NextDouble() > m_SubsetPCT);

			return returnResult;
		}

		#endregion

		#region IDataRecord Members

		public int FieldCount
		{
			get{return m_Reader.FieldCount;}
		}

		public object this [ string columnName] { get{return m_Reader[columnName];}}

		public object this [ int inx ]{get{return m_Reader[inx];}}

		public bool GetBoolean(int i)
		{
			// Convert.ChangeType also accepts values stored as other types; e.g. an int 1 becomes
			// true.
			return (bool)Convert.ChangeType(m_Reader[i],typeof(bool));
		}

		public byte GetByte(int i)
		{
			return (byte)Convert.ChangeType(m_Reader[i],typeof(byte));
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return m_Reader.GetBytes(i,fieldOffset,buffer,bufferoffset,length);
		}

		public char GetChar(int i)
		{
			return (char)Convert.ChangeType(m_Reader[i],typeof(char));
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			return m_Reader.GetChars(i,fieldoffset,buffer,bufferoffset,length);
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
			return (DateTime)Convert.ChangeType(m_Reader[i],typeof(DateTime));
		}

		public decimal GetDecimal(int i)
		{
			return (decimal)Convert.ChangeType(m_Reader[i],typeof(decimal));
		}

		public double GetDouble(int i)
		{
			return (double)Convert.ChangeType(m_Reader[i],typeof(double));
		}

		public Type GetFieldType(int i)
		{
			return m_Reader.GetFieldType(i);
		}

		public float GetFloat(int i)
		{
			return (float)Convert.ChangeType(m_Reader[i],typeof(float));
		}

		public Guid GetGuid(int i)
		{
			return (Guid)Convert.ChangeType(m_Reader[i],typeof(Guid));
		}

		public short GetInt16(int i)
		{
			return (short)Convert.ChangeType(m_Reader[i],typeof(short));
		}

		public int GetInt32(int i)
		{
			// E.g. a decimal 12 read through the indexer comes back as int 12; a value that cannot
			// be converted throws.
			return (int)Convert.ChangeType(m_Reader[i],typeof(int));
		}

		public long GetInt64(int i)
		{
			return (long)Convert.ChangeType(m_Reader[i],typeof(long));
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
			// Unlike the other typed getters, this forwards to the wrapped reader with no
			// conversion.
			return m_Reader.GetString(i);
		}

		public object GetValue(int i)
		{
			return m_Reader[i];
		}

		public int GetValues(object[] values)
		{
			return m_Reader.GetValues( values);
		}

		public bool IsDBNull(int i)
		{
			return m_Reader.IsDBNull(i);
		}


		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			m_Reader.Dispose();
		}

		#endregion
	}
}
