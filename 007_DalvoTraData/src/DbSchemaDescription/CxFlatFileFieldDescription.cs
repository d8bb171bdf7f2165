/*
 * Describes one flat-file field as a leaf column node in the schema-description tree, holding
 * logical type, size, nullability, position, default value and format mask. Every constructor
 * chains down to the (name, description, parent) form. The copying ones read an IxField, or
 * another flat-file field together with its position, default and description. Setting
 * LogicalDataType also resets size values for some types.
 */
using System;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.File;
using DalvoTra.Data.Formating;

namespace DalvoTra.Data.DbSchemaDescription
{
	public class CxFlatFileFieldDescription : CxDbObjectDescription, IxFormattedField
	{
		public CxFlatFileFieldDescription( string name, string description, CxDbObjectDescription parent )
			:base( name, description, NxDbSchemaObjectType.DBColumn, parent )
		{
		}
		
		public CxFlatFileFieldDescription( CxDbObjectDescription parent )
			:base( NxDbSchemaObjectType.DBColumn, parent )
		{
		}
        
        public CxFlatFileFieldDescription(string name, CxDbObjectDescription parent)
            : this(name, "", parent)
        {
        }


		/// <summary>
		/// LogicalDataType is set first, and its size defaults are then overwritten by the passed
		/// length, scale and precision, so the explicit arguments win.
		/// </summary>
		public CxFlatFileFieldDescription( string name, NxLogicalDataType logicalDataType,
			int length, int scale, int precision, 
			bool allowNulls, int ordinalPosition,
			string defaultValue, string description, 
			string formatMask, CxDbObjectDescription parent )
			:this( name, description, parent )
		{
			LogicalDataType = logicalDataType;
			m_Length = length;
			m_Scale = scale;
			m_Precision	= precision;
			m_AllowNulls = allowNulls;
			m_OrdinalPosition = ordinalPosition;
			m_DefaultValue = defaultValue;
			m_FormatMask = formatMask;
		}

		public CxFlatFileFieldDescription( IxField field, int ordinalPosition,
			string defaultValue, string description, 
			string formatMask, CxDbObjectDescription parent )
			:this( field.Name, field.LogicalDataType, field.Length, field.Scale, field.Precision, 
			field.AllowNulls, ordinalPosition, defaultValue, description, formatMask, parent )
		{
		}

		/// <summary>
		/// Copies the format mask only when the field also implements IxFormattedField; position is
		/// 0 and default and description are null.
		/// </summary>
		public CxFlatFileFieldDescription( IxField field, CxDbObjectDescription parent )
			:this( field, 0, null, null, (field is IxFormattedField ? ((IxFormattedField)field).FormatMask : null), 
				parent )
		{
		}
		
		public CxFlatFileFieldDescription( CxFlatFileFieldDescription field, CxDbObjectDescription parent )
			:this( field as IxField, field.OrdinalPosition, field.DefaultValue, field.Description, field.FormatMask, 
			parent )
		{
		}

		protected override ArrayList LoadChilds()
		{
			// A field has no child objects.
			return null;
		}

        public NxLogicalDataType LogicalDataType
        {
            get { return m_LogicalDataType; }
            set { SetLogicalDataType(value); }
        }

		public override string GetBaseName()
		{
			return	"Field";
		}
		
		public int Length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}
		
		public int Scale
		{
			get { return m_Scale; }
			set { m_Scale = value; }
		}
		
		public int Precision
		{
			get { return m_Precision; }
			set { m_Precision = value; }
		}
		
		public bool AllowNulls
		{
			get { return m_AllowNulls; }
			set { m_AllowNulls = value; }
		}
		
		public int OrdinalPosition
		{
			get { return m_OrdinalPosition; }
			set { m_OrdinalPosition = value; }
		}

        public string BaseNativeDataType
        {
            get { return null; }
        }

		public string NativeDataType
		{
			get { return null; }
		}
		
		public string DefaultValue
		{
			get { return m_DefaultValue; }
			set { m_DefaultValue = value; }
		}
		public string FormatMask
		{
			get { return m_FormatMask; }
			set { m_FormatMask = value; }
		}

		/// <summary>
		/// Decimal sets Precision 30 and Scale -1, Integer sets Precision 10 and Scale 0, and
		/// Binary and String set Length -1; other types keep their sizes.
		/// </summary>
		private void SetLogicalDataType(NxLogicalDataType logicalType)
		{
			m_LogicalDataType = logicalType;
			switch (m_LogicalDataType)
			{
				case NxLogicalDataType.Binary:
					Length = -1;
					break;
				case NxLogicalDataType.Boolean:
					break;
				case NxLogicalDataType.Datetime:
					break;
				case NxLogicalDataType.Decimal:
					Precision = 30;
					Scale = -1;
					break;
				case NxLogicalDataType.Guid:
					break;
				case NxLogicalDataType.Integer:
					Precision = 10;
					Scale = 0;
					break;
				case NxLogicalDataType.String:
					Length = -1;
					break;
				case NxLogicalDataType.Unknown:
					break;
			}
		}

		#region Fields
		
		/// <summary>
		/// The initializer sets the field directly, bypassing SetLogicalDataType, so a new field is
		/// a String whose Length stays 0.
		/// </summary>
		private NxLogicalDataType	m_LogicalDataType = NxLogicalDataType.String;
		private int			m_Length = 0;
		private int			m_Scale = 0;
		private int			m_Precision = 0;
		private bool		m_AllowNulls = true;
		private int			m_OrdinalPosition = 0;
		private string		m_DefaultValue	 = "";
		private string		m_FormatMask = "";

		#endregion
	}
}
