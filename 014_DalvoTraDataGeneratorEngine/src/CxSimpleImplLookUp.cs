/*
 * Serves lookup rows from a buffer loaded once from the lookup's record set, picking them in
 * sequence or at random, and for unique lookups never reusing a row. State is kept per filter: the
 * current parameter name/value pairs form a filter id, which keys a CxLookUpCurRecordDesc holding
 * the accessor, column values, sequence index, last row index and a run-sync flag. The empty id
 * stands for the unfiltered storage. MakeFiltering and GetNextRecord load the buffer on first use.
 * Generate runs at most once per filter per run record, and OnRunRecordChange then records used
 * rows and closes accessors of filters that went unused.
 */
using System;
using System.Data;
using System.Collections;

using DalvoTra.Utils;
using DalvoTra;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.LookUpLibrary;
using DalvoTra.LookUpLibrary.PerstImpl;
using DalvoTra.LookUpLibrary.FileBTreeImpl;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxSimpleImplLookUp: CxAbstractSharedLookUp
	{
		/// <summary>
		/// Upper bound on random draws before a unique random lookup gives up and stops generation.
		/// </summary>
		private const int MAX_TRY_COUNT = 1000000;

		private CxAbstractLookUpStorage m_Storage;
		/// <summary>
		/// Keys are the filter id plus "#" plus a row index. Only the key matters; the values stay
		/// null.
		/// </summary>
		private Hashtable m_UniqueMap;
		private Hashtable m_CurRecordsDesc;
		private CxLookUpCurRecordDesc m_CachedCurrentRecordDesc;

		/// <summary>
		/// The entry is cached until MakeFiltering clears it. It is resolved from Params, not from
		/// a method argument, and a new filter gets an entry with no accessor and row -1.
		/// </summary>
		private CxLookUpCurRecordDesc CurrentRecordDesc
		{
			get 
			{
				if(m_CachedCurrentRecordDesc != null)
				{
					return m_CachedCurrentRecordDesc;
				}
				string filterId = MakeFilterId(Params);
				CxLookUpCurRecordDesc curRecordDesc = (CxLookUpCurRecordDesc)this.m_CurRecordsDesc[filterId];
				if(curRecordDesc == null)
				{
					curRecordDesc = new CxLookUpCurRecordDesc(-1, LookUp.Source.Fields.Count, null);
					this.m_CurRecordsDesc.Add(filterId, curRecordDesc);
				}
				m_CachedCurrentRecordDesc = curRecordDesc;
				return curRecordDesc;
			}
		}

		protected override object[] CurrentRecord
		{
			get
			{
				return CurrentRecordDesc.ColValues;
			}
			set
			{
				CurrentRecordDesc.ColValues = value;
			}
		}

		public override bool IsPositioned
		{
			get
			{
				return CurrentRecordDesc.IsRunSync;
			}
		}

		private CxAbstractLookUpRecordAccessor RecordAccessor 
		{
			get
			{
				return CurrentRecordDesc.RecordAccessor;
			}
			set
			{
				CurrentRecordDesc.RecordAccessor = value;
			}
		}
		private int SeqInx 
		{
			get
			{
				return CurrentRecordDesc.SeqInx;
			}
			set
			{
				CurrentRecordDesc.SeqInx = value;
			}
		}

		public CxSimpleImplLookUp(CxRALLookUp lookUp): base(lookUp)
		{
			m_Storage = null;
			m_UniqueMap = new Hashtable();
			m_CurRecordsDesc = new Hashtable();
			m_CachedCurrentRecordDesc = null;
		}
	
		public override bool IsSourceIdentical(CxAbstractLookUp lookUp)
		{
			return false;
		}

	    /// <summary>
	    /// The parameters array alternates names and values. Each name maps through ParamIndexes to
	    /// a column, and its value is converted to that column's type, so the string "5" for an
	    /// Int32 column becomes 5. A value that fails conversion raises ENGINE_069 as
	    /// ExRuntimeError. Null parameters select the whole storage.
	    /// </summary>
	    protected override int MakeFiltering(object[] parameters)
		{
			CheckBuffer();
			// Params may differ from the previous call, so the cached entry is dropped and looked
			// up again.
			m_CachedCurrentRecordDesc = null;
			if(parameters == null)
			{
				return m_Storage.Length;
			}
			CxLookUpParameter[] lookUpParameters = new CxLookUpParameter[parameters.Length / 2];
			for(int i = 0; i != lookUpParameters.Length; i++)
			{
				int colId = (int)ParamIndexes[parameters[2*i]];
				object colValue = parameters[2*i + 1];
				Type type = m_Storage.FieldTypes[colId];
				if (colValue != null && type != colValue.GetType())
				{
					try
					{
						colValue = Convert.ChangeType(colValue, type);
					}
					catch (Exception)
					{
						ExResourceMsg msg = ExResourceMsg.CreateMessage("ENGINE_069", "PARAMETER_NAME", parameters[2*i].ToString(), "LOOKUP_NAME", this.Name, "PARAMETER_VALUE", colValue.ToString());
						ExRuntimeError err = new ExRuntimeError(msg.Message);
						throw err;
					}
				}
				lookUpParameters[i] = new CxLookUpParameter(colId, colValue);
			}
			CxAbstractLookUpRecordAccessor _RecordAccessor = m_Storage.ApplyFilter(lookUpParameters);
			// The filter's previous accessor is closed before the new one replaces it.
			if (CurrentRecordDesc.RecordAccessor != null)
			{
				CurrentRecordDesc.RecordAccessor.Close();
				CurrentRecordDesc.RecordAccessor = null;
			}
			CurrentRecordDesc.RecordAccessor = _RecordAccessor;
			return _RecordAccessor.Length;
		}

		protected override void GetNextRecord(object[] curRecordBuffer)
		{
			CheckBuffer();
			ExResourceMsg msg;
			// An empty result fills the buffer with DBNull for a normal lookup. A unique lookup
			// has no row to give, so it stops generation instead.
			if (this.RecordAccessor.Length == 0)
			{
				if(IsUnique)
				{
					msg = ExResourceMsg.CreateMessage("ENGINE_053", "LOOKUP_NAME", Name);
					throw new ExStopGeneration(msg);
				}
				for(int k = 0; k!= curRecordBuffer.Length; k++)
				{
					curRecordBuffer[k] = System.DBNull.Value;
				}
				return;
			}
			int inx = GetNextRecordInx();
			if (inx < 0)
			{
				msg = BuildStopException();
				throw new ExStopGeneration(msg);
			}
			this.RecordAccessor[inx].CopyTo(curRecordBuffer, 0);
			// Saved so OnRunRecordChange can mark this row as used.
			CurrentRecordDesc.RecId = inx;
		}
		
		public override void Generate()
		{
			// IsRunSync marks this filter as already generated for the current run record, and
			// OnRunRecordChange clears it.
			if (CurrentRecordDesc.IsRunSync)
			{
				return;
			}
			CurrentRecordDesc.IsRunSync = true;
			base.Generate ();
		}

		public override void OnRunRecordChange()
		{
			ArrayList recordDescriptions = new ArrayList();
			foreach (DictionaryEntry entry in this.m_CurRecordsDesc)
			{
				CxLookUpCurRecordDesc desc = (CxLookUpCurRecordDesc)entry.Value;
				// Uniqueness is tracked by filter and record index, so indexes of different filters
				// do not collide.
				if(desc.IsRunSync && IsUnique && desc.RecId >= 0)
				{
					m_UniqueMap[(string)entry.Key + "#" + desc.RecId] = null;//remember usage
				}
				// Entries used in this run record only have their flag reset. Unused entries are
				// collected for cleanup, except the unfiltered one and the one cached right now.
				if(desc.IsRunSync)
				{
					desc.IsRunSync = false;
				}
				else if((string)entry.Key != "" && desc != m_CachedCurrentRecordDesc)
				{
					recordDescriptions.Add(entry.Key);
				}
			}
			// Cleanup runs after the loop because a Hashtable cannot be changed while it is being
			// enumerated.
			foreach(string filterId in recordDescriptions)
			{
				// These entries are keyed by filter id, so they are removed by that id. A sequence
				// keeps its entry and so its position; only the accessor is closed, and
				// MakeFiltering opens a new one when the filter comes back.
				CxLookUpCurRecordDesc desc = (CxLookUpCurRecordDesc)this.m_CurRecordsDesc[filterId];
				// The shared storage is never closed here; only Release closes it.
				if(desc.RecordAccessor != null && desc.RecordAccessor != m_Storage)
				{
					desc.RecordAccessor.Close();
					desc.RecordAccessor = null;
				}
				if(ReturnType == NxLookUpReturnType.Random)
					this.m_CurRecordsDesc.Remove(filterId);
			}
		}

		public override void Release ()
		{
			if(m_Storage != null)
			{
				// Once the storage is null, the next CheckBuffer reloads it from the source.
				m_Storage.Close();
				m_Storage = null;
			}
			base.Release ();
		}

		/// <summary>
		/// Random mode draws indexes in [0, Length) until it finds one not yet used under this
		/// filter, and returns -1 after MAX_TRY_COUNT draws. Sequential mode returns SeqInx and
		/// then advances it. Past the end it wraps to 0 (Length 3 and SeqInx 3 return 0 and leave
		/// 1), but a unique lookup returns -1 instead.
		/// </summary>
		private int GetNextRecordInx()
		{
			if(ReturnType == NxLookUpReturnType.Random)
			{
				int inx;
				int tryCount = 0;
				string filterId = MakeFilterId(Params);
				do
				{
					inx = Random.Next(0, RecordAccessor.Length);
					object[] row = RecordAccessor[inx];
					tryCount++;
					if(tryCount>MAX_TRY_COUNT)
					{
						return -1;
					}
				} while (IsUnique && m_UniqueMap.ContainsKey(filterId + "#" + inx));
				return inx;
			}
			else
			{
				if(SeqInx >= this.RecordAccessor.Length)
				{
					if(IsUnique)
					{
						return -1;
					}
					else
					{
						SeqInx = 0;
					}
				}
				return SeqInx++;
			}
		}

		private ExResourceMsg BuildStopException()
		{
			if(ReturnType == NxLookUpReturnType.Random)
			{
				return ExResourceMsg.CreateMessage("ENGINE_036", "LOOK_UP", this.Name);
			}
			else
			{
				return ExResourceMsg.CreateMessage("ENGINE_054", "LOOKUP_NAME", Name);
			}
		}

		/// <summary>
		/// The whole source is read under a lock on its writer connection, optionally thinned to
		/// SubsetPCT of its rows. Cached lookups get in-memory storage and others get
		/// CxLookUpStorage. The reader and source are closed in finally, on success as well.
		/// </summary>
		private CxAbstractLookUpStorage LoadBuffer()
		{
			CxAbstractRecordSet source = LookUp.Source.Source;
			IDataReader reader = null;
			lock(source.WriterConnection)
			{
				try
				{
					reader = source.OpenReader(0);
					if(LookUp.SubsetPCT < 1d)
					{
						reader = new CxRandomSubsetPCTReader(reader, LookUp.SubsetPCT, Random);
					}
					// create buffer
					CxAbstractLookUpStorage buffer = null;
					if (IsCached)
					{
						buffer = new CxLookUpStorageImpl(reader);
					}
					else
					{
						buffer = new CxLookUpStorage(reader, 1048576*1000, LookUp.TemporaryDirectory);
					}
					return buffer;
				}
				finally
				{
					if(reader != null)
					{
						reader.Close();
					}
					if(!source.IsClosed)
					{
						source.Close();
					}
				}
			}
		}

		/// <summary>
		/// Source fields become columns in their declared order. Table and big-table sources open
		/// the table with those columns, and any other source type runs its query.
		/// </summary>
		private IDataReader BuildLookReader(CxRALLookUp lookUp, DalvoTra.Data.CxAbstractConnection connection)
		{
			CxColumn[] cols = new CxColumn[lookUp.Source.Fields.Count];
			int i=0;
			foreach(CxRALLookUpSourceField field in lookUp.Source.Fields)
			{
				cols[i++] = new CxColumn(field.Name);
			}						
			IDataReader result = null;
			string query = "";
			if
			(
				lookUp.SourceType == NxLookUpSourceType.Table || 
				lookUp.SourceType == NxLookUpSourceType.BigTable
			)
			{
				string table = ((CxRALAbstractLookUpTableSource)lookUp.Source).Table;
				result = connection.OpenReader(table, cols, 3000, null);
			}				
			else 
			{
				query = ((CxRALLookUpQuerySource)lookUp.Source).Query;
				result = connection.OpenReader(query, 3000, null);
			}
			return result;
		}
		
		/// <summary>
		/// The unfiltered entry may already exist without an accessor, if CurrentRecordDesc ran
		/// before the buffer was loaded. In that case it is reused and given the storage.
		/// </summary>
		private void CheckBuffer()
		{
			if(m_Storage == null)
			{
				m_Storage = LoadBuffer();
				CxLookUpCurRecordDesc _crdDesc;
				if(!m_CurRecordsDesc.Contains(""))
				{
					_crdDesc = new CxLookUpCurRecordDesc(-1, LookUp.Source.Fields.Count, m_Storage);
					m_CurRecordsDesc.Add("", _crdDesc);
				}
				else
				{
					_crdDesc = (CxLookUpCurRecordDesc)m_CurRecordsDesc[""];
				}
				_crdDesc.RecordAccessor = m_Storage;
			}
		}

		/// <summary>
		/// For example, {"ID", 5, "CITY", null} gives "ID:5;CITY:;", and no parameters give the
		/// empty id of the unfiltered storage. A trailing unpaired element is ignored.
		/// </summary>
		private string MakeFilterId(object[] parameters)
		{
			string filterId = "";
			if (parameters == null || parameters.Length == 0)
			{
				return filterId;
			}
			for(int i = 0; i != parameters.Length / 2; i++)
			{
				String paramValue = "";
				if (parameters[2*i + 1] != null)
				{
					paramValue = parameters[2*i + 1].ToString();
				}
				filterId += parameters[2*i].ToString() + ":" + paramValue + ";";
			}
			return filterId;
		}
	}
}
