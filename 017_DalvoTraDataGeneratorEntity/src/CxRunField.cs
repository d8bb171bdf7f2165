/*
 * Represents one column of a run, tied to an optional target field and an optional source field,
 * and decides which of the two defines the column. The leading field feeds base.Init and the
 * primary-key flag. Through ReferenceEffectiveField it also answers every constraint, key and
 * reference query. The generation rule is either a plain stored expression or a template
 * expression kept as XML in the TemplateExpression property. That template is cached in
 * m_TemplateExpression, with m_IsTemplateLoaded marking when the cache must be reparsed.
 * Synchronize re-initialises the column from its bound fields and records messages for missing or
 * mismatched ones.
 */
using System;
using System.Collections;
using System.Xml;

using DalvoTra.Utils;
using DalvoTra.Repository;

using DalvoTra.Data;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxRunField:CxAbstractField,IxDGExpression,IxSynchronizeable
	{
		protected CxTemplateExpression m_TemplateExpression=null;
		/// <summary>
		/// False means the cache may be stale; the TemplateExpression getter reloads from XML when
		/// it sees false.
		/// </summary>
		protected bool m_IsTemplateLoaded=false;

		public CxRunField(CxRepositoryObjectDesc objDesc):base(objDesc)
		{
		}	
		
		protected override string GetText(){return Name;}
		protected override NxFieldType GetFieldType(){return NxFieldType.RunField;}
		
		/// <summary>
		/// The target leads unless the run scrambles and the table creation mode is neither
		/// DoNotCreate nor CreateIfDoesNotExist with an existing TargetRecordSet. Example: a
		/// scrambling run with CreateIfDoesNotExist and no TargetRecordSet leads with the source.
		/// </summary>
		private bool IsTargetFieldLeading{get{return Run.Operation != NxRunOperation.Scrambling || Run.TableCreation == NxRunTableCreation.DoNotCreate || (Run.TableCreation == NxRunTableCreation.CreateIfDoesNotExist && Run.TargetRecordSet != null);}}
		public void InitTargetField(IxField field,NxRecordSetFieldInitOptions options)
		{
			// Null or non-native fields are ignored. Binding a target makes the column active. Its
			// shape comes from the target only when the target leads or no source is bound, and
			// the key flag follows the schema unless the user has set it.
			if(field == null || !(field is CxAbstractNativeField))
				return;

			TargetField = (CxAbstractNativeField)field;
			if(IsTargetFieldLeading || SourceField == null)
				base.Init(field,options);
			Active = true;
			if(IsTargetFieldLeading && !IsPkUserModified)
				IsPk = IsPhysicalPk;
		}
		public void InitSourceField(IxField field,NxRecordSetFieldInitOptions options)
		{
			// A source bound without a target leaves the column inactive; the source defines the
			// shape when it leads or when no target is bound.
			if(field == null || !(field is CxAbstractNativeField))
				return;

			SourceField = (CxAbstractNativeField)field;
			if(!IsTargetFieldLeading || TargetField == null)
				base.Init(field,options);
			if(TargetField == null)
				Active = false;
			if(!IsTargetFieldLeading && !IsPkUserModified)
				IsPk = IsPhysicalPk;
		}
		public CxAbstractNativeField ReferenceEffectiveField
		{
			get
			{
				// Connections without constraint support expose no reference field, so every
				// constraint, key and reference query below returns empty, false or null.
				if(Run.TargetConnection != null && !Run.TargetConnection.IsConstraintSupported)
					return null;
				
				if(IsTargetFieldLeading)
					return TargetField;
				return SourceField;
			}
		}
		public override string GetReferencedByAsString()
		{
			string result="";
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetReferencedByAsString();
			return result;
		}
		public override IList GetRecordSetConstraints()
		{
			IList result=null;
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetRecordSetConstraints();
			else
				result=new ArrayList();
			
			return result;
		}
		public override IList GetRecordSetConstraintsByType(NxConstraintType constraintType)
		{
			IList result=null;
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetRecordSetConstraintsByType(constraintType);
			else
				result=new ArrayList();
			
			return result;
		}
		public override IList GetReferences()
		{
			IList result=null;
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetReferences();
			else
				result=new ArrayList();
			
			return result;
		}
		public CxForeignKeyConstraint GetReferencesConstraint()
		{
			CxForeignKeyConstraint result=null;
			
			IList list=GetRecordSetConstraintsByType(NxConstraintType.ForeignKey);
			// Only a single foreign key counts; zero or several yield null, and the three
			// References helpers then return null as well.
			if(list.Count == 1)
			{
				CxForeignKeyConstraint constraint=(CxForeignKeyConstraint)list[0];
				result=constraint;
			}
			
			return result;
		}
		public CxAbstractRecordSet GetReferencesTable()
		{
			CxAbstractRecordSet result=null;
			
			CxForeignKeyConstraint constraint=GetReferencesConstraint();
			if(constraint != null)
				result=constraint.ReferencedTable;
			
			return result;
		}
		public string GetReferencesTableName()
		{
			string result=null;
			
			CxForeignKeyConstraint constraint=GetReferencesConstraint();
			if(constraint != null)
				result=constraint.ReferencedTableName;
			
			return result;
		}
		public string GetReferencesColumnName()
		{
			string result=null;
			
			CxForeignKeyConstraint constraint=GetReferencesConstraint();
			if(constraint != null)
			{
				// Finds this column's position in the constraint's field list and returns the
				// referenced column at the same position, so for a composite key (a, b) to (x, y),
				// column b maps to y.
				int index=0;
				foreach(CxAbstractField field in constraint.Fields)
				{
					if(field.Id == ReferenceEffectiveField.Id)
						break;
					++index;
				}
				result=((CxAbstractField)constraint.ReferencedFields[index]).Name;
			}
			return result;
		}
		public override string GetReferencesAsString()
		{
			string result="";
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetReferencesAsString();
			return result;
		}
		public override IList GetUniqueKeys()
		{
			IList result=null;
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetUniqueKeys();
			else
				result=new ArrayList();
			
			return result;
		}
		public override bool GetIsUnique()
		{
			bool result=false;
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetIsUnique();
			
			return result;
		}
		public override string GetUniqueKeysAsString()
		{
			string result="";
			if(ReferenceEffectiveField != null)
				result=ReferenceEffectiveField.GetUniqueKeysAsString();
			
			return result;
		}
		protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
		{
			// Values computed for display rather than stored; other properties fall through to the
			// base class.
			switch(prop.Name)
			{
				case "DataType": return DataType;
				case "DisplayExpression":
					return DisplayExpression;

				case "IsSchemaPK":
					return IsPhysicalPk;
				
				case "AllowNullsText":
					if(!AllowNulls)
						return "No";
					else
						return "Yes";
			}
			return base.GetPropertyCalculatedValue(prop);
		}
		protected override bool GetIsPropertyReadOnly(CxAbstractProperty prop,bool currentValue)
		{
			// Name is always read-only for run fields, and NullPercent can be edited only when
			// nulls are allowed.
			bool result=currentValue;
			switch(prop.Name)
			{
				case "Name":
					result=true;
					break;
				case "NullPercent":
					result=!AllowNulls;
					break;
				default:
					result=base.GetIsPropertyReadOnly(prop,currentValue);
					break;
			}
			return result;
		}
		[Obsolete("This property will be removed from future Versions.Use another property 'OrdinalNumber'")]
		public int SequenceNumber
		{
			get
			{
				return OrdinalNumber;
			}
			set
			{
				OrdinalNumber=value;
			}
		}
		public CxAbstractNativeField TargetField
		{
			get{return (CxAbstractNativeField)base["TargetField"];}
			set{base["TargetField"]=value;}
		}
		public CxAbstractNativeField SourceField
		{
			get{return (CxAbstractNativeField)base["SourceField"];}
			set{base["SourceField"]=value;}
		}
		public bool IsTargetField{get{return TargetField != null;}}
		public bool IsSourceField{get{return SourceField != null;}}
		public override bool IsServerHandled
		{
			get
			{
				// With no target field the column is never server handled, whatever the base
				// property holds; the setter still writes the base value.
				if(TargetField == null)
					return false;

				return TargetField.IsServerHandled;
			}
			set{base.IsServerHandled = value;}
		}
		public bool Active
		{
			get{return (bool)base["Active"];}
			set{base["Active"]=value;}
		}
		protected string StoredExpression
		{
			get{return (string)base["Expression"];}
			set{base["Expression"]=value;}
		}
		protected override void DoOnChanged(CxAbstractProperty[] propArray)
		{
			base.DoOnChanged (propArray);

			for(int i=0;i!=propArray.Length;i++)
			{
				// Only a change of the raw TemplateExpression property invalidates the cache, and
				// the next read reparses the XML.
				if(propArray[i].Name == "TemplateExpression")
					m_IsTemplateLoaded=false;
			}
		}
		/// <summary>
		/// Loaded on first access, and again after DoOnChanged sees the raw TemplateExpression
		/// property change.
		/// </summary>
		public CxTemplateExpression TemplateExpression
		{
			get
			{
				if(!m_IsTemplateLoaded)
					LoadTemplateExpression();
				
				return m_TemplateExpression;
			}
			set
			{
				// Compared by reference, so assigning the current instance does nothing. Otherwise
				// a clone is kept instead of the caller's instance, the stored expression and
				// auto-population flag are cleared, the XML is rewritten and the lookup reference
				// is recomputed.
				if(value != m_TemplateExpression)
				{
					StoredExpression="";
					if(value != null)
						m_TemplateExpression=(CxTemplateExpression)value.Clone();
					else
						m_TemplateExpression=null;
					// Must be set before SaveTemplateExpression, whose read of TemplateExpression
					// would otherwise reload the old XML and overwrite the new value.
					m_IsTemplateLoaded=true;
					MarkModified();

					ClearAutoPopulationFlag();

					SaveTemplateExpression();
					UpdateLookupReference();
				}
			}
		}
		public string Expression
		{
			get
			{
				if(TemplateExpression != null)
					return TemplateExpression.Expression;
				
				return StoredExpression;
			}
			set
			{
				// Clearing the template first matters: when a template exists, that setter empties
				// StoredExpression, and this order keeps the new value.
				TemplateExpression=null;
				StoredExpression=value;
			}
		}
		public string DisplayExpression
		{
			get
			{
				if(TemplateExpression != null)
					return TemplateExpression.DisplayExpression;

				// The plain expression is shown with its whitespace trimmed.
				return CxUtils.TrimSpace(StoredExpression);
			}
		}
		/// <summary>
		/// Reads the cache directly, so unlike the TemplateExpression getter it never triggers a
		/// load.
		/// </summary>
		public bool IsTemplateExpression{get{return m_TemplateExpression != null;}}
		public decimal NullPercent
		{
			get{return (decimal)base["NullPercent"];}
			set{base["NullPercent"]=value;}
		}

		public string DataType
		{
			get
			{
				// A run without a target connection has no writer server.
				IxServer writerServer=Run.TargetConnection == null ? null : Run.TargetConnection.GetWriterConnection(Run).Server;

				if(TargetField != null)
				{
					if(writerServer != null)
						return this.MakeDisplayType(writerServer,TargetField);
					return TargetField.NativeDataType;
				}

				if(writerServer == null)
					return null;

				IxServer readerServer=null;
				IxField fieldIn=null;
				if(SourceField != null)
				{
					// The source record set's writer connection is the reader side of the
					// conversion.
					readerServer=Run.SourceRecordSet.WriterConnection.Server;
					fieldIn=SourceField;
				}
				else
					fieldIn=this;

				CxColumn column=new CxColumn(fieldIn);
				if(readerServer != null)
					column=writerServer.ConvertToNativeColumn(fieldIn,readerServer);
				// Retried without the reader server when the cross-server conversion leaves a type
				// undetermined.
				if(column.BaseNativeDataType == null || column.NativeDataType == null)
					column=writerServer.ConvertToNativeColumn(fieldIn);
				
				if(column.BaseNativeDataType == null)
					return null;

				return this.MakeDisplayType(writerServer,column);
			}
		}

		public bool IsPk
		{
			get{return (bool)base["IsPK"];}
			set{base["IsPK"]=value;}
		}
		public bool IsPkUserModified
		{
			get{return (bool)base["IsPkUserModified"];}
			set{base["IsPkUserModified"]=value;}
		}
		public bool IsPhysicalPk
		{
			get
			{
				bool result=false;
				if(ReferenceEffectiveField != null)
				{
					IList pkList=ReferenceEffectiveField.GetRecordSetConstraintsByType(NxConstraintType.PrimaryKey);
					// True when the effective field belongs to any primary-key constraint; false
					// when constraints are unsupported.
					result=(pkList != null && pkList.Count > 0);
				}					
				return result;
			}
		}

		[Obsolete("This property will be removed from future Versions.Use another property 'Length'")]
		public int FieldLength
		{
			get{return Length;}
			set{Length=value;}
		}
		[Obsolete("This property will be removed from future Versions.Use another property 'AllowNulls'")]
		public string IsNullable
		{
			get{return AllowNulls.ToString();}
			set{AllowNulls=CxUtils.ParseBool(value,true);}
		}

		public CxAbstractRecordSet ReferencesTable{get{return GetReferencesTable();}}
		public string ReferencesTableName{get{return GetReferencesTableName();}}
		public string ReferencesColumnName{get{return GetReferencesColumnName();}}
		public bool IsAutoPopulated{get{return PopulationRule != NxPopulationRuleKind.Manual;}}
		public NxPopulationRuleKind PopulationRule
		{
			get
			{
				CxAbstractProperty rule=FindProperty("PopulationRule");
				if(rule != null)
				{
					// An empty value or missing property means Manual; a value that is not an enum
					// name yields Unknown, and parsing ignores case.
					string value=CxUtils.Nvl(rule.Value,"").ToString();
					if(CxUtils.IsEmpty(value))
						return NxPopulationRuleKind.Manual;

					try
					{
						return (NxPopulationRuleKind)Enum.Parse(typeof(NxPopulationRuleKind),value,true);
					}
					catch
					{
						return NxPopulationRuleKind.Unknown;
					}
				}
				else
					return NxPopulationRuleKind.Manual;
			}
			set
			{
				CxAbstractProperty rule=FindProperty("PopulationRule");
				if(rule != null)
					rule.Value=(value == NxPopulationRuleKind.Manual)?"":value.ToString();
			}
		}
		
		public void ClearAutoPopulationFlag()
		{
			PopulationRule=NxPopulationRuleKind.Manual;
		}

		public void ClearGenerationRule()
		{
			// The Expression setter also drops any template; together with NullPercent 0 and
			// Manual this resets the rule completely.
			Expression="";
			NullPercent=0;
			ClearAutoPopulationFlag();
		}
		public void ClearGenerationRule(NxClearGenerationRuleOptions options)
		{
			// Clears when All is set or when the flag matching the current rule is set; for
			// example Reference on a column whose rule is DataType leaves it untouched, and an
			// Unknown rule is cleared only by All.
			if((options & NxClearGenerationRuleOptions.All) != 0 ||
			   (PopulationRule == NxPopulationRuleKind.Reference && (options & NxClearGenerationRuleOptions.Reference) != 0) ||
			   (PopulationRule == NxPopulationRuleKind.DataType && (options & NxClearGenerationRuleOptions.DataType) != 0) ||
			   (PopulationRule == NxPopulationRuleKind.ColumnName && (options & NxClearGenerationRuleOptions.ColumnName) != 0) ||
			   (PopulationRule == NxPopulationRuleKind.Manual && (options & NxClearGenerationRuleOptions.Manual) != 0))
			   ClearGenerationRule();
		}

		protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
		{
			base.DoOnPropertyChanged (property, oldValue, newValue);
			// Editing either value turns the column back into a manual rule.
			if(property.Name == "Expression" || property.Name == "NullPercent")
				ClearAutoPopulationFlag();
		}
		
		public CxRun Run
		{
			get
			{
				CxAbstractRecordSet rs=RecordSet;
				// Null when the owning record set is not a run; members that dereference Run
				// assume it is.
				if(rs is CxRun)
					return (CxRun)rs;
				return null;
			}
		}
	
		public virtual string GetSignature()
		{
			// Example: a column named Price gives FIELDS( 'Price' ).
			return String.Format("FIELDS( '{0}' )",Name);
		}
		public string ExpressionDescription{get{return GetPropertyListDescription("\n",true);}}

		protected override void DoOnAdded()
		{
			base.DoOnAdded ();
			// Keeps the folder's column order in step after each insertion and deletion.
			if(Parent is CxFieldsFolder)
				((CxFieldsFolder)Parent).UpdateFieldsOrder();
		}
		protected override void DoOnDeleted(bool toBeDisposed)
		{
			base.DoOnDeleted (toBeDisposed);
			if(Parent is CxFieldsFolder)
				((CxFieldsFolder)Parent).UpdateFieldsOrder();
		}
		protected override bool GetIsHidden()
		{
			CxRun run=Run;
			// Inactive columns are hidden only when the run asks for it.
			if(run != null && run.IsInactiveFieldHidden && !Active)
				return true;

			return base.GetIsHidden();
		}

		protected override void Loaded()
		{
			base.Loaded ();
		}
		protected override void DoBeforeSave()
		{
			base.DoBeforeSave ();
			// Events are disabled while the XML is written back and re-enabled in finally even if
			// saving throws.
			DisableEvents();try{
			SaveTemplateExpression();
			}finally{EnableEvents();}
		}
		protected override void DoAfterLoadProperties()
		{
			base.DoAfterLoadProperties ();
			// The cache is reparsed after every property load so it matches the freshly read XML.
			LoadTemplateExpression();
		}
		protected void LoadTemplateExpression()
		{
			// Reset first, so empty or unparsable XML leaves no template; the loaded flag is set
			// either way.
			m_TemplateExpression=null;
			string str=(string)base["TemplateExpression"];
			if(CxUtils.NotEmpty(str))
			{
				XmlDocument doc=CxXmlUtils.StringToDoc(str);
				if(doc != null && doc.DocumentElement != null)
					m_TemplateExpression=CxTemplateExpression.Create(doc.DocumentElement);
			}
			m_IsTemplateLoaded=true;
		}
		protected void SaveTemplateExpression()
		{
			// No template writes an empty string, which LoadTemplateExpression reads back as no
			// template.
			string str="";
			if(TemplateExpression != null)
			{
				XmlDocument doc=TemplateExpression.WriteXml();
				str=doc.OuterXml;
			}
			base["TemplateExpression"]=str;
		}
	#region Reference
		public CxRepositoryObject LookupReference
		{
			get{return (CxRepositoryObject)base["Lookup"];}
			set{base["Lookup"]=value;}
		}
		protected void UpdateLookupReference()
		{
			LookupReference=CxTemplateUtil.GetTemplateLookUp(CxProject.FindProject(this),TemplateExpression);
		}
	#endregion

		/// <summary>
		/// Always returns true; problems are reported only as records added to validationResult.
		/// </summary>
		public bool Synchronize (IList validationResult)
		{
			if(!IsPkUserModified)
				IsPk=IsPhysicalPk;

			// Neither field bound: reported and deactivated.
			if(TargetField == null && SourceField == null)
			{
				validationResult.Add(new CxValidationResultRecord(this,"",ExResourceMsg.CreateMessage("DG_ENTITY_028").Message));
				Active=false;
				return true;
			}
			
			// Target only: compared and adopted, and additionally reported when the run scrambles.
			if(TargetField != null && SourceField == null)
			{
				CompareWithField(TargetField,true,validationResult);
				base.Init(TargetField,NxRecordSetFieldInitOptions.None);
				if(Run.Operation == NxRunOperation.Scrambling)
				{
					validationResult.Add(new CxValidationResultRecord(this,"",ExResourceMsg.CreateMessage("DG_ENTITY_020").Message));
				}
				return true;
			}

			// Source only: an active column whose target would lead is reported and deactivated.
			if(TargetField == null && SourceField != null)
			{
				CompareWithField(SourceField,false,validationResult);
				base.Init(SourceField,NxRecordSetFieldInitOptions.None);
				if(Active && IsTargetFieldLeading)
				{
					validationResult.Add(new CxValidationResultRecord(this,"",ExResourceMsg.CreateMessage("DG_ENTITY_029").Message));
					Active=false;
				}
				return true;
			}

			// Both bound: each is compared, and the leading one defines the column.
			CompareWithField(TargetField,true,validationResult);
			CompareWithField(SourceField,false,validationResult);
			
			if(IsTargetFieldLeading)
				base.Init(TargetField,NxRecordSetFieldInitOptions.None);
			else
				base.Init(SourceField,NxRecordSetFieldInitOptions.None);

			return true;
		}
		private void CompareWithField(CxAbstractNativeField field,bool isTarget,IList validationResult)
		{
			string[] msg=null;
			// Index 0 reports a column added to the run, 1 a type that cannot be converted, 2 a
			// length overflow; target and source get different texts.
			if(isTarget)
				msg=new string[]{ExResourceMsg.CreateMessage("DG_ENTITY_030").Message,ExResourceMsg.CreateMessage("DG_ENTITY_031").Message,ExResourceMsg.CreateMessage("DG_ENTITY_032").Message};
			else
				msg=new string[]{ExResourceMsg.CreateMessage("DG_ENTITY_033").Message,ExResourceMsg.CreateMessage("DG_ENTITY_034").Message,ExResourceMsg.CreateMessage("DG_ENTITY_035").Message};
			
			// Reports at most one problem per field, checked in this order.
			if(Run.AddedFields.IndexOf(this) >= 0)
			{
				validationResult.Add(new CxValidationResultRecord(this,"",msg[0]));
				return;	
			}
			if(!CxDataUtils.GetIsConvertationAllowed(this,field))
			{
				validationResult.Add(new CxValidationResultRecord(this,"",msg[1]));
				return;	
			}

			// Only Char against Char with a known positive field length, for example 50 against
			// 30.
			if(this.LogicalDataType == NxLogicalDataType.Char && field.LogicalDataType == NxLogicalDataType.Char &&
				this.Length > field.Length && field.Length > 0)
				validationResult.Add(new CxValidationResultRecord(this,"",msg[2]));
		}
		
		private string MakeDisplayType(IxServer toServer,IxField field)
		{
			// Falls back to the field's native type when the server gives no display name.
			string displayType=CxTypeMapper.GetDisplayFullTypeNap(toServer,field);
			if(displayType != null)
				return displayType;
			return field.NativeDataType;
		}

		protected override bool DoValidate(IList result, out bool childrenValidated)
		{
			// Inactive columns skip validation and count their children as validated, unless this
			// column is itself the root being validated.
			if(!Active && CxRepositoryObject.RootValidatedObject != this)
			{
				childrenValidated=true;
				return true;
			}

			return base.DoValidate (result, out childrenValidated);
		}

		public override bool IsNeedProperty(CxAbstractProperty property)
		{
			bool result=base.IsNeedProperty (property);

			return result && property.Name != "DisplayExpression";
		}
		public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			bool result = base.GetActionState (action, state, currentState);

			// When the Run action would otherwise be hidden, it is shown exactly when the run is
			// invalid.
			if(!currentState && state == NxRepositoryActionState.Show && action.Code == "Run" && Run != null)
				result=(Run.State == NxRepositoryObjectState.Invalid);

			return result;
		}
	#region IxDGExpression Members
		string IxDGExpression.Name
		{
			get{return base.Name;}
			set{base.Name=value;}
		}
	#endregion
	}
}
