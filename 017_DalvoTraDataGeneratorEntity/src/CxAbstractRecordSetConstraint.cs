/*
 * Represents a constraint that spans fields of a record set, keeping its field names as one
 * composed string in the "Fields" slot. Names are decoded with a single quote as quoting character
 * and a comma as separator. Fields resolves them against the owning record set on first read and
 * caches the result in m_Fields. Initialising from another record-set constraint copies the field
 * string and drops the cache so the list is rebuilt.
 */
using System;
using System.Collections;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxAbstractRecordSetConstraint.
	/// </summary>
	public abstract class CxAbstractRecordSetConstraint : CxAbstractConstraint
	{
		/// <summary>
		/// Cached field objects; null means not yet loaded, and Fields loads it on demand.
		/// </summary>
		protected IList m_Fields;
		
		public CxAbstractRecordSetConstraint(CxRepositoryObjectDesc objDesc)
		: base(objDesc)
		{
		}
		
		public virtual void Init(CxDbConstraintDescription constraintDescription)
		{
		   Name = constraintDescription.Name;
		   FieldsListAsString = constraintDescription.GetFieldsListAsString();
		}
		
		public override void Init(CxAbstractConstraint constraint)
		{
		   base.Init(constraint);
		   if (constraint != null && constraint is CxAbstractRecordSetConstraint)
		   {
		      // Dropping the cache makes the next read of Fields resolve the new field string.
		      m_Fields = null;
		      FieldsListAsString = ((CxAbstractRecordSetConstraint)constraint).FieldsListAsString;
		   }
		}
		
		protected void LoadFields()
		{
		   m_Fields = new ArrayList();
		   if (!CxUtils.IsEmpty(FieldsListAsString))
		   {
		      string[] fieldNames = CxUtils.DecodeComposedName(FieldsListAsString, '\'', ',');
		      foreach(string fieldName in fieldNames)
		      {
		         // Names with no matching field in the record set are skipped, so Fields can be
		         // shorter than FieldsNames.
		         CxAbstractField field = this.RecordSet.GetField(fieldName);
		         if (field !=null)
		         {
		            m_Fields.Add(field);
		         }
		      }
		   }
		}
		
		public string[] GetFieldsNames()
		{
		   string[] result = null;
		   // Null, not an empty array, when no field string is stored.
		   if (!CxUtils.IsEmpty(FieldsListAsString))
		   { 
		      result = CxUtils.DecodeComposedName(FieldsListAsString, '\'', ',');   
		   }
		   return result;
		}

        /// <summary>
        /// Check whether the constraint contains the specified field (by name)
        /// </summary>
		public bool IsContainsField(string fieldName)
		{
		    string[] fieldNames = this.FieldsNames;
		    // Exact, case-sensitive match through Array.IndexOf; no stored fields gives false.
		    return fieldNames != null && Array.IndexOf(fieldNames, fieldName) >= 0;
		}
		
		public int GetFieldsCount()
		{
		    string str = CxUtils.Nvl(FieldsListAsString);
		    return CxUtils.DecodeComposedName(str).Length;
		}
		
		public CxAbstractRecordSet RecordSet
		{
		     get
		     {
		         return (CxAbstractRecordSet)this.FindParentByType(typeof(CxAbstractRecordSet));
		     }
		}
		
        public string FieldsListAsString
        {
            get 
            {
                return (string)this["Fields"];
            }
            set 
            {
                this["Fields"] = value;
            }
        }
        
        public string[] FieldsNames
        {
            get { return GetFieldsNames(); }
            
        }
        
        public IList Fields
        {
            get 
            {
                if (m_Fields == null)
                {
                    LoadFields();
                }
                return m_Fields;
            }
        }

        public int FieldsCount
        {
            get { return GetFieldsCount(); }
            
        }        
	}
}
