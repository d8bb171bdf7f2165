/*
 * Adapts a stored run to the generator engine. It translates the stored operation, table creation
 * mode and record counts into the values the engine asks for, builds connection and field wrappers
 * on first use and caches them, and works out which physical storage the run writes to. Quit and
 * skip expressions can be overridden for a time through the Tmp properties without changing the
 * stored run. ValidateSelf checks the run's own settings, and ValidateAll adds the findings of its
 * connections and fields, tagged with this run's context.
 */
using System;
using System.Collections;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	using Utils = DalvoTra.Utils;

	public class CxRALRun : CxRALFlowObject {

		private CxRun m_Run;
		
		private ArrayList m_Fields;
		private ArrayList m_TargetFields;
		private ArrayList m_SourceFields;

		private CxRALConnection m_TargetConnection;
		private CxRALConnection m_SourceConnection;

		private IxExpressionValidator m_RunValidator;

		/// <summary>
		/// Null means no override; any other value, even an empty string, replaces the stored
		/// expression.
		/// </summary>
		private string m_TmpQuitExpression;
		private string m_TmpSkipExpression;

		public override IxExpressionValidator ExpressionValidator
		{
			get
			{
				return m_RunValidator; 
			}
		}

		public int SequenceNumber
		{
			get
			{
				return m_Run.SequenceNumber;
			}
		}

		/// <summary>
		/// Resolved in this order: the record set's own full name, then the connection's default
		/// name for the first target, then the first source for Scramble, then the run's name. For
		/// example, a Scramble run with no record set and no first target name, whose first source
		/// is Customers, gets the connection's default full name for Customers.
		/// </summary>
		public string TargetStorageName {
			get {
                if (TargetRecordSet != null)
                    return TargetRecordSet.PhysicalStorageFullName;

                var tc = m_Run.TargetConnection;
                if (m_Run.FirstTargetName != null)
                    return tc.GetDefaultPhysicalFullName(m_Run.FirstTargetName);

                if (this.Operation == NxRALRunOperation.Scramble && m_Run.FirstSourceName != null)
                    return tc.GetDefaultPhysicalFullName(m_Run.FirstSourceName);
                return tc.GetDefaultPhysicalFullName(this.Name);
			}
		}

		public string SourceTableName {
			get {
				return m_Run.Source;
			}
		}

		/// <summary>
		/// The wrapper is created once the stored run has a connection, and then kept. While the
		/// run has none, this returns null and creation is tried again on the next read.
		/// </summary>
		public CxRALConnection TargetConnection {
			get {
				if(m_TargetConnection == null && m_Run.TargetConnection != null)
				{
					m_TargetConnection = new CxRALConnection(m_Run.TargetConnection,Repository);
				}

				return m_TargetConnection; 
			}
		}

		public CxAbstractNativeRecordSet TargetRecordSet
		{
			get
			{
                return m_Run.TargetRecordSet;
			}
		}

		public CxRALConnection SourceConnection
		{
			get
			{
				if(m_SourceConnection == null && m_Run.SourceConnection != null)
				{
					m_SourceConnection = new CxRALConnection(m_Run.SourceConnection,Repository);
				}

				return m_SourceConnection; 
			}
		}

		public CxAbstractNativeRecordSet SourceRecordSet
		{
			get
			{
                return m_Run.SourceRecordSet;
			}
		}

        /// <summary>
        /// Reads the stored operation directly: only Insert runs clear all target data first, while
        /// Update and Scramble keep it.
        /// </summary>
        public NxDeleteDataOnStart TruncateOnStart {
            get {
                if (m_Run.Operation == NxRunOperation.Insert)
                    return NxDeleteDataOnStart.All;
                return NxDeleteDataOnStart.None;
            }
        }

		public int RecordCount
		{
			get
			{
				return m_Run.RecordCount; 
			}
		}
		
		public int CommitCount
		{
			get
			{
				return m_Run.CommitCount; 
			}
		}

		/// <summary>
		/// Only Insert, Update and Scramble can come out of this mapping.
		/// </summary>
		public NxRALRunOperation Operation
		{
			get
			{
				switch (m_Run.Operation)
				{
					case NxRunOperation.Insert:
						return NxRALRunOperation.Insert;
					
					case NxRunOperation.Update:
						return NxRALRunOperation.Update;

					case NxRunOperation.Scramble:
						return NxRALRunOperation.Scramble;
				}

				return NxRALRunOperation.Insert;
			}
		}

		public string PreSQL
		{
			get
			{
				return m_Run.PreSQL;
			}
		}

		public IList PreSQLList
		{
			get
			{
				return m_Run.PreSQLList;
			}
		}
		
		public string PostSQL
		{
			get
			{
				return m_Run.PostSQL;
			}
		}

		public IList PostSQLList
		{
			get
			{
				return m_Run.PostSQLList;
			}
		}
		
		/// <summary>
		/// Returns TmpQuitExpression while it is set, and setting it back to null restores the
		/// stored expression. SkipExpression works the same way.
		/// </summary>
		public string QuitExpression
		{
			get
			{
				if(TmpQuitExpression == null)
				{
					return m_Run.QuitExpression;
				}
				else
				{
					return TmpQuitExpression;
				}
			}
		}

		public string TmpQuitExpression
		{
			get
			{ 
				return m_TmpQuitExpression; 
			}
			set
			{
				m_TmpQuitExpression = value;
			}
		}

		/// <summary>
		/// Writes go straight through to the stored run, unlike the Tmp expressions.
		/// </summary>
		public bool UseParallelism {
			get { return m_Run.isUseParallelism; }
			set { m_Run.isUseParallelism = value; }
		}

		public string SkipExpression
		{
			get
			{
				if(TmpSkipExpression == null)
				{
					return m_Run.SkipExpression;
				}
				else
				{
					return TmpSkipExpression;
				}
			}
		}

		public string TmpSkipExpression
		{
			get
			{ 
				return m_TmpSkipExpression; 
			}
			set
			{
				m_TmpSkipExpression = value;
			}
		}

		public bool DropTargetIfExists
		{
			get
			{
				return m_Run.TableCreation == NxRunTableCreation.DropCreate; 
			}
		}

        /// <summary>
        /// True for any table creation mode other than None; with None, only a flat-file target
        /// record set still counts as creatable.
        /// </summary>
        public bool CreateTargetIfNotExists
        {
            get
            {
                if (m_Run.TableCreation != NxRunTableCreation.None)
                    return true;

                var targetRecordSet = this.TargetRecordSet;
                if (targetRecordSet == null)
                    return false;

                if (targetRecordSet is CxFlatFile)
                    return true;

                return false;
            }
        }

		/// <summary>
		/// Each list is built once from the stored fields. TargetFields and SourceFields keep only
		/// the fields that have a target or source field, and a field with both gets a separate
		/// wrapper in each list and in Fields.
		/// </summary>
		public ICollection Fields
		{
			get
			{
				if(m_Fields != null)
					return m_Fields;

				m_Fields = new ArrayList();
				foreach(CxRunField field in m_Run.Fields)
				{
					m_Fields.Add(new CxRALField(field,Repository));
				}

				return m_Fields; 
			}
		}

		public ICollection TargetFields
		{
			get
			{
				if(m_TargetFields != null)
					return m_TargetFields;

				m_TargetFields = new ArrayList();
				foreach(CxRunField field in m_Run.Fields)
				{
					if(field.TargetField != null)
					{
						m_TargetFields.Add(new CxRALField(field,Repository));
					}
				}

				return m_TargetFields; 
			}
		}

		public ICollection SourceFields
		{
			get
			{
				if(m_SourceFields != null)
					return m_SourceFields;

				m_SourceFields = new ArrayList();
				foreach(CxRunField field in m_Run.Fields)
				{
					if(field.SourceField != null)
					{
						m_SourceFields.Add(new CxRALField(field,Repository));
					}
				}

				return m_SourceFields; 
			}
		}
		
		/// <summary>
		/// Without a validator, ExpressionValidator returns null.
		/// </summary>
		public CxRALRun(CxRun run, CxRALRepository repository)
			:base(run,repository)
		{
			m_Run = run;
			m_TargetFields = null;
			m_SourceFields = null;
			m_TargetConnection = null;
			m_SourceConnection = null;
			m_TmpQuitExpression = null;
			m_RunValidator = null;
		}

		public CxRALRun(CxRun run, CxRALRepository repository, IxExpressionValidator validator)
			:base(run,repository)
		{
			m_Run = run;
			m_TargetFields = null;
			m_SourceFields = null;
			m_TargetConnection = null;
			m_SourceConnection = null;
			m_TmpQuitExpression = null;
			m_RunValidator = validator;
		}

		/// <summary>
		/// Creates a new writer connection on every call, reporting through messager; returns null
		/// when the run has no target connection.
		/// </summary>
		public Data.CxAbstractConnection GetTargetWriterConnection(Data.IxMessager messager)
		{
			if(m_Run.TargetConnection == null)
			{
				return null;
			}

			return m_Run.TargetConnection.CreateFinalWriterConnection(messager);
		}

		public Data.CxAbstractConnection GetSourceWriterConnection(Data.IxMessager messager)
		{
			if(m_Run.SourceConnection == null)
			{
				return null;
			}

			return m_Run.SourceConnection.CreateFinalWriterConnection(messager);
		}

		/// <summary>
		/// With a record set, the closest matching full name comes from it; otherwise the target
		/// connection's default naming applies.
		/// </summary>
		public string GetFullTargetName(string physicalName)
		{
			if(TargetRecordSet != null)
			{
				return TargetRecordSet.GetClosestPhysicalFullName(physicalName);
			}
			else
			{
				CxAbstractNativeConnection connection = m_Run.TargetConnection;
				return connection.GetDefaultPhysicalFullName(physicalName);
			}
		}

		/// <summary>
		/// Returns extra writer data from the target record set, or null when there is no record
		/// set.
		/// </summary>
		public Object GetTargetStorageInfo()
		{
			if(TargetRecordSet != null)
			{
				return TargetRecordSet.WriterAdditionalData;
			}
			else
			{
				return null;
			}
		}

		public void NotifyTargetChange()
		{
			CxRun.NotifyPhysicalTableChange(m_Run.Id);
		}

		/// <summary>
		/// Stops at once on an empty name, since every later message uses the full name built from
		/// it. All the other checks run, and every error they find is collected.
		/// </summary>
		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord result = new CxRALValidationResultRecord(this);

			// Name
			if(CxValidationChecks.IsEmptyString(Name))
			{
				Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_014","BATCH_NAME",parentFullName);
				result.Errors.Add(error);
				return result;
			}

			string fullName = MakeFullName(parentFullName);

			// TargetConnection
			if(TargetConnection == null)
			{
				Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_017","RUN_NAME",fullName);
				result.Errors.Add(error);
			}

			// SourceConnection
			// Validate Source Info if operation is Scramble
			if(Operation == NxRALRunOperation.Scramble)
			{
				// The source connection and source record set are checked only for Scramble runs.
				if(SourceConnection == null)
				{
					Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_045","RUN_NAME",fullName);
					result.Errors.Add(error);
				}

				if(SourceRecordSet == null)
				{
					Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_047","RUN_NAME",fullName);
					result.Errors.Add(error);
				}
			}

			// Record Count
            if (RecordCount <= 0 && Operation == NxRALRunOperation.Insert)
			{
				// Insert needs a positive record count, while other operations accept zero but not
				// a negative count. For example, an Update run with 0 passes, but an Insert run
				// with 0 is reported.
				Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_018","RUN_NAME",fullName);
				result.Errors.Add(error);
			}
            else if (RecordCount < 0)
            {
                Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_046", "RUN_NAME", fullName);
                result.Errors.Add(error);
            }

			// Commit Count
			if(CommitCount <= 0) 
			{
				Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_018","RUN_NAME",fullName);
				result.Errors.Add(error);
			}

			// Warns when a positive record count is below the commit size, for example 100 records
			// with a commit count of 500.
			if(RecordCount < CommitCount && RecordCount > 0)
			{
				Utils.ExResourceMsg warning = Utils.ExResourceMsg.CreateMessage("RAL_020","RUN_NAME",fullName);
				result.Warnings.Add(warning);
			}

			// RunLoopFields and InMemory table
			if(Fields.Count > 0)
			{
				// Check if at least one field is active
				bool isOneFieldActive = false;
				foreach(CxRALField field in Fields)
				{
					if(field.IsActive)
					{
						isOneFieldActive = true;
						break;
					}
				}

				// A run needs fields and at least one active field, and each failure has its own
				// message.
				if(!isOneFieldActive)
				{
					Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_025","RUN_NAME",fullName);
					result.Errors.Add(error);
				}
			}
			else
			{
				Utils.ExResourceMsg error = Utils.ExResourceMsg.CreateMessage("RAL_015","RUN_NAME",fullName);
				result.Errors.Add(error);
			}
			
			return result;
		}

		public override IList ValidateAll(string parentFullName)
		{
			CxEngineValidationResultRecord localResult = ValidateSelf(parentFullName);
			ArrayList resultList = new ArrayList();
			if(!localResult.IsEmpty)
			{
				resultList.Add(localResult);
			}

			// With no name, child validation is skipped because no full name can be built.
			if(CxValidationChecks.IsEmptyString(Name))
			{
				if(resultList.Count == 0)
					return null;

				return resultList;
			}

			string fullName = MakeFullName(parentFullName);
			IList res;

			// Connections are validated only when present. Their results, and each field's, are
			// tagged with this run's context before merging.
			if(TargetConnection != null)
			{
				res = TargetConnection.ValidateAll(fullName);
				if( res != null)
				{
					AddToContext(res);
					resultList.AddRange(res);
				}
			}

			if(SourceConnection != null)
			{
				res = SourceConnection.ValidateAll(fullName);
				if( res != null)
				{
					AddToContext(res);
					resultList.AddRange(res);
				}
			}

			foreach(CxRALField field in Fields)
			{
				res = field.ValidateAll(fullName);
				if(res != null)
				{
					AddToContext(res);
					resultList.AddRange(res);
				}
			}

			// Returns null rather than an empty list when there are no findings at all.
			if(resultList.Count == 0)
				return null;

			return resultList;
		}
	}
}
