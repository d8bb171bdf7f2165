using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Definition whose properties are the public properties marked with AxDefinitionPropertyAttribute.
	/// Subclasses may add properties of their own by overriding the protected property methods.
	/// Properties are stored as attributes of an XML element or as keys of an INI file section.
	/// </summary>
	public abstract class CxAbstractDefinition : IxDefinition, ICloneable
	{
		// Property values saved by BeginUpdate, restored by CancelUpdate.
		private Hashtable m_SavedValues;

		public CxAbstractDefinition()
		{
		}

		#region Property access

		protected PropertyInfo GetPropertyInfo(string name)
		{
			PropertyInfo info = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			return info != null && info.IsDefined(typeof(AxDefinitionPropertyAttribute), true) ? info : null;
		}

		protected virtual object GetProperty(string name)
		{
			PropertyInfo info = GetPropertyInfo(name);
			return info != null ? info.GetValue(this, null) : null;
		}

		protected virtual void SetProperty(string name, object value)
		{
			PropertyInfo info = GetPropertyInfo(name);
			if (info != null && info.CanWrite)
			{
				info.SetValue(this, ConvertValue(name, value), null);
			}
		}

		/// <summary>
		/// A property without a setter is read-only whatever its options say.
		/// </summary>
		protected virtual bool GetPropertyOption(string name, NxDefinitionPropertyOptions option)
		{
			PropertyInfo info = GetPropertyInfo(name);
			if (info == null) return false;
			NxDefinitionPropertyOptions options = ((AxDefinitionPropertyAttribute)
				info.GetCustomAttributes(typeof(AxDefinitionPropertyAttribute), true)[0]).Options;
			if (!info.CanWrite) options |= NxDefinitionPropertyOptions.ReadOnly;
			return (options & option) != 0;
		}

		protected virtual Type GetPropertyType(string name)
		{
			PropertyInfo info = GetPropertyInfo(name);
			return info != null ? info.PropertyType : null;
		}

		/// <summary>
		/// Names of all definition properties, in a new list the caller may add to.
		/// </summary>
		protected virtual IList GetAllProperties()
		{
			ArrayList names = new ArrayList();
			foreach (PropertyInfo info in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (info.IsDefined(typeof(AxDefinitionPropertyAttribute), true))
				{
					names.Add(info.Name);
				}
			}
			return names;
		}

		/// <summary>
		/// Properties having each of the required options (Visible, Enabled) and not the excluded one.
		/// </summary>
		protected IList GetPropertiesWith(NxDefinitionPropertyOptions required, NxDefinitionPropertyOptions excluded)
		{
			ArrayList names = new ArrayList();
			foreach (string name in GetAllProperties())
			{
				if (!GetPropertyOption(name, excluded) &&
					((required & NxDefinitionPropertyOptions.Visible) == 0 || GetPropertyOption(name, NxDefinitionPropertyOptions.Visible)) &&
					((required & NxDefinitionPropertyOptions.Enabled) == 0 || GetPropertyOption(name, NxDefinitionPropertyOptions.Enabled)))
				{
					names.Add(name);
				}
			}
			return names;
		}

		/// <summary>
		/// Properties that are stored and read back.
		/// </summary>
		protected IList GetStorableProperties()
		{
			return GetPropertiesWith(NxDefinitionPropertyOptions.None, NxDefinitionPropertyOptions.NonSerializable);
		}

		/// <summary>
		/// Text form of a property value, written invariantly.
		/// </summary>
		protected virtual string GetStorableValue(string propName, object propValue)
		{
			if (propValue == null) return null;
			if (propValue is DateTime) return ((DateTime)propValue).ToString(DateTimeFormatInfo.InvariantInfo);
			if (propValue is IFormattable) return ((IFormattable)propValue).ToString(null, CultureInfo.InvariantCulture);
			return propValue.ToString();
		}

		protected virtual object GetPropertyValueFromStorableValue(string propName, string storableValue)
		{
			return ConvertValue(propName, storableValue);
		}

		/// <summary>
		/// Converts a value to the type of the property. Text is read invariantly; empty text
		/// gives the type's default value.
		/// </summary>
		protected virtual object ConvertValue(string name, object value)
		{
			Type type = GetPropertyType(name);
			if (value == null || type == null || type.IsInstanceOfType(value)) return value;
			string s = value as string;
			if (s != null)
			{
				if (s == "") return type.IsValueType ? Activator.CreateInstance(type) : null;
				if (type.IsEnum) return Enum.Parse(type, s, true);
				if (type == typeof(DateTime)) return DateTime.Parse(s, DateTimeFormatInfo.InvariantInfo);
				if (type == typeof(Type)) return Type.GetType(s);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public object this[string name]
		{
			get { return GetProperty(name); }
			set { SetProperty(name, value); }
		}

		public IList VisibleProperties
		{
			get { return GetPropertiesWith(NxDefinitionPropertyOptions.Visible, NxDefinitionPropertyOptions.None); }
		}

		public IList EditableProperties
		{
			get
			{
				return GetPropertiesWith(NxDefinitionPropertyOptions.Visible | NxDefinitionPropertyOptions.Enabled,
					NxDefinitionPropertyOptions.ReadOnly);
			}
		}

		#endregion

		#region Editing

		public virtual string GetViewTitle()
		{
			return ToString();
		}

		public virtual void BeginUpdate()
		{
			m_SavedValues = new Hashtable();
			foreach (string name in GetAllProperties())
			{
				m_SavedValues[name] = GetProperty(name);
			}
		}

		public virtual void ApplyUpdate()
		{
			m_SavedValues = null;
		}

		public virtual void CancelUpdate()
		{
			if (m_SavedValues != null)
			{
				foreach (string name in GetPropertiesWith(NxDefinitionPropertyOptions.None, NxDefinitionPropertyOptions.ReadOnly))
				{
					SetProperty(name, m_SavedValues[name]);
				}
				m_SavedValues = null;
			}
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Copies the stored, writable properties to the given definition.
		/// </summary>
		public virtual void CopyTo(IxDefinition definition)
		{
			foreach (string name in GetStorableProperties())
			{
				if (!GetPropertyOption(name, NxDefinitionPropertyOptions.ReadOnly))
				{
					definition[name] = this[name];
				}
			}
		}

		#endregion

		#region XML and INI storage

		/// <summary>
		/// Reads the properties from the attributes of the element; a missing attribute leaves
		/// the property as it is.
		/// </summary>
		public virtual void ReadXml(XmlElement e)
		{
			foreach (string name in GetStorableProperties())
			{
				if (!GetPropertyOption(name, NxDefinitionPropertyOptions.ReadOnly) && CxXmlUtils.HasAttr(e, name))
				{
					SetProperty(name, GetPropertyValueFromStorableValue(name, CxXmlUtils.GetAttr(e, name)));
				}
			}
		}

		public virtual void WriteXml(XmlElement targetElement)
		{
			foreach (string name in GetStorableProperties())
			{
				string value = GetStorableValue(name, GetProperty(name));
				if (value != null)
				{
					targetElement.SetAttribute(name, value);
				}
			}
		}

		/// <summary>
		/// A new document whose root element, named after the class, holds the properties.
		/// </summary>
		public XmlDocument WriteXml()
		{
			XmlDocument doc = CxXmlUtils.CreateDocument(GetType().Name);
			WriteXml(doc.DocumentElement);
			return doc;
		}

		public virtual void ReadIni(string iniFile, string section)
		{
			foreach (string name in GetStorableProperties())
			{
				string value = CxIniFile.GetPrivateProfileString(section, name, null, iniFile);
				if (value != null && !GetPropertyOption(name, NxDefinitionPropertyOptions.ReadOnly))
				{
					SetProperty(name, GetPropertyValueFromStorableValue(name, value));
				}
			}
		}

		public virtual void WriteIni(string iniFile, string section)
		{
			foreach (string name in GetStorableProperties())
			{
				CxIniFile.WritePrivateProfileString(section, name, CxUtils.Nvl(GetStorableValue(name, GetProperty(name))), iniFile);
			}
		}

		public void ReadIni(string section)
		{
			ReadIni(CxIniFile.GetAppIniFileName(), section);
		}

		public void WriteIni(string section)
		{
			WriteIni(CxIniFile.GetAppIniFileName(), section);
		}

		/// <summary>
		/// Reads a definition of the given type from each child element; a null element gives an empty list.
		/// </summary>
		public static IList ReadDefinitionListFromXml(XmlElement e, Type definitionType)
		{
			ArrayList list = new ArrayList();
			if (e != null)
			{
				foreach (XmlNode node in e.ChildNodes)
				{
					if (node is XmlElement)
					{
						CxAbstractDefinition definition = (CxAbstractDefinition)Activator.CreateInstance(definitionType);
						definition.ReadXml((XmlElement)node);
						list.Add(definition);
					}
				}
			}
			return list;
		}

		public static void WriteDefinitionListToXml(XmlElement e, IList definitions)
		{
			foreach (CxAbstractDefinition definition in definitions)
			{
				definition.WriteXml(CxXmlUtils.CreateElement(e, definition.GetType().Name));
			}
		}

		#endregion
	}
}
