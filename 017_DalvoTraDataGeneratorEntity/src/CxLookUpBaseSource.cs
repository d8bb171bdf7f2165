/*
 * Lookup data source that holds no data itself and delegates reading to another record set and
 * that record set's connection, both stored as repository properties. Only reader operations are
 * permitted. Each data-access member falls back to null, -1 or the base result when no source
 * record set is assigned. The validation, saving, loading and deletion hooks switch off the shared
 * progress-indication flag while posting their own progress text. Synchronize checks the
 * connection and record set, lets a native connection refresh the record set, and reports problems
 * as validation records against the owning lookup.
 */
using System;
using System.Collections;
using System.Data;
using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.Utils;
namespace DalvoTra.DataGenerator.Entity {
public class CxLookUpBaseSource : CxAbstractRecordSet,IxSynchronizeable {
	public CxLookUpBaseSource( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	public override NxRecordSetType GetRecordSetType() {
		return NxRecordSetType.LookUp;
	}

    protected override string GetText() {
		return Name;
	}
	/// <summary>
	/// The static IsProgressIndicating flag is off during the base call, so only this lookup-level
	/// message is posted. The finally block sets it back to true even if validation throws. The
	/// wording depends on the static IsSynchronizing flag.
	/// </summary>
	protected override bool DoValidate(IList result, out bool childrenValidated) {
      try {
         CxDGRepositoryObject.IsProgressIndicating = false;
         if( CxDGRepositoryObject.IsSynchronizing ) {
            Repository.ProgressIndicator.SetProgressValue("Synchronizing "+Parent.Name+"...");
         } else {
            Repository.ProgressIndicator.SetProgressValue("Validating "+Parent.Name+"...");
         }
         return base.DoValidate (result, out childrenValidated);
      } finally {
         CxDGRepositoryObject.IsProgressIndicating = true;
      }
	}
	/// <summary>
	/// Follows the same pattern as DoValidate: indication is off during the base work and set back
	/// to true afterwards, even on an exception.
	/// </summary>
	protected override void DoBeforeSave() {
      try {
         CxDGRepositoryObject.IsProgressIndicating = false;
         Repository.ProgressIndicator.SetProgressValue("Saving lookup "+Parent.Name+"...");
         base.DoBeforeSave ();
      } finally {
         CxDGRepositoryObject.IsProgressIndicating = true;
      }
	}
   protected override void DoBeforeLoadChildren() {
      try {
         CxDGRepositoryObject.IsProgressIndicating = false;
         Repository.ProgressIndicator.SetProgressValue("Loading lookup "+Parent.Name+"...");
         base.DoBeforeLoadChildren ();
      } finally {
         CxDGRepositoryObject.IsProgressIndicating = true;
      }
   }
   protected override void DoOnDeleted(bool toBeDisposed) {
      try {
         CxDGRepositoryObject.IsProgressIndicating = false;
         Repository.ProgressIndicator.SetProgressValue("Deleting lookup "+Parent.Name+"...");
         base.DoOnDeleted (toBeDisposed);
      } finally {
         CxDGRepositoryObject.IsProgressIndicating = true;
      }
   }

   /// <summary>
   /// Data loading, field loading and the same-user lookup are masked out of the options before the
   /// base call. The record set passed in only records where to read from. A null record set clears
   /// both the connection and record set references.
   /// </summary>
   public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options) {
      base.Init(recordSet, fieldNames, options & ~(NxRecordSetInitOptions.LoadRecordSetData | 
         NxRecordSetInitOptions.LoadRecordSetFields | NxRecordSetInitOptions.LookForSameUser));
      if( recordSet != null ) {
         // The connection is taken from the record set itself, so the pair always matches.
         SourceConnection = (CxAbstractConnection)recordSet.Connection;
         SourceRecordSet = recordSet;
      } else {
         SourceConnection = null;
         SourceRecordSet = null;
      }
   }
	/// <summary>
	/// Only reader access is allowed; every other open type is refused.
	/// </summary>
	public override bool GetIsOperationAllowed(NxConnectionOpenType openType) {
		return (openType == NxConnectionOpenType.Reader);
	}
	/// <summary>
	/// Reads go through the source record set's own data connection.
	/// </summary>
	public override CxAbstractConnection DataConnection {
		get {
			if( SourceRecordSet == null ) {
				return null;
			}
			return (CxAbstractConnection) SourceRecordSet.DataConnection;
		}
	}
	protected override DalvoTra.Data.CxAbstractConnection GetWriterConnection() {
		if( SourceRecordSet == null ) {
			return null;
		}
		return (DalvoTra.Data.CxAbstractConnection) SourceRecordSet.WriterConnection;
	}
	protected override object GetWriterAdditionalData() {
		if( SourceRecordSet == null ) {
			return null;
		}
		return SourceRecordSet.WriterAdditionalData;
	}
	public override string GetPhysicalStorageFullName() {
		if( SourceRecordSet == null ) {
			return base.GetPhysicalStorageFullName();
		}
		return SourceRecordSet.PhysicalStorageFullName;
	}
	/// <summary>
	/// -1 reports an unknown row count when no source is set.
	/// </summary>
	public override int GetRowCount() {
		if( SourceRecordSet == null ) {
			return -1;
		}
		return SourceRecordSet.RowCount;
	}
	/// <summary>
	/// Reads all fields defined on this lookup from the source, using the given timeout.
	/// </summary>
	protected override IDataReader GetReader(int timeOut) {
		return GetReader(Fields,timeOut);
	}
	protected override IDataReader GetReader( ICollection columns, int timeOut) {
		if( SourceRecordSet == null ) {
			return null;
		}
		return SourceRecordSet.OpenReader(columns,timeOut);
	}
   public override void CreatePredefinedChildren() {
      base.CreatePredefinedChildren ();
      // The fields folder is added only when it is missing, so repeated calls do not duplicate it.
      if( FieldsFolder == null ) {
         AddStaticChild("DGLookUpSourceFieldsFolder");
      }
   }
   
	public CxAbstractConnection SourceConnection {
		get {
			return (CxAbstractConnection )base["Connection"];
		}
		// The current writer connection is disposed before the new connection is stored, so it is
		// not reused against a different source.
		set {
			DisposeWriterConnection();
			base["Connection"] = value;
		}
	}
	public CxAbstractRecordSet SourceRecordSet {
		get {
			return (CxAbstractRecordSet)base["RecordSet"];
		}
		set {
			base["RecordSet"] = value;
		}
	}
	/// <summary>
	/// Sources are identical only if they have the exact same runtime type and reference the same
	/// connection and record set instances. A null argument gives false.
	/// </summary>
	public virtual bool IsPropertyIdentical( CxLookUpBaseSource source ) {
		return ( source != null 
			&& this.GetType() == source.GetType()
			&& this.SourceConnection == source.SourceConnection
			&& this.SourceRecordSet == source.SourceRecordSet );
	}
	public string ConnectionName {
		get {
			return GetConnectionName();
		}
	}
	protected virtual string GetConnectionName() {
		// Hidden connections and record-set connections are reported as an empty name.
		if( SourceConnection != null && !SourceConnection.IsHidden && !(SourceConnection is CxRecordSetConnection) ) {
			return SourceConnection.Name;
		}
		return "";
	}
	/// <summary>
	/// Hides the inherited LookUp by casting the parent to CxLookUp. The cast throws if the parent
	/// is any other type.
	/// </summary>
	public new CxLookUp LookUp {
		get {
			return (CxLookUp)base.Parent;
		}
	}
	public string SourceName {
		get {
			return GetSourceName();
		}
	}
	protected virtual string GetSourceName() {
		if( SourceRecordSet == null ) {
			return "";
		}
		return SourceRecordSet.FullName;
	}
	public NxLookUpSourceType SourceType {
		get {
			return GetSourceType();
		}
	}
	/// <summary>
	/// A custom list that belongs to a project counts as CustomList; one with no owning project
	/// counts as Dictionary. Other record set types, and a missing source, give Undefined.
	/// </summary>
	protected virtual NxLookUpSourceType GetSourceType() {
		if( SourceRecordSet != null ) {
			switch(SourceRecordSet.RecordSetType) {
			case NxRecordSetType.Table:
				return NxLookUpSourceType.Table;
			case NxRecordSetType.FlatFile:
				return NxLookUpSourceType.FlatFile;
			case NxRecordSetType.CustomList:
				if( CxProject.FindProject(SourceRecordSet) != null ) {
					return NxLookUpSourceType.CustomList;
				}
				return NxLookUpSourceType.Dictionary;
			}
		}
		return NxLookUpSourceType.Undefined;
	}
   public string SourceTypeText {
      get {
         return GetSourceTypeText(SourceType);
      }
   }
   /// <summary>
   /// Unlisted values give an empty string.
   /// </summary>
   public static string GetSourceTypeText(NxLookUpSourceType type) {
      switch(type) {
      case NxLookUpSourceType.Table: return "Table";
      case NxLookUpSourceType.FlatFile: return "Text File";
      case NxLookUpSourceType.Dictionary: return "Dictionary";
      case NxLookUpSourceType.CustomList: return "Custom List";
      case NxLookUpSourceType.Query: return "Query";
      default: return "";
      }
   }
   /// <summary>
   /// Checks run in order and stop at the first failure: a missing connection, then a missing
   /// record set. Native synchronization runs only when the result list holds no error records for
   /// this connection yet. An exception from it is recorded against the connection rather than
   /// rethrown, and the record set is checked again afterwards.
   /// </summary>
   public virtual bool Synchronize( IList validationResult ) {
      if( SourceConnection == null ) {
         validationResult.Add(new CxValidationResultRecord(LookUp, DalvoTra.Utils.ExResourceMsg.CreateMessage(
            "DG_ENTITY_015").Message, ""));
			return false;
      }
      if( SourceRecordSet == null ) {
         validationResult.Add(new CxValidationResultRecord(LookUp, DalvoTra.Utils.ExResourceMsg.CreateMessage(
            "DG_ENTITY_016").Message, ""));
         return false;
      }
      IList srcConnValidationMessages = CxRepositoryObject.FindValidationMessages(validationResult,SourceConnection, NxValidationMessageFilter.ErrorsOnly);
      if( srcConnValidationMessages.Count == 0 && SourceConnection is CxAbstractNativeConnection && SourceRecordSet is CxAbstractNativeRecordSet ) {
         try {
            ((CxAbstractNativeConnection)SourceConnection).SynchronizeObject((CxAbstractNativeRecordSet)SourceRecordSet);
         } catch(Exception exc) {
            validationResult.Add(new CxValidationResultRecord(SourceConnection,
               exc.Message, ""));
         }
         if( SourceRecordSet == null ) {
            validationResult.Add(new CxValidationResultRecord(LookUp, DalvoTra.Utils.ExResourceMsg.CreateMessage(
               "DG_ENTITY_016").Message, ""));
            return false;
         }
      }
      // An invalid record set fails with a general message, or with a more specific one when it
      // has no fields at all.
      if( !SourceRecordSet.IsValid ) {
         string errorText = DalvoTra.Utils.ExResourceMsg.CreateMessage(
            "DG_ENTITY_017").Message;
         if(SourceRecordSet.Fields == null || SourceRecordSet.Fields.Count == 0) {
            errorText = DalvoTra.Utils.ExResourceMsg.CreateMessage(
               "DG_ENTITY_018").Message;
         }
         validationResult.Add(new CxValidationResultRecord(LookUp, errorText, ""));
         return false;
      }
      return true;
   }
   /// <summary>
   /// Matches the field by name in the source record set; without a source the result is null.
   /// </summary>
   public virtual IxField GetSourceFieldForSynchronize(CxLookUpSourceField field) {
      if(SourceRecordSet != null) {
         return SourceRecordSet.GetField(field.Name);
      }
      return null;
   }
}}
