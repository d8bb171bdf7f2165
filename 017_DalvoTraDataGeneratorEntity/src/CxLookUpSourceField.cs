/*
 * Represents one field in the field list of a lookup source and exposes it as an expression that
 * can be inserted into generation rules. Its data type and primary-key status come from a linked
 * source field when one is set, and otherwise from its own logical type. Init links that source
 * field. Synchronize re-runs Init with the field that the enclosing lookup source reports, and
 * adds a validation record when there is none. GetSignature builds LKP call text from the parent
 * record set's lookup and that lookup's parameter names.
 */
using System;
using System.Text;
using System.Collections;

using DalvoTra.Data;
using DalvoTra.Utils;
using DalvoTra.Repository;



namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// A field in the field list of a LookUp Source
	/// </summary>
	public class CxLookUpSourceField : CxAbstractField, IxDGExpression, IxSynchronizeable
	{


		#region init
		public CxLookUpSourceField(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}
		#endregion
		
		#region properties
	
		protected override string GetText()
		{
			return Name;
		}

		protected override NxFieldType GetFieldType()
		{
			return NxFieldType.LookUpField;
		}
		
		public string ParameterName
		{
			// Stored in the object's property bag under the "ParameterName" key.
			get	{ return (string) this["ParameterName"]; }
			set	{ this["ParameterName"] = value; }
		}

		public string ExpressionDescription
		{
			// Builds a text description of the field's property list with one entry per line.
			get { return this.GetPropertyListDescription("\n", true); }
		}
		#endregion		
		

		#region do not show in GUI
		

		protected override bool GetIsPropertyReadOnly(CxAbstractProperty prop, bool currentValue)
		{
			// Name is always read-only here, and every other property follows the base rule.
			switch(prop.Name)
			{
				case "Name":
					return true;
			}
				
			return base.GetIsPropertyReadOnly(prop, currentValue);
		}
		#endregion


		#region IxDGExpression Implementation		

		/// <summary>
		/// Explicit interface member that forwards to the inherited Name, so reads and writes
		/// through IxDGExpression change the same value.
		/// </summary>
		string IxDGExpression.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// For example, a lookup "Cust" with parameters "Id" and "Kind" and a field "City" gives
		/// LKP( 'Cust', 'City', 'Id', '&lt;Value_for_Id&gt;', 'Kind', '&lt;Value_for_Kind&gt;' ).
		/// With no record set or no lookup, the lookup name is empty and no parameters follow: LKP(
		/// '', 'City' ).
		/// </summary>
		public virtual string GetSignature()
		{			
			string signature = "";
			StringBuilder args = new StringBuilder();
			// This is a direct cast, so a RecordSet of another type throws instead of yielding
			// null.
			CxLookUpBaseSource lookUpSource = (CxLookUpBaseSource) RecordSet;
			CxLookUp lookUp = null;

			if (null != lookUpSource)
			{
				lookUp = lookUpSource.LookUp;
				
				// Append parameter list
				if (null != lookUp)
				{					
					foreach ( string parName in lookUp.ParameterNames )
					{
						args.Append(", '");
						args.Append(parName);
						args.Append("', '<Value_for_");
						args.Append(parName);
						args.Append(">'");
					}
				}
			}		
			// Sintaxe: LKP( '<lookup name>','<ConceptualName do field>' [, '<parameter name>' , '<parameter value>']* )
			signature = String.Format("LKP( '{0}', '{1}'{2} )", lookUp != null ? lookUp.Name : "", this.Name, args.ToString());
			return signature;
			
		} // GetSignature      

		protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
		{
			// DataType and IsSchemaPK are computed from the source field on each request rather
			// than read from stored values.
			switch ( prop.Name )
			{
				case "DataType":
					return DataType;
				case "IsSchemaPK":	
					return IsPhysicalPk;
			}		
			return base.GetPropertyCalculatedValue (prop);
		}
		#endregion
		#region Synchronization method
		public string DataType
		{
			get
			{
				// A native source field gives its native type name, and any other source field
				// gives its logical type name. Without a source field, this field's own
				// LogicalDataType is used.
				if( SourceField is CxAbstractNativeField)
					return ((CxAbstractNativeField)SourceField).NativeDataType;
				if ( SourceField != null)
					return CxDataUtils.GetLogicalTypeName(SourceField.LogicalDataType);
				else
					return CxDataUtils.GetLogicalTypeName(LogicalDataType);
			}
		}

		public CxAbstractField SourceField
		{
			get{ return (CxAbstractField) this["SourceField"];}
			set{ this["SourceField"] = value;}
		}
		
		public bool IsPhysicalPk
		{
			get
			{
				// Returns false when there is no source field or when the returned constraint list
				// is null or empty.
				if ( SourceField != null)
				{
					// verify if the source field is also a primary key in the database 
					IList constraints = SourceField.GetRecordSetConstraintsByType(NxConstraintType.PrimaryKey);
					return null != constraints && 0 < constraints.Count;
				}
				else
					return false;
			}
		}

        public override void Init(IxField field, NxRecordSetFieldInitOptions options)
        {
            // The base initialisation runs first. The field becomes SourceField only if it is a
            // CxAbstractField, so other IxField implementations leave SourceField unchanged.
            base.Init(field, options);

            if (field != null && field is CxAbstractField)
            {
                SourceField = (CxAbstractField) field;
            }
        }


		/// <summary>
		/// Returns true when the field has no enclosing lookup source or has been re-initialised.
		/// The local variable hides the SourceField property, and the property is set inside Init.
		/// </summary>
		public virtual bool Synchronize(IList validationResult)
		{
			if ( null != LookUpSource )
			{
				// Synchronization with the source field
				IxField SourceField = LookUpSource.GetSourceFieldForSynchronize(this);
				
				if (null != SourceField)
				{
					Init(SourceField, NxRecordSetFieldInitOptions.None);
					
				}
				else
				{
					validationResult.Add( new CxValidationResultRecord(this, ExResourceMsg.CreateMessage("DG_ENTITY_020").Message, ""));
					return false;
				}
			}
			return true;
		}
		public CxLookUpBaseSource LookUpSource
		{
			// Walks up the parent chain to the nearest CxLookUpBaseSource; Synchronize treats a
			// null result as having no lookup source.
			get { return (CxLookUpBaseSource) FindParentByType (typeof (CxLookUpBaseSource)); }
		}


		#endregion

	}
}
