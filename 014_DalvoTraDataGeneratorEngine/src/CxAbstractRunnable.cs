/*
 * Serves as the base class for generated code that fills run records. It exposes run and project
 * metadata and the upper-case functions that generated expressions call: lookups, auto-numbers,
 * auto-strings, sequences, uniqueness checks and random text. FIELD_ID selects the current field
 * context, with -1 meaning none. It indexes the per-field arrays built in the constructor and keys
 * the hashtables that keep per-field state between records. A caller assigns Project, Run,
 * ObjectsDispatcher and TemporaryDirectory, then loops IsFinished and GenerateNext, and finally
 * calls ReleaseResources.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Utils;
using DalvoTra.NativeUtils;
using System.IO;
using System.Reflection;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Subclasses supply Generate, IsQuit and IsSkip; the state and functions here are shared by
	/// all of them.
	/// </summary>
	[Serializable]
	public abstract class CxAbstractRunnable : CxMiscFunctions
	{
		/// <summary>
		/// Returns null when the run has no target record set instead of throwing.
		/// </summary>
		public string TARGET_TABLE_NAME
		{
			get
			{
				if (Run.TargetRecordSet != null)
					return Run.TargetRecordSet.Name;
				else
					return null;
			}
		}
		public string PROJECT_NAME
		{
			get{return Project.Name;}
		}
		public string SOURCE_TABLE_NAME
		{
			get
			{
				if (Run.SourceRecordSet != null)
					return Run.SourceRecordSet.Name;
				else
					return null;
			}
		}
		public string RUN_NAME
		{
			get{return Run.Name;}
		}
		public int RECORD_COUNT
		{
			get{ return Run.RecordCount;}
		}
		/// <summary>
		/// This is the name of the run's immediate parent flow, not of the topmost one.
		/// </summary>
		public string BATCH_NAME
		{
			get{return Run.Flow.Name;}
		}
		public int RUN_ORDER
		{
			get{return Run.SequenceNumber; }
		}
		/// <summary>
		/// Reads the primary-key flag of the run field selected by FIELD_ID, so it is meaningful
		/// only while a field context is set.
		/// </summary>
		public bool IS_PRIMARY_KEY
		{
			get
			{
				CxRALField field = m_FieldProperties[FIELD_ID];
				return field.IsPkField;
			}
		}

		/// <summary>
		/// Returns the run field's target field rather than the CxColumn copy that CURRENT_FIELD
		/// returns. It throws when there is no field context (-1) or when the field has no target.
		/// </summary>
		public IxField CURRENT_TARGET_FIELD
		{
			get
			{
				if (FIELD_ID == -1)
					throw new ExFunctionException("Function CURRENT_TARGET_FIELD : No field context");
				CxRALField field = m_FieldProperties[FIELD_ID];
				if (field.GetTargetIxField() == null)
					throw new ExFunctionException("Function CURRENT_TARGET_FIELD : Target field doesn't exist");
				return field.GetTargetIxField();
			}
		}
		// returns true if source field exixst within current field context
		public bool SourceFieldExists()
		{
			// Returns false instead of throwing, so an expression can probe here before calling
			// CURRENT_SOURCE_FIELD.
			if (FIELD_ID == -1)  
				return false;

			CxRALField field = m_FieldProperties[FIELD_ID];
			if (field.GetSourceIxField() == null)
				return false;
			else 
				return true;
		}
		// returns true if target field exixst within current field context
		public bool TargetFieldExists()
		{
			if (FIELD_ID == -1)  
				return false;

			CxRALField field = m_FieldProperties[FIELD_ID];
			if (field.GetTargetIxField() == null)
				return false;
			else 
				return true;
		}

		/// <summary>
		/// This is the source-side counterpart of CURRENT_TARGET_FIELD, with the same two failure
		/// cases.
		/// </summary>
		public IxField CURRENT_SOURCE_FIELD
		{
			get
			{
				if (FIELD_ID == -1)
					throw new ExFunctionException("Function CURRENT_SOURCE_FIELD : No field context");
				CxRALField field = m_FieldProperties[FIELD_ID];
				if (field.GetSourceIxField() == null)
					throw new ExFunctionException("Function CURRENT_SOURCE_FIELD : Source field doesn't exist");
				return field.GetSourceIxField();
			}
		}

		/// <summary>
		/// Picks one line of an embedded text resource and fits it to the current field's length. A
		/// length of -1 is treated as unbounded and gets a random cap instead. Lines no longer than
		/// the cap come back whole, and longer ones are cut.
		/// </summary>
		public string RANDOM_TEXT()
		{

			IxField field = CURRENT_FIELD;
			if (field == null)
				return null;
			// Double-checked loading: the outer test skips the lock once the array exists, and the
			// inner test stops a thread that waited on the lock from reading the resource again.
			if (m_lkpArray == null)
			{
				lock (m_CurFieldProperties)
				{
					if (m_lkpArray == null)
					{
						ArrayList arrayListLookups = new ArrayList();
						// The resource is read from this assembly, and each line becomes one
						// candidate text.
						StreamReader stream = new StreamReader(DalvoTra.Utils.CxUtils.LoadStreamFromResource(Assembly.GetExecutingAssembly(), m_RandomTextFileName));
						try
						{
							string str;
							while ((str = stream.ReadLine())!= null)
							{
								arrayListLookups.Add(str);
							}
						}
						finally
						{
							stream.Close();
						}
						// The array is published only after the whole resource is read, so the
						// unlocked test never sees it half filled.
						m_lkpArray = (string[]) arrayListLookups.ToArray (typeof(string));
					}
				}
			}

			int maxLength = field.Length;
			
			NxLogicalDataType logicalDataType = field.LogicalDataType;
			// Only string fields with a positive length or -1 pass; everything else, including
			// length 0, ends at the exception below.
			if (logicalDataType == NxLogicalDataType.String && (maxLength > 0 || maxLength == -1))
			{
				// The same draw chooses both the line and, for short caps, the start position.
				double dNumber = Random.NextDouble();
				// Random.Next(1, 2000) yields a cap from 1 to 1999.
				maxLength = maxLength == -1 ? Random.Next(1, 2000) : maxLength;

				// Example: with 101 lines and dNumber 0.5, the index is (int)(100 * 0.5) = 50.
				int randomTextIndex =  (int)(((double)(m_lkpArray.Length-1))*dNumber);
				string result  = m_lkpArray[randomTextIndex];
				int resultLength = result.Length;
				if (resultLength <= maxLength)
					return result;
				else
				{
					// metod 1 (random)
					int START_POSITION = 0;
					// For caps under 100, the excerpt begins just after the first space at or past
					// a position derived from dNumber. Example: cap 40 and d 0.5 give (int)20.5 =
					// 20, so the search starts at index 19; a space at 23 makes START_POSITION 24.
					// If no space is found, IndexOf gives -1, so START_POSITION is 0.
					if (maxLength < 100)
					{
						// 1 + (n-1 + 1-1)*x == 1 + (n + 0)x  == n 
						int randomSpacePosition = (int)(1 + (maxLength - 1)*dNumber); 
						START_POSITION = result.IndexOf(" ", (randomSpacePosition-1)) + 1;
					}
					// Takes the rest of the line when start plus cap reaches its end, otherwise
					// exactly the cap. Example: line length 60, start 24, cap 40 gives 64 >= 60,
					// so 36 characters are taken.
					result  = result.Substring(START_POSITION, START_POSITION + maxLength >= result.Length ? result.Length - START_POSITION : maxLength);
					return result;

				}
			}
			throw new ExStopGeneration("Function RANDOM_TEXT can not be used for selected field. Field must have string logical type.");

		}

		/// <summary>
		/// GenerateNext reads this after every Generate call.
		/// </summary>
		public bool AutoStringTruncate
		{
			get{ return m_AutoStringTruncate;}
			set { m_AutoStringTruncate = value;}
		}

		/// <summary>
		/// Copied into each uniqueness store and lookup only when it is created, so a later change
		/// does not reach existing ones.
		/// </summary>
		public string TemporaryDirectory
		{
			get { return m_TemporaryDirectory;}
			set { m_TemporaryDirectory = value;}
		}
		/// <summary>
		/// Positions match FIELD_ID and m_FieldProperties; TruncateStringValues and
		/// MakeRuntimeMessage index it the same way.
		/// </summary>
		public object[] RECORD
		{
			get{return m_Fields.FieldValues;}
		}
		/// <summary>
		/// Because of the as cast, this is null if the field container does not implement
		/// IDictionary.
		/// </summary>
		public IDictionary Fields
		{
			get{return m_Fields as IDictionary;}
		}
		public object FIELDS(string fieldName)
		{
			// CheckEmptyParameter is inherited and rejects an empty name before the dictionary
			// lookup.
			CheckEmptyParameter(fieldName, "FIELDS", "FIELDNAME");
			return Fields[fieldName];
		}
		/// <summary>
		/// IsFinished resets this to -1 before each record. Any other value indexes the per-field
		/// arrays and keys the auto-number, auto-string and uniqueness tables.
		/// </summary>
		public int FIELD_ID
		{
			get{return m_FieldId; }
			set{m_FieldId = value;}
		}
		// retreives current target field descriptor.
		// if no field context exist or  target field specified as N/A 
		// will throw exception
		public IxField CURRENT_FIELD
		{
			get
			{
				if (FIELD_ID == -1)
					throw new ExFunctionException("No field context");
				// This is the CxColumn wrapper built in the constructor from the field's
				// GetIxField, not the target field.
				IxField field = m_CurFieldProperties[FIELD_ID];
				if (field == null)  // Run field is N/A
					throw new ExFunctionException("Run field doesn't exist");
				return field;
			}
		}
		// returns value of the specified source column
		// can be invoked from field properties only
		public object SOURCE_FIELD()
		{
			// Indexes the current record with FIELD_ID, so a field context must be set; -1 is not
			// a valid index.
			return RECORD[FIELD_ID];
		}
		public CxRALProject Project
		{
			get{return m_Project;}
			set{m_Project = value;}
		}
		/// <summary>
		/// For pseudo-random runs, the setter replaces the record-level generator with one seeded 7
		/// so repeated executions draw the same values. Per-field generators already cached in
		/// m_FieldRandoms keep their seeds, so Run should be set before any field context is used.
		/// </summary>
		public CxRALRun Run
		{
			get{return m_Run;}
			set
			{
				m_Run = value;
				if (m_Run.IsPseudoRandom)
					Random = new Random(7);
			}
		}
		public CxSessionObjectsDispatcher ObjectsDispatcher
		{
			get{return m_ObjectsDispatcher; }
			set{m_ObjectsDispatcher = value; }
		}
		/// <summary>
		/// Holds the lookups acquired so far by FindLookUp, keyed by lookup name.
		/// </summary>
		public ICollection RunLookUps
		{
			get{ return m_RunLookUps.Values ;} 
		}
		/// <summary>
		/// Outside a field context this returns the base generator. Inside one, each field gets its
		/// own generator, created on first use and cached. A pseudo-random run seeds it with 7 +
		/// FIELD_ID (field 3 gives seed 10), otherwise with the clock ticks plus FIELD_ID. Draws in
		/// one field therefore do not shift another field's sequence.
		/// </summary>
		public override Random Random
		{
			get
			{
				if (FIELD_ID == -1)
					return base.Random;
				else
				{
					if (m_FieldRandoms[FIELD_ID] == null)
					{
						if (Run == null || !Run.IsPseudoRandom)
							m_FieldRandoms[FIELD_ID] = new Random((int)(DateTime.Now.Ticks + FIELD_ID));
						else
							m_FieldRandoms[FIELD_ID] = new Random(7 + FIELD_ID);
					}
					return m_FieldRandoms[FIELD_ID];
				}
			}
			set
			{
				// Only the base generator changes; per-field generators already created stay as
				// they are.
				base.Random = value;
			}
		}
		/// <summary>
		/// Enumerates the fields once, casting each to CxRALField. It fills the descriptor array,
		/// the CxColumn array and the name list in the same order, so index i means the same field
		/// everywhere. The uniqueness pool stays null until IS_UNIQUE_VALUE first needs it.
		/// </summary>
		public CxAbstractRunnable(ICollection fields)
		{
			ArrayList al = new ArrayList();
			m_FieldProperties = new CxRALField[fields.Count];
			m_CurFieldProperties = new IxField[fields.Count];
			m_FieldRandoms = new Random[fields.Count];
			int i = 0;
			foreach (CxRALField field in fields)
			{
				al.Add(field.Name);
				m_FieldProperties[i] = field;
				m_CurFieldProperties[i++]  = new CxColumn(field.GetIxField());
			}
			m_Fields = new CxRunFields(al);
			m_RunLookUps = new Hashtable();
			m_FieldValuesPool = null;
		}
		/// <summary>
		/// Clears the field context first, so the quit check and the next record start outside any
		/// field. Because &amp;&amp; binds tighter than ||, IsQuit is checked for every operation,
		/// while the count limit applies only to Append. Example: with RecordCount 100, a count of
		/// 101 ends an append run; IsQuit is not called once the first part is true.
		/// </summary>
		public bool IsFinished(int  currentCount)
		{
			FIELD_ID = -1;
			if (currentCount > m_Run.RecordCount && m_Run.Operation == NxRALRunOperation.Append || IsQuit())
				return true;
			return false;
		}
		// TruncateStringValues
		// when AutoStringTruncate property is set to true
		// will truncate string defaut length to its stylistic definition
		// if target field is string(n) and refferenced logic expression produce string some length more then n
		// then string will be truncated to n length
		public void TruncateStringValues()
		{
			for(int i=0; i != m_FieldProperties.Length; i++)
				if (m_FieldProperties[i].GetIxField().LogicalDataType == NxLogicalDataType.String && RECORD[i] != null && RECORD[i] != DBNull.Value)
				{
					int length = m_FieldProperties[i].GetIxField().Length;
					// A negative length such as -1 counts as unbounded and is left alone. Example:
					// length 5 turns "abcdefg" into "abcde".
					if (length >=0)
					{
						string value = RECORD[i].ToString();
						if (value.Length > length)
						{
							RECORD[i] = value.Substring(0, length);
						}
					}
				}
		}
		// Releases all resources associated with lookups and uniques
		public void ReleaseResources()
		{
			ReleaseLookUps();
			ReleaseUniqueValues();
			// The forced collection runs only after the lookups and uniqueness stores are
			// released.
			System.GC.Collect(); 
		}
		public void GenerateNext()
		{
			this.Generate();
			// Truncation runs after Generate, so it covers values produced by any expression in
			// the record.
			if (AutoStringTruncate)
				this.TruncateStringValues();
		}
		/// <summary>
		/// Every call clears the filter and generates a fresh lookup record, then reads the named
		/// column. The lookup is acquired on its first use by FindLookUp.
		/// </summary>
		public object LKP(string lookUp, string fieldName)
		{

			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			set.ApplyFilter(null);
			set.Generate();
			return set[fieldName];
		}
		public object LKP(string lookUp, string fieldName, params object[] parameters)
		{
			// Parameters are name/value pairs and are validated before they become the filter.
			CheckLkpParams(parameters);
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			set.ApplyFilter(parameters);
			set.Generate();
			return set[fieldName];
		}

		public object LKP(string lookUp, int fieldInx)
		{

			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			set.ApplyFilter(null);
			set.Generate();
			return  set[fieldInx];
			
		}
		public object LKP(string lookUp, int fieldInx, params object[]  parameters)
		{
			CheckLkpParams(parameters);
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			set.ApplyFilter(parameters);
			set.Generate();
			return set[fieldInx];
		}
		/// <summary>
		/// Returns the filtered record count from ApplyFilter without calling Generate.
		/// </summary>
		public int LKP_RECORD_COUNT(string lookUp)
		{
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			return set.ApplyFilter(null);
		}
		public int LKP_RECORD_COUNT(string lookUp, params object[] parameters)
		{
			CheckLkpParams(parameters);
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			return set.ApplyFilter(parameters);
		}
		/// <summary>
		/// Reads the record the lookup already points at without generating a new one. It throws
		/// when the lookup is not positioned, for example before any LKP call.
		/// </summary>
		public object LKP_CURRENT_RECORD(string lookUp, int fieldInx)
		{
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			if (!set.IsPositioned)
				throw new ExFunctionException("Function LKP_CURRENT_RECORD. Lookup '" + lookUp + "' is not positioned.");
			return set[fieldInx];
		}
		public object LKP_CURRENT_RECORD(string lookUp, string fieldName)
		{
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			if (!set.IsPositioned)
				throw new ExFunctionException("Function LKP_CURRENT_RECORD. Lookup '" + lookUp + "' is not positioned.");
			return set[fieldName];
		}
		public bool IS_LKP_POSITIONED(string lookUp)
		{
			CxAbstractSharedLookUp set = FindLookUp(lookUp);
			return set.IsPositioned;
		}
		// Proceed to next lookups record set
		// in the case when look up supposed for only one value
		// the record set will point to the end of file after first usage
		// in a case when user need next values there is no necessity to make select again
		// call to this function will move file pointer to next
		public void LKP_FORWARD(string lookUp)
		{
			CxAbstractSharedLookUp lkp = FindLookUp(lookUp);
			// The work is done by the lookup's OnRunRecordChange.
			lkp.OnRunRecordChange();
		}

		/// <summary>
		/// These overloads default to start 1, increment 1 and reading the current maximum from the
		/// target.
		/// </summary>
		public long AUTO_NUMBER()
		{
			return AUTO_NUMBER(1, 1, true);
		}
		public long AUTO_NUMBER(long startValue)
		{
			return AUTO_NUMBER(startValue, 1, true);
		}
		public long AUTO_NUMBER(long startValue, long increment)
		{
			return AUTO_NUMBER(startValue, increment, true);
		}
		/// <summary>
		/// Keeps one counter per field, keyed by FIELD_ID. The first call seeds it and later calls
		/// just add the increment without touching the database. Example: with target MAX 41, start
		/// 1 and increment 1, the results are 42, then 43. A MAX of 0 with start 10 yields 10, and
		/// an empty table yields startValue.
		/// </summary>
		public long AUTO_NUMBER(long startValue, long increment, bool extractMax)
		{

			if (m_AutoNumberSequence == null)
			{
				m_AutoNumberSequence = new Hashtable();
			}
			if (m_AutoNumberSequence.ContainsKey(FIELD_ID))
			{
				long next = (long)m_AutoNumberSequence[FIELD_ID];
				next += increment;
				m_AutoNumberSequence[FIELD_ID] = next;
				return next;
			}
			object result = null;
			if (extractMax)
			{
				// The connection is opened only for the MAX query and is closed in finally even
				// when the query fails; errors are rethrown with their message.
				DalvoTra.Data.CxAbstractConnection connection = m_Run.GetTargetWriterConnection(new CxSimpleMessager());
				try
				{
					result = connection.GetMaxColumnValue(m_Run.TargetStorageName, CURRENT_FIELD, 0, m_Run.GetTargetStorageInfo());
				}
				catch (Exception exc)
				{
					throw new Exception("AUTONUMBER run across error during obtaning MAX value:" + exc.Message);
				}
				finally
				{
					if (connection.IsOpened)
						connection.Close();
				}
			}
			// Reached with null when extractMax is false or the target has no value to return.
			if (result == null || result ==DBNull.Value)
			{
				m_AutoNumberSequence[FIELD_ID] = startValue;
				return startValue;
			}

			try
			{
				long next = Convert.ToInt64(result);
				if (next < startValue)
				{
					next = startValue;
				}
				else
				{
					next+= increment;
				}
				m_AutoNumberSequence[FIELD_ID] = next;
				return next;
			}
			catch(Exception)
			{
				// Any failure in converting the MAX value or stepping past it is reported as a
				// non-numeric field.
				throw new Exception("AUTONUMBER should be used for numeric fields only.");
			}
		}
		public string AUTO_STRING(string mask)
		{
			return AUTO_STRING(mask, null, false);			
		}
		public string AUTO_STRING(string mask, string startValue)
		{
			return AUTO_STRING(mask, startValue, false);			
		}
		/// <summary>
		/// Creates one CxMaskObject per field on the first call, using the mask and the field's
		/// Random; later calls reuse it, so their mask and startValue have no effect. When
		/// startValue is given, it is set as the previous value and errors are rethrown with the
		/// function name.
		/// </summary>
		public string AUTO_STRING(string mask, string startValue, bool extractMax)
		{
			
			if (m_AutoStringSequence == null)
			{
				m_AutoStringSequence = new Hashtable();
			}

			CxMaskObject mo = null;
			if (m_AutoStringSequence.ContainsKey(FIELD_ID))
			{
				mo = (CxMaskObject) m_AutoStringSequence[FIELD_ID];
			}
			else
			{
				mo = new CxMaskObject(mask, Random);
				if (startValue != null)
				{
					try
					{
						mo.SetPrevVal(startValue);
					}
					catch (ExFunctionException exc)
					{
						throw new ExFunctionException("Function AUTO_STRING cause error." + exc.Message);
					}
				}
				m_AutoStringSequence[FIELD_ID] = mo;
			}
		
			return mo.GetNextValue();
		}
		/// <summary>
		/// Variables live in the dispatcher, not in this runnable.
		/// </summary>
		public override object GETVAR(string name)
		{
			return m_ObjectsDispatcher.GetVariable(name);
		}
		public override void SETVAR(string name, object val)
		{
			m_ObjectsDispatcher.SetVariable(name, val);
		}
		public bool CHECK(object val)
		{
			return true;
		}
		/// <summary>
		/// Returns true and records the value only when neither the target's existing rows nor
		/// values already accepted for this field contain it. On the first call for a field, it
		/// builds a CxIsUniqueStorage in TemporaryDirectory and loads every existing target value
		/// into it. Later calls only check and add.
		/// </summary>
		public bool IS_UNIQUE_VALUE(object val)
		{
			if (CURRENT_FIELD == null)
				throw new Exception("Function IS_UNIQUE_FIELD can be used in field context only.");

			if (m_FieldValuesPool == null)
				m_FieldValuesPool = new Hashtable();
			DalvoTra.LookUpLibrary.PrileRexIsUniqueStorage ist = 
				m_FieldValuesPool[FIELD_ID] as DalvoTra.LookUpLibrary.PrileRexIsUniqueStorage;
			object value;
			if (ist != null)
			{
				// Converting to the store's ValueType lets values of different numeric types
				// compare equal; null stays null.
				value = val == null ? null : Convert.ChangeType(val, ist.ValueType);
				if (!ist.Contains(value))
				{
					ist.Add(value);
					return true;
				}
				else
					return false;
			}
			else
			{
				// The store type follows the field's logical type, for example WholeNumber maps to
				// Int32.
				Type valType = ToCShartType(CURRENT_FIELD);
				ist = new DalvoTra.LookUpLibrary.FileBTreeImpl.CxIsUniqueStorage(valType, TemporaryDirectory);
				m_FieldValuesPool[FIELD_ID] = ist;
				

				IDataReader reader = null;
				DalvoTra.Data.CxAbstractConnection connection = null;
				try
				{
					connection = m_Run.GetTargetWriterConnection(new CxSimpleMessager());
					reader = connection.OpenReader(m_Run.TargetStorageName, new IxField[]{CURRENT_FIELD}, 
						0, m_Run.GetTargetStorageInfo());
					while(reader.Read())
					{
						object existing = reader.GetValue(0);
						value = existing == null || existing == DBNull.Value ? null : Convert.ChangeType(existing, ist.ValueType);
						ist.Add(value);
					}
				}
				finally
				{
					// The reader and connection are closed whether or not loading completed.
					if (reader != null)
						reader.Close();
					if (connection != null && connection.IsOpened)
						connection.Close();
				}
				value = val == null ? null : Convert.ChangeType(val, ist.ValueType);
				if (!ist.Contains(value))
				{
					ist.Add(value);
					return true;
				}
				else
					return false;
			}

		}
		public long SEQ_NEXT_VALUE(string sequenceName)
		{
			// Each sequence function looks the sequence up by name in the project and keeps no
			// state here; the values live on the CxRALSequence object.
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_NEXT_VALUE");
			return seq.NextValue;
		}
		public long SEQ_CURR_VALUE(string sequenceName)
		{
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_CURR_VALUE");
			return seq.CurrentValue;
		}
		public void SEQ_SET_VALUE(string sequenceName, long val)
		{
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_SET_VALUE");
			seq.CurrentValue = val;
		}
		public long SEQ_START_VALUE(string sequenceName)
		{
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_START_VALUE");
			return seq.StartValue;
		}
		public long SEQ_GET_INCREMENT(string sequenceName)
		{
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_GET_INCREMENT");
			return seq.Step;
		}
		public void SEQ_SET_INCREMENT(string sequenceName, int val)
		{
			// A zero increment is rejected before the sequence is looked up.
			if (val == 0)
				throw ExResourceMsg.CreateMessage("ENGINE_058", new string[]{"FUNCTION_NAME", "SEQ_SET_INCREMENT"});
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_SET_INCREMENT");
			seq.Step = val;
		}
		public void SEQ_RESET_VALUE(string sequenceName)
		{
			CxRALSequence seq = FindSequence(sequenceName, "SEQ_RESET_VALUE");
			// Resetting sets the current value back to the start value.
			seq.CurrentValue = seq.StartValue;
		}
		protected void ReleaseLookUps()
		{
			// After this, the cache is empty, so the next LKP call acquires the lookup again
			// through the dispatcher.
			foreach(CxAbstractSharedLookUp lookUp in m_RunLookUps.Values)
			{
				lookUp.Release();
			}
			m_RunLookUps.Clear();
		}
		protected void ReleaseUniqueValues()
		{
			// Returns early when IS_UNIQUE_VALUE was never called.
			if (m_FieldValuesPool == null)
				return;
			foreach(DalvoTra.LookUpLibrary.PrileRexIsUniqueStorage ist in m_FieldValuesPool.Values)
			{
				ist.Close();
			}
			m_FieldValuesPool.Clear();
		}
		/// <summary>
		/// On a name's first use, it gets the lookup from the dispatcher, acquires it with the run
		/// and the Random active at that moment (the per-field generator inside a field context),
		/// validates it, caches it and passes TemporaryDirectory. Later calls return the cached
		/// object.
		/// </summary>
		private CxAbstractSharedLookUp FindLookUp(string lookUp)
		{
			// Find lookup in opened by run 
			CxAbstractSharedLookUp returnVal = m_RunLookUps[lookUp] as CxAbstractSharedLookUp;

			if (returnVal == null)
			{
				returnVal = ObjectsDispatcher.GetLookUp(lookUp);
				returnVal.Acquire(Run, Random);
				returnVal.Validate();
				m_RunLookUps[lookUp] = returnVal;
				returnVal.LookUp.TemporaryDirectory = TemporaryDirectory;
			}
			return returnVal;
		}
		private CxRALSequence FindSequence(string sequenceName, string functionName)
		{
			CxRALSequence returnVal = Project.FindSequence(sequenceName);
			if (returnVal == null)
			{
				// ENGINE_057 carries both the calling function and the sequence name.
				throw ExResourceMsg.CreateMessage("ENGINE_057", new string[]{"FUNCTION_NAME", functionName, "SEQUENCE_NAME", sequenceName});
			}
			return returnVal;

		}
		private bool IsLookUpAcquired(string lookUp)
		{
			// Hashtable yields null for a missing key, so an unknown name gives false.
			return !(m_RunLookUps[lookUp] == null);
		}
		

		// utility function;
		// builds a lookup over a single field of a connection table
		private CxAbstractSharedLookUp BuildReferenceLookUp(string name,
			string connection,
			string table,
			string field, 
			NxLookUpReturnType returnType,
			bool isCached,
			bool isAutoScrolled,
			int minRunRecords,
			int maxRunRecords
			)
		{

			// Resolves the connection by name, builds a one-column table source and wraps it in
			// CxSimpleImplLookUp; the result is not added to m_RunLookUps.
			CxRALConnection databaseRef = FindProjectConnection(connection);
						
			CxRALLookUpSourceField returnField = new CxRALLookUpSourceField(field, true, Run.Repository);


			CxRALLookUpTableSource source = new CxRALLookUpTableSource(table, 
				new CxRALLookUpSourceField[]{returnField}, 
				Run.Repository, 
				databaseRef);
			CxRALLookUp lookUp = new CxRALLookUp(name, returnType, true, 
				true,
				minRunRecords,
				maxRunRecords,
				1,
				source,
				Run.Repository);

			CxSimpleImplLookUp rb = new CxSimpleImplLookUp(lookUp);
			return rb;
	
		}
		// builds a lookup over a project custom list
		private CxAbstractSharedLookUp BuildReferenceCustomListLookUp(string customList,
			NxLookUpReturnType returnType,
			bool isCached,
			bool isAutoScrolled
			,
			int minRunRecords,
			int maxRunRecords)
		{
			CxRALLookUpCustomListSource ralSource = null;
			// Takes the first project-level custom list whose name matches exactly, and raises
			// ENGINE_031 when none does.
			foreach (CxRALLookUpCustomListSource src in Project.CustomListLookUpSources)
			{
				if (src.CustomListName == customList)
				{
					ralSource = src;
					break;
				}
			}
			if (ralSource == null)
			{
				throw ExResourceMsg.CreateMessage("ENGINE_031", new string[]{"CUSTOM_LIST", customList});
			}
			CxRALLookUp lookUp = new CxRALLookUp(customList, returnType, true, 
				true,
				minRunRecords,
				maxRunRecords,
				1,
				ralSource,
				Run.Repository);

			CxSimpleImplLookUp rb = new CxSimpleImplLookUp(lookUp);
			return rb;
		}

		private CxAbstractSharedLookUp BuildReferenceDictionaryLookUp(string dictionary,
			NxLookUpReturnType returnType,
			bool isCached,
			bool isAutoScrolled,
			int minRunRecords,
			int maxRunRecords)
		{
			CxRALLookUpCustomListSource ralSource = null;
			// Searches the repository's custom lists instead of the project's, and raises
			// ENGINE_032 when none matches.
			foreach (CxRALLookUpCustomListSource src in Project.Repository.CustomListLookUpSources)
			{
				if (src.CustomListName == dictionary)
				{
					ralSource = src;
					break;
				}
			}
			if (ralSource == null)
			{
				throw ExResourceMsg.CreateMessage("ENGINE_032", new string[]{"DICTIONARY", dictionary});
			}
			CxRALLookUp lookUp = new CxRALLookUp(dictionary, returnType, true, 
				true,
				minRunRecords,
				maxRunRecords,
				1,
				ralSource,
				Run.Repository);

			CxSimpleImplLookUp rb = new CxSimpleImplLookUp(lookUp);
			return rb;
		}
		private CxRALConnection FindProjectConnection(string name)
		{
			// Returns the first project connection with an exactly equal name, otherwise raises
			// ENGINE_028 with the connection and project names.
			foreach (CxRALConnection cn in Project.Connections)
			{
				if (cn.Name == name)
					return cn;
			}
			throw ExResourceMsg.CreateMessage("ENGINE_028", new string[]{"CONNECTION_NAME", name, "PROJECT_NAME", Project.Name});
		}

		private void CheckLkpParams(object[] parameters)
		{
			// Parameters alternate name and value, so an odd count fails. Names must be non-null
			// and non-empty, while values may be null. Example: ("CITY", "Paris", "ZIP", null)
			// passes and ("CITY") fails.
			if (parameters.Length%2 != 0)
				throw new ExFunctionException("Function LKP error: values for every lookup parameter must be specified.");
			for (int i = 0;  i != parameters.Length/2; i++)
				if (parameters[2*i] == null || parameters[2*i].ToString() == "")
					throw new ExFunctionException("Function LKP error: null or empty string can't be lookup parameter name");
		}
		public ExResourceMsg MakeRuntimeMessage(ExRuntimeError error, int recordCount)
		{
			NxObjectType objectType = CxAbstractCodeGenerator.StrObjectTypeToEnum(error.ObjectType);
			NxSectionType section = CxAbstractCodeGenerator.StrSectionTypeToEnum(error.Section);
			// Dumps the current record as lines of [name]='value'; in Run.Fields order, with null
			// printed without quotes.
			StringBuilder sb = new StringBuilder();
			int i = 0;
			foreach (CxRALField field in Run.Fields)
			{
				sb.Append("[");
				sb.Append(field.Name);
				sb.Append("]=");
				object val = RECORD[i];
				if (val == null)
				{
					sb.Append("null;\r\n");
				}
				else
				{
					sb.Append("'");
					sb.Append(val.ToString());
					sb.Append("';\r\n");
				}
				i++;
			}
			ExResourceMsg em = null;
			if (objectType == NxObjectType.CustomFunction)
			{
				CxRALCustomFunction function = null;
				string messageId = null;
				// A custom function is searched in the repository first and then in the project; a
				// match in the project overrides the message id and function.
				foreach (CxRALCustomFunction fn in Run.Repository.CustomFunctions)
				{
					if (fn.ObjectId == error.ObjectId)
					{
						function = fn;
						messageId = "ENGINE_043"; 
						break;
					}
				}
				// With a null id, GetParentFlow returns the topmost flow, which is treated as the
				// project.
				CxRALProject project = (CxRALProject)GetParentFlow(Run , null);
				foreach (CxRALCustomFunction fn in project.CustomFunctions)
				{
					if (fn.ObjectId == error.ObjectId)
					{
						function = fn;
						messageId = "ENGINE_044";
						break;
					}
				}
				em = ExResourceMsg.CreateMessage(messageId, new string[]{"CUSTOM_FUNCTION", function.Name});
			}
			else
				if(objectType == NxObjectType.Project)
			{
				if(section == NxSectionType.Function)
				{
					em = ExResourceMsg.CreateMessage("ENGINE_045");
				}
				else
					throw new Exception("Incorrect section type.");

			}
			else
				if(objectType == NxObjectType.Batch)
			{
				CxRALFlow batch = GetParentFlow(m_Run, error.ObjectId);
				if(section == NxSectionType.Assignment)
				{
					em = ExResourceMsg.CreateMessage("ENGINE_046", new string[]{"BATCH_NAME", batch.Name});
				}
				else
					throw new Exception("Incorrect section type.");
			}
			else
				if(objectType == NxObjectType.Run)
			{
				if(section == NxSectionType.Function)
				{
					em = ExResourceMsg.CreateMessage("ENGINE_047");
				}
				else
					if (section == NxSectionType.Quit)
				{
					em = ExResourceMsg.CreateMessage("ENGINE_048");
				}
				else
					if (section == NxSectionType.Skip)
				{
					em = ExResourceMsg.CreateMessage("ENGINE_065");
				}
				else
					throw new Exception("Incorrect section type.");
			}
			else
				if(objectType == NxObjectType.Field)
			{
				string fieldName = null;
				// Scans every field, so if ids repeat the last match names the field.
				foreach (CxRALField field in Run.Fields)
				{
					if (field.ObjectId == error.ObjectId)
						fieldName = field.Name;
				}
				em = ExResourceMsg.CreateMessage("ENGINE_019", new string[]{"FIELD_NAME", fieldName});
			}
			else
				throw new Exception("Incorrect object type.");
			// These parameters are added to every message, whatever branch chose it.
			em.SetParameter("RUN_NAME", Run.Name);
			em.SetParameter("FIELD_VALUES", sb.ToString());
			em.SetParameter("ERROR_TEXT", error.Message);
			em.SetParameter("RECORD_COUNT", recordCount.ToString());
			return em;
		}
		/// <summary>
		/// Walks up from m_Run.Flow, stopping at the flow whose ObjectId matches or at the topmost
		/// flow. A null id returns the topmost flow; otherwise it returns the match or null.
		/// </summary>
		private CxRALFlow GetParentFlow(CxRALRun run, string objectId)
		{
			CxRALFlow flow = m_Run.Flow;
			while (flow.Flow != null)
			{
				if (flow.ObjectId == objectId)
					break;
				flow = flow.Flow;
			}
			if (objectId == null || flow.ObjectId == objectId)
				return flow;
			return null;

		}
		/// <summary>
		/// Maps a logical type to the CLR type used for uniqueness comparisons, falling back to
		/// string for anything unmatched.
		/// </summary>
		private Type ToCShartType(IxField field)
		{
			if (field.LogicalDataType == NxLogicalDataType.Blob)
				return typeof(Byte[]);
			if (field.LogicalDataType == NxLogicalDataType.Boolean)
				return typeof(Boolean);
			if (field.LogicalDataType == NxLogicalDataType.Date)
				return typeof(DateTime);
			if (field.LogicalDataType == NxLogicalDataType.Number)
				return typeof(Double);
			if (field.LogicalDataType == NxLogicalDataType.UniqueID)
				return typeof(Guid);
			if (field.LogicalDataType == NxLogicalDataType.WholeNumber)
				return typeof(Int32);
			if (field.LogicalDataType == NxLogicalDataType.String)
				return typeof(string);
			// in case of unresolved
			return typeof(String);
		}


		private const string m_RandomTextFileName =  "RandomText.txt";
		private CxRALProject m_Project;
		private CxRALRun m_Run;
		private CxRunFields m_Fields;
		private CxSessionObjectsDispatcher m_ObjectsDispatcher;
		/// <summary>
		/// The keys are lookup names.
		/// </summary>
		private Hashtable m_RunLookUps;
		/// <summary>
		/// The keys are FIELD_ID values; it is created on first use of IS_UNIQUE_VALUE.
		/// </summary>
		private Hashtable m_FieldValuesPool;
		private int m_FieldId;
		private CxRALField[] m_FieldProperties;
		private IxField[] m_CurFieldProperties;
		private Random[] m_FieldRandoms;
		/// <summary>
		/// Holds the last value handed out for each FIELD_ID.
		/// </summary>
		private Hashtable m_AutoNumberSequence;
		private Hashtable m_AutoStringSequence;
		private bool m_AutoStringTruncate;
		private string m_TemporaryDirectory;
		/// <summary>
		/// Static, so the random text is loaded once and shared by all instances.
		/// </summary>
		private static string[] m_lkpArray;

		/// <summary>
		/// IsFinished consults IsQuit, and GenerateNext calls Generate.
		/// </summary>
		public abstract bool IsQuit();
		public abstract bool IsSkip();
		public abstract void Generate();
		
	}
}
