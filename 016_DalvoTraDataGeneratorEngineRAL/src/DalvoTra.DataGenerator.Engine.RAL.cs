/*
 * Wraps repository definitions of lookups, lookup sources, run fields, custom functions, sequences
 * and flow objects in runtime objects that the data generator engine reads and validates. Each
 * wrapper keeps its repository object together with the CxRALRepository and exposes derived
 * values. Tmp properties let a caller override expressions, arguments or globals without touching
 * the stored definition. Validation works top-down: ValidateAll calls ValidateSelf, then each
 * child's ValidateAll, prefixes every child record's context with the parent's ObjectId, and
 * returns null when nothing was collected. Child wrappers such as sources, fields, arguments and
 * flows are built lazily on first access and cached, and flow objects register themselves in a
 * static table by id.
 */
using System;
using System.Collections;
using DalvoTra.Repository;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Utils;
using CxSequence = DalvoTra.DataGenerator.Entity.CxSequence;

namespace DalvoTra.DataGenerator.Engine.RAL
{
    //=====================================================================
    public abstract class CxRALObject : IxEngineValidator
    {
        //---------------------------------------------------------
        private CxRepositoryObject m_Obj;
        private CxRALRepository m_Repository;

        //---------------------------------------------------------
        public virtual string ObjectId { get { return m_Obj.Id; } }
        public virtual string Name { get { return m_Obj.Name; } }
        public CxRALRepository Repository { get { return m_Repository; } }

        //---------------------------------------------------------
        public CxRALObject(CxRepositoryObject obj, CxRALRepository repository)
        {
            m_Obj = obj;
            m_Repository = repository;
        }

        //---------------------------------------------------------
        public virtual IxExpressionValidator ExpressionValidator
        {
            get { return null; }
        }

        //---------------------------------------------------------
        public virtual CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            // The default check reports nothing: it returns an empty record bound to this object.
            return new CxRALValidationResultRecord(this);
        }

        //---------------------------------------------------------
        public virtual IList ValidateAll(string parentFullName)
        {
            // Null means nothing to report; every ValidateAll override here also returns null
            // rather than an empty list when no records were collected.
            return null;
        }       
        
        //---------------------------------------------------------
        protected string MakeFullName(string parentFullName)
        {
            string fullName;
            // Example: a parent of "[P]" and a Name of "L" give "[P].[L]", while a null or empty
            // parent gives just "[L]".
            if (parentFullName == "" || parentFullName == null)
            {
                fullName = "[" + this.Name + "]";
            }
            else
            {
                fullName = parentFullName + ".[" + this.Name + "]";
            }
            return fullName;
        }

        //---------------------------------------------------------
        protected void AddToContext(CxEngineValidationResultRecord record)
        {
            // Inserting at the front means that as a record bubbles up through nested ValidateAll
            // calls, each ancestor's id lands before the ids already there, so the context reads
            // outermost object first: a field record that passes through a source and then a
            // lookup ends with the lookup id, then the source id, then whatever the field added.
            record.ValidationContext.Insert(0, this.ObjectId);
        }

        //---------------------------------------------------------
        protected void AddToContext(IList records)
        {
            // Every element must be a CxEngineValidationResultRecord, or the typed foreach throws
            // InvalidCastException.
            foreach (CxEngineValidationResultRecord record in records)
            {
                this.AddToContext(record);
            }
        }
    }

    //=====================================================================
    public class CxRALMemoryRALObject : CxRALObject
    {
        //---------------------------------------------------------
        private bool m_IsInMemory;
        private string m_Name;
        private string m_ObjectId;

        //---------------------------------------------------------
        public override string ObjectId { get { return (m_IsInMemory ? m_ObjectId : base.ObjectId); } }
        public override string Name { get { return (m_IsInMemory ? m_Name : base.Name); } }
        protected bool IsInMemory { get { return m_IsInMemory; } }

        //---------------------------------------------------------
        public CxRALMemoryRALObject(CxRepositoryObject obj, CxRALRepository repository)
            : base(obj, repository)
        {
            m_IsInMemory = false;
        }

        //---------------------------------------------------------
        public CxRALMemoryRALObject(string name, CxRALRepository repository)
            : base(null, repository)
        {
            m_IsInMemory = true;
            m_Name = name;
            // Each in-memory instance gets a fresh GUID, so two in-memory objects with the same
            // name still have distinct ObjectIds in validation contexts.
            m_ObjectId = System.Guid.NewGuid().ToString();
        }  
    }

    //=====================================================================
    public class CxRALLookUp : CxRALMemoryRALObject
    {
        //---------------------------------------------------------
        private CxLookUp m_LookUp;
        private bool m_IsCached;
        private bool m_AutoScrolled;
        private bool m_IsUnique;
        private int m_MinRunRecords;
        private int m_MaxRunRecords;
        private double m_SubsetPCT;
        private NxLookUpSourceType m_SourceType;
        private NxLookUpReturnType m_ReturnType;
        private CxRALAbstractLookUpSource m_Source;
        private bool m_IsGlobal;
        private string m_TemporaryDirectory;

        //---------------------------------------------------------
        public bool AutoScrolled { get { return m_AutoScrolled; } }
        public int MinRunRecords { get { return m_MinRunRecords; } }
        public int MaxRunRecords { get { return m_MaxRunRecords; } }
        public double SubsetPCT { get { return m_SubsetPCT; } }
        public bool IsCached { get { return m_IsCached; } }
        public bool IsUnique { get { return m_IsUnique; } }
        public NxLookUpReturnType ReturnType { get { return m_ReturnType; } }
        public NxLookUpSourceType SourceType { get { return m_SourceType; } }

        //---------------------------------------------------------
        public CxRALAbstractLookUpSource Source
        {
            get
            {
                // The source is built once and cached; if CreateSource yields null nothing is
                // cached, and the next access tries again.
                if (m_Source != null)
                {
                    return m_Source;
                }
                m_Source = CreateSource();
                return m_Source;
            }
        }

        //---------------------------------------------------------
        public Distribution Distribution { get { return m_LookUp.Distribution; } }
        public string TemporaryDirectory { get { return m_TemporaryDirectory; } set { m_TemporaryDirectory = value; } }

        //---------------------------------------------------------
        public CxRALLookUp(CxLookUp lookUp, CxRALRepository repository, bool isGlobal)
            : base(lookUp, repository)
        {
            m_LookUp = lookUp;
            m_AutoScrolled = true;
            // A lookup that is not measured always reads one record per run, so min and max are
            // both fixed at 1 and the stored bounds are ignored.
            if (!lookUp.IsMeasured)
            {
                m_MinRunRecords = 1;
                m_MaxRunRecords = 1;
            }
            else
            {
                m_MinRunRecords = lookUp.MinRunRecords;
                m_MaxRunRecords = lookUp.MaxRunRecords;
            }
            // An unset source type is treated as a simple list, which CreateSource maps to the
            // custom list source.
            if (lookUp.SourceType == NxLookUpSourceType.NA)
            {
                m_SourceType = NxLookUpSourceType.SIMPLE_LIST;
            }
            else
            {
                m_SourceType = lookUp.SourceType;
            }
            // Converts the stored percentage to a fraction, so a SubsetPCT of 25 becomes 0.25;
            // multiplying by 1.0 first keeps the division in floating point.
            m_SubsetPCT = 1.0 * lookUp.SubsetPCT / 100.0;
            m_ReturnType = lookUp.ReturnType;
            m_IsUnique = m_LookUp.IsUnique;
            m_IsCached = lookUp.IsCached;
            m_IsGlobal = isGlobal;
        }

        //---------------------------------------------------------
        public CxRALLookUp(
            string name,
            NxLookUpReturnType returnType,
            bool isCached,
            bool autoScrolled,
            int minRunRecords,
            int maxRunRecords,
            double subsetPCT,
            CxRALAbstractLookUpSource source,
            CxRALRepository repository) : base(name, repository)
        {
            // m_LookUp stays null in this constructor; the source is supplied directly and stored
            // at the end, so when it is not null the lazy Source getter returns it without calling
            // CreateSource.
            m_AutoScrolled = autoScrolled;
            m_MinRunRecords = minRunRecords;
            m_MaxRunRecords = maxRunRecords;
            m_ReturnType = returnType;
            m_IsCached = isCached;
            m_IsGlobal = false;
            // subsetPCT is stored as given, without the percentage-to-fraction conversion that the
            // other constructor applies.
            m_SubsetPCT = subsetPCT;
            // The source type is inferred from the wrapper's runtime class; anything other than a
            // table or query source, including null, is recorded as a simple list.
            if (source is CxRALLookUpTableSource)
            {
                m_SourceType = NxLookUpSourceType.TABLE;
            }
            else if (source is CxRALLookUpQuerySource)
            {
                m_SourceType = NxLookUpSourceType.QUERY;
            }
            else
            {
                m_SourceType = NxLookUpSourceType.SIMPLE_LIST;
            }
            m_Source = source;
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this);

            // A nameless lookup cannot build a full name, so only the naming error is reported and
            // all other checks are skipped.
            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                ExResourceMsg errorMsg = null;
                if (CxValidationChecks.IsEmptyString(parentFullName))
                {
                    errorMsg = ExResourceMsg.CreateMessage("RAL_043", "LOOK_UP_PARENT_NAME", parentFullName);
                }
                else
                {
                    errorMsg = ExResourceMsg.CreateMessage("RAL_044");
                }
                record.Errors.Add(errorMsg);

                return record;
            }

            string fullName = this.MakeFullName(parentFullName);
            // Run-record bounds are only checked when the lookup scrolls automatically: min 3 with
            // max 2 adds RAL_038, while min -1 with max 0 adds only RAL_037.
            if (this.AutoScrolled)
            {
                if (this.MinRunRecords < 0)
                {
                    ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_037");
                    error.SetParameter("LOOKUP_NAME", fullName);
                    record.Errors.Add(error);
                }
                if (this.MaxRunRecords < this.MinRunRecords)
                {
                    ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_038");
                    error.SetParameter("LOOKUP_NAME", fullName);
                    record.Errors.Add(error);
                }
            }
            // Reading Source here triggers lazy creation, so this check also catches a source type
            // for which CreateSource returns null.
            if (this.Source == null)
            {
                ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_040");
                error.SetParameter("LOOKUP_NAME", fullName);
                record.Errors.Add(error);
            }

            return record;
        }

        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            // The self record comes first and then the source records; an empty self record is
            // dropped.
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            // Children are validated only for a named lookup, since their full names are built
            // from this one.
            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                return (validationRecords.Count == 0 ? null : validationRecords);
            }
            string fullName = this.MakeFullName(parentFullName);

            if (this.Source != null)
            {
                // Source records are prefixed with this lookup's id before they are merged,
                // following the shared context convention.
                IList sourceErrors = this.Source.ValidateAll(fullName);
                if (sourceErrors != null)
                {
                    this.AddToContext(sourceErrors);
                    validationRecords.AddRange(sourceErrors);
                }
            }

            return (validationRecords.Count == 0 ? null : validationRecords);
        }

        //---------------------------------------------------------
        private CxRALAbstractLookUpSource CreateSource()
        {
            // Chooses the wrapper class from SourceType. The query branch casts the stored source
            // to CxLookUpQuerySource, which throws InvalidCastException for any other kind. An
            // unrecognised type returns null, which ValidateSelf reports as RAL_040.
            if (this.SourceType == NxLookUpSourceType.SIMPLE_LIST || this.SourceType == NxLookUpSourceType.NA)
            {
                return new CxRALLookUpCustomListSource(m_LookUp.Source, this.Repository, this.IsCached);
            }
            else if (this.SourceType == NxLookUpSourceType.TABLE)
            {
                return new CxRALLookUpTableSource(m_LookUp.Source, this.Repository);
            }
            else if (this.SourceType == NxLookUpSourceType.FILE)
            {
                return new CxRALLookUpFileSource(m_LookUp.Source, this.Repository);
            }
            else if (this.SourceType == NxLookUpSourceType.QUERY)
            {
                return new CxRALLookUpQuerySource((CxLookUpQuerySource)m_LookUp.Source, this.Repository);
            }
            return null;
        }
    }

    //=====================================================================
    public abstract class CxRALAbstractLookUpSource : CxRALMemoryRALObject
    {
        //---------------------------------------------------------
        private CxLookUpBaseSource m_Source;
        private ArrayList m_Fields;

        //---------------------------------------------------------
        public virtual ICollection Fields
        {
            get
            {
                // Field wrappers are built from the repository source's fields on first access and
                // then reused, so later changes to that field collection are not reflected.
                if (m_Fields != null)
                {
                    return m_Fields;
                }
                m_Fields = new ArrayList();
                foreach (CxLookUpSourceField sourceField in m_Source.Fields)
                {
                    m_Fields.Add(new CxRALLookUpSourceField(sourceField, this.Repository));
                }
                return m_Fields;
            }
        }

        //---------------------------------------------------------
        public virtual CxAbstractRecordSet Source { get { return m_Source; } }

        //---------------------------------------------------------
        public CxRALAbstractLookUpSource(CxLookUpBaseSource source, CxRALRepository repository)
            : base(source, repository)
        {
            m_Source = source;
            m_Fields = null;
        }

        //---------------------------------------------------------
        public CxRALAbstractLookUpSource(CxRALLookUpSourceField[] fields, CxRALRepository repository)
            : base("LookUpSource", repository)
        {
            // In-memory sources get a fixed field list copied from the array and no repository
            // source, so Source returns null and Fields never rebuilds the list.
            m_Fields = new ArrayList(fields);
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this);

            // A source without fields is an error; the message names the owning lookup, whose full
            // name arrives as parentFullName.
            if (this.Fields.Count == 0)
            {
                ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_030");
                error.SetParameter("LOOKUP_NAME", parentFullName);
                record.Errors.Add(error);
            }

            return record;
        }

        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            IList validationErrors;
            // Fields receive the same parentFullName this source got, so the source adds no name
            // segment of its own; their records are still prefixed with this source's id.
            foreach (CxRALLookUpSourceField field in this.Fields)
            {
                validationErrors = field.ValidateAll(parentFullName);
                if (validationErrors != null)
                {
                    this.AddToContext(validationErrors);
                    validationRecords.AddRange(validationErrors);
                }
            }

            return (validationRecords.Count == 0 ? null : validationRecords);
        }
    }

    //=====================================================================
    public class CxRALLookUpCustomListSource : CxRALAbstractLookUpSource
    {
        //---------------------------------------------------------
        private CxLookUpBaseSource m_Source;
        private CxCustomList m_List;
        private bool m_IsGlobal;
        private ArrayList m_Fields;

        //---------------------------------------------------------
        private CxCustomList CustomList
        {
            // A directly supplied list wins; otherwise the repository source's record set is cast
            // to CxCustomList, which throws InvalidCastException for another record set type.
            get
            {
                if (m_List != null)
                {
                    return m_List;
                }
                return (CxCustomList)m_Source.SourceRecordSet;
            }
        }

        //---------------------------------------------------------
        public string CustomListName { get { return this.CustomList.Name; } }

        //---------------------------------------------------------
        public override ICollection Fields
        {
            get
            {
                if (m_Fields != null)
                {
                    return m_Fields;
                }

                // With a repository source the base implementation supplies the fields. The
                // in-memory constructor gave the base an empty field array, so in that case the
                // fields are built here from the list's columns and cached.
                if (m_Source != null)
                {
                    return base.Fields;
                }

                m_Fields = new ArrayList();
                this.CustomList.GetFieldsList();
                // Each DataColumn of the list becomes one field wrapper named after the column.
                foreach (System.Data.DataColumn column in this.CustomList.GetFieldsList())
                {
                    m_Fields.Add(new CxRALLookUpSourceField(column.ColumnName, true, this.Repository));
                }
                return m_Fields;
            }
        }

        //---------------------------------------------------------
        public CxRALLookUpCustomListSource(CxLookUpBaseSource source, CxRALRepository repository, bool isGlobal)
            : base(source, repository)
        {
            m_IsGlobal = isGlobal;
            m_Source = source;
            m_List = null;
        }

        //---------------------------------------------------------
        public CxRALLookUpCustomListSource(CxCustomList list, CxRALRepository repository, bool isGlobal)
            : base(new CxRALLookUpSourceField[0], repository)
        {
            m_IsGlobal = isGlobal;
            m_Source = null;
            m_List = list;
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            // The record is built from the id and name rather than from this object; a missing
            // list gives RAL_035 for a non-global source and RAL_036 for a global one.
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this.ObjectId, this.Name);

            if (this.CustomList == null)
            {
                ExResourceMsg error;
                if (!m_IsGlobal)
                {
                    error = ExResourceMsg.CreateMessage("RAL_035");
                }
                else
                {
                    error = ExResourceMsg.CreateMessage("RAL_036");
                }
                error.SetParameter("LOOKUP_NAME", parentFullName);
                record.Errors.Add(error);
            }

            return record;
        }

        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            // Same pattern as the base class: fields get the unchanged parentFullName, and their
            // records are prefixed with this source's id.
            foreach (CxRALLookUpSourceField field in this.Fields)
            {
                IList validationErrors = field.ValidateAll(parentFullName);
                if (validationErrors != null)
                {
                    this.AddToContext(validationErrors);
                    validationRecords.AddRange(validationErrors);
                }
            }


            return (validationRecords.Count == 0 ? null : validationRecords);
        }
    }

    //=====================================================================
    public class CxRALField : CxRALObject
    {
        //---------------------------------------------------------
        private CxRunField m_Field;
        private string m_TmpExpression;

        //---------------------------------------------------------
        public bool IsPkField { get { return m_Field.IsPk; } }
        public bool IsActive { get { return m_Field.Active; } }
        public int FieldLength { get { return m_Field.Length; } }
        public double NullPercent { get { return (double)m_Field.NullPercent; } }

        //---------------------------------------------------------
        public string Expression
        {
            get
            {
                // A non-null TmpExpression always wins, even an empty one. Without it, a missing
                // or empty stored expression is returned as the literal text null, so callers
                // always get an expression string.
                if (TmpExpression == null)
                {
                    if (m_Field.Expression == null || m_Field.Expression == "")
                    {
                        return "null";
                    }
                    return m_Field.Expression;
                }
                return TmpExpression;
            }
        }

        //---------------------------------------------------------
        public string TmpExpression { get { return m_TmpExpression; } set { m_TmpExpression = value; } }

        //---------------------------------------------------------
        public CxRALField(CxRunField field, CxRALRepository repository)
            : base(field, repository)
        {
            m_Field = field;
            m_TmpExpression = null;
        }

        //---------------------------------------------------------
        public IxField GetIxField()
        {
            // Picks the most specific definition available: the target field, then the source
            // field, then the logical run field itself.
            if (m_Field.TargetField != null)
            {
                return m_Field.TargetField;
            }

            if (m_Field.SourceField != null)
            {
                return m_Field.SourceField;
            }
            return m_Field;
        }

        //---------------------------------------------------------
        public IxField GetTargetIxField()
        {
            return m_Field.TargetField;
        }

        //---------------------------------------------------------
        public IxField GetSourceIxField()
        {
            return m_Field.SourceField;
        }

        //---------------------------------------------------------
        public IxField GetLogicalIxField()
        {
            return m_Field;
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this);

            // Without a name no full name can be built, so only RAL_021 is reported, naming the
            // run that holds the field.
            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                ExResourceMsg errorMsg = ExResourceMsg.CreateMessage("RAL_021", "RUN_NAME", parentFullName);
                record.Errors.Add(errorMsg);

                return record;
            }

            string fullName = this.MakeFullName(parentFullName);
            // Only active fields need an expression; inactive fields may leave it empty.
            if (this.IsActive && CxValidationChecks.IsEmptyString(this.Expression))
            {
                ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_022", "FIELD_NAME", fullName);
                record.Errors.Add(error);
            }
            // NullPercent is on a 0 to 100 scale with both ends allowed: 100 passes, while -1 or
            // 100.5 adds RAL_023.
            if (this.NullPercent < 0 || this.NullPercent > 100)
            {
                ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_023", "FIELD_NAME", fullName);
                record.Errors.Add(error);
            }

            return record;
        }


        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            // A field has no children, so this is ValidateSelf with an empty record turned into
            // null.
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            return (validationRecords.Count == 0 ? null : validationRecords);
        }
    }

    //=====================================================================
    public class CxRALCustomFunction : CxRALObject
    {
        //---------------------------------------------------------
        private CxCustomFunction m_Function;
        private ArrayList m_Arguments;
        private ICollection m_TmpArgs;
        private bool m_IsGlobal;
        private string m_TmpExpression;

        //---------------------------------------------------------
        public bool IsGlobal { get { return m_IsGlobal; } }

        //---------------------------------------------------------
        public ICollection Args
        {
            get
            {
                // While set, TmpArgs replaces the stored arguments entirely. Otherwise argument
                // wrappers are built once from the definition and cached, and they stay cached
                // after TmpArgs is cleared.
                if (m_TmpArgs != null)
                {
                    return m_TmpArgs;
                }

                if (m_Arguments != null)
                {
                    return m_Arguments;
                }

                m_Arguments = new ArrayList();
                foreach (CxCustomFunctionArgument arg in m_Function.Args)
                {
                    m_Arguments.Add(new CxRALArgument(arg, this.Repository));
                }
                return m_Arguments;
            }
        }

        //---------------------------------------------------------
        public string Expression
        {
            get
            {
                // Unlike CxRALField, an empty stored expression is returned unchanged, so
                // ValidateSelf can report it as RAL_027.
                if (m_TmpExpression == null)
                {
                    return m_Function.Expression;
                }
                return m_TmpExpression;
            }
        }

        //---------------------------------------------------------
        public string TmpExpression { get { return m_TmpExpression; } set { m_TmpExpression = value; } }
        public ICollection TmpArgs { get { return m_TmpArgs; } set { m_TmpArgs = value; } }

        //---------------------------------------------------------
        public CxRALCustomFunction(CxCustomFunction function, CxRALRepository repository, bool isGlobal)
            : base(function, repository)
        {
            m_Function = function;
            m_Arguments = null;
            m_IsGlobal = isGlobal;
            m_TmpExpression = null;
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this);

            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                ExResourceMsg errorMsg = null;
                // Non-global and global functions get different messages for a missing name:
                // RAL_026 and RAL_029.
                if (!m_IsGlobal)
                {
                    errorMsg = ExResourceMsg.CreateMessage("RAL_026", "PROJECT_NAME", parentFullName);
                }
                else
                {
                    errorMsg = ExResourceMsg.CreateMessage("RAL_029", "PROJECT_NAME", parentFullName);
                }
                record.Errors.Add(errorMsg);

                return record;
            }

            string fullName;
            // A global function appears in messages under its bare name, such as F rather than
            // [P].[F].
            if (m_IsGlobal)
            {
                fullName = this.Name;
            }
            else
            {
                fullName = this.MakeFullName(parentFullName);
            }

            if (CxValidationChecks.IsEmptyString(this.Expression))
            {
                ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_027", "FUNCTION_NAME", fullName);
                record.Errors.Add(error);
            }

            return record;
        }

        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                return (validationRecords.Count == 0 ? null : validationRecords);
            }

            // Arguments are named under MakeFullName(parentFullName) whatever the global flag, and
            // their records are prefixed with this function's id.
            string fullName = this.MakeFullName(parentFullName);

            IList argErrors;
            foreach (CxRALArgument arg in this.Args)
            {
                argErrors = arg.ValidateAll(fullName);
                if (argErrors != null)
                {
                    this.AddToContext(argErrors);
                    validationRecords.AddRange(argErrors);
                }
            }

            return (validationRecords.Count == 0 ? null : validationRecords);
        }
    }

    //=====================================================================
    public class CxRALSequence : CxRALObject
    {
        //---------------------------------------------------------
        private CxSequence m_Sequence;

        //---------------------------------------------------------
        public long StartValue { get { return m_Sequence.Start; } }
        public int Step { get { return m_Sequence.Step; } set { m_Sequence.Step = value; } }
        /// <summary>
        /// CurrentValue locks on the same object as NextValue, so a read or write cannot interleave
        /// with an increment.
        /// </summary>
        public long CurrentValue { get { lock (this) { return m_Sequence.CurrentValue; } } set { lock (this) { m_Sequence.CurrentValue = value; } } }
        
        //---------------------------------------------------------
        public long NextValue
        {
            get
            {
                lock (this)
                {
                    // The first call returns Start and marks the sequence used; each later call
                    // adds Step first. With Start 10 and Step 5, calls return 10, 15, 20. Once the
                    // sequence is used, setting CurrentValue moves the point the next increment
                    // starts from.
                    if (m_Sequence.IsUsed == false)
                    {
                        m_Sequence.CurrentValue = m_Sequence.Start;
                        m_Sequence.IsUsed = true;
                    }
                    else
                    {
                        m_Sequence.CurrentValue += this.Step;
                    }

                    return m_Sequence.CurrentValue;
                }
            }
        }

        //---------------------------------------------------------
        public CxRALSequence(CxSequence sequence, CxRALRepository repository)
            : base(sequence, repository)
        {
            m_Sequence = sequence;
        }

        //---------------------------------------------------------
        public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
        {
            CxRALValidationResultRecord record = new CxRALValidationResultRecord(this);

            if (CxValidationChecks.IsEmptyString(this.Name))
            {
                ExResourceMsg errorMsg = ExResourceMsg.CreateMessage("RAL_041", "PROJECT_NAME", parentFullName);
                record.Errors.Add(errorMsg);

                return record;
            }

            string fullName = this.MakeFullName(parentFullName);
            string error = "";
            // The name must pass the JScript name check; the reason text it gives back goes into
            // RAL_042 as the ERROR parameter.
            if (!CxDGUtils.IsValidJScriptName(this.Name, out error, false))
            {
                ExResourceMsg errorMsg = ExResourceMsg.CreateMessage("RAL_042", "SEQUENCE_NAME", fullName, "ERROR", error);
                record.Errors.Add(errorMsg);
            }

            return record;
        }

        //---------------------------------------------------------
        public override IList ValidateAll(string parentFullName)
        {
            CxEngineValidationResultRecord result = this.ValidateSelf(parentFullName);
            ArrayList validationRecords = new ArrayList();
            if (!result.IsEmpty)
            {
                validationRecords.Add(result);
            }

            return (validationRecords.Count == 0 ? null : validationRecords);
        }
    }

    //=====================================================================
    public abstract class CxRALFlowObject : CxRALObject
    {
        //---------------------------------------------------------
        private IxFlowObject m_Obj;
        private CxRALFlow m_Flow;
        private string m_TmpGlobals;
        private int m_TotalRecordCount;
        private ICollection m_Forerunners;
        /// <summary>
        /// Static and shared by all flow objects, keyed by ObjectId; a later instance with the same
        /// id replaces the earlier entry.
        /// </summary>
        private static Hashtable m_FlowObjects;

        //---------------------------------------------------------
        public override string ObjectId { get { return m_Obj.Id; } }
        public override string Name { get { return m_Obj.Name; } }
        public bool IsActive { get { return m_Obj.IsActiveInFlow; } }
        public int TotalRecordCount { get { return m_TotalRecordCount; } set { m_TotalRecordCount = value; } }

        //---------------------------------------------------------
        public bool IsPseudoRandom
        {
            get
            {
                // Pseudo-randomness is inherited: true if this object sets it, otherwise whatever
                // the enclosing flow reports, which may in turn defer to its own flow.
                if (m_Obj.IsPseudoRandom == true)
                {
                    return true;
                }
                if (m_Obj.Flow == null)
                {
                    return false;
                }
                return (this.Flow).IsPseudoRandom;
            }
        }

        //---------------------------------------------------------
        public virtual string Globals
        {
            get
            {
                // TmpGlobals overrides the stored globals for as long as it is non-null.
                if (TmpGlobals == null)
                {
                    return m_Obj.Globals;
                }
                return TmpGlobals;
            }
        }

        //---------------------------------------------------------
        public virtual CxRALSequence[] Sequences
        {
            get
            {
                // Base flow objects own no sequences; the empty array spares callers a null check.
                return new CxRALSequence[0];
            }
        }

        //---------------------------------------------------------
        public string TmpGlobals { get { return m_TmpGlobals; } set { m_TmpGlobals = value; } }

        //---------------------------------------------------------
        public CxRALFlow Flow
        {
            get
            {
                // The owning flow is wrapped once and cached; with no owning flow the result is
                // null on every call.
                if (m_Obj.Flow == null)
                {
                    return null;
                }
                if (m_Flow == null)
                {
                    m_Flow = this.ConvertFlow(m_Obj.Flow);
                }
                return m_Flow;
            }
        }

        //---------------------------------------------------------
        public ICollection Forerunners
        {
            get
            {
                // Forerunner wrappers are built on first access and cached. Building them creates
                // new CxRALFlow and CxRALRun objects, which register themselves and so replace any
                // table entries that have the same ids.
                if (m_Forerunners == null)
                {
                    m_Forerunners = this.ConvertFlowObjects(m_Obj.ForerunnersFlowObjects);
                }
                return m_Forerunners;
            }
        }

        //---------------------------------------------------------
        public CxRALFlowObject(IxFlowObject obj, CxRALRepository repository)
            : base(null, repository)
        {
            m_Obj = obj;
            m_TmpGlobals = null;
            if (m_FlowObjects == null)
            {
                m_FlowObjects = new Hashtable();
            }
            // Registration reads this.ObjectId, which is overridden to use m_Obj, so m_Obj must
            // already be assigned at this point.
            m_FlowObjects[this.ObjectId] = this;
        }

        //---------------------------------------------------------
        public static CxRALFlowObject FindFlowObject(string objectId)
        {
            // Returns null for an id that was never registered, since a Hashtable yields null for
            // a missing key.
            return (CxRALFlowObject)m_FlowObjects[objectId];
        }

        //---------------------------------------------------------
        protected ICollection ConvertFlowObjects(ICollection objects)
        {
            ArrayList flowObjects = new ArrayList();
            // Only batches and runs are converted, and other flow object types are left out of the
            // result; batches are wrapped with a null expression validator.
            foreach (IxFlowObject obj in objects)
            {
                if (obj is CxBatch)
                {
                    flowObjects.Add(new CxRALFlow(((CxBatch)obj), this.Repository, (IxExpressionValidator)null));
                }
                else if (obj is CxRun)
                {
                    flowObjects.Add(new CxRALRun(((CxRun)obj), this.Repository));
                }
            }
            return flowObjects;
        }

        //---------------------------------------------------------
        private CxRALFlow ConvertFlow(IxFlow flow)
        {
            // Any flow that is not a batch is taken to be a project; another IxFlow type fails the
            // cast with InvalidCastException.
            if (flow is CxBatch)
            {
                return new CxRALFlow((CxBatch)flow, this.Repository);
            }
            return new CxRALProject((CxProject)flow, this.Repository);
        }
    }
}
