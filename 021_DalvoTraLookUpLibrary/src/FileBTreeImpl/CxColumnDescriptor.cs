using System;
using System.IO;
using System.Text;
using DalvoTra.LookUpLibrary.BTree;

namespace DalvoTra.LookUpLibrary.FileBTreeImpl
{
	/// <summary>
	/// Turns the values of one column into bytes and back, and places them in a fixed-size
	/// record. Value bytes start with a flag, 0 for null (or DBNull) and 1 for a value. A
	/// fixed-length value follows in m_Size - 1 bytes; a string (UTF-16) or byte array is
	/// variable-length: it goes to a blob stream and the record holds its 8-byte reference.
	/// </summary>
	public class CxColumnDescriptor: IDisposable
	{
		/// <summary>
		/// Divides a decimal down to its smallest scale, so that 5m and 5.00m give equal bytes.
		/// </summary>
		const decimal DECIMAL_SCALE_DIVISOR = 1.0000000000000000000000000000m;

		/// <summary>
		/// Bytes the column takes in a record.
		/// </summary>
		public int m_Size;

		public bool m_VariableLength;

		Type m_Type;

		/// <summary>
		/// Where the column starts in a record.
		/// </summary>
		int m_Offset;

		/// <summary>
		/// For fixed-length values, the primitive array type the value is copied through:
		/// int[4] for a decimal, long[1] for ticks, byte[16] for a Guid.
		/// </summary>
		Type m_ElementType;

		int m_ElementCount = 1;

		string m_TempDirectory;

		/// <summary>
		/// Holds the variable-length values of records; created on the first one.
		/// </summary>
		CxStorage m_BlobStorage;


		CxColumnDescriptor(Type type, int offset, string tempDirectory)
		{
			m_Type = type;
			m_Offset = offset;
			m_TempDirectory = tempDirectory;
			if (type == typeof(string) || type == typeof(byte[]))
			{
				m_VariableLength = true;
				m_Size = 8;
				return;
			}
			if (type == typeof(decimal))
			{
				m_ElementType = typeof(int);
				m_ElementCount = 4;
			}
			else if (type == typeof(DateTime) || type == typeof(TimeSpan))
			{
				m_ElementType = typeof(long);
			}
			else if (type == typeof(Guid))
			{
				m_ElementType = typeof(byte);
				m_ElementCount = 16;
			}
			else if (type.IsPrimitive)
			{
				m_ElementType = type;
			}
			else
			{
				throw new NotSupportedException(type.FullName);
			}
			m_Size = 1 + Buffer.ByteLength(Array.CreateInstance(m_ElementType, m_ElementCount));
		}


		public static CxColumnDescriptor FromType(Type type, string tempDirectory)
		{
			return new CxColumnDescriptor(type, 0, tempDirectory);
		}


		/// <summary>
		/// Descriptors of consecutive columns of one record.
		/// </summary>
		public static CxColumnDescriptor[] FromTypes(Type[] types, string tempDirectory)
		{
			CxColumnDescriptor[] result = new CxColumnDescriptor[types.Length];
			int offset = 0;
			for (int i = 0; i < types.Length; i++)
			{
				result[i] = new CxColumnDescriptor(types[i], offset, tempDirectory);
				offset += result[i].m_Size;
			}
			return result;
		}


		/// <summary>
		/// Compares value bytes as unsigned bytes; of two values where one begins the other, the
		/// shorter is lower.
		/// </summary>
		public static int CompareValues(byte[] value1, byte[] value2)
		{
			int result = CxBTree.CompareBytes(value1, 0, value2, 0, Math.Min(value1.Length, value2.Length));
			return (result != 0) ? result : value1.Length - value2.Length;
		}


		/// <summary>
		/// The value bytes of a value, after converting it to the column type.
		/// </summary>
		public byte[] FromObject(object value)
		{
			bool isNull = (value == null || value == DBNull.Value);
			if (m_VariableLength)
			{
				byte[] data = isNull ? new byte[0] : (m_Type == typeof(string))
					? Encoding.Unicode.GetBytes(Convert.ToString(value))
					: (byte[]) value;
				byte[] bytes = new byte[data.Length + 1];
				bytes[0] = (byte) (isNull ? 0 : 1);
				Buffer.BlockCopy(data, 0, bytes, 1, data.Length);
				return bytes;
			}
			byte[] result = new byte[m_Size];
			if (!isNull)
			{
				result[0] = 1;
				value = Convert.ChangeType(value, m_Type);
				Array elements;
				if (value is decimal)
				{
					elements = decimal.GetBits((decimal) value / DECIMAL_SCALE_DIVISOR);
				}
				else if (value is DateTime)
				{
					elements = new long[] { ((DateTime) value).Ticks };
				}
				else if (value is TimeSpan)
				{
					elements = new long[] { ((TimeSpan) value).Ticks };
				}
				else if (value is Guid)
				{
					elements = ((Guid) value).ToByteArray();
				}
				else
				{
					elements = Array.CreateInstance(m_Type, 1);
					elements.SetValue(value, 0);
				}
				Buffer.BlockCopy(elements, 0, result, 1, m_Size - 1);
			}
			return result;
		}


		/// <summary>
		/// The column's value in the record; null for a null value.
		/// </summary>
		public object ToObject(byte[] record)
		{
			byte[] bytes = GetBytes(record);
			if (bytes[0] == 0)
			{
				return null;
			}
			if (m_VariableLength)
			{
				byte[] data = new byte[bytes.Length - 1];
				Buffer.BlockCopy(bytes, 1, data, 0, data.Length);
				return (m_Type == typeof(string)) ? (object) Encoding.Unicode.GetString(data) : data;
			}
			Array elements = Array.CreateInstance(m_ElementType, m_ElementCount);
			Buffer.BlockCopy(bytes, 1, elements, 0, m_Size - 1);
			if (m_Type == typeof(decimal))
			{
				return new decimal((int[]) elements);
			}
			if (m_Type == typeof(DateTime))
			{
				return new DateTime(((long[]) elements)[0]);
			}
			if (m_Type == typeof(TimeSpan))
			{
				return new TimeSpan(((long[]) elements)[0]);
			}
			if (m_Type == typeof(Guid))
			{
				return new Guid((byte[]) elements);
			}
			return elements.GetValue(0);
		}


		/// <summary>
		/// The value bytes of the column in the record, read from the blob stream for a
		/// variable-length value.
		/// </summary>
		public byte[] GetBytes(byte[] record)
		{
			if (m_VariableLength)
			{
				return ReadBlob(m_BlobStorage.Stream, BitConverter.ToInt64(record, m_Offset));
			}
			byte[] result = new byte[m_Size];
			Buffer.BlockCopy(record, m_Offset, result, 0, m_Size);
			return result;
		}


		/// <summary>
		/// Writes the column's part of a record at the stream's position.
		/// </summary>
		public void Serialize(Stream stream, object value)
		{
			byte[] bytes = FromObject(value);
			if (m_VariableLength)
			{
				if (m_BlobStorage == null)
				{
					m_BlobStorage = new CxStorage(m_TempDirectory, CxStorage.BufferMode.DataBuffer, 4096);
				}
				bytes = BitConverter.GetBytes(FillBlobStream(bytes, m_BlobStorage.Stream));
			}
			stream.Write(bytes, 0, bytes.Length);
		}


		/// <summary>
		/// Appends the value bytes, after their length, to the stream and returns where they
		/// start.
		/// </summary>
		public long FillBlobStream(byte[] value, Stream stream)
		{
			long reference = stream.Seek(0, SeekOrigin.End);
			stream.Write(BitConverter.GetBytes(value.Length), 0, 4);
			stream.Write(value, 0, value.Length);
			return reference;
		}


		/// <summary>
		/// Reads back the value bytes FillBlobStream wrote at the reference.
		/// </summary>
		public byte[] ReadBlob(Stream stream, long reference)
		{
			stream.Position = reference;
			byte[] result = ReadBytes(stream, 4);
			return ReadBytes(stream, BitConverter.ToInt32(result, 0));
		}


		public void Dispose()
		{
			if (m_BlobStorage != null)
			{
				m_BlobStorage.Dispose();
				m_BlobStorage = null;
			}
		}


		static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] result = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(result, read, count - read);
				if (n <= 0)
				{
					throw new EndOfStreamException();
				}
				read += n;
			}
			return result;
		}
	}
}
