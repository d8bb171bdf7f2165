/*
 * Models a lookup repository object that owns a single source child. Its generation settings are
 * kept in the base indexer, while source details are read through the Source property, which finds
 * that child on every access. The static MakeLookup overloads create a lookup in a project's
 * LookUps folder, give it a unique name, initialise its source and set its return type.
 * CreateLookUp and FindIdenticalLookUp reuse an equivalent existing lookup by merging fields into
 * it. EditFields, PostFields and CancelFields share m_FieldsTable: open the table with EditFields,
 * then close it with either PostFields or CancelFields. GetInitState turns the source into
 * per-field tree paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.DataGenerator.Utils;
using DalvoTra.DataGenerator.Functions;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxLookUp : CxDGRepositoryObject, IxDGExpression, IxSynchronizeable
    {
        /// <summary>
        /// Holds a children table for the source's fields while an edit session is open and is null
        /// otherwise. EditFields opens only when this is null, so a second EditFields call does
        /// nothing until PostFields or CancelFields clears it.
        /// </summary>
        protected CxRepositoryObjectsTable m_FieldsTable;

        #region PROPERTIES

        public bool IsMeasured
        {
            get { return (bool)this["IsMeasured"]; }
            set { this["IsMeasured"] = value; }
        }

        public bool IsAutoScrolled
        {
            get { return (bool)this["IsAutoScrolled"]; }
            set { this["IsAutoScrolled"] = value; }
        }

        public bool IsCached
        {
            get { return (bool)this["IsCached"]; }
            set { this["IsCached"] = value; }
        }

        public bool IsUnique
        {
            get { return (bool)this["IsUnique"]; }
            set { this["IsUnique"] = value; }
        }

        public Distribution Distribution
        {
            get {
                // The value is stored as the text of an Int16, and a missing value reads as 0. For
                // example, setting an enum whose numeric value is 2 stores "2", which reads back
                // as that enum member.
                object dist = this["Distribution"];
                if (dist == null)
                    dist = "0";
                return (Distribution)Convert.ToInt16(dist);
            }
            set { this["Distribution"] = Convert.ToInt16 (value).ToString (); }
        }

        /// <summary>
        /// Returns Undefined when there is no source child. The name, connection and source-name
        /// properties below return "" in the same case.
        /// </summary>
        public NxLookUpSourceType SourceType
        {
            get
            {
                if (Source == null)
                    return NxLookUpSourceType.Undefined;
                return Source.SourceType;
            }
        }

        public string SourceTypeName
        {
            get
            {
                if (Source == null)
                    return "";
                return Source.SourceTypeText;
            }
        }

        public string ConnectionName
        {
            get 
            { 
                if (Source == null)
                    return "";
                return Source.ConnectionName;
            }
        }

        public string SourceName
        {
            get 
            { 
                if (Source == null)
                    return "";
                return Source.SourceName;
            }
        }

        public int MinRunRecords
        {
            get { return (int)this["MinRunRecords"]; }
            set { this["MinRunRecords"] = value; }
        }

        public int MaxRunRecords
        {
            get { return (int)this["MaxRunRecords"]; }
            set { this["MaxRunRecords"] = value; }
        }

        public int SubsetPCT
        {
            get { return (int)this["SubsetPCT"]; }
            set { this["SubsetPCT"] = value; }
        }

        public NxLookUpReturnType ReturnType
        {
            get 
            {
                string strVal = (string)this["ReturnType"];
                return StringToReturnType(strVal);
            }
            set { this["ReturnType"] = ReturnTypeToString(value); }
        }

        /// <summary>
        /// The result is recomputed on every access. It is the first CxLookUpBaseSource among
        /// ActiveInEditModeObjects, or null.
        /// </summary>
        public CxLookUpBaseSource Source
        {
            get
            {
                foreach (CxRepositoryObject obj in ActiveInEditModeObjects)
                {
                    if (obj is CxLookUpBaseSource)
                        return (CxLookUpBaseSource)obj;
                }
                return null;
            }
        }

        #endregion

        #region INIT & OVERRIDES
        public CxLookUp(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }
        
        /// <summary>
        /// Turning IsMeasured off forces MinRunRecords and MaxRunRecords to 1, each only if that
        /// property exists. The check reads the property's current value, not newValue.
        /// </summary>
        protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
        {
            if (property.Name == "IsMeasured")
            {
                if (!(bool)property.Value)
                {
                    CxAbstractProperty prop = FindProperty("MinRunRecords");
                    if (prop != null)
                        prop.Value = 1;
                    prop = FindProperty("MaxRunRecords");
                    if (prop != null)
                        prop.Value = 1;
                }
            }
            base.DoOnPropertyChanged(property, oldValue, newValue);
        }

        /// <summary>
        /// MinRunRecords, MaxRunRecords and Distribution are editable exactly when IsMeasured is
        /// true. If the object has no IsMeasured property, the base rule decides.
        /// </summary>
        protected override bool GetIsPropertyReadOnly(CxAbstractProperty prop, bool currentValue)
        {
            if (prop.Name == "MinRunRecords" || prop.Name == "MaxRunRecords" || prop.Name == "Distribution")
            {
                CxAbstractProperty isMeasuredProp = this.FindProperty("IsMeasured");
                if (isMeasuredProp != null)
                {
                    if ((bool)isMeasuredProp.Value)
                        return false;
                    return true;
                }
            }
            return base.GetIsPropertyReadOnly(prop, currentValue);
        }

        /// <summary>
        /// Ensures a new lookup starts with a base-class source child.
        /// </summary>
        public override void CreatePredefinedChildren()
        {
            base.CreatePredefinedChildren();
            SetSourceClassCode("DGBaseLookUpSource");
        }
        #endregion

        /// <summary>
        /// The SourceType property shows the source's type text rather than the enum value.
        /// </summary>
        protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
        {
            if (prop.Name == "SourceType")
                return SourceTypeName;
            if (prop.Name == "ConnectionName")
                return ConnectionName;
            if (prop.Name == "SourceName")
                return SourceName;

            return base.GetPropertyCalculatedValue(prop);
        }

        #region Static Lookup

        /// <summary>
        /// Only the exact strings "SEQUENTIAL" and "RANDOM" are accepted. Null or any other text,
        /// including other casing, throws.
        /// </summary>
        private NxLookUpReturnType StringToReturnType(string str)
        {
            if (str == "SEQUENTIAL")
                return NxLookUpReturnType.Sequential;
            if (str == "RANDOM")
                return NxLookUpReturnType.Random;
            
            throw new Exception("Unsupported lookup type.");
        }
 
        /// <summary>
        /// Every value other than Sequential is stored as "RANDOM".
        /// </summary>
        private string ReturnTypeToString(NxLookUpReturnType returnType)
        {
            switch (returnType)
            {
                case NxLookUpReturnType.Sequential:
                    return "SEQUENTIAL";
                default:
                    return "RANDOM";
            }
        }
        #endregion

        #region IxDGExpression Members
        /// <summary>
        /// Returns an empty list when there is no source or field collection. Fields with an empty
        /// ParameterName are left out.
        /// </summary>
        public IList ParameterNames
        {
            get 
            {
                ArrayList parNames = new ArrayList ();
                if (Source != null && Source.Fields != null)
                {
                    foreach (CxLookUpSourceField field in Source.Fields)
                    {
                        if (CxUtils.NotEmpty (field.ParameterName))
                            parNames.Add(field.ParameterName);
                    }
                }
                return parNames;
            }
        }

        public string Comment
        {
            get { return (string)this["Comment"]; }
            set { this["Comment"] = value; }
        }

        public string ExpressionDescription
        {
            get { return GetPropertyListDescription("\n", true); }
        }

        string IxDGExpression.Name
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        public virtual string GetSignature()
        {
            return Name;
        }
        #endregion

        /// <summary>
        /// Returns the argument when no equivalent lookup exists. Otherwise the argument's fields
        /// are merged into the first equivalent lookup, which is returned instead. Adding a
        /// returned new lookup to the collection is up to the caller.
        /// </summary>
        public static CxLookUp CreateLookUp(CxLookUp lookUp, ICollection lookUps)
        {
            CxLookUp identicalLookUp = FindIdenticalLookUp(lookUp, lookUps);
            if (identicalLookUp == null)
                return lookUp;
            identicalLookUp.MergeFields(lookUp);
            return identicalLookUp;
        }

        /// <summary>
        /// Returns null for a null lookup or when nothing matches. Every item in the collection
        /// must be a CxLookUp, because the foreach cast throws on any other type.
        /// </summary>
        public static CxLookUp FindIdenticalLookUp(CxLookUp lookUp, ICollection lookUps)
        {
            if (lookUp != null)
            {
                foreach (CxLookUp tmpLookUp in lookUps)
                {
                    if (lookUp.IsIdenticalTo(tmpLookUp))
                        return tmpLookUp;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the lookup-level settings first and then the two sources. Both lookups
        /// therefore need a source.
        /// </summary>
        public bool IsIdenticalTo(CxLookUp lookUp)
        {
            if (!IsPropertyIdentical(lookUp))
                return false;
            if (!this.Source.IsPropertyIdentical(lookUp.Source))
                return false;
            return true;
        }

        /// <summary>
        /// Field names are matched case-insensitively through ToUpper. For example, if this source
        /// has "ID" and "Name" and the other has "name" and "City", only "City" is added to this
        /// source's fields folder.
        /// </summary>
        public void MergeFields(CxLookUp lookUp)
        {
            foreach (CxLookUpSourceField lkpField in lookUp.Source.Fields)
            {
                bool fieldIsFound = false;
                foreach (CxLookUpSourceField tField in this.Source.Fields)
                {
                    if (tField.Name.ToUpper() == lkpField.Name.ToUpper())
                    {
                        fieldIsFound = true;
                        break;
                    }
                }

                if (!fieldIsFound)
                    this.Source.FieldsFolder.AddChild(lkpField);
            }
        }

        /// <summary>
        /// Compares exactly five settings: IsAutoScrolled, SourceType, MinRunRecords, MaxRunRecords
        /// and ReturnType. IsMeasured, IsCached, IsUnique, SubsetPCT and Distribution do not affect
        /// equivalence.
        /// </summary>
        private bool IsPropertyIdentical(CxLookUp lookUp)
        {
            if (this.IsAutoScrolled != lookUp.IsAutoScrolled)
                return false;
            if (this.SourceType != lookUp.SourceType)
                return false;
            if (this.MinRunRecords != lookUp.MinRunRecords)
                return false;
            if (this.MaxRunRecords != lookUp.MaxRunRecords)
                return false;
            if (this.ReturnType != lookUp.ReturnType)
                return false;
            return true;
        }

        #region Lookup Source

        /// <summary>
        /// Adds a child of the given class and names it "LookUpSource".
        /// </summary>
        protected CxLookUpBaseSource CreateSource(string classCd)
        {
            CxLookUpBaseSource src = (CxLookUpBaseSource)AddChild(classCd);
            src.Name = "LookUpSource";
            return src;
        }

        // Delete this lookups' source
        protected void DeleteSource()
        {
            if (Source != null)
                Source.Delete();
        }

        /// <summary>
        /// Replaces the source only when its class code differs. An existing source of the
        /// requested class is kept with its current state.
        /// </summary>
        protected void SetSourceClassCode(string sourceClassCd)
        {
            if (Source != null)
            {
                if (Source.ClassCd != sourceClassCd)
                {
                    DeleteSource();
                    CreateSource(sourceClassCd);
                }
            }
            else
            {
                CreateSource(sourceClassCd);
            }
        }

        /// <summary>
        /// Forces a base-class source before initialising it from the record set and the field
        /// names.
        /// </summary>
        public void InitSource(CxAbstractRecordSet recordSet, IList fieldNames)
        {
            SetSourceClassCode("DGBaseLookUpSource");
            if (Source is CxLookUpBaseSource)
            {
                Source.Init(recordSet, fieldNames);
            }
        }

        /// <summary>
        /// Fetches the record set described by the description from the connection and initialises
        /// the source from it.
        /// </summary>
        public void InitSource (CxAbstractNativeConnection connection, CxDbObjectDescription description, IList fieldNames)
        {
            CxAbstractRecordSet recSet = connection.GetObject (description);
            InitSource (recSet, fieldNames);
        }

        /// <summary>
        /// Switches the source to the query class. Init is called only when the resulting source
        /// really is a CxLookUpQuerySource.
        /// </summary>
        public void InitSource (CxAbstractConnection connection, string queryText)
        {
            SetSourceClassCode("DGLookUpQuerySource");
            if (Source is CxLookUpQuerySource)
            {
                ((CxLookUpQuerySource)Source).Init (connection, queryText);
            }
        }

        /// <summary>
        /// Returns null, and creates nothing, when the connection yields no record set for
        /// tableName. The optional description initialises that record set first. The new lookup's
        /// name comes from tableNameDisplay and is made unique among the folder's children, with
        /// the lookup itself excluded from the clash check.
        /// </summary>
        public static CxLookUp MakeLookup(CxProject project, CxAbstractNativeConnection conn, string tableName, string tableNameDisplay, IList fieldsList, CxDbObjectDescription objDesc, NxLookUpReturnType returnType)
        {
            CxAbstractNativeRecordSet items = (CxAbstractNativeRecordSet)conn.GetObject(tableName);
            if (items != null)
            {
                if (objDesc != null)
                    items.Init(objDesc);

                CxRepositoryObject lkpsFolder = project.LookUpsFolder;
                CxLookUp lkpObj = (CxLookUp)lkpsFolder.NewChild("DGProjectLookUp");
                lkpObj.Name = GetLookupName(lkpsFolder, tableNameDisplay, lkpObj);
                lkpObj.InitSource(items, fieldsList);
                lkpObj.ReturnType = returnType;
                return lkpObj;
            }
            return null;
        }

        public static CxLookUp MakeLookup(CxProject project, CxAbstractNativeConnection conn, string tableName, string tableNameDisplay, IList fieldsList, CxDbObjectDescription objDesc)
        {
            // The return type defaults to Random.
            return MakeLookup(project, conn, tableName, tableNameDisplay, fieldsList, objDesc, NxLookUpReturnType.Random);
        }

        public static CxLookUp MakeLookup(CxProject project, CxAbstractNativeConnection conn, string tableName, string tableNameDisplay, IList fieldsList)
        {
            return MakeLookup(project, conn, tableName, tableNameDisplay, fieldsList, null);
        }

        /// <summary>
        /// The custom list is passed to InitSource together with the field list. The lookup is
        /// named from the list's name, made unique within the folder.
        /// </summary>
        public static CxLookUp MakeLookup(CxProject project, CxCustomList customList, IList fieldsList, NxLookUpReturnType returnType)
        {
            CxRepositoryObject lkpsFolder = project.LookUpsFolder;
            CxLookUp lkpObj = (CxLookUp)lkpsFolder.NewChild("DGProjectLookUp");
            lkpObj.Name = GetLookupName(lkpsFolder, customList.Name, lkpObj);
            lkpObj.InitSource (customList, fieldsList);
            lkpObj.ReturnType = returnType;
            return lkpObj;
        }

        public static CxLookUp MakeLookup (CxProject project, CxCustomList customList, IList fieldsList)
        {
            return MakeLookup(project, customList, fieldsList, NxLookUpReturnType.Random);
        }

        /// <summary>
        /// When there is no folder, the requested name is used unchanged.
        /// </summary>
        private static string GetLookupName(CxRepositoryObject lookupsFolder, string name, CxRepositoryObject excludedObject)
        {
            if (lookupsFolder == null)
                return name;
            return lookupsFolder.GetUniqueChildName(name, excludedObject);
        }

        /// <summary>
        /// Posts every descendant that is not yet posted, in the pre-order from GetChildren, so
        /// each parent is posted before its children.
        /// </summary>
        public static void PostChildren(CxRepositoryObject obj)
        {
            ArrayList children = (ArrayList)GetChildren (obj);
            for (int i = 0; i < children.Count; ++i)
            {
                CxRepositoryObject childObj = (CxRepositoryObject)children[i];
                if (!childObj.IsPosted)
                    childObj.Post();
            }
        }

        public static void PostObjectWithChildren (CxRepositoryObject obj)
        {
            // The object is posted before its descendants.
            obj.Post ();
            PostChildren (obj);
        }

        /// <summary>
        /// Flattens the whole subtree in pre-order. For example, A with children B (which has child
        /// C) and D yields B, C, D. A null object yields an empty list.
        /// </summary>
        public static ICollection GetChildren(CxRepositoryObject obj)
        {
            ArrayList children = new ArrayList();
            if (obj != null && obj.Objects != null)
            {
                foreach (CxRepositoryObject childObj in obj.Objects)
                {
                    children.Add(childObj);
                    children.AddRange(GetChildren(childObj));
                }
            }
            return children;
        }

        /// <summary>
        /// Same traversal as GetChildren, but only over ActiveObjects at each level.
        /// </summary>
        public static ICollection GetActiveChildren(CxRepositoryObject obj)
        {
            ArrayList children = new ArrayList();
            if (obj != null && obj.ActiveObjects != null)
            {
                foreach (CxRepositoryObject childObj in obj.ActiveObjects)
                {
                    children.Add(childObj);
                    children.AddRange(GetActiveChildren(childObj));
                }
            }
            return children;
        }
        #endregion

        #region FieldsTable
        // Use a local fields table instead of the repository fields table.
        // After Fields editting is done call PostFields.
        public void EditFields ()
        {
            if (Source != null && Source.FieldsFolder != null && m_FieldsTable == null)
            {
                m_FieldsTable = Source.FieldsFolder.CreateChildrenTable ();
                if (m_FieldsTable != null)
                    m_FieldsTable.Edit ();
            }
        }

        /// <summary>
        /// Commits pending edits if the table is still in edit state, then disposes it and clears
        /// the field so a new session can start. Does nothing when no session is open.
        /// </summary>
        public void PostFields ()
        {
            if (Source != null && Source.FieldsFolder != null && m_FieldsTable != null)
            {
                if (m_FieldsTable.IsInEditState)
                    m_FieldsTable.Post ();
                Source.FieldsFolder.DisposeChildrenTable ();
                m_FieldsTable = null;
            }
        }

        /// <summary>
        /// Discards pending edits and then ends the session in the same way as PostFields.
        /// </summary>
        public void CancelFields ()
        {
            if (Source != null && Source.FieldsFolder != null && m_FieldsTable != null)
            {
                if (m_FieldsTable.IsInEditState)
                    m_FieldsTable.Cancel ();
                Source.FieldsFolder.DisposeChildrenTable ();
                m_FieldsTable = null;
            }
        }

        public bool GetFieldsEditState ()
        {
            return (m_FieldsTable != null && m_FieldsTable.IsInEditState);
        }

        #endregion

        #region tree functions
        /// <summary>
        /// Returns null when the lookup is null or its source name is empty. Otherwise it returns
        /// one path per field name: the source-location prefix followed by the field. For example,
        /// a prefix [Sales, dbo, Orders] with fields [Id, Total] gives [[Sales, dbo, Orders, Id],
        /// [Sales, dbo, Orders, Total]]. A null field list gives an empty list.
        /// </summary>
        public static IList GetInitState(CxLookUp lkp, IList fieldNames)
        {
            ArrayList retVal = new ArrayList();
            if (lkp != null)
            {
                string srcName = lkp.Source.SourceName;
                if (!CxUtils.IsEmpty(srcName))
                {
                    ArrayList initState = new ArrayList();
                    if (lkp.Source.SourceConnection is CxTextConnection)
                    {
                        // For text connections the prefix is just the source name.
                        initState.Add(srcName);
                    }
                    else
                    {
                        CxDbObjectDescription table = null;
                        if (lkp != null && lkp.Source != null &&
                            lkp.Source.SourceConnection != null &&
                            lkp.Source.SourceRecordSet != null)
                        {
                            //get the database name
                            CxSchemaDescription tmpSchemaDescr = ((CxAbstractNativeConnection)lkp.Source.SourceConnection).SchemaDescription;
                            // Searches the schema tree by catalog, owner and table name. The owner
                            // is "" for record sets that are not CxDbTable, and the first match is
                            // used.
                            string db = tmpSchemaDescr.ConnectionDescription.Catalog;
                            string owner = "";
                            if (lkp.Source.SourceRecordSet is CxDbTable)
                                owner = ((CxDbTable)lkp.Source.SourceRecordSet).Owner;
                            string tbl = lkp.Source.SourceRecordSet.Name;
                            //search through the schema description tree
                            IList list = tmpSchemaDescr.Search(new string[] { db, owner, tbl });
                            if (list != null && list.Count > 0)
                                table = (CxDbObjectDescription)list[0];
                        }
                        // If no table description was found, the prefix stays empty and each path
                        // holds only its field name.
                        if (table != null)
                        {
                            string dbName = "";
                            initState.Add(table.Name);
                            // Names are inserted at the front so the path reads outermost first.
                            // Empty parent names are skipped.
                            dbName = GetDbObjectName(table.Parent); //userName
                            if (!CxUtils.IsEmpty(dbName))
                                initState.Insert(0, dbName);
                            dbName = GetDbObjectName(table.Parent.Parent); //dbName (if available)
                            if (!CxUtils.IsEmpty(dbName))
                                initState.Insert(0, dbName);
                        }
                    }

                    if (fieldNames != null)
                    {
                        for (int i = 0; i < fieldNames.Count; ++i)
                        {
                            //add a list with [db][owner][table_name][fld_name]
                            ArrayList state = new ArrayList();
                            state.AddRange(initState);
                            state.Add((string)fieldNames[i]);
                            retVal.Add(state);
                        }
                    }
                    return retVal;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns "" for anything that is not a schema object description. Table descriptions use
        /// FullName, and all others use Name.
        /// </summary>
        public static string GetDbObjectName(object obj)
        {
            if (obj != null && obj is CxDbObjectDescription)
            {
                CxDbObjectDescription tmpDescr = (CxDbObjectDescription)obj;
                if (tmpDescr.Type == NxDbSchemaObjectType.Table)
                    return tmpDescr.FullName;
                return tmpDescr.Name;
            }
            return "";
        }
        #endregion

        #region IxSynchronizeable Members

        /// <summary>
        /// Always reports success and leaves the validation list untouched.
        /// </summary>
        public virtual bool Synchronize(IList validationResult)
        {
            return true;
        }

        #endregion
    }
}
