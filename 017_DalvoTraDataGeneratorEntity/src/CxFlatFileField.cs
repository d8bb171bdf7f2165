/*
 * Describes a flat-file column as a native field with a physical length and, for date-time
 * columns, a format mask. FormatMask goes through a replacement table. Setting a pattern such as
 * "dd/MM/yyyy" stores its display label "dd/mm/yyyy {12/04/2000}" in the underlying property, and
 * reading maps the label back to the pattern. The static constructor fills the pattern table once.
 * GetReplaceValues lazily wraps it in a dictionary keyed by property name, which the static lookup
 * helpers and the instance get/set pair all share.
 */
using System;
using BrireTor;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.Formating;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxFlatFileField: CxAbstractNativeField, IxFormattedField, DalvoTra.Data.IxField
	{
		/// <summary>
		/// Rows of {pattern, display label}: column 0 is what FormatMask returns and column 1 is
		/// what the underlying property stores.
		/// </summary>
		protected static  string[,] m_FormatDatetimeValues;
		/// <summary>
		/// Maps a property name to its table and holds only the FormatMask entry; null until
		/// GetReplaceValues builds it.
		/// </summary>
		protected static  System.Collections.IDictionary m_ReplaceValues;
		public CxFlatFileField(DalvoTra.Repository.CxRepositoryObjectDesc objDesc):base(objDesc)
		{
		}	
		protected override string GetText(){return Name;}
		protected override NxFieldType GetFieldType(){return NxFieldType.FlatFileField;}
		public override void Init(DalvoTra.Data.IxField field,NxRecordSetFieldInitOptions options)
		{
			base.Init (field,options);			
			// For date-time fields an empty or default mask is replaced by the application option,
			// and then the mask of a formatted source field overrides either.
			if (LogicalDataType == NxLogicalDataType.DateTime)
			{
			    if (CxUtils.IsEmpty(FormatMask) ||  FormatMask == this.FormatMaskDefaultValue)
				{
					FormatMask = (string)this.Application.GetOptionsPropertyValue("FlatFileFieldDatetimeFormatMask");
				}
				// Applied after the option fallback, so a formatted source field's mask is taken
				// even when it is empty.
				if (field is IxFormattedField)
				{
					FormatMask = ((IxFormattedField)field).FormatMask;
				}

			}
		}	
		public void Init(CxFlatFileFieldDescription fieldDescription)
		{
		   base.Init(fieldDescription);
		   this.PhysicalLength=fieldDescription.Length;
		   // The native type is just the logical type's enum name, for example "DateTime".
		   this.NativeDataType = this.LogicalDataType.ToString();
		   this.FormatMask=fieldDescription.FormatMask;
		}
		protected  static System.Collections.IDictionary GetReplaceValues()
		{
			// The static constructor leaves this null, so the first access builds the dictionary
			// from the pattern table.
			if (m_ReplaceValues == null)
			{
				m_ReplaceValues = new System.Collections.SortedList();
				m_ReplaceValues.Add ("FormatMask", m_FormatDatetimeValues);
			}
			return m_ReplaceValues;
		}

		public static string[] GetPropertyInitialValues(string propertyName)
		{
			string[] initValues = null;
			// A property without a table gives null here, and each helper below then returns its
			// input or null.
			string[,] valueList = (string[,])ReplaceValues[propertyName];
			if (valueList != null)
			{
				// Returns the display labels in table order; for FormatMask that is five labels,
				// the last being "{Regional Settings}".
				int len =  valueList.GetLength(0);
				initValues = new string[len];;
				for (int i = 0; i < len; i++)
				{
					initValues[i] = valueList[i,1];
				}
			}
			return initValues;
		}
		public static string GetPropertyValueReplacer(string propertyName, string propertyValue)
		{
			string result = propertyValue;
			string[,] valueList = (string[,])ReplaceValues[propertyName];
			if (valueList != null)
			{
				// Scans every row and keeps the last match; a value not in the table comes back
				// unchanged. Example: "MM/dd/yyyy" becomes "mm/dd/yyyy {04/12/2000}".
				for (int i = 0; i < valueList.GetLength(0); i++)
				{
					if (valueList[i,0] == propertyValue)
					{
						result = valueList[i,1];
					}
				}
			}
			return result;
		}
		public static string GetPropertyValueByReplacer(string propertyName, string replacer)
		{
			string result = replacer;
			string[,] valueList = (string[,])ReplaceValues[propertyName];
			if (valueList != null)
			{
				// The reverse lookup: "{Regional Settings}" maps back to the empty pattern.
				for (int i = 0; i < valueList.GetLength(0); i++)
				{
					if (valueList[i,1] == replacer)
					{
						result = valueList[i,0];
					}
				}
			}
			return result;
		}
		

		public object GetFieldPropertyValue(string propertyName)
		{
			object propertyValue = null;
			if (!CxUtils.IsEmpty(propertyName))
			{
				propertyValue = base[propertyName];
				// Stored labels are turned back into patterns; non-string values pass through
				// untouched.
				if (ReplaceValues.Contains(propertyName) && propertyValue is string)
				{
					propertyValue = GetPropertyValueByReplacer(propertyName, (string)propertyValue);
				}
			}
			return propertyValue;

		}
		public void SetFieldPropertyValue(string propertyName, object propertyValue)
		{
			if (!CxUtils.IsEmpty(propertyName))
			{
				// A pattern is stored as its label; a string not in the table is stored as given.
				if (ReplaceValues.Contains(propertyName) && propertyValue is string)
				{
					base[propertyName] = GetPropertyValueReplacer(propertyName, (string)propertyValue);
				}
				else
				{
					base[propertyName] = propertyValue;
				}
			}
		}

		//Accessors
		public int PhysicalLength
		{
			get{return((int)base["PhysicalLength"]);}
			set{base["PhysicalLength"] = value;}
		}
		protected   static System.Collections.IDictionary ReplaceValues
		{
			get{return CxFlatFileField.GetReplaceValues();}
			
		}
		public string FormatMask
		{
			get{return (string)this.GetFieldPropertyValue("FormatMask");}
			set
			{
				this.SetFieldPropertyValue("FormatMask",value);
			}
		}
		public string FormatMaskDefaultValue
		{
			get
			{
				// Empty string when the field has no FormatMask property, otherwise that
				// property's declared default.
				CxAbstractProperty property=this.FindProperty("FormatMask");
				if (property == null)
					return "";
				else
					return property.DefaultValue;
			}
		}

	#region IxField Members

		string DalvoTra.Data.IxField.Name
		{
			get
			{
				return base.Name;
			}
		}

	#endregion


		/// <summary>
		/// Row 4 pairs an empty pattern with the regional-settings label, so an empty mask is
		/// stored as that label and reads back as empty.
		/// </summary>
		static CxFlatFileField()
		{

			string[,] strArrFormatDatetimeValues = new string[5,2];
			strArrFormatDatetimeValues[0,0]="dd/MM/yyyy";strArrFormatDatetimeValues [0,1]= "dd/mm/yyyy {12/04/2000}";
			strArrFormatDatetimeValues[1,0]="MM/dd/yyyy";strArrFormatDatetimeValues [1,1]= "mm/dd/yyyy {04/12/2000}";
			strArrFormatDatetimeValues[2,0]="dd MMM yyyy";strArrFormatDatetimeValues [2,1]= "dd MMM yyyy {12 Apr 2000}";
			strArrFormatDatetimeValues[3,0]="dd MMM yy h tt";strArrFormatDatetimeValues [3,1]= "dd MMM yy h tt {12 Apr 00 4 PM}";
			
			strArrFormatDatetimeValues [4,0]= "";
			strArrFormatDatetimeValues [4,1]= "{Regional Settings}";
			CxFlatFileField.m_FormatDatetimeValues = strArrFormatDatetimeValues;
			CxFlatFileField.m_ReplaceValues =null;


		}
	}
}
