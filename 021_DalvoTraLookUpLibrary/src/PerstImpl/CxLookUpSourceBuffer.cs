/*
 * Holds lookup rows in a Perst storage opened over a NullFile, with this object as the storage
 * root and the rows kept in a Perst link. Rows are loaded from an IDataReader, and each becomes a
 * CxLookUpRecord whose id is its position in the link. ApplyFilter sorts the filter fields by
 * position, then reuses or builds a CxLookUpIndex kept in a string-keyed pool. Values are stored
 * as strings and converted back with the column type codes captured at load time. Close releases
 * the storage once; later calls do nothing.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using Perst;

namespace DalvoTra.LookUpLibrary.PerstImpl
{
	/// <exclude/>
	public class CxLookUpSourceBuffer : Persistent, IDisposable
	{
		const int PAGE_POOL_SIZE = 33554432; // 32 Mb
		const string RECORD_ID_FIELD_NAME="RecordId";
		
		private TypeCode[] m_Types=null;
		private Link m_Relation=null;
		private Index m_IndexPool=null;
		
		public int Length
		{
			get
			{
				return ((m_Relation==null) ? 0 : m_Relation.Length);
			}
		}
		
		private string StorageName
		{
			get
			{
				return "lookUp.dbs";
			}
		}
		

		public TypeCode[] Types
		{
			get{return m_Types;}
			set{m_Types=value;}
		}

		public bool IsOpened
		{
			get
			{
				return (m_Relation==null) ? false : true;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable)m_Relation).GetEnumerator();
		}

		public CxLookUpRecord this[int recId]
		{
			get
			{
				// Ids are positions in the link, so an id outside 0 to Length-1 yields null rather
				// than an exception.
				if(recId<0 || recId>=m_Relation.Length)
				{
					return null;
				}
				return (CxLookUpRecord)m_Relation.get(recId);
			}
		}

		private CxLookUpSourceBuffer():base()
		{
			m_Types=null;
			
			
			CreateTemporaryStorage("lookUp.dbs");
		}

		public CxLookUpSourceBuffer(Type[] types):base()
		{
			m_Types=new TypeCode[types.Length];
			for(int i=0;i!=m_Types.Length;i++)
			{
				m_Types[i]=Type.GetTypeCode(types[i]);
			}
			CreateTemporaryStorage(this.StorageName);
		}

		public CxLookUpSourceBuffer(IDataReader sourceReader):base()
		{
			this.CreateTemporaryStorage(this.StorageName);

			// On a failed load the storage is closed before the exception is passed on.
			try
			{
				LoadBuffer(sourceReader);
			}
			catch(Exception ex)
			{
				this.Close();
				throw ex;
			}

		}

		public void Dispose()
		{
			this.Close();
		}

		//Perst supports Dispose only for persistent objects. And memory buffer is not persistent.
		//So CxLookUpSourceBuffer is not thrown away by GC after close Storage.
		//To cope with this circumstance I implement IDisposable manually for CxLookUpSourceBuffer.
		
		public void LoadBuffer(IDataReader sourceReader)
		{
			m_Types=new TypeCode[sourceReader.FieldCount];
			
			for(int i=0;i!=sourceReader.FieldCount;i++)
			{
				m_Types[i]=Type.GetTypeCode(sourceReader.GetFieldType(i));
			}

			// The schema table has one row per result column, so this count equals FieldCount and
			// sizes the array that GetValues fills.
			int rowsCount=sourceReader.GetSchemaTable().Rows.Count;
			
			object[] values=new object[rowsCount];

			int recId=0;
			while(sourceReader.Read())
			{
				sourceReader.GetValues(values);
				// Ids run from 0 in read order and match each record's position in the link, which
				// the indexer relies on.
				new CxLookUpRecord(this,recId++,values);
			}
		}


		public void Add(CxLookUpRecord record)
		{
			m_Relation.add(record);
		}

		public bool GetRecordValues(int recId, object[] values)
		{
			CxLookUpRecord record=this[recId];
			if(record==null)
			{
				return false;
			}
			else
			{
				ConvertValues(record.StringValues,values);
				return true;
			}
		}
		public CxAbstractLookUpRecordAccessor ApplyFilter(CxLookUpParameter[] filterParameters)
		{
			int[] fieldIndexes=new int[filterParameters.Length];
			object[] fieldValues=new object[filterParameters.Length];

			//this operation don't change order of cxLookUpParameter and its values
			ReMapParamerter(filterParameters,fieldIndexes,fieldValues);
				
			// Filter fields 2 and 0, for example, are sorted to 0 and 2 and give the key "0;2;".
			string mne=BuildOriginalIndexMne(fieldIndexes);
			if(m_IndexPool==null)
			{
				m_IndexPool=this.Storage.createIndex(typeof(string),true);
			}
			
			CxLookUpIndex index=(CxLookUpIndex)m_IndexPool.get(mne);
			if(index==null)
			{
				index=new CxLookUpIndex(this,fieldIndexes);
				// The new index is registered under each prefix, "0;" and "0;2;" in that example,
				// replacing older entries. A later filter on field 0 alone then reuses it, because
				// keys compare only as many fields as they hold.
				string[] mnes=BuildIndexCompatibleMnes(fieldIndexes);
				for(int i=0;i!=mnes.Length;i++)
				{
					if(m_IndexPool.get(mnes[i])!=null)
					{
						m_IndexPool.remove(mnes[i]);
					}
					m_IndexPool.put(mnes[i],index);
				}
				index.CreateIndex();
			}
			
			return index.ApplyFilter(fieldValues);
		}

		public void ConvertValues(string[] fromValues,object[] toValues)
		{
			for(int i=0;i!=fromValues.Length;i++)
			{
				// Empty strings, which is how nulls were stored, come back as null. Other values
				// go through Convert.ChangeType, so "42" with TypeCode Int32 gives 42.
				if(fromValues[i]==null || fromValues[i].ToString()=="")
				{
					toValues[i]=null;
				}
				else
				{
					toValues[i]=Convert.ChangeType(fromValues[i],m_Types[i]);
				}
			}
		}

		public void Close()
		{
			if(m_Relation==null)
			{
				return;
			}

			// Clearing m_Relation makes IsOpened false and Length 0, and makes later Close calls
			// return early.
			m_Relation=null;
			m_IndexPool=null;

			Storage.close();
			File.Delete(StorageName);
		}

		private void CreateTemporaryStorage(string storageName)
		{
			Storage storage=Perst.StorageFactory.Instance.createStorage();
			NullFile file=new NullFile();
			storage.open(file,0);
			
			m_Relation=storage.createLink();
			storage.Root=this;
		
		}

		private static void ReMapParamerter(CxLookUpParameter[] parameters,int[] fieldIndexes,object[] fieldValues)
		{
			CxLookUpParameter[] arrList=(CxLookUpParameter[])parameters.Clone();
			Array.Sort(arrList,(a,b)=>a.FieldInx.CompareTo(b.FieldInx));
			for(int i=0;i!=arrList.Length;i++)
			{
				CxLookUpParameter par=(CxLookUpParameter)arrList[i];
				fieldIndexes[i]=par.FieldInx;
				fieldValues[i]=par.FieldValue;
			}
		}

		public static string BuildOriginalIndexMne(int[] colIndexes)
		{
			string result="";
			for(int i=0;i!=colIndexes.Length;i++)
			{
				result+=colIndexes[i].ToString()+";";
			}
			return result;
		}
		
		public static string[] BuildIndexCompatibleMnes(int[] colIndexes)
		{
			string[] result=new string[colIndexes.Length];
			string startMne="";
			for(int i=0;i!=colIndexes.Length;i++)
			{
				startMne+=colIndexes[i].ToString()+";";
				result[i]=startMne;
			}
			return result;
		}
	
	}
}
