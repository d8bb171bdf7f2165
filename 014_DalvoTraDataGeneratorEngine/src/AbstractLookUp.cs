using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using RAL = DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Base for lookups that feed values to generated records. Columns are addressed by name or by
	/// position, in the order of the source fields.
	/// </summary>
	public abstract class CxAbstractLookUp
	{
		/// <summary>
		/// Name, range, distribution and flags are all read through from this definition.
		/// </summary>
		private RAL.CxRALLookUp m_LookUp;

		private object[] m_Params;
		private Hashtable m_RecColIndexesByName;
		private Hashtable m_RecColIndexesByParam;

		/// <summary>
		/// Stays -1 from the constructor until Generate picks the first run length, so the first
		/// auto-scrolled call always moves.
		/// </summary>
		private int m_MeasureFactor;
		private int m_ScrollCount;
		private Random m_Random;
		/// <summary>
		/// Row count from the last MakeFiltering call, returned again while the parameters stay the
		/// same.
		/// </summary>
		private int m_LastRecordCount;

		#region abstract properties
		protected abstract object[] CurrentRecord {get; set;}
		public abstract bool IsPositioned {get;}
		#endregion

		#region abstract methods
		public abstract bool IsSourceIdentical(CxAbstractLookUp lookUp);
		protected abstract int MakeFiltering(object[] parameters);
		protected abstract void GetNextRecord(object[] curRecordBuffer);
		#endregion

		#region properties
		public bool AutoScrolled {get {return m_LookUp.AutoScrolled;}}
		public string Name {get {return m_LookUp.Name;}}
		public int MinRunRecords {get {return m_LookUp.MinRunRecords;}}
		public int MaxRunRecords {get {return m_LookUp.MaxRunRecords;}}

		/// <summary>
		/// This value show that this instance is used for measuring time.
		/// If it is >=0 it is migh be MaxRunRecords*MaxIteration/2 or MinRunRecords*MinIteration/2
		/// Otherwise, we can not considered it.
		/// Impermanently, user's need can be this property too.
		/// </summary>
		public int MeasureFactor
		{
			get {return m_MeasureFactor;}
			set {m_MeasureFactor = value;}
		}
		public Distribution Distribution {get {return m_LookUp.Distribution;}}
		public bool IsCached {get {return m_LookUp.IsCached;}}
		public bool IsUnique {get {return m_LookUp.IsUnique;}}
		public NxLookUpReturnType ReturnType {get {return m_LookUp.ReturnType;}}
		public NxLookUpSourceType SourceType {get {return m_LookUp.SourceType;}}

		protected virtual int ScrollCount
		{
			get {return m_ScrollCount;}
			set {m_ScrollCount = value;}
		}

		protected object[] Params
		{
			get {return m_Params;}
			set {m_Params = value;}
		}

		/// <summary>
		/// Returns the IDictionary collection. Keys equals to the parameter names, indexes equals
		/// to the field indexes of the LookUp.
		/// </summary>
		public IDictionary ParamIndexes {get {return m_RecColIndexesByParam;}}
		public RAL.CxRALLookUp LookUp {get {return m_LookUp;}}

		/// <summary>
		/// Gets access the next value.
		/// Default Indexer. Returns field value by its name.
		/// </summary>
		/// <param name="columnName">Field name in LookUp</param>
		/// <returns>Returned value</returns>
		public virtual object this[string columnName]
		{
			get
			{
				// A Hashtable gives null for an unknown key, so a missing column shows up here
				// rather than as an exception.
				object columnInx = m_RecColIndexesByName[columnName];
				if(columnInx == null)
				{
					ExResourceMsg stopMessage;
					{
						string keyString = "ENGINE_023";
						string[] args = new string[]
						{
							"LOOKUP_NAME", this.Name,
							"COLUMN_NAME", columnName
						};
						stopMessage = ExResourceMsg.CreateMessage(keyString, args);
					}
					throw stopMessage;
				}
				int columnIndex = (int)columnInx;
				return this[columnIndex];
			}
		}

		/// <summary>
		/// Gets access the next value.
		/// Default Indexer. Returns field value by its index.
		/// </summary>
		/// <param name="columnInx">Field index of the next record containing requested value</param>
		/// <returns>Return value</returns>
		public virtual object this[int columnInx]
		{
			get
			{
				// CurrentRecord must be set before indexing; the bounds check reads its Length.
				if(columnInx < 0 || columnInx >= CurrentRecord.Length)
				{
					ExResourceMsg stopMessage;
					{
						string keyString = "ENGINE_024";
						string[] args = new string[]
						{
							"COLUMN_INDEX", columnInx.ToString(),
							"LOOKUP_NAME", this.Name
						};
						stopMessage = ExResourceMsg.CreateMessage(keyString, args);
					}
					throw stopMessage;
				}

				return CurrentRecord[columnInx];
			}
		}

		protected virtual Random Random
		{
			get
			{
				// Created on first use, so every draw from this instance shares one seeded
				// sequence.
				if(m_Random == null)
					m_Random = new Random();
				return m_Random;
			}
		}
	
		#endregion

		public CxAbstractLookUp(RAL.CxRALLookUp lookUp)
		{
			this.m_LookUp = lookUp;
			this.m_ScrollCount = 0;
			this.m_LastRecordCount = 0;

			this.m_RecColIndexesByName = new Hashtable();
			this.m_RecColIndexesByParam = new Hashtable();

			int recieverIndex = 0;
			// Each field's position in the source is its column index. A duplicate field or
			// parameter name makes Hashtable.Add throw.
			foreach(RAL.CxRALLookUpSourceField field in lookUp.Source.Fields)
			{
				this.m_RecColIndexesByName.Add(field.Name, recieverIndex);
				// Fields whose parameter name is null or blank cannot be filtered on.
				if(field.ParameterName != null && field.ParameterName.Trim() != "")
				{
					this.m_RecColIndexesByParam.Add(field.ParameterName, recieverIndex);
				}
				recieverIndex++;
			}

			this.MeasureFactor = -1;
		}

		/// <summary>
		/// Checks whether the list of parameters contains a parameter
		/// of the specified name.
		/// </summary>
		/// <param name="paramName">Parameter name</param>
		/// <returns></returns>
		public bool IsParamExists(string paramName)
		{
			return m_RecColIndexesByParam.ContainsKey(paramName);
		}

		/// <summary>
		/// Filters out the contents of the table by the given parameters, returns the number
		/// of the resulting rows (if the returned value is equal to -1, it can be the case
		/// e.g. in case of different data sources or it was suppressed in some other way)
		/// </summary>
		/// <param name="parameters">'name-value' parameter pairs</param>
		/// <returns>Value shows the number of filtered records</returns>
		public int ApplyFilter(object[] parameters)
		{
			// Parameters arrive as flat name-value pairs, e.g. {"Id", 5, "Code", "A"}. Filtering
			// is skipped when they equal the last set, so repeated calls cost nothing.
			if(!IsEqualParams(this.Params, parameters))
			{
				// Checked before being stored, so a rejected set is not remembered as the current
				// one.
				this.CheckParameters(parameters);
				this.Params = parameters;
				m_LastRecordCount = MakeFiltering(parameters);
			}

			return m_LastRecordCount;
		}

		/// <summary>
		/// Checks autoscroll flag of a lookup, because of
		/// calir(count > and N amounts of times "Do mode" ) to a nested lookup
		/// </summary>
		public virtual void Generate()
		{
			// Each call counts one generated record. The lookup moves only once the count reaches
			// MeasureFactor; then a new run length is drawn. E.g. with a run length of 3 the
			// lookup moves on every third call.
			if(!AutoScrolled)
				return;
			ScrollCount++;
			// Comparing with the count already raised means a MeasureFactor of 0 or 1 moves on
			// every call.
			if(MeasureFactor > ScrollCount)
				return;
			ScrollCount = 0;
			MeasureFactor = RandomInt(MinRunRecords, MaxRunRecords, Distribution);
			MoveNext();
		}

		public virtual void OnRunRecordChange()
		{}

		public void MoveNext()
		{
			// Filling the record buffer is serialized on this instance.
			lock(this)
			{
				GetNextRecord(CurrentRecord);
			}
		}

		/// <summary>
		/// Validates a lookup
		/// </summary>
		public void Validate()
		{
			IList validationResults = this.LookUp.ValidateAll("");
			// A null result means nothing to report.
			if(validationResults == null)
				return;

			string stringErrors = "";
			string stringWarnings = "";
			foreach(RAL.CxRALValidationResultRecord obj in validationResults) 
			{
				foreach(ExResourceMsg error in obj.Errors)
				{
					stringErrors += "\r\n" + error.Message;
				}
				foreach(ExResourceMsg warning in obj.Warnings)
				{
					stringWarnings += "\r\n" + warning.Message;
				}
			}
			
			// Warnings are only reported to the session; errors stop the run, after any warnings
			// have been shown.
			if(stringWarnings != "")
			{
				ExResourceMsg warningMessage = ExResourceMsg.CreateMessage("ENGINE_007");
				warningMessage.SetParameter("WARNINGS", stringWarnings);
				CxSession.DetailMessage(warningMessage, false);
			}

			if(stringErrors != "")
			{
				ExResourceMsg stopMessage = ExResourceMsg.CreateMessage("ENGINE_008");
				stopMessage.SetParameter("ERRORS", stringErrors);
				throw stopMessage;
			}
		}

		#region protected methods
		protected virtual ExResourceMsg BuildLookUpStopMessage()
		{
			string keyString = "ENGINE_027";
			string[] args = new string[]
			{
				"LOOKUP_NAME", this.Name
			};
			return ExResourceMsg.CreateMessage(keyString, args);
		}

		protected bool IsEqualParams(object[] params1, object[] params2)
		{
			if(params1 == null && params2 == null)
				return true;
			if(params1 == null || params2 == null)
				return false;
			if(params1.Length != params2.Length)
				return false;

			// Only whole pairs are compared; an odd trailing element is ignored.
			for(int i = 0; i != params1.Length / 2; i++)
			{
				// Names are compared as strings, so a null name throws here.
				if(params1[2 * i].ToString() != params2[2 * i].ToString())
					return false;

				if(params1[2 * i + 1] != null
						&& params2[2 * i + 1] == null || params1[2 * i + 1] == null
						&& params2[2 * i + 1] != null)
					return false;
				// Both values are non-null here because the mixed-null case already returned.
				if(params1[2 * i + 1] != null || params2[2 * i + 1] != null)
				{
					if(!params1[2 * i + 1].Equals(params2[2 * i + 1]))
						return false;
				}
			}

			return true;
		}

		protected void CheckParameters(object[] parameters)
		{
			if (parameters == null)
			{
				return;
			}
			IDictionary paramIndexes = this.ParamIndexes;

			// More pairs than parameter fields cannot all map to distinct fields, so the count is
			// rejected before each name is checked.
			if (paramIndexes.Count < parameters.Length / 2)
			{
				if(paramIndexes.Count == 0)
				{
					string keyString = "ENGINE_050";
					string[] args = new string[]
					{
						"LOOKUP_NAME", this.Name
					};
					throw ExResourceMsg.CreateMessage(keyString, args);
				}
				else
				{
					string keyString = "ENGINE_051";
					string[] args = new string[]
					{
						"LOOKUP_NAME", this.Name,
						"PARAM_NUMBER", paramIndexes.Count.ToString()
					};
					throw ExResourceMsg.CreateMessage(keyString, args);
				}
			}

			// Flags are indexed by field position, which catches one parameter given twice.
			bool[] paramFlags = new bool[m_LookUp.Source.Fields.Count];

			for(int i = 0; i != parameters.Length / 2; i++)
			{
				object recColIndexObj = paramIndexes[parameters[2 * i]];
				if(recColIndexObj == null)
				{
					string keyString = "ENGINE_049";
					string[] args = new string[]
					{
						"LOOKUP_NAME", this.Name,
						"PARAMETER", parameters[2 * i].ToString()
					};
					throw ExResourceMsg.CreateMessage(keyString, args);
				}
				int recColIndex = (int)recColIndexObj;
				if(paramFlags[recColIndex])
				{
					string keyString = "ENGINE_052";
					string[] args = new string[]
					{
						"LOOKUP_NAME", this.Name,
						"PARAMETER", parameters[2 * i].ToString()
					};
					throw ExResourceMsg.CreateMessage(keyString, args);
				}
				paramFlags[recColIndex] = true;
			}
		}

		/// <summary>
		/// Returns a random integer value which lies between
		/// aMin and aMax (inclusive).
		/// </summary>
		/// <param name="aMin"></param>
		/// <param name="aMax"></param>
		/// <returns>Random value which lies between aMin and aMax</returns>
		protected int RandomInt(int aMin, int aMax, Distribution distribution)
		{
			double randomValue = this.GetRandomValue(distribution);
			// A random value in [0,1) covers aMin..aMax inclusive. E.g. min 2, max 5, value 0.9
			// gives (int)(2 + 4 * 0.9) = 5.
			return (int)(aMin + (aMax + 1 - aMin) * randomValue);
		}

		protected double GetRandomValue(Distribution distribution)
		{
			switch(distribution)
			{
				case Distribution.ExponentialH:
					return CxNormalDistribution.GetValue(this.Random);
				case Distribution.ExponentialL:
					// Sqrt of a uniform value leans toward 1, so 1 minus it leans toward 0 and
					// favours low results.
					return 1 - Math.Sqrt(this.Random.NextDouble());
				case Distribution.ExponentialM:
					return Math.Sqrt(this.Random.NextDouble());
				default: // uniform
					return this.Random.NextDouble();
			}
		}
		#endregion
	}

	/// <summary>
	/// Lookup bound to one run whose expression values are evaluated by the derived class.
	/// </summary>
	public abstract class CxAbstractRunLookUp : CxAbstractLookUp
	{
		private object[] m_CurExpressionValues;
		private RAL.CxRALRun m_Run;
		private RAL.CxRALRunLookUp m_RunLookUp;

		#region properties
		public object[] ExpressionValues {get {return m_CurExpressionValues;}}
		#endregion

		public CxAbstractRunLookUp(RAL.CxRALRun run, RAL.CxRALRunLookUp lookUp) : base(lookUp)
		{
			this.m_Run = run;
			this.m_RunLookUp = lookUp;
			// One slot, filled by EvaluateExpressions.
			this.m_CurExpressionValues = new object[1];			
		}
		
		public abstract void EvaluateExpressions();
	}
}
