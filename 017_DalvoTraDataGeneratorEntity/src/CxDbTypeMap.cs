using System;
using System.Xml;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Maps logical database types to population and business types using the XML map embedded in
	/// this assembly, and also lists the known population and business type names. Each list is
	/// loaded on first use and then cached in a static field.
	/// </summary>
	public class CxDbTypeMap
	{	
		public const string TYPE_MAP_XML_FILE = "DbTypeMap.xml";
		public const string DB_MAP_ROOT_ELEMENT = "DbTypeMap";
		public const string P_TO_B_MAP_ROOT_ELEMENT = "PopulationToBusinessMap";
		public const string B_TO_P_MAP_ROOT_ELEMENT = "BusinessToPopulationMap";
		public const string POPULATION_TYPES_ELEMENT = "PopulationTypes";
		public const string BUSINESS_TYPES_ELEMENT = "BusinessTypes";

		public const string MAP_ELEMENT = "Map";
		public const string TYPE_ELEMENT = "Type";
		public const string DB_TYPE_ATTR = "DatabaseType";
		public const string POPULATION_TYPE_ATTR = "PopulationType";
		public const string BUSINESS_TYPE_ATTR = "BusinessType";
		public const string NAME_ATTR = "Name";

		/// <summary>
		/// These lists stay null until first requested. If the resource or its root element is
		/// missing they stay null, so loading is tried again on every call.
		/// </summary>
		protected static System.Collections.IList m_DbTypeMapList;
		protected static System.Collections.IList m_P2BTypeMapList;
		protected static System.Collections.IList m_B2PTypeMapList;

		protected static System.Collections.IList m_PopulationTypeList;
		protected static System.Collections.IList m_BusinessTypeList;

		#region Mappings
		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">protected static string</font> GetMappedType(<font color="#0000ff">System.Collections.IList</font> mapList, <font color="#0000ff">string</font> sourceType, <font color="#0000ff">NxDbTypeMappingTarget</font> mapSource, <font color="#0000ff">NxDbTypeMappingTarget</font> mapTarget);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">mapList: </td><td>List of maps.</td></tr>
		/// <tr><td class="MemberList_Item">sourceType: </td><td>Source type.</td></tr>
		/// <tr><td class="MemberList_Item">mapSource: </td><td>Map source.</td></tr>
		/// <tr><td class="MemberList_Item">mapTarget: </td><td>Map target.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description</p>
		/// <p>Remarks</p>
		/// </summary>
		protected static string GetMappedType(System.Collections.IList mapList, string sourceType, NxDbTypeMappingTarget mapSource, NxDbTypeMappingTarget mapTarget)
		{
			// A null list or an empty source type yields "" rather than an error, so callers never
			// get null from this method.
			if (mapList != null && CxUtils.NotEmpty(sourceType))
			{			
				foreach (PrileRexTypeMapElement map in mapList)
				{
					// Comparison ignores case on both sides and treats null as empty. The first
					// map whose source matches and whose target is non-empty wins, so the order of
					// Map elements in the XML decides between duplicates.
					if (CxUtils.Nvl(map.GetType(mapSource)).ToUpper() == CxUtils.Nvl(sourceType).ToUpper())
					{
						string mapType = map.GetType(mapTarget);
						if (CxUtils.NotEmpty(mapType))
							return mapType;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Gets the mapped operational database type by CxRunField.
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetMappedDbType(<font color="#0000ff">CxRunField</font> field, <font color="#0000ff">NxDbTypeMappingTarget</font> mapTarget);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">field: </td><td>CxRunField.</td></tr>
		/// <tr><td class="MemberList_Item">mapTarget: </td><td>Mapping target.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Mapped database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string GetMappedDbType(CxRunField field, NxDbTypeMappingTarget mapTarget)
		{
			// The field's logical data type name is matched against the Database attribute of the
			// map, which holds the parsed enum name.
			if (field != null)
				return GetMappedType(GetDbTypeMapList(), field.LogicalDataType.ToString(), NxDbTypeMappingTarget.Database, mapTarget);
			else
				return "";
		}

		/// <summary>
		/// Gets the mapped run database type by CxRunField.
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetPopulationType(<font color="#0000ff">CxRunField</font> field);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">field: </td><td>CxRunField.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Mapped run database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string GetPopulationType(CxRunField field)
		{
			return GetMappedDbType(field, NxDbTypeMappingTarget.Population);
		}

		/// <summary>
		/// Gets business database type by CxRunField.
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetBusinessType(<font color="#0000ff">CxRunField</font> field);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">field: </td><td>CxRunField.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Business database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string GetBusinessType(CxRunField field)
		{
			return GetMappedDbType(field, NxDbTypeMappingTarget.Business);
		}

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetPopulationType(<font color="#0000ff">string</font> dbType);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">dbType: </td><td>Based on this database type run type will be received.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Run database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string GetPopulationType(string dbType)
		{
			if (CxUtils.NotEmpty(dbType))
				return GetMappedType(GetDbTypeMapList(), CxDataUtils.GetLogicalType(dbType).ToString(), NxDbTypeMappingTarget.Database, NxDbTypeMappingTarget.Population);
			else
				return "";
		}

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetBusinessType(<font color="#0000ff">string</font> dbType);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">dbType: </td><td>Based on this database type business type will be received.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Business database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string GetBusinessType(string dbType)
		{
			if (CxUtils.NotEmpty(dbType))
				return GetMappedType(GetDbTypeMapList(), CxDataUtils.GetLogicalType(dbType).ToString(), NxDbTypeMappingTarget.Database, NxDbTypeMappingTarget.Business);
			else
				return "";
		}

		/// <summary>
		/// Converts population type to logical data type.
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static</font> <font color="#0000ff">NxLogicalDataType</font> PopulationTypeToLogicalType(<font color="#0000ff">string</font> populationType);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">populationType: </td><td>Based on this population type logical database type will be received.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">NxLogicalDataType</font></code></p>
		/// <p>Return Value Description: </p>
		/// <p>Remarks</p>
		/// </summary>
		public static NxLogicalDataType PopulationTypeToLogicalType(string populationType)
		{
			// An unmapped population type gives "" here, so the Enum.Parse below throws instead of
			// returning a default value.
			string dbType = GetMappedType(GetDbTypeMapList(), populationType, NxDbTypeMappingTarget.Population, NxDbTypeMappingTarget.Database);
			NxLogicalDataType result = (NxLogicalDataType)Enum.Parse(typeof(NxLogicalDataType), dbType, true);
			return result;
		}
		

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> PopulationTypeToBusinessType(<font color="#0000ff">string</font> populationType);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">populationType: </td><td>Base on this run type business type will be received.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Business database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string PopulationTypeToBusinessType(string populationType)
		{
			return GetMappedType(GetP2BTypeMapList(), populationType, NxDbTypeMappingTarget.Population, NxDbTypeMappingTarget.Business);
		}

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> BusinessTypeToPopulationType(<font color="#0000ff">string</font> businessType);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">businessType: </td><td>Based on this business type run type will be received.</td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p>Return Value Description: Run database type.</p>
		/// <p>Remarks</p>
		/// </summary>
		public static string BusinessTypeToPopulationType(string businessType)
		{
			return GetMappedType(GetB2PTypeMapList(), businessType, NxDbTypeMappingTarget.Business, NxDbTypeMappingTarget.Population);
		}

		#endregion Mappings


		#region Maps
		/// <summary>
		/// <p>Declaration</p>		
		/// <code><font color="#0000ff">protected static</font> <font color="#0000ff">System.Collections.IList</font> GetDbTypeMapList();</code>
		/// <p>Return Type: <code><font color="#0000ff">System.Collections.IList</font></code></p>
		/// <p></p>
		/// </summary>
		protected static System.Collections.IList GetDbTypeMapList()
		{
			if (m_DbTypeMapList == null)
			{
				// The Database attribute only exists on CxDbTypeMapElement, so this list must be
				// built with that element type.
				m_DbTypeMapList = LoadTypeMapList(DB_MAP_ROOT_ELEMENT, typeof(CxDbTypeMapElement));
			}

			return m_DbTypeMapList;
		}

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">protected static</font> <font color="#0000ff">System.Collections.IList</font> GetP2BTypeMapList();</code>
		/// <p>Return Type: <code><font color="#0000ff">System.Collections.IList</font></code></p>
		/// <p></p>
		/// </summary>
		protected static System.Collections.IList GetP2BTypeMapList()
		{
			if (m_P2BTypeMapList == null)
			{
				// The population-to-business and business-to-population sections carry no database
				// type, so the base element type is enough.
				m_P2BTypeMapList = LoadTypeMapList(P_TO_B_MAP_ROOT_ELEMENT, typeof(PrileRexTypeMapElement));
			}
			return m_P2BTypeMapList;
		}

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">protected static</font> <font color="#0000ff">System.Collections.IList</font> GetB2PTypeMapList();</code>
		/// <p>Return Type: <code><font color="#0000ff">System.Collections.IList</font></code></p>
		/// <p></p>
		/// </summary>
		protected static System.Collections.IList GetB2PTypeMapList()
		{
			if (m_B2PTypeMapList == null)
			{
				m_B2PTypeMapList = LoadTypeMapList(B_TO_P_MAP_ROOT_ELEMENT, typeof(PrileRexTypeMapElement));
			}			
			return m_B2PTypeMapList;
		}
		#endregion Maps

		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">protected static</font> <font color="#0000ff">System.Xml.XmlDocument</font> GetTypeMapXmlDoc();</code>
		/// <p>Return Type: <code><font color="#0000ff">System.Xml.XmlDocument</font></code></p>
		/// <p></p>
		/// </summary>
		protected static System.Xml.XmlDocument GetTypeMapXmlDoc()
		{
			return CxXmlUtils.LoadXmlFromResource(typeof(CxDbTypeMap).Assembly, TYPE_MAP_XML_FILE);
		}


		/// <summary>
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">protected static</font> <font color="#0000ff">System.Collections.IList</font> LoadTypeMapList(<font color="#0000ff">string</font> rootElementName, <font color="#0000ff">Type</font> mapElementType);</code>
		/// <p>Return Type: <code><font color="#0000ff">System.Collections.IList</font></code></p>
		/// <p></p>
		/// </summary>
		protected static System.Collections.IList LoadTypeMapList(string rootElementName, Type mapElementType)
		{
			System.Xml.XmlDocument doc = GetTypeMapXmlDoc();

			if (doc != null && doc.DocumentElement != null)
			{	
				// Looks up the first child element with this name under the document root. A
				// missing section gives null, and the result is then null too.
				XmlElement rootElement = doc.DocumentElement[rootElementName];
				return LoadTypeMapList(rootElement, mapElementType);
			}
			
			return null;
		}

		/// <summary>
		/// Only Map child elements are read. Entries that fail to parse, or that lack a population
		/// or business type, are dropped silently rather than aborting the load.
		/// </summary>
		protected static System.Collections.IList LoadTypeMapList(XmlElement rootElement, Type mapElementType)
		{
			if (rootElement != null)
			{
				System.Collections.ArrayList result = new System.Collections.ArrayList();

				foreach(XmlNode xmlMap in rootElement.ChildNodes)
				{
					if (xmlMap is XmlElement && xmlMap.Name == MAP_ELEMENT)
					{
						PrileRexTypeMapElement map = PrileRexTypeMapElement.CreateFromXmlElement(mapElementType, (XmlElement)xmlMap);
						if (map != null)
						{
							result.Add(map);
						}
					}
				}

				return result;
			}

			return null;
		}

		protected static System.Collections.IList LoadTypeList(string rootElementName)
		{
			System.Xml.XmlDocument doc = GetTypeMapXmlDoc();

			if (doc != null && doc.DocumentElement != null)
			{	
				XmlElement rootElement = doc.DocumentElement[rootElementName];
				return LoadTypeList(rootElement);
			}
			
			return null;
		}

		public static System.Collections.IList GetPopulationTypeList()
		{
			if (m_PopulationTypeList == null)
			{
				m_PopulationTypeList = LoadTypeList(POPULATION_TYPES_ELEMENT);
			}
			return m_PopulationTypeList;
			
		}

		public static System.Collections.IList GetBusinessTypeList()
		{
			if (m_BusinessTypeList == null)
			{
				m_BusinessTypeList = LoadTypeList(BUSINESS_TYPES_ELEMENT);
			}
			return m_BusinessTypeList;
		}

		/// <summary>
		/// Collects the Name attribute of each Type child and skips blank names. The result is an
		/// empty list when the section has no types, and null when the section is absent.
		/// </summary>
		protected static System.Collections.IList LoadTypeList(XmlElement rootElement)
		{
			if (rootElement != null)
			{
				System.Collections.ArrayList result = new System.Collections.ArrayList();

				foreach(XmlNode xmlMap in rootElement.ChildNodes)
				{
					if (xmlMap is XmlElement && xmlMap.Name == TYPE_ELEMENT)
					{
						string name = CxXmlUtils.GetAttr((XmlElement)xmlMap, NAME_ATTR);
						if (CxUtils.NotEmpty(name))
						{
							result.Add(name);
						}
					}
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Gets the short name of the database type. Eg. returns "CHAR" for "CHAR(200)".
		/// <p>Declaration</p>
		/// <code><font color="#0000ff">public static string</font> GetDbTypeCommonName(<font color="#0000ff">string</font> fullName);</code>
		/// <p>Parameters Description</p>
		/// <table>
		/// <tr><td class="MemberList_Item">fullName: Database type with length.</td><td></td></tr>
		/// </table>
		/// <p>Return Type: <code><font color="#0000ff">string</font></code></p>
		/// <p></p>
		/// </summary>
		public static string GetDbTypeCommonName(string fullName)
		{
			// Trims the name and upper-cases it, then cuts at the first "(". For example " char
			// (200)" becomes "CHAR". A name that starts with "(" is kept whole, because the cut
			// only happens when the position is greater than 0.
			if (CxUtils.NotEmpty(fullName))
			{
				fullName = fullName.Trim();
				int p = fullName.IndexOf("(");

				if (p > 0)
					return fullName.Substring(0, p).Trim().ToUpper();

				return fullName.ToUpper();
			}

			return "";
		}

		#region class PrileRexTypeMapElement
		/// <summary>
		/// One Map entry. An entry counts as empty, and is never added to a list, unless both
		/// PopulationType and BusinessType are set.
		/// </summary>
		private class PrileRexTypeMapElement
		{
			public string PopulationType;
			public string BusinessType;

			public PrileRexTypeMapElement()
			{
			}

			public virtual void LoadFromXmlElement(XmlElement e)
			{
				PopulationType = CxXmlUtils.GetAttr(e, POPULATION_TYPE_ATTR);
				BusinessType = CxXmlUtils.GetAttr(e, BUSINESS_TYPE_ATTR);
			}

			protected virtual bool GetIsEmpty()
			{
				return CxUtils.IsEmpty(PopulationType) || CxUtils.IsEmpty(BusinessType);
			}

			public bool IsEmpty
			{
				get
				{
					return GetIsEmpty();
				}
			}

			public static PrileRexTypeMapElement CreateFromXmlElement(Type elementType, XmlElement e)
			{
				// Any exception while reading the attributes, including a bad enum name in a
				// subclass, makes the result null, so an invalid entry is skipped.
				PrileRexTypeMapElement result = (PrileRexTypeMapElement)CxUtils.CreateInstance(elementType);
				try
				{
					result.LoadFromXmlElement(e);
					return result.IsEmpty ? null : result;
				}
				catch
				{
					return null;
				}
			}

			public static PrileRexTypeMapElement CreateFromXmlElement(XmlElement e)
			{
				return CreateFromXmlElement(typeof(PrileRexTypeMapElement), e);
			}
 

			/// <summary>
			/// Asking the base element for Database returns "". GetMappedType therefore never
			/// matches a Database source against the two base lists.
			/// </summary>
			public virtual string GetType(NxDbTypeMappingTarget mapTarget)
			{
				switch(mapTarget)
				{
					case NxDbTypeMappingTarget.Population:
						return PopulationType;
					case NxDbTypeMappingTarget.Business:
						return BusinessType;
					default:
						return "";
				}
			}
		}
		#endregion

		#region class CxDbTypeMapElement
		private class CxDbTypeMapElement : PrileRexTypeMapElement
		{
			public NxLogicalDataType DatabaseType;

			public CxDbTypeMapElement()
			{}

			public override void LoadFromXmlElement(XmlElement e)
			{
				base.LoadFromXmlElement(e);
				// Case-insensitive parse. A missing or unknown DatabaseType throws, which
				// CreateFromXmlElement turns into a skipped entry.
				DatabaseType = (NxLogicalDataType)Enum.Parse(typeof(NxLogicalDataType), CxXmlUtils.GetAttr(e, DB_TYPE_ATTR), true);
			}

			public new static CxDbTypeMapElement CreateFromXmlElement(XmlElement e)
			{
				return (CxDbTypeMapElement)PrileRexTypeMapElement.CreateFromXmlElement(typeof(CxDbTypeMapElement), e);
			}

			public override string GetType(NxDbTypeMappingTarget mapTarget)
			{
				switch(mapTarget)
				{
					case NxDbTypeMappingTarget.Database:
						return DatabaseType.ToString();
					default:
						return base.GetType(mapTarget);
				}
			}
		}
		#endregion

	}
}
