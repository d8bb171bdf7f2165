/*
 * Models one field of a record set as a repository object whose values live in named slots read
 * and written through the indexer, and exposes them through the IxField contract. Constraints come
 * from two places: field-level constraints are active child objects of this field, while
 * record-set constraints belong to the owning record set and are matched to the field by its name.
 * Lists such as Constraints, UniqueKeys and References are rebuilt on every read, not cached. The
 * modified flag also covers the field's own constraints. Init copies another field's settings and,
 * on request, brings the constraint set into line with it, while subclasses supply the display
 * text and field type.
 */
using System.Collections;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Utils;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxAbstractField.
	/// </summary>
	public abstract class CxAbstractField : CxDGRepositoryObject, IxField
	{
		public CxAbstractField(DalvoTra.Repository.CxRepositoryObjectDesc objDesc) : base (objDesc)
		{
		}
		

		/// <summary>
		/// Returns the "referenced by" information
		/// </summary>
		public virtual string GetReferencedByAsString()
		{
		   return "";
		}

		/// <summary>
		/// Searches the record set constraints containing the field with its name
		/// </summary>
		public virtual IList GetRecordSetConstraints()
		{
		   // Walks every constraint of the owning record set and keeps those whose field list
		   // names this field; a new list is returned on each call, empty when nothing matches.
		   IList result = new ArrayList(0);
		   foreach(CxAbstractRecordSetConstraint constraint in this.RecordSet.Constraints)
		   {
		      if (constraint.IsContainsField(this.Name)) 
		      {
		         result.Add(constraint);
		      }
		   }
		   
           return result;
		}

		/// <summary>
		/// Returns all the constraints of the field
		/// </summary>
		public IList GetConstraints()
		{
           IList fieldConstraints = new ArrayList();
           // Only children that are field constraints and are active, or active in edit mode, are
           // collected, so a fresh list is built on every read of Constraints.
           foreach(CxRepositoryObject item in this.Objects)
           {
               if (item is CxAbstractFieldConstraint)
               {
                   if (item.IsActive || item.IsActiveInEditMode)
                   {
                       fieldConstraints.Add(item);
                   }
               }
           }		   
		   
		   return fieldConstraints;
		}

		
		/// <summary>
		/// Returns the constraint with the specified name 
		/// </summary>
		public CxAbstractFieldConstraint GetConstraint(string constraintName)
		{
		   if (!CxUtils.IsEmpty(constraintName))
		   {
		      // Names are compared after upper-casing both sides, so "chkRange" finds "CHKRANGE";
		      // constraints with an empty name are skipped, and an empty search name or no match
		      // gives null.
		      foreach(CxAbstractFieldConstraint constraint in Constraints)
		      {
		         if (!CxUtils.IsEmpty(constraint.Name)
		             && constraint.Name.ToUpper() == constraintName.ToUpper())
		         {
		           return constraint;
		         }
		      }
		   }
		   return null;
		}

		protected override bool GetModificationState()
		{
		    bool result = base.GetModificationState();
		    // The constraints are consulted only when the base state is clean, and the loop stops
		    // at the first modified one.
		    if (!result)
		    {
		        foreach(CxAbstractFieldConstraint constraint in this.Constraints)
		        if (constraint.IsDGObjectModified)
		        {
		            result = true;
		            break;
		        }
		    }
		    
		    return result;
		}
		
		protected override void SetModificationState(bool newState)
		{
		  // The constraints' flags are cleared only when clearing the flag on a field that reports
		  // itself modified, and this happens before the base state is updated; setting the flag
		  // to true leaves the constraints untouched.
		  if (! newState && this.IsDGObjectModified)
		  {
		     foreach(CxAbstractFieldConstraint constraint in this.Constraints)
		     {
		        constraint.IsDGObjectModified = newState;
		     }
		  }
		  
		  base.SetModificationState(newState);
		}
		
		/// <summary>
		/// Removes the constraint
		/// </summary>
		public void RemoveConstraint(CxAbstractFieldConstraint fieldConstraint)
		{
		   // A null constraint, as GetConstraint returns for an unknown name, is ignored and does
		   // not mark the field modified.
		   if (fieldConstraint != null)
		   {
		      fieldConstraint.DeleteWithReferences();
		      IsDGObjectModified = true;
		   }
		}
		
		/// <summary>
		/// Removes the constraint with the specified name
		/// </summary>
		public void RemoveConstraint(string constraintName)
		{
		   RemoveConstraint(GetConstraint(constraintName));
		}
		
		/// <summary>
		/// Adds a new constraint from the registered class
		/// </summary>
		public virtual CxAbstractFieldConstraint AddConstraint(string constraintClassCode)
		{
		  CxAbstractFieldConstraint constraint = null;
		  // An empty class code creates nothing; the field is marked modified only when a
		  // constraint was actually added.
		  if (! CxUtils.IsEmpty(constraintClassCode))
		  {
		     constraint = (CxAbstractFieldConstraint)AddChild(constraintClassCode);
		  }
		  
		  if (constraint != null)
		  {
		     IsDGObjectModified = true;
		  }
		  return constraint; 
		}
		
		/// <summary>
		/// Adds custom constraint using its type.
		/// </summary>
		public virtual CxAbstractFieldConstraint AddConstraint(NxConstraintType constraintType)
		{
		   CxAbstractFieldConstraint result = null;
		   // Only Between and Enumeration map to a registered class code; every other constraint
		   // type leaves the result null.
		   switch (constraintType)
		   {
		       case NxConstraintType.Between:
		           result = AddConstraint("DGBetweenConstraint");
		           break;
               case NxConstraintType.Enumeration:
                   result = AddConstraint("DGEnumerationConstraint");
                   break;		           
		   }
		   return result; 
		}
		
		/// <summary>
		/// Inits a new constraint by analogy with a specified base constraint
		/// </summary>
		public virtual CxAbstractFieldConstraint AddConstraint(CxAbstractFieldConstraint baseConstraint)
		{
		   CxAbstractFieldConstraint constraint = null;
		   if (baseConstraint != null)
		   {
		      // The copy is created with the same constraint type and then initialised from the
		      // base, so it is null whenever that type has no mapping in the type-based overload.
		      constraint = AddConstraint(baseConstraint.ConstraintType);
		      if (constraint != null)
		      {
		         constraint.Init(baseConstraint);
		      }
		   }
		   return constraint; 
		}
		
		/// <summary>
		/// Inits the field with another one
		/// </summary>
		public virtual void Init(IxField field, NxRecordSetFieldInitOptions options)
		{
          // These values are copied from any IxField, while the bounds are cleared so that a
          // source that is not a CxAbstractField leaves MaxValue and MinValue null.
          Name                    = field.Name;
          LogicalDataType         = field.LogicalDataType;
          Length                  = field.Length;
          Scale                   = field.Scale;
          Precision               = field.Precision;
          AllowNulls              = field.AllowNulls;
          NativeDataType          = field.NativeDataType;
          BaseNativeDataType      = field.BaseNativeDataType;
          MaxValue                = null;
          MinValue                = null;		   
		   
		  if (field is CxAbstractField)
		  {
		    CxAbstractField abstractFld = (CxAbstractField)field;           
		    // The ordinal number is copied only when the OrdinalNumber flag is set in options.
		    if ((options & NxRecordSetFieldInitOptions.OrdinalNumber)!=0)
		    {
                OrdinalNumber = abstractFld.OrdinalNumber;
		    }
		    Default                 = abstractFld.Default; 
		    
		    // The source comment is taken only when this field has none of its own, so an existing
		    // comment survives.
		    if (CxUtils.IsEmpty(Comment))
		    {
		      Comment          = abstractFld.Comment;
		    }
		    IsServerHandled  = abstractFld.IsServerHandled;

            // Inits all the constraints
            if ((options & NxRecordSetFieldInitOptions.Constraints)!=0)
            {
                InitConstraints(abstractFld);
            }
		    
            // The bounds are restored from the source last, after the constraints have been
            // synchronised.
            MaxValue = abstractFld.MaxValue;
            MinValue = abstractFld.MinValue;
		  }
		}
		
		public void Init(IxField field)
		{
		    // Copies the ordinal number but not the constraints, since only the OrdinalNumber flag
		    // is passed.
		    Init(field, NxRecordSetFieldInitOptions.OrdinalNumber);
		}

		/// <summary>
		/// Synchronises this field's constraints with those of the given field by name in two
		/// passes. Example: own constraints A and B, source constraints B and C: A is removed, B is
		/// re-initialised from the source B, then C is added as a copy. Because Constraints builds
		/// a new list on each read, removing inside the first loop does not alter the list being
		/// enumerated.
		/// </summary>
		protected void InitConstraints(CxAbstractField field)
		{
		   if (field != null && field.Constraints != null)
		   {
		    // Updates the constraints
		      CxAbstractFieldConstraint other ;

			  // Removes extra constraints
		      foreach(CxAbstractFieldConstraint constraint in Constraints)
		      {
		         other = field.GetConstraint(constraint.Name);
		         if (other != null)
		         {
		            constraint.Init(other);
		         }
		         else
		         {
		            RemoveConstraint(constraint);
		         }
		      }
		      
		      // Adds missing constraints
		      foreach(CxAbstractFieldConstraint constraint in field.Constraints)
		      {
		         // A missing constraint is added through the copy overload, so it is not added
		         // when its type is neither Between nor Enumeration.
		         if (GetConstraint(constraint.Name) == null)
		         {
		            AddConstraint(constraint);
		         }
		      }		      
		   }
		}
		
		/// <summary>
		/// Returns constraint by type
		/// </summary>
		public virtual IList GetRecordSetConstraintsByType(NxConstraintType constraintType)
		{
		   IList result = new ArrayList(0);
		   // Filters the record-set constraints that contain this field down to the requested
		   // type.
		   foreach(CxAbstractRecordSetConstraint constraint in RecordSetConstraints)
		   {
		      if (constraint.ConstraintType == constraintType)
		      {
		         result.Add(constraint);
		      }
		   }
		   return result;
		}
		

		public virtual IList GetReferences()
		{
		   IList result = new ArrayList();
		   // Each foreign-key constraint found is cast to CxForeignKeyConstraint by the foreach
		   // and contributes its referenced table.
		   foreach(CxForeignKeyConstraint  constraint in GetRecordSetConstraintsByType(NxConstraintType.ForeignKey))
		   {
		      result.Add(constraint.ReferencedTable);
		   }
		   return result;
		}
		
		public virtual string GetReferencesAsString()
		{
		    string result = "";
		    foreach(CxForeignKeyConstraint constraint in GetRecordSetConstraintsByType(NxConstraintType.ForeignKey))
		    {
		       // Joins the texts with a comma and a space, so two keys give "X, Y"; no foreign
		       // keys gives an empty string.
		       result += (result != "" ? ", " : "" ) + constraint.Text;
		    }
		    
		    return result;
		}
		/// <summary>
		/// List the Primary Key et Unique constraints to which the field belongs
		/// </summary>
		public virtual IList GetUniqueKeys()
		{
           IList result = new ArrayList(0);
           // Primary keys are listed before unique constraints; both lists hold only constraints
           // containing this field.
           CxDGUtils.AddRange(GetRecordSetConstraintsByType(NxConstraintType.PrimaryKey), result);
           CxDGUtils.AddRange(GetRecordSetConstraintsByType(NxConstraintType.Unique), result);
           
           
           return result;
		}
		
		
		public virtual bool GetIsUnique()
		{
		    bool result = false;
		    // Since UniqueKeys only holds keys containing this field, a key of exactly one field
		    // means this field alone is unique. Example: PK(Id) makes Id unique, while a unique
		    // key on (A, B) makes A only part of a unique key.
		    foreach (CxAbstractRecordSetConstraint constraint in UniqueKeys)
		    {
		        if (constraint.FieldsCount == 1)
		        {
		            result = true;
		            break;
		        }
		    }
		    return result;
		}
		
		public virtual bool GetIsPartOfUnique()
		{
		    return this.UniqueKeys.Count > 0;
		}
		
		public virtual string GetUniqueKeysAsString()
		{
		    string result = "";
            foreach (CxAbstractRecordSetConstraint constraint in UniqueKeys)
            {
               // Same joining as for references: texts separated by a comma and a space, empty
               // when the field is in no key.
               result += (result != "" ? ", " : "" ) + constraint.Text;
            }
            
            return result;
		}

		protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
		{
		    // Calculated properties named here are answered from this class's getters; any other
		    // name is passed to the base class.
		    switch (prop.Name)
		    {
		        case "Text":
		            return GetText();
		        case "IsUnique":
		            return GetIsUnique();
		        case "IsPartOfUnique":
		            return GetIsPartOfUnique();
		        case "References":
		            return GetReferencesAsString();
		        case "ReferencedBy":
		            return GetReferencedByAsString();
		        case "UniqueKeys":
		            return GetUniqueKeysAsString();
		        default:
		            return base.GetPropertyCalculatedValue(prop);
		    }
		}

		#region IxField implementation
		public DalvoTra.Data.NxLogicalDataType LogicalDataType
		{
			get 
			{
				return GetLogicalDataType(); 
			}
			set
			{
				SetLogicalDataType(value);
			}
		}
		
		public void SetLogicalDataType(NxLogicalDataType dataType)
		{
		  // The logical type is stored as its name under "CommonDataType" and converted back on
		  // read.
		  this["CommonDataType"] = DalvoTra.Data.CxDataUtils.GetLogicalTypeName(dataType);
		}
		
		public NxLogicalDataType GetLogicalDataType()
		{
		   return DalvoTra.Data.CxDataUtils.GetLogicalTypeByName((string)this["CommonDataType"]);
		}
		
		public NxFieldType FieldType
		{
			get { return GetFieldType(); }
		}
		
		
		public int Length
		{
		   get
		   {
		       // Unlike Scale and Precision, the stored value goes through its text form, with
		       // null replaced by an empty string and -1 passed to ParseInt as the fallback.
		       return CxUtils.ParseInt((CxUtils.Nvl(this["Length"], "")).ToString(), -1);
		   }
		   set
		   {
		      this["Length"] = value;
		   }
		}
		
		public int Scale
		{
		   get
		   {
		       // The stored value is unboxed directly, so the slot must hold an int; the same
		       // holds for Precision and OrdinalNumber.
		       return (int)this["Scale"];
		   }
		   set
		   {
		      this["Scale"] = value;
		   }
		}
		
		public int Precision
		{
    	   get
    	   {
    	       return (int)this["Precision"];
    	   }
    	   set
    	   {
    	      this["Precision"] = value;
    	   }
		}
		
		public int OrdinalNumber
		{
    	   get
    	   {
    	       return (int)this["OrdinalNumber"];
    	   }
    	   set
    	   {
    	      this["OrdinalNumber"] = value;
    	   }
		}
		
		public string ReferencedByNames
		{
		    get 
		    {
		        return (string)this["ReferencedByNames"];
		    }
		    set
		    {
		        this["ReferencedByNames"] = value;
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
        
        public bool AllowNulls
        {
            get { return (bool)this["AllowNulls"]; }
            set { this["AllowNulls"] = value; }
        }

        public string BaseNativeDataType
        {
            get { return (string)this["BaseNativeDataType"]; }
            set { this["BaseNativeDataType"] = value; }
        }
        
        public string NativeDataType
        {
            get { return (string)this["NativeDataType"]; }
            set { this["NativeDataType"] = value; }
        }

        public string MaxValue
        {
            get { return (string)this["MaxValue"]; }
            set { this["MaxValue"] = value; }
        }

        public string MinValue
        {
            get { return (string)this["MinValue"]; }
            set { this["MinValue"] = value; }
        }
        
        public string Default
        {
            get { return (string)this["Default"]; }
            set { this["Default"] = value; }
        }


        public virtual bool IsServerHandled
        {
            get { return (bool)this["IsServerHandled"]; }
            set { this["IsServerHandled"] = value; }
        }

		#endregion IxField implementation
        
        #region IxField implementation
        /// <summary>
        /// Explicit implementation for IxField that returns the repository object's own name.
        /// </summary>
        string DalvoTra.Data.IxField.Name
        {
            get { return base.Name; }
        }        
        #endregion
        
        /// <summary>
        /// Returns information about the referred tables as a string
        /// </summary>
        public string ReferencesAsString
        {
            get
            {
                return GetReferencesAsString();
            }
        }
        /// <summary>
        /// Returns constraints list as a string
        /// </summary>
        public string UniqueKeysByAsString
        {
            get
            {
                return GetUniqueKeysAsString();
            }
        }
        
        /// <summary>
        /// Returns whether the field must be unique 
        /// </summary>
        public bool IsUnique
        {
            get
            {
                return GetIsUnique();
            }
        }
        
        /// <summary>
        /// Returns whether the field takes part in any unique key 
        /// </summary>
        public bool IsPartOfUnique
        {
            get
            {
                return GetIsPartOfUnique();
            }
        }
        
        /// <summary>
        /// Returns the text value of the field
        /// </summary>
        public string Text
        {
            get
            {
                return GetText();
            }
        }
        /// <summary>
        /// Returns the owner record set or null
        /// </summary>
        public CxAbstractRecordSet RecordSet
        {
            get
            {
                // Nearest ancestor that is a CxAbstractRecordSet; every record-set constraint
                // lookup in this class goes through it.
                return (CxAbstractRecordSet)FindParentByType(typeof(CxAbstractRecordSet));
            }
        }
        
        /// <summary>
        /// Returns list of all record set constraints containing field in record set.
        /// </summary>
        public IList RecordSetConstraints
        {
            get
            {
                return GetRecordSetConstraints();
            }
        }
        
        /// <summary>
        /// Returns list of referencing objects 
        /// </summary>
        public IList References
        {
            get
            {
                return GetReferences();
            }
        }
        
        /// <summary>
        /// Returns list of unique keys 
        /// </summary>
        public IList UniqueKeys
        {
            get
            {
                return GetUniqueKeys();
            }
        }
        
        /// <summary>
        /// Returns list of all constraints excluding record set ones 
        /// </summary>
        public IList Constraints
        {
            get
            {
                return GetConstraints();
            }
        }
        
        // System functions
        protected abstract string GetText();
        /// <summary>
        /// Subclasses supply the field type behind FieldType, as they supply GetText for Text and
        /// the "Text" calculated property.
        /// </summary>
        protected abstract NxFieldType GetFieldType();
	}
}
