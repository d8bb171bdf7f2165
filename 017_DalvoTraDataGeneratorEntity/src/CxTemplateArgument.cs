/*
 * Defines one argument of a template: its name, caption, type, default, description and flags. The
 * Type property is stored as a full type name and resolved back to a Type when loaded, while other
 * properties use the base handling. When no default is set, one is derived from the type. The
 * length and range limits apply only to types that can use them.
 */
using System;
using System.Globalization;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxTemplateArgument.
	/// </summary>
	public class CxTemplateArgument : CxAbstractDefinition
	{
		protected string m_Name;
		protected string m_Caption;
		protected Type m_Type;
		protected string m_Default;
		protected string m_Description;
		protected bool m_IsNotQuoted;
		protected bool m_IsLimitedToFieldLength;
		protected bool m_IsLimitedToRange;
		
		public CxTemplateArgument()
		{
		}

		protected override void SetProperty(string name, object value)
		{
			if (name == "Type")
			{
				// Type is set directly as a Type object; other properties go through the base.
				m_Type = (Type)value;
			}
			else
				base.SetProperty(name, value);
		}
		protected override string GetStorableValue(string propName, object propValue)
		{
			if (propName == "Type")
			{
				Type t = (Type)propValue;
				// Stored as the full name, e.g. "System.Int32".
				return t.FullName;
			}
			else
				return base.GetStorableValue(propName, propValue);
		}
		
		protected override object GetPropertyValueFromStorableValue(string propName, string storableValue)
		{
			if (propName == "Type")
			{
				string str = storableValue;
				// A name without a dot is taken as a System type, so "Int32" becomes
				// "System.Int32". A type that Type.GetType does not find is looked up in the
				// assembly that defines Distribution, and the result may still be null.
				if (str.IndexOf(".") < 0)
				{
					str = "System." + str;
				}
				Type t = Type.GetType(str);
				
				if (t == null)
				{
					t = typeof(Distribution).Assembly.GetType(str);
				}
				return t;
			}
			else
			{
				return base.GetPropertyValueFromStorableValue(propName, storableValue);
			}
		}
		
		protected string GetDefault()
		{
			// Derives a default only when none is set and a type is known: "" for string, "False"
			// for bool, today's date at midnight in invariant format, "0" for numbers, and the
			// first value from Enum.GetValues for an enum. An empty enum or any other type returns
			// the stored value.
			if (CxUtils.IsEmpty(m_Default) && m_Type != null)
			{
				if (m_Type == typeof(string))
				{
					return "";
				}
				else if (m_Type == typeof(bool))
				{
					return false.ToString();
				}
				else if (m_Type == typeof(DateTime))
				{
					return DateTime.Today.ToString(DateTimeFormatInfo.InvariantInfo);
				}
				else if (CxUtils.IsNumber(m_Type))
				{
					return "0";
				}
				else if (m_Type.IsEnum)
				{
					foreach (object value in Enum.GetValues(m_Type))
					{
						return value.ToString();
					}
				}
			}

			return m_Default;
		}
		
		[AxDefinitionPropertyAttribute()]
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public string Caption
		{
			get
			{
				// Falls back to the name when no caption is set.
				if (CxUtils.IsEmpty(m_Caption))
				{
					return m_Name;
				}
				return m_Caption;
			}
			set { m_Caption = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public Type Type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public string Default
		{
			get
			{
				return GetDefault();
			}
			set { m_Default = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public string Description
		{
			get
			{
				return m_Description;
			}
			set { m_Description = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public bool IsNotQuoted
		{
			get
			{
				return m_IsNotQuoted;
			}
			set { m_IsNotQuoted = value; }
		}
		
		[AxDefinitionPropertyAttribute()]
		public bool IsLimitedToFieldLength
		{
			get
			{
				// The flag counts only for numeric or string types.
				return m_IsLimitedToFieldLength && (CxUtils.IsNumber(this.Type) || CxUtils.IsString(this.Type));
			}
			set
			{
				m_IsLimitedToFieldLength = value;
			}
		}
		
		[AxDefinitionPropertyAttribute()]
		public bool IsLimitedToRange
		{
			get
			{
				// The flag counts only for numeric types.
				return m_IsLimitedToRange && CxUtils.IsNumber(this.Type);
			}
			set
			{
				m_IsLimitedToRange = value;
			}
		}
		
	}
}
