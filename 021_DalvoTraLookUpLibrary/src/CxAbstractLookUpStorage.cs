/*
 * Base class for record stores that are filled row by row and then filtered. It keeps the field
 * types, a RAM limit and a temp directory. It returns each record as an object array by sizing a
 * buffer from the field types and having the derived GetRecord fill it. Filtering returns a
 * separate record accessor.
 */
using System;
using System.Data;

namespace DalvoTra.LookUpLibrary
{
	/// <summary>
	/// Summary description for CxAbstractLookUpStorage.
	/// </summary>
	public abstract class CxAbstractLookUpStorage: CxAbstractLookUpRecordAccessor
	{
		public const int DEFAULT_RAM_LIMIT = 2097152;

		public const string DEFAULT_TEMP_DIRECTORY = @"C:\tmp";

		/// <summary>
		/// Bytes of one record index in a filter's result file.
		/// </summary>
		public const int SizeOfInt = sizeof(int);

		/// <summary>
		/// Temp directory to be used for temporary files creation
		/// </summary>
		string m_TempDirectory;

		int m_RAMLimit;

		Type[] m_Types;

		
		public abstract void Load(IDataReader sourceReader);


		public abstract void GetRecord(int recInx, object[] values);


		public abstract void AddRecord(object[] values);


		public Type[] FieldTypes
		{
			get
			{
				return m_Types;
			}
		}

		public int RAMLimit
		{
			get
			{
				return m_RAMLimit;
			}
		}


		public string TempDirectory
		{
			get
			{
				return m_TempDirectory;
			}
		}


		public override object[] this [int recInx]
		{
			get
			{
				// The array has one slot per field type, and GetRecord must fill every slot.
				object[] values = new object[m_Types.Length];
				this.GetRecord(recInx, values);
				return values;
			}
		}


		public abstract CxAbstractLookUpRecordAccessor ApplyFilter(CxLookUpParameter[] filterParameters);


		/// <summary>
		/// Copies fieldTypes, so later changes to the caller's array do not alter this storage's
		/// schema.
		/// </summary>
		public CxAbstractLookUpStorage(Type[] fieldTypes, int RAMLimit, string directory)
		{
			m_RAMLimit = RAMLimit;
			m_TempDirectory = directory;
			m_Types = new Type[fieldTypes.Length];
			fieldTypes.CopyTo(m_Types, 0);
		}


		public CxAbstractLookUpStorage(Type[] fieldTypes, int RAMLimit): 
				this(fieldTypes, RAMLimit, DEFAULT_TEMP_DIRECTORY)
		{
		}


		public CxAbstractLookUpStorage(Type[] fieldTypes): 
				this(fieldTypes, DEFAULT_RAM_LIMIT, DEFAULT_TEMP_DIRECTORY)
		{
		}


		/// <summary>
		/// Takes the schema from the reader's field types and then calls the overridden Load. That
		/// call runs before the constructor body of any derived class, so derived fields are still
		/// uninitialised when Load starts.
		/// </summary>
		public CxAbstractLookUpStorage(IDataReader sourceReader, int RAMLimit, string directory)
		{
			m_RAMLimit = RAMLimit;
			m_TempDirectory = directory;
			m_Types = new Type[sourceReader.FieldCount];
			for (int i = 0; i != m_Types.Length; i++)
			{
				m_Types[i] = sourceReader.GetFieldType(i);
			}
			Load(sourceReader);
		}

		public CxAbstractLookUpStorage(IDataReader sourceReader, int RAMLimit): 
			this(sourceReader, RAMLimit, DEFAULT_TEMP_DIRECTORY)
		{
		}

		public CxAbstractLookUpStorage(IDataReader sourceReader): 
				this(sourceReader, DEFAULT_RAM_LIMIT, DEFAULT_TEMP_DIRECTORY)
		{
		}
	}
}
