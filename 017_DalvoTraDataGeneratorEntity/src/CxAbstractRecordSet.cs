/*
 * Abstract base for a repository-held record set that owns a fields folder and a constraints
 * folder, shows them as filtered lists of active children, and opens readers, inserters and
 * updaters through a lazily cached writer connection. Structure edits go through AddField,
 * RemoveField and their constraint counterparts, which flag the object modified. The first move
 * into the modified state walks referencing objects, and the move back out pushes the clean state
 * down to each field and constraint. Init copies name, comment, fields and constraints from
 * another record set, creating the constraints folder first. The static SortRecordSetByReference
 * orders record sets so that referenced ones come before those referring to them, and reports
 * reference cycles as text.
 */
using System;
using System.Data;
using System.Collections;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.BaseEntityClasses;
using DalvoTra.Data;
using DalvoTra.Data.DemoProvider;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Utils;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public abstract class CxAbstractRecordSet : CxDGRepositoryObject, IxMessager, IxReadable, IxFieldsContainer
	{
		/// <summary>
		/// Cache for the connection built by GetWriterConnection; GetFinalConnection fills and
		/// rewraps it, and DisposeWriterConnection closes and clears it so the next access builds a
		/// new one.
		/// </summary>
		protected DalvoTra.Data.CxAbstractConnection m_WriterConnection = null;
		/// <summary>
		/// Array positions double as NxRecordSetType values in both GetRecordSetTypeByName and
		/// GetRecordSetTypeName, so the order here must match the enum's integer values.
		/// </summary>
		protected static string[] m_RecordSetTypeNames = new string[] {"Table", "FlatFile", "Run", "CustomList", "LookUp"};
		// Events implementation
  public event RecordSetOperationMessageHandler OnInfoMessage;
	public event RecordSetOperationMessageHandler OnDetailMessage;
	public event RecordSetOperationStateHandler OnProgressMessage;

		public CxAbstractRecordSet(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}

		protected abstract string GetText();

		#region Extension points
		public virtual string GetFullName()
		{
			return Name;
		}

		public virtual string GetEncodedName()
		{
			return this.Name;
		}

		public virtual string[] GetSearchEncodedNames()
		{
			return new string[] {GetEncodedName()};
		}

		public virtual string GetPhysicalStorageFullName()
		{
			return Name;
		}

		public virtual string GetScreenName()
		{
			return FullName;
		}

		/// <summary>
		/// True only when a fields folder exists and holds at least one active or edit-mode active
		/// object; an empty folder counts as not initialized.
		/// </summary>
		public virtual bool GetIsInitialized()
		{
			return this.FieldsFolder != null && 
				(this.FieldsFolder.ActiveObjects.Length > 0 ||
				this.FieldsFolder.ActiveInEditModeObjects.Length > 0);
		}
		#endregion

		/// <summary>
		/// The loop walks the new list built by GetFields, so deleting children does not alter the
		/// list being enumerated.
		/// </summary>
		protected void ClearFields()
		{
			if(this.FieldsFolder != null)
			{
				foreach (CxAbstractField fld in Fields)
				{
					this.RemoveField(fld);
				}
			}
		}

		protected void ClearConstraints()
		{
			if(this.ConstraintsFolder != null)
			{
				foreach (CxAbstractRecordSetConstraint constraint in Constraints)
				{
					this.RemoveConstraint(constraint);
				}
			}
		}

		/// <summary>
		/// Sets IsObsolete on every object returned by FindAllReferences that is itself a record
		/// set; other kinds of referencing objects are left alone.
		/// </summary>
		protected void MarkReferencesAsObsolete()
		{
			CxRepositoryObject[] refs = this.FindAllReferences(); 
			if (refs != null)
			{
				foreach(CxRepositoryObject objRef in refs)
				{
					if (objRef is CxAbstractRecordSet)
					{
						((CxAbstractRecordSet)objRef).IsObsolete = true;
					}
				}
			}
		}

		/// <summary>
		/// Only reports progress text, choosing "Synchronizing" over "Validating" when a
		/// synchronization is running, then defers all validation to the base class.
		/// </summary>
		protected override bool DoValidate(IList result, out bool childrenValidated)
		{
			if (CxDGRepositoryObject.IsProgressIndicating)
			{
				if (IsSynchronizing && CxDGRepositoryObject.IsProgressIndicating)
				{			
					Repository.ProgressIndicator.SetProgressValue("Synchronizing " + this.FullName + "...");			
				}
				else
				{
					Repository.ProgressIndicator.SetProgressValue("Validating " + this.FullName + "...");
				}				
			}
			return base.DoValidate (result, out childrenValidated);
		}

		protected override void DoBeforeSave()
		{
			if (CxDGRepositoryObject.IsProgressIndicating)
			{
				Repository.ProgressIndicator.SetProgressValue("Saving " + this.FullName + "...");
			}
			base.DoBeforeSave();
		}

		protected override void DoBeforeLoadChildren()
		{
			if (CxDGRepositoryObject.IsProgressIndicating)
			{
				Repository.ProgressIndicator.SetProgressValue("Loading " + this.FullName + "...");
			}
			base.DoBeforeLoadChildren ();
		}

		protected override void DoOnDeleted(bool toBeDisposed)
		{
			if (CxDGRepositoryObject.IsProgressIndicating)
			{
				Repository.ProgressIndicator.SetProgressValue("Deleting " + this.FullName + "...");
			}
			base.DoOnDeleted (toBeDisposed);
		}

		/// <summary>
		/// Acts only on transitions: going from clean to modified walks referencing record sets,
		/// and going from modified to clean first clears the flag on every active constraint and
		/// field, before the base class records the new state.
		/// </summary>
		protected override void SetModificationState(bool newState)
		{
			if (newState && !IsDGObjectModified)
			{
				this.MarkReferencesAsObsolete();
			}

			if (!newState && this.IsDGObjectModified)
			{
				if (this.ConstraintsFolder != null)
				{
					foreach (CxAbstractRecordSetConstraint constraint in Constraints)
					{
						constraint.IsDGObjectModified = newState;
					}
				}
				
				if (this.FieldsFolder != null)
				{
					foreach (CxAbstractField field in Fields)
					{
						field.IsDGObjectModified = newState;
					}
				}
			}
			base.SetModificationState (newState);
		}

		/// <summary>
		/// Constraints are removed before fields.
		/// </summary>
		public void Clear()
		{
			this.ClearConstraints();
			this.ClearFields();
		}
		#region IxFieldsContainer Members

		public virtual IList GetFields()
		{
			IList fields = new ArrayList();
			if (FieldsFolder != null)
			{
				foreach (CxAbstractField field in FieldsFolder.Objects)
				{
					if (field.IsActive || field.IsActiveInEditMode)
					{
						fields.Add(field);
					}
				}
			}

			return fields;
		}

		/// <summary>
		/// Comparison ignores case through ToUpper on both sides, and the first match wins; a null
		/// list or empty name returns null without scanning.
		/// </summary>
		public static IxField FindField(IList fields, string fieldName)
		{
			if (fields != null && CxUtils.NotEmpty(fieldName))
			{
				foreach (IxField fld in fields)
				{
					if (CxUtils.NotEmpty(fld.Name) && fld.Name.ToUpper() == fieldName.ToUpper())
					{
						return fld;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches only active or edit-mode active fields, so an inactive field with the same name
		/// is not found.
		/// </summary>
		public CxAbstractField GetField(string fieldName)
		{
			return (CxAbstractField)FindField(GetFields(), fieldName);
		}

		/// <summary>
		/// Flags the record set modified before creating the child, so referencing record sets are
		/// walked on the first structural change.
		/// </summary>
		public virtual CxAbstractField AddField()
		{
			IsDGObjectModified = true;
			return (CxAbstractField)FieldsFolder.AddChild();
		}

		/// <summary>
		/// An empty name creates nothing and returns null.
		/// </summary>
		public virtual CxAbstractField AddField(string fieldName)
		{
			CxAbstractField res = null;
			if (!CxUtils.IsEmpty(fieldName))
			{
				res = AddField();
				if (res != null)
				{
					res.Name = fieldName;
				}
			}
			return res;
		}

		/// <summary>
		/// C# overload resolution picks this version for arguments typed as IxField, as InitFields
		/// passes, and the CxAbstractField version below for arguments typed as CxAbstractField.
		/// </summary>
		public virtual CxAbstractField AddField(IxField baseField)
		{
			CxAbstractField res = null;
			if (baseField != null)
			{
				res = AddField();
				if (res != null)
				{
					res.Init(baseField);
				}
			}
			return res;
		}

		public virtual CxAbstractField AddField(CxAbstractField baseField)
		{
			CxAbstractField res = null;
			if (baseField != null)
			{
				res = AddField();
				if (res != null)
				{
					res.Init(baseField);
				}
			}
			return res;
		}

		/// <summary>
		/// A null field is ignored, which makes RemoveField(string) a no-op for a name that does
		/// not match an active field.
		/// </summary>
		public void RemoveField(CxAbstractField field)
		{
			if (field != null)
			{
				field.DeleteWithReferences();
				IsDGObjectModified = true;
			}
		}

		public void RemoveField(string fieldName)
		{
			RemoveField(GetField(fieldName));
		}
		#endregion

		#region IxConstraintsContainer Members

		/// <summary>
		/// Case-insensitive match over active constraints only; the first match wins, and an empty
		/// name returns null.
		/// </summary>
		public virtual CxAbstractRecordSetConstraint GetConstraint(string constraintName)
		{
			CxAbstractRecordSetConstraint res = null;
			if (!CxUtils.IsEmpty(constraintName))
			{
				foreach (CxAbstractRecordSetConstraint constr in GetConstraints())
				{
					if (!CxUtils.IsEmpty(constr.Name) && constr.Name.ToUpper() == constraintName.ToUpper())
					{
						res = constr;
						break;
					}
				}
			}
			return res;
		}

		public virtual IList GetConstraints()
		{
			IList retVal = new ArrayList();
			if (ConstraintsFolder != null)
			{
				foreach (CxAbstractConstraint constraint in ConstraintsFolder.Objects)
				{
					if (constraint.IsActive || constraint.IsActiveInEditMode)
					{
						retVal.Add(constraint);
					}
				}
			}
			return retVal;
		}

		public virtual CxAbstractRecordSetConstraint AddConstraint(string constraintClassCode)
		{          
			CxAbstractRecordSetConstraint res = null;
			if (!CxUtils.IsEmpty(constraintClassCode))
			{
				res = (CxAbstractRecordSetConstraint)ConstraintsFolder.AddChild(constraintClassCode);
			}
			return res;
		}

		/// <summary>
		/// Maps each supported type to the repository class code of its constraint; a type with no
		/// case here creates nothing and returns null.
		/// </summary>
		public virtual CxAbstractRecordSetConstraint AddConstraint(NxConstraintType constraintType)
		{          
			CxAbstractRecordSetConstraint newConstraint = null;
			switch(constraintType)
			{
				case NxConstraintType.Check:
					newConstraint = this.AddConstraint("DGCheckConstraint");
					break;
				case NxConstraintType.ForeignKey:
					newConstraint = this.AddConstraint("DGForeignKeyConstraint");
					break;
				case NxConstraintType.PrimaryKey:
					newConstraint = this.AddConstraint("DGPrimaryKeyConstraint");
					break;
				case NxConstraintType.Unique:
					newConstraint = this.AddConstraint("DGUniqueConstraint");
					break;
			}

			return newConstraint;
		}

		/// <summary>
		/// Creates a constraint of the same type as the source and then copies the source's
		/// settings into it through Init.
		/// </summary>
		protected virtual CxAbstractRecordSetConstraint AddConstraint(CxAbstractRecordSetConstraint baseConstraint)
		{          
			CxAbstractRecordSetConstraint res = null;
			if (baseConstraint != null)
			{
				res = AddConstraint(baseConstraint.ConstraintType);
				if (res != null)
				{
					res.Init(baseConstraint);
				}
			}
			return res;
		}

		public void RemoveConstraint(CxAbstractRecordSetConstraint constraint)
		{
			if (constraint != null)
			{
				constraint.DeleteWithReferences();
				IsDGObjectModified = true;
			}
		}

		public void RemoveConstraint(string constraintName)
		{
			RemoveConstraint(GetConstraint(constraintName));
		}
		#endregion

		#region IxInitializable Members

		/// <summary>
		/// A null fieldNames admits every field of the source; otherwise names are matched through
		/// IList.IndexOf, which is an exact Equals match, while the later matching in InitFields
		/// ignores case.
		/// </summary>
		public void InitFields(CxAbstractRecordSet recordSet, IList fieldNames)
		{
			if (recordSet != null && recordSet.Fields != null)
			{
				ArrayList allowedFields = new ArrayList();
				foreach(CxAbstractField fld in recordSet.Fields)
				{
					if (fieldNames == null || fieldNames.IndexOf(fld.Name) >= 0)
					{
                      allowedFields.Add(fld);
					}
				}

				InitFields(allowedFields);
			}
		}

		/// <summary>
		/// First pass updates each existing field whose name appears in the source and deletes the
		/// rest; second pass adds the source fields still missing. Example: own fields A, B and
		/// source fields B, C give B re-initialised, A removed and C added.
		/// </summary>
		public virtual void InitFields(IList fields)
		{
			if (fields != null)
			{
				IxField srcField;
				foreach (CxAbstractField fld in Fields)
				{
					srcField = FindField((IList)fields, fld.Name);
					if (srcField != null)
					{
						fld.Init(srcField);
					}
					else
					{
						RemoveField(fld);
					}
				}

				foreach (IxField srcFld in fields)
				{
					if (GetField(srcFld.Name) == null)
					{
						this.AddField(srcFld);
					}
				}
			}
		}

		public void InitFields(CxAbstractRecordSet recordSet)
		{
			InitFields(recordSet, null);
		}

		/// <summary>
		/// Same two-pass merge as InitFields, keyed by constraint name: matching constraints are
		/// re-initialised, unmatched ones removed, missing ones added with the source's type.
		/// </summary>
		public virtual void InitConstraints(CxAbstractRecordSet recordSet)
		{
			if (recordSet != null && recordSet.Constraints != null)
			{
				CxAbstractRecordSetConstraint srcConstraint;
				foreach (CxAbstractRecordSetConstraint consrt in Constraints)
				{
					srcConstraint = recordSet.GetConstraint(consrt.Name);
					if (srcConstraint != null)
					{
						consrt.Init(srcConstraint);
					}
					else
					{
						RemoveConstraint(consrt);
					}
				}

				foreach (CxAbstractRecordSetConstraint srcConstr in recordSet.Constraints)
				{
					if (GetConstraint(srcConstr.Name) == null)
					{
						this.AddConstraint(srcConstr);
					}
				}
			}
		}

		/// <summary>
		/// CreatePredefinedChildren runs first so the constraints folder exists before
		/// InitConstraints adds to it. Fields are always merged, while the name, comment and
		/// constraints follow the option flags.
		/// </summary>
		public virtual void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options)
		{
			CreatePredefinedChildren();
			
			if (recordSet != null)
			{
				if ((options & NxRecordSetInitOptions.Name) != 0)
				{
					// Renames when the own name is empty or differs, ignoring case, from the
					// source name; the new name comes from the parent connection so it stays
					// unique there, and without a parent connection the name is kept.
					if (CxUtils.IsEmpty(this.Name) || 
						(!CxUtils.IsEmpty(recordSet.Name) && Name.ToUpper() != recordSet.Name.ToUpper()))
					{
						if (Connection != null)
						{
							Name = Connection.GetRecordSetUniqueName(recordSet.Name, this);
						}
					}			   
				}
				
				if ((options & NxRecordSetInitOptions.Description) != 0)
				{
					Comment = recordSet.Comment;
				}
				
				InitFields (recordSet, fieldNames);
				
				if ((options & NxRecordSetInitOptions.Constraints) != 0)
				{
					InitConstraints (recordSet);
				}
			}
		}

		public void Init(CxAbstractRecordSet recordSet, NxRecordSetInitOptions options)
		{
			Init(recordSet, null, options);
		}

		public void Init(CxAbstractRecordSet recordSet, IList fieldNames)
		{
			Init(recordSet, fieldNames, NxRecordSetInitOptions.Default);
		}

		public void Init(CxAbstractRecordSet recordSet)
		{
			Init(recordSet, NxRecordSetInitOptions.Default);
		}

		#endregion

		#region IxRecordSet Members

		public virtual NxRecordSetType GetRecordSetType()
		{
			return NxRecordSetType.Table;
		}

		#endregion
		/// <summary>
		/// The property named "Text" is answered by the subclass's GetText; every other property
		/// falls through to the base class.
		/// </summary>
		protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
		{
			switch(prop.Name)
			{
				case "Text":
					return GetText();
				default:
					return base.GetPropertyCalculatedValue(prop);
			}
		}

        /// <summary>
        /// The constraints folder is added only when absent, so Init, which calls this on every
        /// run, does not create a second folder.
        /// </summary>
        public override void	CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();
			if (this.ConstraintsFolder == null)
			{
				base.AddStaticChild("DGAbstractRecordSetConstraintsFolder");		
			}
		}

		/// <summary>
		/// Case-sensitive lookup in the names array; an unknown name falls back to Table. Example:
		/// "Run" sits at index 2 and is returned as the enum value 2.
		/// </summary>
		public static NxRecordSetType GetRecordSetTypeByName(string recordSetTypeName)
		{
			NxRecordSetType res = NxRecordSetType.Table;
			if (Array.IndexOf(m_RecordSetTypeNames, recordSetTypeName) >= 0)
			{
				res = (NxRecordSetType)Array.IndexOf(m_RecordSetTypeNames, recordSetTypeName);
			}	
			return res;		
		}

		/// <summary>
		/// Scans only active or edit-mode active constraints; with no match an empty list is
		/// returned, never null.
		/// </summary>
		public IList GetConstraintsByType(NxConstraintType constraintType)
		{
			IList constraints = new ArrayList(0);
			foreach (CxAbstractRecordSetConstraint constr in Constraints)
			{
				if (constr.ConstraintType == constraintType)
				{
					constraints.Add(constr);
				}
			}
			return constraints;
		}

		/// <summary>
		/// Casts the enum to an index into the names array, so a value outside 0 to 4 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static string GetRecordSetTypeName(NxRecordSetType recordSetType)
		{
			return m_RecordSetTypeNames[(int)recordSetType];
		}
        #region IxMessager Members


        /// <summary>
        /// Each message method raises its event only when there are subscribers, so sending with no
        /// listeners does nothing.
        /// </summary>
        public void SendProgressMessage(CxWriterProgress progress)
        {
            if (OnProgressMessage != null)
            {
                OnProgressMessage(this, progress);
            }
        }

        public void SendInfoMessage(string mne, params string[] parameters)
        {
            if (OnInfoMessage != null)
            {
                OnInfoMessage(this, mne, parameters);
            }
        }

        public void SendDetailMessage(string mne, params string[] parameters)
        {
            if (OnDetailMessage != null)
            {
                OnDetailMessage(this, mne, parameters);
            }
        }

        /// <summary>
        /// Builds the exception from the resource mnemonic and parameters but does not throw it;
        /// the caller decides whether to throw.
        /// </summary>
        public System.Exception BuildErrorMessage(string mne, params string[] parameters)
        {
            return ExResourceMsg.CreateMessage(mne,parameters);
        }

		#endregion

		/// <summary>
		/// Defaults to false, which makes OpenReader, OpenInserter, OpenUpdater and the schema
		/// lookup return null until a subclass allows the operation.
		/// </summary>
		public virtual bool GetIsOperationAllowed(NxConnectionOpenType openType)
		{
			return false;
		}

		/// <summary>
		/// The lock keeps the lazy creation and the wrapping step from running twice at once. In
		/// debug mode the connection is wrapped once in a CxDemoConnection tagged with the data
		/// connection's Id, or this object's Id without one; outside debug mode an existing wrapper
		/// is unwrapped, so a mode change takes effect on the next access.
		/// </summary>
		protected virtual DalvoTra.Data.CxAbstractConnection GetFinalConnection()
		{
			lock (this)
			{
				if (m_WriterConnection == null)
				{
					m_WriterConnection = GetWriterConnection();
				}
				if (m_WriterConnection == null)
				{
					return null;
				}
				if (((CxDataGeneratorApplication)Application).DebugMode)
				{
					if (!(m_WriterConnection is CxDemoConnection))
					{
						string id = "";
						if (DataConnection != null)
						{
							id = DataConnection.Id;
						}
						else
						{
							id = this.Id;
						}
						m_WriterConnection = new CxDemoConnection(id, m_WriterConnection);
					}
				}
				else
				{
					if (m_WriterConnection is CxDemoConnection)
					{
						m_WriterConnection = ((CxDemoConnection)m_WriterConnection).OriginalConnection;
					}
				}
				return m_WriterConnection;
			}
		}

		protected virtual DalvoTra.Data.CxAbstractConnection GetWriterConnection()
		{
			return null;
		}

		protected virtual object GetWriterAdditionalData()
		{
			return null;
		}

		public virtual int GetRowCount()
		{
			return -1;
		}

		/// <summary>
		/// Passes the record set's own active fields as the column list plus an extra true flag,
		/// which the columns overload below does not pass.
		/// </summary>
		protected virtual IDataReader GetReader(int timeOut)
		{
			IDataReader res = null;
			if (this.WriterConnection != null)
			{
				res = this.WriterConnection.OpenReader(PhysicalStorageFullName, Fields, timeOut, WriterAdditionalData, true);
			}
			return res;
		}

		protected virtual IDataReader GetReader(ICollection columns, int timeOut)
		{
			IDataReader res = null;
			if (this.WriterConnection != null)
			{
				res = this.WriterConnection.OpenReader(PhysicalStorageFullName, columns, timeOut, WriterAdditionalData);
			}
			return res;
		}

		public IDataReader OpenReader(int timeOut)
		{
			if (GetIsOperationAllowed(NxConnectionOpenType.Reader) && this.WriterConnection != null)
			{
				return GetReader(timeOut);
			}
			return null;
		}

		public IDataReader OpenReader(ICollection columns, int timeOut)
		{
			if (GetIsOperationAllowed(NxConnectionOpenType.Reader) && this.WriterConnection != null)
			{
				return GetReader(columns, timeOut);
			}
			return null;
		}

		public ICollection CurrentSchema
		{
			get
			{
				return GetRecordSetSchema();
			}
		}

		public ICollection RegisteredColumns
		{
			get
			{
				return Fields;
			}
		}

		/// <summary>
		/// Fetched from the connection on each access to CurrentSchema, so it shows the storage's
		/// current layout rather than the registered fields.
		/// </summary>
		protected virtual ICollection GetRecordSetSchema()
		{
			if (GetIsOperationAllowed(NxConnectionOpenType.Reader) && this.WriterConnection != null)
			{
				return this.WriterConnection.GetSchema(PhysicalStorageFullName, WriterAdditionalData);
			}

			return null;
		}

		protected virtual IxStorageModifier GetInserter(ICollection columns)
		{
			IxStorageModifier res = null;
			if (this.WriterConnection != null)
			{
				res = this.WriterConnection.OpenInserter(PhysicalStorageFullName, columns, WriterAdditionalData);
			}
			return res;
		}

		public IxStorageModifier OpenInserter(ICollection columns)
		{
			if (GetIsOperationAllowed(NxConnectionOpenType.Inserter) && this.WriterConnection != null)
			{
				return GetInserter(columns);
			}
			return null;
		}

		protected virtual IxStorageModifier GetUpdater(ICollection modifiedColumns, ICollection pkColumns)
		{
			IxStorageModifier res = null;
			if (this.WriterConnection != null)
			{
				res = this.WriterConnection.OpenUpdater(PhysicalStorageFullName, modifiedColumns, pkColumns, WriterAdditionalData);
			}
			return res;
		}

		protected IxStorageModifier OpenUpdater(ICollection modifiedColumns, ICollection pkColumns)
		{
     		if (GetIsOperationAllowed(NxConnectionOpenType.Updater) && this.WriterConnection != null)
			{
				return GetUpdater(modifiedColumns, pkColumns);
			}
			return null;
		}

		/// <summary>
		/// Closes the cached connection but keeps it, unlike DisposeWriterConnection, which also
		/// drops the cache.
		/// </summary>
		public void Close()
		{
			if (this.WriterConnection != null)
			{
				this.WriterConnection.Close();
			}
		}

		#region Properties
    
		/// <summary>
		/// Looked up by class name among the children on every access; null when no such folder
		/// exists, which the field helpers check before use.
		/// </summary>
		public virtual CxFolder FieldsFolder
		{
			get
			{
				return (CxFolder)Repository.FindObjectByClass(Objects, "DGAbstractFieldsFolder");
			}
		}

		public virtual CxFolder ConstraintsFolder
		{
			get
			{
				return (CxFolder)Repository.FindObjectByClass(Objects, "DGAbstractRecordSetConstraintsFolder");
			}
		}

		public IList Fields
		{
			get 
			{
				return GetFields();
			}
		}

		public IList Constraints
		{
			get 
			{
				return GetConstraints();
			}
		}

		public NxRecordSetType RecordSetType
		{
			get 
			{
				return GetRecordSetType();
			}
		}

		public string Text
		{
			get 
			{
				return (string)this["Text"];
			}
		}

		public string Comment
		{
			get 
			{
				return (string)this["Comment"];
			}
			set 
			{
				this["Comment"] = value;
			}
		}

		/// <summary>
		/// Nearest ancestor that is a connection, or null when the record set is not placed under
		/// one.
		/// </summary>
		public CxAbstractConnection Connection
		{
			get 
			{
				return (CxAbstractConnection)FindParentByType(typeof(CxAbstractConnection));
			}
		}

		/// <summary>
		/// Defaults to the parent connection; GetFinalConnection takes its Id to tag the demo
		/// wrapper.
		/// </summary>
		public virtual CxAbstractConnection DataConnection
		{
			get 
			{
				return Connection;
			}
		}

		#endregion
		#region IxReadable Members

		public string FullName
		{
			get
			{
				return GetFullName();
			}
		}

		public string EncodedName
		{
			get
			{
				return GetEncodedName();
			}
		}

		public string[] SearchEncodedNames
		{
			get
			{
				return GetSearchEncodedNames();
			}
		}

		public string PhysicalStorageFullName
		{
			get
			{
				return GetPhysicalStorageFullName();
			}
		}

		
		public string ScreenName
		{
			get
			{
				return GetScreenName();
			}
		}

		#endregion

		public DalvoTra.Data.CxAbstractConnection WriterConnection
		{
			get 
			{
				return GetFinalConnection();
			}
		}

		public object WriterAdditionalData
         		{
			get 
			{
				return GetWriterAdditionalData();
			}
		}


		#region IxReferencedObject Members

		/// <summary>
		/// Gathers the references of every active field into one list through CxDGUtils.Union.
		/// </summary>
		public IList GetReferences()
		{
			ArrayList res = new ArrayList();
			if (this.FieldsFolder != null)
			{
				foreach (CxAbstractField fld in this.Fields)
				{
					CxDGUtils.Union(fld.References, res);
				}
			}
			return res;
		}

		#endregion
		#region IxRecordSetInRecordSetList Members

		/// <summary>
		/// Depth-first walk that appends each referenced record set before this one, so res ends in
		/// dependency order. Example: A references B and B references C gives C, B, A. path holds
		/// only the current chain and is cloned per child, so a set shared by two branches is not a
		/// cycle, just skipped through the res check. Finding this set on the path ends the walk
		/// with the chain's names joined by "-&gt;".
		/// </summary>
		protected void GetAllReferences(ArrayList path, IList res, out string errorText)
		{
			errorText = null;
			if (path == null || res == null)
			{
				return;
			}
            // cycle findind
			if (path.IndexOf(this) >= 0)
			{
				string s = "";
				foreach(CxAbstractRecordSet r in path)
				{
					if (s != "")
					{
						s += "->";
					}
					s += r.Name;
				}
				errorText = s;
				res.Add(this);
				return;
			}
			// sort source : recursively sort sources, then add this
			if (res.IndexOf(this) < 0)
			{
				path.Add(this);
				// Self-references are skipped. Because e is reset for each reference, errorText
				// ends up with the text of the last reference whose walk reported a cycle.
				foreach(CxAbstractRecordSet r in this.References)
				{
					string e = "";
					if (r != this)
					{
						string s = null;
						r.GetAllReferences((ArrayList)path.Clone(), res, out s);
						if (s != null)
						{
							if (e != "")
							{
								e += "\r\n ";
							}
							e += s;
						}
					}
					if (e != "")
					{
						errorText = e;
					}
				}
				res.Add(this);
			}
		}

		protected void GetAllReferences(IList res, out string errorText)
		{
			ArrayList path = new ArrayList();
			string e = null;
			GetAllReferences(path, res, out e);
			errorText = e;
		}

		/// <summary>
		/// precedence must be a caller-supplied list, empty on entry, so that precedence[k] lines
		/// up with recordSetList[k]. Each record set gets a list of the in-list sets it depends on,
		/// left empty when its walk found a cycle. Cycle texts from all sets are joined with line
		/// breaks into errorText.
		/// </summary>
		public static IList SortRecordSetByReference(IList recordSetList, IList precedence, out string errorText)
		{
			errorText = null;
			IList result = null;
			if (recordSetList == null)
			{
				return result;
			}

			// The resulting sorted (by reference) list
			result = new ArrayList(recordSetList.Count);

            string s = "";
			foreach(CxAbstractRecordSet recordSet in recordSetList)
			{
				ArrayList res = new ArrayList();
				string e = null;
				recordSet.GetAllReferences(res, out e);
				if (e != null)
				{
					if (s != "")
					{
						s += "\r\n";
					}
					s += e;
				}

				IList refs = new ArrayList();
				precedence.Add(refs);
				// Only sets that are in the input list and not yet placed are appended, so
				// dependencies land before dependents and each set appears once.
				foreach (CxAbstractRecordSet r in res)
				{
					if (recordSetList.IndexOf(r) >= 0)
					{		
						if (e == null && r != recordSet)
						{
							refs.Add(r);
						}
						if (result.IndexOf(r) < 0)
						{
							result.Add(r);
						}
					}
				}
			}

			// compressing precedence
			foreach(ArrayList rl in precedence)
			{
				IList rlcopy = (IList)rl.Clone();
				foreach (object obj in rlcopy)
				{
					int k = recordSetList.IndexOf(obj);
					if (k >= 0)
					{
						IList prec = (IList)precedence[k];
						foreach(object obj1 in prec)
						{
							rl.Remove(obj1);
						}
					}
				}
			}
			if (s != "")
			{
				errorText = s;
			}
			return result;
		}

		#endregion
                #region Initialized
		public bool IsInitialized
		{
			get
			{
			    return GetIsInitialized();
			}
		}
		#endregion

		#region Obsolete
		public bool IsObsolete
		{
			get
			{
				return true;
			}
			set
			{
			}
		}
		#endregion
		#region IxRecordSet Members

		public int RowCount
		{
			get
			{
				return GetRowCount();
			}
		}

		#endregion

		public IList References
		{
			get
			{
				return GetReferences();
			}
		}

		/// <summary>
		/// The cache is cleared even when the close call is skipped for a null connection, so the
		/// next WriterConnection access builds a fresh one through GetWriterConnection.
		/// </summary>
		public void DisposeWriterConnection()
		{
			if (m_WriterConnection != null)
			{
				m_WriterConnection.Close();
			}
			m_WriterConnection = null;
		}

		/// <summary>
		/// Explicit implementations give both interfaces the repository object's Name.
		/// </summary>
		string IxReadable.Name
		{
			get
			{
				return Name;
			}
		}

		string IxFieldsContainer.Name
		{
			get
			{
				return Name;
			}
		}
	}
}
