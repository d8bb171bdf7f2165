/*
 * Presents a repository field as a field entry of a database schema description, taking its name
 * and description at construction. Every IxField property is read from the wrapped field on each
 * access, and the entry has no children.
 */
using System.Collections;
using DalvoTra.Data;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxRecordSetFieldDescription.
	/// </summary>
	public class CxRecordSetFieldDescription : DalvoTra.Data.DbSchemaDescription.CxDbObjectDescription, IxField  
	{
		protected CxAbstractField m_Field;
		
		/// <summary>
		/// Name and description are copied once from the field, while the other properties stay
		/// live through Field.
		/// </summary>
		public CxRecordSetFieldDescription(CxAbstractField field, DalvoTra.Data.DbSchemaDescription.CxDbObjectDescription parent)
		: base(field.Name, field.Description, DalvoTra.Data.DbSchemaDescription.NxDbSchemaObjectType.Field, parent)
		{
		  m_Field = field;
		}
		
		
		protected override ArrayList LoadChilds()
		{
			// Returns null because a field entry has no children in the schema tree.
			return null;
		}
		
		#region IxField implementation
        public NxLogicalDataType LogicalDataType
        {
        	get { return Field.LogicalDataType; }
        }
        
        public int Length
        {
        	get { return Field.Length; }
        }
        
        public int Scale
        {
        	get { return Field.Scale; }
        }
        
        public int Precision
        {
        	get { return Field.Precision; }
        }
        
        public bool AllowNulls
        {
        	get { return Field.AllowNulls; }
        }
        
        public string BaseNativeDataType
        {
        	get { return Field.BaseNativeDataType; }
        }

        public string NativeDataType
        {
        	get { return Field.NativeDataType; }
        }
		#endregion IxField implementation
        
        public CxAbstractField Field
        {
            get 
            {
                return m_Field;
            }
        }
	}

}
