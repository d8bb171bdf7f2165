/*
 * Defines a data-generation run: a record set that writes to a target table and, for scrambling,
 * also reads a source table, keeping its settings as repository properties reached through
 * this[...]. Init and InitTarget first build the run fields. Synchronize, SynchronizeByRecordSet
 * and MapToRecordSet then bind those fields to native fields of the target or source, add fields
 * the run lacks, and leave RefreshState to derive validity. Operation and table-creation settings
 * are stored as strings and become enum values by their position in two static name arrays.
 * ArrangeRuns orders a batch's runs from the references between their record sets, and
 * DecomposeMultipleSQL splits pre- and post-SQL text into statements, tracking quoted constants,
 * block comments and row/column positions for its error messages.
 */
namespace DalvoTra.DataGenerator.Entity {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using DalvoTra.Data;
    using DalvoTra.Repository;
    using DalvoTra.Utils;
    using DalvoTra.DataGenerator.Functions;
    using DalvoTra.BaseEntityClasses.Entity;
    using BrireTor;

    /// <summary>
    /// Most members only convert between stored property values and typed values; the few fields
    /// hold per-instance initialization state and static data shared by every run.
    /// </summary>
    public class CxRun : CxAbstractRecordSet, IxFlowObject, IxSynchronizeable {
        /// <summary>
        /// Separator, quote and block-comment markers that PreSQLList, PostSQLList and
        /// GetMultipleSQLPropertyText pass to DecomposeMultipleSQL.
        /// </summary>
        public const string MULTIPLE_SQL_SEPARATOR = ";";
        public const string MULTIPLE_SQL_CONST_DELIMITER = "'";
        public const string MULTIPLE_SQL_COMMENT_START = "/*";
        public const string MULTIPLE_SQL_COMMENT_FINISH = "*/";
        /// <summary>
        /// Line break that DecomposeMultipleSQL counts as a new row and RemoveCommentsFromSQL
        /// replaces with a space; a lone \n matches neither and is treated as an ordinary
        /// character.
        /// </summary>
        private const string CARRIAGE_STR = "\r\n";
        /// <summary>
        /// Display text for the PreSQL and PostSQL calculated properties, where {0} is the number
        /// of statements.
        /// </summary>
        public const string MULTIPLE_SQL_DISPLAY_TEXT_TEMPLATE = "SQL query count: {0}";

        /// <summary>
        /// A name's position here is its numeric NxRunOperation value: GetRunOperationByName casts
        /// the index and GetRunOperationName indexes back, so this order must match the enum.
        /// </summary>
        protected static string[] m_RunOperationNames = new string[] {"INSERT", "APPEND", "UPDATE", "SCRAMBLING"};
        /// <summary>
        /// Same positional mapping for NxRunTableCreation, used by GetRunTableCreationByName and
        /// GetRunTableCreation.
        /// </summary>
        protected static string[] m_TableCreationNames = new string[] {"USE_EXISTING_TABLE", "CREATE_IF_DOES_NOT_EXIST", "ALWAYS_RECREATE"};
        /// <summary>
        /// Static, so setting IsInactiveFieldHidden on any one run changes it for every run.
        /// </summary>
        protected static bool m_IsInactiveFieldHidden = false;
        /// <summary>
        /// Set of run ids, each stored as both key and value, shared by all runs;
        /// NotifyPhysicalTableChange fills it and SynchronizeIfPhysicalTableChanged drains it.
        /// </summary>
        protected static Hashtable m_RunsWithChangedTables = new Hashtable();

        /// <summary>
        /// Message formats thrown by DecomposeMultipleSQL; each is formatted with a row and a
        /// column number.
        /// </summary>
        private string EMPTY_QUERY_MESS {
            get { return m_EmptyMess; }
        }
        private string NONFINISHED_CONST_MESS {
            get { return m_NonfinishedConstMess; }
        }
        private string NONFINISHED_COMMENT_MESS {
            get { return m_NonfinishedCommentMess; }
        }
        private string NONSTARTED_COMMENT_MESS {
            get { return m_NonstartedCommentMess; }
        }

        /// <summary>
        /// The resource texts are fetched once for each instance, when the run is constructed.
        /// </summary>
        private string m_EmptyMess = ExResourceMsg.CreateMessage("DG_ENTITY_023").Message;
        private string m_NonfinishedConstMess = ExResourceMsg.CreateMessage("DG_ENTITY_024").Message;
        private string m_NonfinishedCommentMess = ExResourceMsg.CreateMessage("DG_ENTITY_025").Message;
        private string m_NonstartedCommentMess = ExResourceMsg.CreateMessage("DG_ENTITY_026").Message;

        /// <summary>
        /// Run fields created by MapToRecordSet during the latest Synchronize call; that call
        /// clears the list first, and AddedFields exposes it.
        /// </summary>
        protected ArrayList m_AddedFields = new ArrayList();
        /// <summary>
        /// True when the operation was scrambling at the last Init, meaning base.Init already built
        /// the fields from the source and InitTarget must only merge target fields into them.
        /// </summary>
        private bool m_SourceInitialized = false;
        
        /// <summary>
        /// Tells the one-argument InitFields override whether incoming fields belong to the target;
        /// InitTarget sets it to true before base.Init and the scrambling branch of Init sets it to
        /// false.
        /// </summary>
        private bool m_isInTargetInit = false;

        public CxRun(CxRepositoryObjectDesc objDesc) :
            base(objDesc) {
        }
        public override NxRecordSetType GetRecordSetType() {
            return NxRecordSetType.Run;
        }

        protected override string GetText() {
            return Name;
        }

        /// <summary>
        /// A null or unknown name yields NxRunOperation.Replace. Example: "UPDATE" is at index 2,
        /// so the result is (NxRunOperation)2.
        /// </summary>
        public static NxRunOperation GetRunOperationByName(string runOperationName) {
            NxRunOperation runOperation = NxRunOperation.Replace;
            int pos = Array.IndexOf(m_RunOperationNames, runOperationName);
            if (pos >= 0) {
                runOperation = (NxRunOperation)pos;
            }
            return runOperation;
        }
        /// <summary>
        /// An unknown name falls back to UseExistingTable. Example: "ALWAYS_RECREATE" is at index 2
        /// and gives (NxRunTableCreation)2.
        /// </summary>
        public static NxRunTableCreation GetRunTableCreationByName(string runTableCreationName) {
            NxRunTableCreation tableCreation = NxRunTableCreation.UseExistingTable;

            int pos = Array.IndexOf(m_TableCreationNames, runTableCreationName);
            if (pos >= 0) {
                tableCreation = (NxRunTableCreation)pos;
            }
            return tableCreation;
        }
        /// <summary>
        /// Picks the first available name: the bound target's physical name, then the remembered
        /// FirstTargetName, then FirstSourceName for a scrambling run, and finally the run's own
        /// Name.
        /// </summary>
        protected string GetVisibleTargetName() {
            if (TargetRecordSet != null) {
                return TargetRecordSet.PhysicalName;
            } else if (FirstTargetName != null) {
                return FirstTargetName;
            } else if (Operation == NxRunOperation.Scrambling && FirstSourceName != null) {
                return FirstSourceName;
            }
            return Name;
        }
        /// <summary>
        /// Returns null when no source is bound, unlike the Source property, which returns an empty
        /// string.
        /// </summary>
        protected string GetVisibleSourceName() {
            if (SourceRecordSet != null) {
                return SourceRecordSet.PhysicalName;
            }
            return null;
        }

        /// <summary>
        /// Supplies the values of calculated display properties; any other property goes to the
        /// base class.
        /// </summary>
        protected override Object GetPropertyCalculatedValue(CxAbstractProperty prop) {
            switch (prop.Name) {
              case "TargetName":
                return GetVisibleTargetName();
              case "SourceName":
                return GetVisibleSourceName();
              case "Globals":
                return GetGlobalsText();
              case "ForerunnersText":
                return GetForerunnersText();
              case "PreSQL":
                // Shows a statement count, not the SQL itself; the text is read from PreSQLText or
                // PostSQLText and parsed, so malformed SQL makes this read throw.
                return GetMultipleSQLPropertyText("PreSQLText");
              case "PostSQL":
                return GetMultipleSQLPropertyText("PostSQLText");
            }
            return base.GetPropertyCalculatedValue(prop);
        }

        /// <summary>
        /// Inverse of GetRunOperationByName; an enum value outside 0..3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetRunOperationName(NxRunOperation runOperation) {
            return m_RunOperationNames[(int)runOperation];
        }

        /// <summary>
        /// Inverse of GetRunTableCreationByName; an enum value outside 0..2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetRunTableCreation(NxRunTableCreation tableCreation) {
            return m_TableCreationNames[(int)tableCreation];
        }

        /// <summary>
        /// Each folder is added only when the lookup finds none, so calling this again creates no
        /// duplicates.
        /// </summary>
        public override void CreatePredefinedChildren() {
            if (FieldsFolder == null) {
                AddStaticChild("DGRunFieldsFolder");
            }
            if (ConstraintsFolder == null) {
                AddStaticChild("DGRunConstraintsFolder");
            }
        }

        /// <summary>
        /// Searched by class among all children on every read; nothing is cached.
        /// </summary>
        public override CxFolder ConstraintsFolder {
            get {
                return (CxFolder)Repository.FindObjectByClass(Objects, "DGRunConstraintsFolder");
            }
        }
        public override CxFolder FieldsFolder {
            get {
                return (CxFolder)Repository.FindObjectByClass(Objects, "DGRunFieldsFolder");
            }
        }
        /// <summary>
        /// Searches Objects, whereas GlobalVariablesFolder searches ActiveObjects for the same
        /// class.
        /// </summary>
        public CxFolder VariablesFolder {
            get {
                return (CxFolder)Repository.FindObjectByClass(Objects, "DGFlowObjVariablesFolder");
            }
        }

        public string FirstTargetName {
            get { return (string)this["FirstTargetName"]; }
            set { this["FirstTargetName"] = value; }
        }
        public string FirstSourceName {
            get { return (string)this["FirstSourceName"]; }
            set { this["FirstSourceName"] = value; }
        }
        /// <summary>
        /// The property holds the name string; an unrecognized stored value reads back as Replace.
        /// </summary>
        public NxRunOperation Operation {
            get {
                return GetRunOperationByName((string)this["Operation"]);
            }
            set {
                this["Operation"] = GetRunOperationName(value);
            }
        }
        /// <summary>
        /// The property holds the name string; an unrecognized stored value reads back as
        /// UseExistingTable.
        /// </summary>
        public NxRunTableCreation TableCreation {
            get {
                return GetRunTableCreationByName((string)this["TableCreation"]);
            }
            set {
                this["TableCreation"] = GetRunTableCreation(value);
            }
        }
        public string PreSQL {
            get { return (string)this["PreSQL"]; }
            set { this["PreSQL"] = value; }
        }
        
        /// <summary>
        /// Splits PreSQLText into CxSQLQuery items; a parse error surfaces as an exception, and the
        /// position written to errPos is discarded.
        /// </summary>
        public IList PreSQLList
        {
            get
            {
                int errPos = -1;
                string sql = (string)(GetProperty("PreSQLText").Value);
                return DecomposeMultipleSQL(sql, MULTIPLE_SQL_SEPARATOR, MULTIPLE_SQL_CONST_DELIMITER,
                    MULTIPLE_SQL_COMMENT_START, MULTIPLE_SQL_COMMENT_FINISH, ref errPos);
            }
        }

        public string PostSQL {
            get { return (string)this["PostSQL"]; }
            set { this["PostSQL"] = value; }
        }

        /// <summary>
        /// Same as PreSQLList, for PostSQLText.
        /// </summary>
        public IList PostSQLList
        {
            get
            {
                int errPos = -1;
                string sql = (string)(GetProperty("PostSQLText").Value);
                return DecomposeMultipleSQL(sql, MULTIPLE_SQL_SEPARATOR, MULTIPLE_SQL_CONST_DELIMITER,
                    MULTIPLE_SQL_COMMENT_START, MULTIPLE_SQL_COMMENT_FINISH, ref errPos);
            }
        }
        public string QuitExpression {
            get { return (string)this["QuitExpression"]; }
            set { this["QuitExpression"] = value; }
        }
        /// <summary>
        /// Unlike the other string settings, this one goes through CxUtils.ToString and the
        /// property value accessors instead of the indexer.
        /// </summary>
        public string SkipExpression {
            get { return CxUtils.ToString(GetPropertyValue("SkipExpression")); }
            set { SetPropertyValue("SkipExpression", value); }
        }
        public bool IsActiveInFlow {
            get { return (bool)this["Active"]; }
            set { this["Active"] = value; }
        }
        /// <summary>
        /// Stored as "PSEUDO" or "REAL"; any stored text other than "PSEUDO" reads as false.
        /// </summary>
        public bool IsPseudoRandom {
            get { return this["PseudoRandom"].ToString() == "PSEUDO"; }
            set {
                if (value) {
                    this["PseudoRandom"] = "PSEUDO";
                } else {
                    this["PseudoRandom"] = "REAL";
                }
            }
        }

        /// <summary>
        /// Casts Parent to CxBatch, so reading this on a run whose parent is of another type throws
        /// InvalidCastException.
        /// </summary>
        public IxFlow Flow {
            get { return (CxBatch)Parent; }
        }

        /// <summary>
        /// Returns Forerunners, so only forerunners that still exist and are active CxRun objects
        /// appear.
        /// </summary>
        public ICollection ForerunnersFlowObjects {
            get { return Forerunners; }
        }

        public CxAbstractNativeConnection TargetConnection {
            get { return (CxAbstractNativeConnection)this["TargetConnection"]; }
            set { this["TargetConnection"] = value; }
        }

        public CxAbstractNativeRecordSet TargetRecordSet {
            get { return (CxAbstractNativeRecordSet)this["Target"]; }
            set { this["Target"] = value; }
        }

        public CxAbstractNativeConnection SourceConnection {
            get { return (CxAbstractNativeConnection)this["SourceConnection"]; }
            set { this["SourceConnection"] = value; }
        }

        public CxAbstractNativeRecordSet SourceRecordSet {
            get { return (CxAbstractNativeRecordSet)this["Source"]; }
            set { this["Source"] = value; }
        }

        /// <summary>
        /// Same fallback chain as the TargetName display property.
        /// </summary>
        public string Target {
            get {
                return GetVisibleTargetName();
            }            
        }

        /// <summary>
        /// Returns an empty string rather than null when no source is bound.
        /// </summary>
        public string Source {
            get {
                if (SourceRecordSet != null) {
                    return SourceRecordSet.PhysicalName;
                }
                return "";
            }            
        }

        /// <summary>
        /// Record set that ArrangeRuns uses to order runs. A non-scrambling run gives its target; a
        /// scrambling run gives its source when the table is always recreated or no target is
        /// bound, and its target otherwise.
        /// </summary>
        public CxAbstractNativeRecordSet AutoArrangeRecordSet {
            get {
                if (Operation != NxRunOperation.Scrambling) {
                    return TargetRecordSet;
                } else if (TableCreation == NxRunTableCreation.AlwaysRecreate ||
                           TargetRecordSet == null) {
                    return SourceRecordSet;
                }
                return TargetRecordSet;
            }
        }

		/// <summary>
		/// Translates a stored delete-on-start code; any other text, null included, gives
		/// DoNotDelete.
		/// </summary>
		private NxDeleteDataOnStart MapStringToEnumDeleteOnStart(string str) {
			switch (str) {
				case "DONT_DELETE":
					return NxDeleteDataOnStart.DoNotDelete;
				case "TRUNCATE":
					return NxDeleteDataOnStart.Truncate;
				case "DELETE":
					return NxDeleteDataOnStart.Delete;
			}
			return NxDeleteDataOnStart.DoNotDelete;
		}


        public int RecordCount {
            get { return (int)this["RecordCount"]; }
            set { this["RecordCount"] = value; }
        }

        public int CommitCount {
            get { return (int)this["CommitCount"]; }
            set { this["CommitCount"] = value; }
        }

        public int SequenceNumber {
            get { return (int)this["SequenceNumber"]; }
            set { this["SequenceNumber"] = value; }
        }

        /// <summary>
        /// Splits ForerunnerIds on ';' and keeps only ids that resolve to an active CxRun; missing,
        /// inactive or non-run objects are dropped without notice. Example: "7;9", where 9 is
        /// inactive, returns only run 7.
        /// </summary>
        public CxRun[] Forerunners {
            get {
                if (CxUtils.IsEmpty(ForerunnerIds)) {
                    return new CxRun[0];
                }
                string[] idArr = ForerunnerIds.Split(new char[]{';'});
                ArrayList runs = new ArrayList(idArr.Length);
                for (int i = 0; i != idArr.Length; i++) {
                    CxRepositoryObject obj = Repository.FindObjectById(idArr[i]);
                    if (obj != null && obj.IsActive && obj is CxRun) {
                        runs.Add(obj);
                    }
                }
                return (CxRun[])runs.ToArray(typeof(CxRun));
            }
            // Joins the ids of non-null runs with ';'; a null or empty array stores null. Example:
            // runs with ids 7 and 9 become "7;9".
            set {
                if (value == null || value.Length == 0) {
                    ForerunnerIds = null;
                } else {
                    string idsStr = "";
                    for (int i = 0; i != value.Length; i++) {
                        if (value[i] != null) {
                            if (idsStr != "") {
                                idsStr += ";";
                            }
                            idsStr += value[i].Id;
                        }
                    }
                    ForerunnerIds = idsStr;
                }
            }
        }

        /// <summary>
        /// Raw ';'-separated id list behind both Forerunners and ForerunnersText.
        /// </summary>
        private string ForerunnerIds {
            get {
                return (string)this["ForerunnerIds"];
            }
            set {
                this["ForerunnerIds"] = value;
            }
        }

        /// <summary>
        /// Adding a run under a batch makes the batch recompute its run order.
        /// </summary>
        protected override void DoOnAdded() {
            base.DoOnAdded();
            if (Parent is CxBatch) {
                ((CxBatch)Parent).UpdateRunsOrder();
            }
        }

        /// <summary>
        /// Deleting a run from a batch also makes the batch recompute its run order.
        /// </summary>
        protected override void DoOnDeleted(bool toBeDisposed) {
            base.DoOnDeleted(toBeDisposed);
            if (Parent is CxBatch) {
                ((CxBatch)Parent).UpdateRunsOrder();
            }
        }

        /// <summary>
        /// RecordCount and CommitCount take their defaults from application options when an
        /// application exists; other properties, or an empty computed value, fall through to the
        /// base default.
        /// </summary>
        protected override string GetPropertyDefaultValue(CxAbstractProperty prop, string currentValue) {
            Object value = null;
            if (Application != null) {
                if (prop.Name == "RecordCount") {
                    value = GetDefaultRecordCount();
                } else if (prop.Name == "CommitCount") {
                    value = GetDefaultCommitCount();
                }
            }
            if (CxUtils.NotEmpty(value)) {
                return value.ToString();
            }
            return base.GetPropertyDefaultValue(prop, currentValue);
        }

        /// <summary>
        /// Reads DefaultRecordCount from the options, with 1000 given to CxUtils.ParseInt as the
        /// fallback.
        /// </summary>
        public int GetDefaultRecordCount() {
            return CxUtils.ParseInt(Application.GetOptionsPropertyValue("DefaultRecordCount"), 1000);
        }
        /// <summary>
        /// Reads DefaultCommitCount from the options, with 1000 given to CxUtils.ParseInt as the
        /// fallback.
        /// </summary>
        public int GetDefaultCommitCount() {
            return CxUtils.ParseInt(Application.GetOptionsPropertyValue("DefaultCommitCount"), 1000);
        }

        /// <summary>
        /// An inactive run is hidden when its parent batch hides inactive runs; otherwise the base
        /// rule decides.
        /// </summary>
        protected override bool GetIsHidden() {
            if (Parent is CxBatch && ((CxBatch)Parent).IsInactiveRunHidden && !IsActiveInFlow) {
                return true;
            }
            return base.GetIsHidden();
        }

        /// <summary>
        /// Source settings are hidden unless the registration allows scrambling, and forerunner and
        /// parallelism settings are hidden unless the application is multi-threaded.
        /// </summary>
        protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue) {
            if (prop.Name == "SourceName" || prop.Name == "SourceConnection") {
                return !Registration.IsScrambling;
            }
            if (prop.Name == "ForerunnersText" || prop.Name == "UseParallelism") {
                return !((CxDataGeneratorApplication)Application).IsMultiThread;
            }
            return base.GetIsPropertyHidden(prop, currentValue);
        }

        /// <summary>
        /// When the incoming currentState is false and visibility is asked, the Run action's
        /// visibility becomes whether this run is Invalid; every other action and state keeps the
        /// base result.
        /// </summary>
        public override bool GetActionState(CxRepositoryAction action, 
                                            NxRepositoryActionState state, bool currentState) {
            bool actionState = base.GetActionState(action, state, currentState);
            if (!currentState && state == NxRepositoryActionState.Visibility) {
                if (action.Code == "Run") {
                    actionState = State == NxRepositoryObjectState.Invalid;
                }
            }
            return actionState;
        }
        /// <summary>
        /// Instance accessor over the static flag, so it reads and writes a value shared by all
        /// runs.
        /// </summary>
        public bool IsInactiveFieldHidden { get { return m_IsInactiveFieldHidden; }
                                            set { m_IsInactiveFieldHidden = value; } }

        /// <summary>
        /// Joins the names of active variables with ", ", e.g. variables a and b give "a, b". The
        /// trailing ", " is cut once anything was appended, and a missing folder gives an empty
        /// string. Each active child is cast to CxFlowObjectVariable.
        /// </summary>
        private string GetGlobalsText() {
            CxFolder folder = (CxFolder)GlobalVariablesFolder;
            StringBuilder glStr = new StringBuilder();
            if (folder != null) {
                CxRepositoryObject[] objs = folder.ActiveObjects;
                CxFlowObjectVariable fv;
                foreach (CxRepositoryObject o in objs) {
                    fv = (CxFlowObjectVariable)o;
                    glStr.Append(fv.Name);
                    glStr.Append(", ");
                }
                if (glStr.Length > 2) {
                    glStr.Remove(glStr.Length-2, 2);
                }
            }
            return glStr.ToString();
        }

        /// <summary>
        /// Concatenates GetCSharpString of each active variable with no separator, unlike the
        /// comma-joined GetGlobalsText.
        /// </summary>
        public string GetGlobals() {
            CxFolder folder = (CxFolder)GlobalVariablesFolder;
            StringBuilder glStr = new StringBuilder();
            if (folder != null) {
                CxRepositoryObject[] objs = folder.ActiveObjects;
                CxFlowObjectVariable fv;
                foreach (CxRepositoryObject o in objs) {
                    fv = (CxFlowObjectVariable)o;
                    glStr.Append(fv.GetCSharpString());
                }
            }
            return glStr.ToString();
        }

        public string Globals {
            get {
                return GetGlobals();
            }
        }

        public string GlobalsText {
            get {
                return GetGlobalsText();
            }
        }

        /// <summary>
        /// Searched among active children only, so an inactive variables folder yields null.
        /// </summary>
        public CxRepositoryObject GlobalVariablesFolder {
            get {
                return Repository.FindObjectByClass(ActiveObjects, "DGFlowObjVariablesFolder");
            }
        }

        public string ForerunnersText {
            get {
                return GetForerunnersText();
            }
        }

        /// <summary>
        /// Unlike Forerunners, this lists every object found for an id, active or not and of any
        /// class, joined by ", ". It returns null when no ids are stored.
        /// </summary>
        private string GetForerunnersText() {
            if (ForerunnerIds == null) {
                return null;
            }
            string[] idArr = ForerunnerIds.Split(new char[]{';'});
            string fgText = "";
            for (int i = 0; i != idArr.Length; i++) {
                CxRepositoryObject obj = Repository.FindObjectById(idArr[i]);
                if (obj != null) {
                    if (fgText != "") {
                        fgText += ", ";
                    }
                    fgText += obj.Name;
                }
            }
            return fgText;
        }

        public string PrecedingScript {
            get { return (string)this["PrecedingScript"]; }
            set { this["PrecedingScript"] = value; }
        }

        /// <summary>
        /// Reads true only when the application is multi-threaded and the UseParallelism flag is
        /// set; the setter stores the flag regardless.
        /// </summary>
        public bool isUseParallelism {
            get { return ((CxDataGeneratorApplication)Application).IsMultiThread && (bool)this["UseParallelism"]; }
            set { this["UseParallelism"] = value; }
        }
        
        /// <summary>
        /// Active variables of the folder, ordered by ArrayList.Sort using the variables' own
        /// comparison; the list is empty when the folder is missing.
        /// </summary>
        public IList GlobalVariables {
            get {
                ArrayList globList = new ArrayList();
                if (GlobalVariablesFolder != null) {
                    CxRepositoryObject[] objs = GlobalVariablesFolder.ActiveObjects;
                    if (objs != null) {
                        CxFlowObjectVariable fv;
                        foreach (CxRepositoryObject obj in objs) {
                            fv = (CxFlowObjectVariable)obj;
                            globList.Add(fv);
                        }
                    }
                }
                globList.Sort();
                return globList;
            }
        }

        /// <summary>
        /// Orders runs by the order that SortRecordSetByReference gives their AutoArrangeRecordSet
        /// values and returns a forerunners list parallel to the result. A null list, or one with a
        /// single run, is returned as the same instance with an empty forerunners list.
        /// </summary>
        public static IList ArrangeRuns(IList runsList, out IList forerunners, out string errorText) {
            errorText = null;
            IList res = null;
            forerunners = new ArrayList();
            if (runsList == null || runsList.Count <= 1) {
                return runsList;
            }
            res = new ArrayList();
            IList recordSets = new ArrayList();
            Hashtable ht = new Hashtable();
            // Name order is applied first, so when runs share a record set, the first one by name
            // is the run mapped in ht.
            SortRepositoryObjectsByName(runsList);
            // Only the first run for each distinct record set enters ht, keyed by record set id;
            // later runs with the same record set are left for the final append pass.
            foreach (CxRun run in runsList) {
                if (run.AutoArrangeRecordSet != null &&
                    recordSets.IndexOf(run.AutoArrangeRecordSet) < 0) {
                    recordSets.Add(run.AutoArrangeRecordSet);
                    ht.Add(run.AutoArrangeRecordSet.Id, run);
                }
            }
            {
                ArrayList allRefs = new ArrayList(recordSets.Count);
                // allRefs is read by index alongside recordSets below: entry k holds the record
                // sets that recordSets[k] references.
                IList sortedRs = SortRecordSetByReference(recordSets, allRefs, out errorText);
                // Builds res in sorted order and reserves a null forerunners slot for each run so
                // the two lists keep the same indexes.
                foreach (CxAbstractRecordSet rs in sortedRs) {
                    CxRun run = (CxRun)ht[rs.Id];
                    if (run != null) {
                        res.Add(run);
                        forerunners.Add(null);
                    }
                }
                // Calc forerunners ids
                int ind = 0;
                // For each record set with references, the runs owning the referenced record sets
                // become the forerunners at that run's index. Example: run A targets Orders, which
                // references Customers, and run B targets Customers; if the sort puts Customers
                // first, res is [B, A] and forerunners is [null, {B}].
                foreach (CxAbstractRecordSet rs in recordSets) {
                    IList references = (IList)allRefs[ind];
                    ind++;
                    if (references == null || references.Count == 0) {
                        continue;
                    }
                    CxRun run = (CxRun)ht[rs.Id];
                    if (run != null) {
                        int i = res.IndexOf(run);
                        if (i >= 0) {
                            ArrayList forerunnersRuns = new ArrayList();
                            foreach (CxAbstractRecordSet rs2 in references) {
                                CxRun run2 = (CxRun)ht[rs2.Id];
                                if (run2 != null) {
                                    forerunnersRuns.Add(run2);
                                }
                            }
                            forerunners[i] = (CxRun[])forerunnersRuns.ToArray(typeof(CxRun));
                        }
                    }
                }
                // Runs with no record set, or sharing one with an earlier run, go last in name
                // order and get no forerunners. errorText from the sort is passed out but does not
                // stop the result from being returned.
                foreach (CxRun run in runsList) {
                    if (res.IndexOf(run) < 0) {
                        res.Add(run);
                        forerunners.Add(null);
                    }
                }
                return res;
            }
        }



        /// <summary>
        /// Returns the internal list itself, so changes made by a caller show up here.
        /// </summary>
        public IList AddedFields {
            get {
                return m_AddedFields;
            }
        }



        private bool isInTargetInit {
            get { return m_isInTargetInit; }
            set { m_isInTargetInit = value; }
        }

        /// <summary>
        /// Asks the connection to split the record set's encoded name and keeps the last element of
        /// the array; returns "" when either argument is null or the array is null or empty.
        /// </summary>
        protected string GetFirstSourceTargetName(CxAbstractNativeConnection connection, CxAbstractNativeRecordSet recordSet) {
            if (connection != null && recordSet != null) {
                string[] nameParts = connection.GetSearchTemplate(recordSet.EncodedName);
                if (nameParts != null && nameParts.Length > 0) {
                    return nameParts[nameParts.Length - 1];
                }
            }
            return "";
        }

        /// <summary>
        /// Copies the source name into FirstTargetName only when that is still empty, so a
        /// scrambling run without a target name takes the source's name.
        /// </summary>
        public void InitFirstSourceName() {
            FirstSourceName = GetFirstSourceTargetName(SourceConnection, SourceRecordSet);
            if (CxUtils.IsEmpty(FirstTargetName)) {
                FirstTargetName = FirstSourceName;
            }
        }

        /// <summary>
        /// Copies the target name into FirstSourceName only when that is still empty.
        /// </summary>
        public void InitFirstTargetName() {
            FirstTargetName = GetFirstSourceTargetName(TargetConnection, TargetRecordSet);
            if (CxUtils.IsEmpty(FirstSourceName)) {
                FirstSourceName = FirstTargetName;
            }
        }

        /// <summary>
        /// Binds the target side. A non-scrambling run builds its fields from the target; a
        /// scrambling run merges target fields into fields built from the source. It then stores
        /// the connection and record set and resets key flags.
        /// </summary>
        public void InitTarget(CxAbstractConnection targetConnection,
			                     CxAbstractRecordSet targetRecordSet, 
			                     IList fieldNames,
			                     NxRecordSetInitOptions options) {
			if (targetRecordSet != null) {
				// Non-scrambling: the target is the run's main record set, so base.Init runs with
				// isInTargetInit set for the InitFields override.
				if (!m_SourceInitialized) {
					isInTargetInit = true;
					base.Init(targetRecordSet, fieldNames, options);
				} else {
				    // Scrambling: fields already come from the source, so target fields are merged
				    // in without removing run fields that the target lacks.
				    if (fieldNames != null) {
    					InitFields(fieldNames, true, false);
					} else {
					    InitFields(targetRecordSet.Fields, true, false);
					}
				}
			} else if (TableCreation != NxRunTableCreation.UseExistingTable) {
			    // With no target record set and a table-creation mode other than UseExistingTable,
			    // every existing run field is made active.
			    foreach (CxRunField rf in Fields) {
			        rf.Active = true;
			    }
			}
			// Only native connections are kept; a null or non-native connection clears
			// TargetConnection.
			if (targetConnection != null && targetConnection is CxAbstractNativeConnection) {
				TargetConnection = (CxAbstractNativeConnection)targetConnection;
			} else {
				TargetConnection = null;
			}
			// The record set is bound only when a native connection was kept, and FirstTargetName
			// is then refreshed from it.
			if (TargetConnection != null &&
				   targetRecordSet != null && targetRecordSet is CxAbstractNativeRecordSet) {
				TargetRecordSet = (CxAbstractNativeRecordSet)targetRecordSet;
				InitFirstTargetName();
			} else {
				TargetRecordSet = null;
			}
			// Primary-key flags follow the physical key, except on fields where the user changed
			// them.
			foreach (CxRunField runField in Fields) {
			    if (!runField.IsPkUserModified) {
			        runField.IsPk = runField.IsPhysicalPk;
			    }
			}
        }
        /// <summary>
        /// A non-scrambling run passes the given record set to InitTarget as its target. A
        /// scrambling run builds its fields from it as the source and records m_SourceInitialized,
        /// so a later InitTarget only merges fields.
        /// </summary>
        public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options) {
            m_SourceInitialized = (Operation == NxRunOperation.Scrambling);
            if (!m_SourceInitialized) {
                if (recordSet != null && recordSet is CxAbstractNativeRecordSet) {
					InitTarget(recordSet.Connection, recordSet, fieldNames, options);
					return;
				}
				// A null or non-native record set still goes through InitTarget, which then clears
				// the target binding.
				InitTarget(null, null, fieldNames, options);
				return;
            } else {
                isInTargetInit = false;
                base.Init(recordSet, fieldNames, options);
                if (recordSet != null && recordSet is CxAbstractNativeRecordSet) {
                    SourceConnection = (CxAbstractNativeConnection)recordSet.Connection;
                    SourceRecordSet = (CxAbstractNativeRecordSet)recordSet;
                    InitFirstSourceName();
                } else {
                    SourceConnection = null;
                    SourceRecordSet = null;
                }
            }
        }
        
        /// <summary>
        /// The flag set by Init or InitTarget decides whether fields bind as target or source; run
        /// fields not found in the list are removed.
        /// </summary>
        public override void InitFields(IList fields) {
            InitFields(fields, isInTargetInit, true);
        }
        /// <summary>
        /// The first pass rebinds each existing run field by name and, with removeFields, drops any
        /// not found. The second pass adds a run field for each incoming field that is not yet
        /// present. A null list changes nothing.
        /// </summary>
        public void InitFields(IList fields, bool isTargetInit, bool removeFields) {
            if (fields != null) {
                IxField field;
                CxRunField runField;
                foreach (CxRunField tf in Fields) {
                    field = CxAbstractRecordSet.FindField(fields, tf.Name);
                    if (field != null) {
                        if (isTargetInit) {
                            tf.InitTargetField(field, NxRecordSetFieldInitOptions.OrdinalNumber);
                        } else {
                            tf.InitSourceField(field, NxRecordSetFieldInitOptions.OrdinalNumber);
                        }
                    } else if (removeFields) {
                        RemoveField(tf);
                    }
                }
                foreach (IxField f in fields) {
                    if (GetField(f.Name) == null) {
                        runField = (CxRunField)AddField(f.Name);
                        if (isTargetInit) {
                            runField.InitTargetField(f, NxRecordSetFieldInitOptions.OrdinalNumber);
                        } else {
                            runField.InitSourceField(f, NxRecordSetFieldInitOptions.OrdinalNumber);
                        }
                    }
                }
            }
        }

        public void RefreshState() {
            // Starts at Valid and returns as soon as a required side is unusable: scrambling needs
            // a valid source connection and record set plus at least one field, and
            // UseExistingTable needs the same for the target.
            State = NxRepositoryObjectState.Valid;
            if (Operation == NxRunOperation.Scrambling) {
                if (SourceConnection == null || SourceConnection.State == NxRepositoryObjectState.Invalid ||
                    SourceRecordSet == null || SourceRecordSet.State == NxRepositoryObjectState.Invalid ||
                    FieldsFolder == null || Fields.Count == 0) {
                    State = NxRepositoryObjectState.Invalid;
                    return;
                }
            }
            if (TableCreation == NxRunTableCreation.UseExistingTable) {
                if (TargetConnection == null || TargetConnection.State == NxRepositoryObjectState.Invalid ||
                    TargetRecordSet == null || TargetRecordSet.State == NxRepositoryObjectState.Invalid ||
                    FieldsFolder == null || Fields.Count == 0) {
                    State = NxRepositoryObjectState.Invalid;
                    return;
                }
            }
            // Otherwise the state becomes the highest state among active fields, compared with >,
            // so the order of NxRepositoryObjectState values sets the severity; the loop stops at
            // Invalid.
            foreach (CxRunField f in Fields) {
                if (f.Active && f.State > State) {
                    State = f.State;
                }
                if (State == NxRepositoryObjectState.Invalid) {
                    break;
                }
            }
        }

        /// <summary>
        /// Expands a short name to the connection's default full name and fetches that object
        /// through GetObject.
        /// </summary>
        public CxAbstractNativeRecordSet RestoreRecordSet(CxAbstractNativeConnection conn, string restoreName) {
            string fullName = conn.GetDefaultFullName(restoreName);
            return (CxAbstractNativeRecordSet)conn.GetObject(fullName);
        }

        /// <summary>
        /// Rebinds the target to the same-named table on another connection; nothing happens when
        /// FirstTargetName is empty or the connection is unchanged.
        /// </summary>
        public void MapToTargetConnection(CxAbstractNativeConnection conn) {
            if (!CxUtils.IsEmpty(FirstTargetName)) {
                if (conn != TargetConnection) {
                    try {
                        string tn = FirstTargetName;
                        string ftn = conn.GetDefaultFullName(tn);
                        // ClearTarget runs before the lookup, so field target bindings are dropped
                        // and State is recomputed even if the lookup later fails.
                        ClearTarget();
                        TargetConnection = conn;
                        CxAbstractNativeRecordSet ts = (CxAbstractNativeRecordSet)conn.GetObject(ftn);
                        // A flat file that is not yet initialized is set up from this run under
                        // the short name.
                        if (ts is CxFlatFile && !ts.IsInitialized) {
                            ((CxFlatFile)ts).InitNewFile(this, tn);
                        }
                        TargetRecordSet = ts;
                    } catch {
                        // On failure, TargetConnection is set back to the connection of the target
                        // record set still assigned, if there is one, and the exception is
                        // rethrown.
                        if (TargetRecordSet != null) {
                            TargetConnection = (CxAbstractNativeConnection)TargetRecordSet.Connection;
                        }
                        throw;
                    }
                    // Re-synchronizes the fields against the newly bound target.
                    Synchronize();
                }
            }
        }

        /// <summary>
        /// Source counterpart of MapToTargetConnection, with the same order of steps.
        /// </summary>
        public void MapToSourceConnection(CxAbstractNativeConnection conn) {
            if (!CxUtils.IsEmpty(FirstSourceName)) {
                if (conn != SourceConnection) {
                    try {
                        string sn = FirstSourceName;
                        string fsn = conn.GetDefaultFullName(sn);
                        ClearSource();
                        SourceConnection = conn;
                        CxAbstractNativeRecordSet ss = (CxAbstractNativeRecordSet)conn.GetObject(fsn);
                        if (ss is CxFlatFile && !ss.IsInitialized) {
                            ((CxFlatFile)ss).InitNewFile(this, sn);
                        }
                        SourceRecordSet = ss;
                    } catch {
                        if (SourceRecordSet != null) {
                            SourceConnection = (CxAbstractNativeConnection)SourceRecordSet.Connection;
                        }
                        throw;
                    }
                    Synchronize();
                }
            }
        }

        private void MapToRecordSet(CxAbstractNativeConnection conn, CxAbstractNativeRecordSet recordSet, 
                                    NxMapToRecordSetOptions options, bool isTarget) {
            // Does nothing if either argument is null. Run fields without a same-named field in
            // the record set keep their previous binding.
            if (conn == null || recordSet == null) { 
                return; 
            }
            if (isTarget) {
                TargetConnection = conn;
                TargetRecordSet = recordSet;
            } else {
                SourceConnection = conn;
                SourceRecordSet = recordSet;
            }
            // 1) Update field bindings
            CxAbstractNativeField foundField;
            foreach (CxRunField field in Fields) {
                foundField = (CxAbstractNativeField)recordSet.GetField(field.Name);
                if (foundField != null) {
                    if (isTarget) {
                        field.TargetField = foundField;
                    } else {
                        field.SourceField = foundField;
                    }
                }
            }
            // 2) Create new fields
            if ((options & NxMapToRecordSetOptions.DoNotAddNewFields) == 0) {
                CxRunField newRunField;
                foreach (CxAbstractNativeField field in recordSet.Fields) {
                    if (GetField(field.Name) == null) {
                        newRunField = (CxRunField)AddField(field);
                        if (isTarget) {
                            newRunField.TargetField = field;
                        } else {
                            newRunField.SourceField = field;
                        }
                        m_AddedFields.Add(newRunField);
                    }
                }
            }
        }

        public bool SynchronizeByRecordSet(IList validationResult,
                                           bool resetConnectionCache,
                                           bool isRecordSetMandantory,
                                           bool isTarget) {
            // Validates and maps one side of the run. A missing connection or record set returns
            // true when the side is optional; when it is mandatory, DG_ENTITY_021 or DG_ENTITY_022
            // is reported and false is returned.
            string recordSetName = null;
            CxAbstractNativeConnection conn = null;
            CxAbstractNativeRecordSet recordSet = null;
            string firstRcName = null;
            if (isTarget) {
                recordSetName = "Target";
                conn = TargetConnection;
                recordSet = TargetRecordSet;
                firstRcName = FirstTargetName;
            } else {
                recordSetName = "Source";
                conn = SourceConnection;
                recordSet = SourceRecordSet;
                firstRcName = FirstSourceName;
            }
            if (conn == null) {
                if (isRecordSetMandantory) {
					validationResult.Add(new CxValidationResultRecord(
						this, ExResourceMsg.CreateMessage("DG_ENTITY_021",
						  "RECORDSET", recordSetName).Message, ""));
				}
                return !isRecordSetMandantory;
            }
            // cacheReset records whether a schema reset is still owed, so the connection cache is
            // reset at most once in this call.
            bool cacheReset = resetConnectionCache;
            if (recordSet == null) {
                if (cacheReset) {
                    conn.ResetSchemaDescription();
                    cacheReset = false;
                }
                // With no bound record set, the remembered first name is used to find it again on
                // the connection, and the result, even null, is stored on the run.
                recordSet = RestoreRecordSet(conn, firstRcName);
                if (isTarget) {
                    TargetRecordSet = recordSet;
                } else {
                    SourceRecordSet = recordSet;
                }
                if (recordSet == null) {
                    if (isRecordSetMandantory) {
						validationResult.Add(new CxValidationResultRecord(
							this, ExResourceMsg.CreateMessage("DG_ENTITY_022",
							  "RECORDSET", recordSetName).Message, ""));
					}
                    return !isRecordSetMandantory;
                }
            }
            // If validation already holds errors for this connection, initialization is skipped
            // and the code falls through to the final mapping, which adds no fields and returns
            // false.
            IList validationResultConnection = FindValidationMessages(validationResult, conn, 
                                                                      NxValidationMessageFilter.ErrorMessagesOnly);
            if (validationResultConnection.Count == 0) {
                ArrayList initErrors = new ArrayList();
                // On success the side is mapped fully, adding any fields the run lacks.
                if (InitRecordSetModel(conn, recordSet, initErrors, cacheReset)) {
                    MapToRecordSet(conn, recordSet, NxMapToRecordSetOptions.None, isTarget);
                    return true;
                } else if (initErrors != null) {
                    if (!isRecordSetMandantory) {
                        foreach (CxValidationResultRecord r in initErrors) {
                            foreach (string str in r.Errors) {
                                r.Warnings.Add(str);
                            }
                            r.Errors.Clear();
                        }
                    }
                    foreach (CxValidationResultRecord r in initErrors) {
                        validationResult.Add(r);
                    }
                    if (!isRecordSetMandantory) {
                        MapToRecordSet(conn, recordSet, NxMapToRecordSetOptions.None, isTarget);
                        return true;
                    }
                }
            }
            // the connection has been mapped, replace only once objects
            MapToRecordSet(conn, recordSet, NxMapToRecordSetOptions.DoNotAddNewFields, isTarget);
            // Reached for a mandatory side whose initialization failed, or for a connection that
            // already had errors; the mapping just above rebinds existing fields only.
            return false;
        }

        public bool Synchronize(IList validationResult) {
            m_AddedFields.Clear();
            bool isOk = true;
            // Schema caches are reset only when this run is the root of the current validation.
            bool resetConnectionCache = (this == CxRepositoryObject.RootValidatedObject);
            // The target is mandatory only for UseExistingTable; the source is synchronized only
            // for scrambling, and only if the target step succeeded.
            bool targetRecordSetMandat = (TableCreation == NxRunTableCreation.UseExistingTable);
            bool sourceRecordSetMandat = (Operation == NxRunOperation.Scrambling);
            isOk = SynchronizeByRecordSet(validationResult, resetConnectionCache, targetRecordSetMandat, true);
            if (Operation == NxRunOperation.Scrambling) {
                // sourceRecordSetMandat is always true inside this branch, because it equals the
                // scrambling test.
                isOk = isOk ? SynchronizeByRecordSet(validationResult, resetConnectionCache, sourceRecordSetMandat, false) : false;
            }
            // Inactive fields whose key flag the user did not change take the physical key flag.
            foreach (CxRunField runField in Fields) {
                if (!runField.Active && !runField.IsPkUserModified) {
                    runField.IsPk = runField.IsPhysicalPk;
                }
            }
            return isOk;
        }

        /// <summary>
        /// An exception from the schema reset or from SynchronizeObject becomes a validation record
        /// on the connection, and false is returned.
        /// </summary>
        private bool InitRecordSetModel(CxAbstractNativeConnection connection, CxAbstractNativeRecordSet recordSet, 
                                        IList initErrors, bool resetConnectionCache) {
            try {
                if (resetConnectionCache) {
                    connection.ResetSchemaDescription();
                }
                if (connection.SynchronizeObject(recordSet, initErrors)) {
                    return true;
                }
            } catch (Exception ex) {
                initErrors.Add(new CxValidationResultRecord(connection, ex.Message, ""));
            }
            return false;
        }

        protected override bool DoValidate(IList result, out bool childrenValidated)  {
            // An inactive run is skipped, with its children counted as validated, unless
            // validation started at this run.
            if (!IsActiveInFlow && RootValidatedObject != this) {
                childrenValidated = true;
                return true;
            }
            return base.DoValidate(result, out childrenValidated);
        }

        /// <summary>
        /// Unbinds target fields, record set and connection, then recomputes State;
        /// MapToTargetConnection calls this before rebinding.
        /// </summary>
        public void ClearTarget() {
            foreach (CxRunField field in Fields) {
                field.TargetField = null;
            }
            TargetRecordSet = null;
            TargetConnection = null;
            RefreshState();
        }

        /// <summary>
        /// Unbinds source fields, record set and connection, then recomputes State;
        /// MapToSourceConnection calls this before rebinding.
        /// </summary>
        public void ClearSource() {
            foreach (CxRunField field in Fields) {
                field.SourceField = null;
            }
            SourceRecordSet = null;
            SourceConnection = null;
            RefreshState();
        }

        public static void NotifyPhysicalTableChange(string runId) {
            // Records a run id once; an empty id is ignored and a repeated id leaves the entry as
            // it is.
            if (CxUtils.NotEmpty(runId) && m_RunsWithChangedTables[runId] == null) {
                m_RunsWithChangedTables[runId] = runId;
            }
        }

        /// <summary>
        /// Synchronizes and then drops the id, so each notification leads to one re-sync; if
        /// Synchronize throws, the id stays for a later attempt.
        /// </summary>
        public void SynchronizeIfPhysicalTableChanged() {
            if (m_RunsWithChangedTables[Id] != null) {
                this.Synchronize();
                m_RunsWithChangedTables.Remove(Id);
            }
        }

        /// <summary>
        /// Starts from all four operation names, then removes SCRAMBLING without scrambling
        /// registration and UPDATE for the DataDictionary product type; a null object or another
        /// application type gets all four.
        /// </summary>
        public static IList GetAvailableOperationCodes(CxRepositoryObject obj) {
            ArrayList codes = new ArrayList(m_RunOperationNames);
            if (obj != null && obj.Application is CxDataGeneratorApplication) {
                CxDataGeneratorApplication app = (CxDataGeneratorApplication)obj.Application;
                if (app.Registration != null) {
                    if (!app.Registration.IsScrambling) {
                        codes.Remove("SCRAMBLING");
                    }
                    if (app.Registration.ProductType == NxProductType.DataDictionary) {
                        codes.Remove("UPDATE");
                    }
                }
            }
            return codes;
        }

        public IList GetAvailableOperationCodes() {
            return GetAvailableOperationCodes(this);
        }

        /// <summary>
        /// Example: stored text "a; b" parses into two statements and shows "SQL query count: 2".
        /// </summary>
        private string GetMultipleSQLPropertyText(string propertyName) {
            string sql = (string)(GetProperty(propertyName).Value);
            int errPos = -1;
            IList sqlsList = DecomposeMultipleSQL(sql, MULTIPLE_SQL_SEPARATOR, MULTIPLE_SQL_CONST_DELIMITER,
                                                  MULTIPLE_SQL_COMMENT_START, MULTIPLE_SQL_COMMENT_FINISH, ref errPos);
            return String.Format(MULTIPLE_SQL_DISPLAY_TEXT_TEMPLATE, sqlsList.Count);
        }

        public IList DecomposeMultipleSQL(string sqlstr, string separator, 
            string constDelimiter, string startComment, string finishComment, ref int errPos)
        {
            // Returns CxSQLQuery items, each with its starting row and column and with comments
            // stripped by RemoveCommentsFromSQL. Malformed input sets errPos to an offset in the
            // trimmed text and throws with a row/column message.
            ArrayList res = new ArrayList();
            // All offsets and positions refer to the trimmed text, not the original string.
            string str = CxString.Nvl(sqlstr).Trim();
            if (CxUtils.IsEmpty(str))
            {
                return res;
            }
            int sz = str.Length;
            int separatorSz = separator.Length;
            int constDelimiterSz = constDelimiter.Length;
            int startCommentSz = startComment.Length;
            int finishCommentSz = finishComment.Length;
            int carriageSz = CARRIAGE_STR.Length;
            bool wasPrintableSymbol = false;
            bool isConst = false;
            bool isComment = false;
            // Starting lastDelPos at -separatorSz makes the first statement begin at offset 0.
            int lastDelPos = -separatorSz;
            int constDelPos = -constDelimiterSz;
            int startCommentPos = -startCommentSz;
            int constStartRowNum = -1;
            int constStartColNum = -1;
            int startCommentRowNum = -1;
            int startCommentColNum = -1;
            // First characters are compared before each Substring check, as a cheap pre-test.
            char delimiter = separator.ToLower().ToCharArray()[0];
            char cDel = constDelimiter.ToCharArray()[0];
            char sComment = startComment.ToLower().ToCharArray()[0];
            char fComment = finishComment.ToLower().ToCharArray()[0];
            char cChar = CARRIAGE_STR.ToLower().ToCharArray()[0];

            // Separators are matched case-insensitively through these lowered copies; quotes and
            // comment markers are matched exactly against str.
            string lowstr = str.ToLower();
            string lowdel = separator.ToLower();
            // rowNum starts at 1 and colNum is incremented before each character, so the first row
            // counts columns from 1.
            int rowNum = 1;
            int colNum = 0;
            int sqlStartRowNum = 0;
            int sqlStartColNum = 0;

            // Example: "select 1; select 2" gives "select 1" at row 1, column 1 and " select 2" at
            // row 1, column 11, with the leading space kept.
            for (int i = 0; i < sz; i++)
            {
                colNum++;
                // A quote outside a comment toggles constant mode, and the whole delimiter is
                // consumed at once; a doubled quote toggles twice and leaves the mode unchanged.
                if (str[i] == cDel && !isComment && i + constDelimiterSz <= sz &&
                    str.Substring(i, constDelimiterSz) == constDelimiter)
                {
                    isConst = !isConst;
                    constDelPos = i;
                    constStartRowNum = rowNum;
                    constStartColNum = colNum;
                    i = i + constDelimiterSz - 1;
                    colNum = colNum + constDelimiterSz - 1;
                }
                else if (str[i] == fComment && !isConst && i + finishCommentSz <= sz &&
                         str.Substring(i, finishCommentSz) == finishComment)
                {
                    // An end marker outside a constant with no comment open is an error.
                    if (!isComment)
                    {
                        errPos = i;
                        throw new Exception(String.Format(NONSTARTED_COMMENT_MESS, rowNum, colNum));
                    }
                    isComment = false;
                    i = i + finishCommentSz - 1;
                    colNum = colNum + finishCommentSz - 1;
                }
                else if (str[i] == sComment && !isConst && i + startCommentSz <= sz &&
                         str.Substring(i, startCommentSz) == startComment)
                {
                    // A start marker inside a constant is ignored; comments do not nest, and a
                    // second start marker only moves the recorded start.
                    isComment = true;
                    startCommentPos = i;
                    startCommentRowNum = rowNum;
                    startCommentColNum = colNum;
                    i = i + startCommentSz - 1;
                    colNum = colNum + startCommentSz - 1;
                }
                else if (str[i] == cChar && i + carriageSz <= sz &&
                         str.Substring(i, carriageSz) == CARRIAGE_STR)
                {
                    // Handle carriage. Count rows.
                    i = i + carriageSz - 1;
                    // Setting colNum to -1 before the next increment counts the character after
                    // CRLF as column 0.
                    colNum = -1;
                    rowNum++;
                }
                else
                {
                    if (!isComment && !isConst)
                    {
                        // The separator counts only outside comments and constants.
                        if (lowstr[i] == delimiter && i + separatorSz <= sz && lowstr.Substring(i, separatorSz) == lowdel)
                        {
                            // When the separator starts with a letter, it must stand alone: the
                            // characters next to it must not be letters or digits.
                            if (!char.IsLetter(delimiter) ||
                                (!char.IsLetterOrDigit(str[i - 1]) &&
                                 (i + separatorSz >= sz || !char.IsLetterOrDigit(str[i + separatorSz]))))
                            {
                                // A separator with only whitespace or comments since the previous
                                // one is reported as an empty query; e.g. "a;;b" throws at the
                                // second ';'.
                                if (!wasPrintableSymbol)
                                {
                                    errPos = i;
                                    throw new Exception(String.Format(EMPTY_QUERY_MESS, rowNum, colNum));
                                }
                                wasPrintableSymbol = false;
                                // The statement is the raw text between separators, comments
                                // included until RemoveCommentsFromSQL strips them.
                                string sqlQuery = str.Substring(lastDelPos + separatorSz, i - (lastDelPos + separatorSz));
                                lastDelPos = i;
                                sqlQuery = RemoveCommentsFromSQL(sqlQuery, constDelimiter, startComment, finishComment);
                                CxSQLQuery q = new CxSQLQuery(sqlQuery, sqlStartRowNum, sqlStartColNum);
                                res.Add(q);
                                i = i + separatorSz - 1;
                                colNum = colNum + separatorSz - 1;
                                continue;
                            }
                        }
                        // The first non-blank character outside comments and constants sets where
                        // the statement starts.
                        if (!wasPrintableSymbol && !char.IsWhiteSpace(str[i]))
                        {
                            wasPrintableSymbol = true;
                            sqlStartRowNum = rowNum;
                            sqlStartColNum = colNum;
                        }
                    }
                }
            }
            // An unclosed comment or constant is reported at its opening position.
            if (isComment)
            {
                errPos = startCommentPos;
                throw new Exception(String.Format(NONFINISHED_COMMENT_MESS, startCommentRowNum, startCommentColNum));
            }
            if (isConst)
            {
                errPos = constDelPos;
                throw new Exception(String.Format(NONFINISHED_CONST_MESS, constStartRowNum, constStartColNum));
            }

            // Text after the last separator becomes the final statement; a trailing separator
            // leaves an empty remainder, so no item is added.
            string s = str.Substring(lastDelPos + separatorSz, str.Length - (lastDelPos + separatorSz));
            if (!CxUtils.IsEmpty(s))
            {
                s = RemoveCommentsFromSQL(s, constDelimiter, startComment, finishComment);
                CxSQLQuery q = new CxSQLQuery(s, sqlStartRowNum, sqlStartColNum); ;
                res.Add(q);
            }
            return res;
        }

        //Removes all comment from query and returns modifiechanged query
        private string RemoveCommentsFromSQL(string query, string constDelimiter, string startComment, string finishComment)
        {
            char cChar = CARRIAGE_STR.ToLower().ToCharArray()[0];
            int commentStartPos = 0;
            bool isConst = false;
            bool isComment = false;
            int finishCommentSz = finishComment.Length;
            int startCommentSz = startComment.Length;
            int constDelimiterSz = constDelimiter.Length;
            char cDel = constDelimiter.ToCharArray()[0];
            char fComment = finishComment.ToLower().ToCharArray()[0];
            char sComment = startComment.ToLower().ToCharArray()[0];

            for (int i = 0; i < query.Length; i++)
            {
                if (query[i] == sComment && !isConst && i + startCommentSz <= query.Length &&
                    query.Substring(i, startCommentSz) == startComment)
                {
                    isComment = true;
                    commentStartPos = i;
                    i = i + startCommentSz - 1;
                }
                else
                    if (query[i] == fComment && !isConst && i + finishCommentSz <= query.Length &&
                        query.Substring(i, finishCommentSz) == finishComment)
                    {
                        isComment = false;
                        // Removes the text from the comment start through the end marker and moves
                        // i back, so scanning resumes at the character that took the comment's
                        // place.
                        query = query.Remove(commentStartPos, i + finishComment.Length - commentStartPos);
                        i = commentStartPos - 1;
                    }
                else
                    if (query[i] == cDel && !isComment && i + constDelimiterSz <= query.Length &&
                        query.Substring(i, constDelimiterSz) == constDelimiter)
                {
                    // Quotes outside comments toggle constant mode, which keeps comment markers
                    // and line breaks inside literals untouched.
                    isConst = !isConst;
                    i = i + constDelimiterSz - 1;
                }
                else
                    //Remove carriage
                    if (query[i] == cChar && !isConst && i + CARRIAGE_STR.Length <= query.Length &&
                        query.Substring(i, CARRIAGE_STR.Length) == CARRIAGE_STR)
                    {
                        // The line break is replaced by a single space, and i-- re-checks the
                        // character now at position i.
                        query = query.Remove(i, CARRIAGE_STR.Length).Insert(i, " ");
                        // Stepping back makes the loop re-check the character now at position i.
                        i--;
                    }
            }
            return query;
        }

        /// <summary>
        /// Explicit IxFlowObject members that forward to the repository object's own Id and Name.
        /// </summary>
        string IxFlowObject.Id {
            get { return Id; }
        }
        string IxFlowObject.Name {
            get { return Name; }
            set { Name = value; }
        }
    }
}
