/*
 * Translates column data types between server type systems using an XML map loaded on first use
 * from the embedded TypeMapper.xml resource. Every public lookup goes through GetMapNode.
 * GetServerNode finds the element for the source server type and, under it, the element for the
 * target type. GetFromTypeNodes collects its Map children whose FromType matches, and
 * GetBestFromNode keeps those whose conditions pass IsProperNode against the field's length,
 * precision and scale, picking the lowest Priority. Callers then read ToType or expand the
 * optional Formula with TransformFormula, while LOGICAL and DISPLAY_NATIVE serve as pseudo server
 * types for logical types and display names.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Text.RegularExpressions;
using DalvoTra.Utils;

namespace DalvoTra.Data
{
    public class CxTypeMapper
	{
		private const string LOGICAL_SERVER = "LOGICAL";
		private const string DISPLAY_NATIVE = "DISPLAY_NATIVE";
		private const string MAP_NAME = "Map";
		private const string FROM_TYPE = "FromType";
		private const string TO_TYPE = "ToType";
		private const string TYPE_FORMULA = "Formula";
		private const string PRIORITY = "Priority";
		private const string OPERATION = "Operation";
		private const string ATTRIBUTE = "Attribute";
		private const string COMPARATOR = "Comparator";
		private const string VALUE = "Value";
		private const string SCALE_ATTRIBUTE = "SCALE";
		private const string PRECISION_ATTRIBUTE = "PRECISION";
		private const string LENGTH_ATTRIBUTE = "LENGTH";
		protected const string TYPE_MAP_FILE = "TypeMapper.xml";

		/// <summary>
		/// Maps the field's base native type from one server's type system to another's and returns
		/// the bare ToType, ignoring any Formula; null when the field has no base native type or no
		/// Map matches.
		/// </summary>
		public static string GetBaseTypeMap(IxServer fromServer, IxServer toServer, IxField fromField)
		{
			if (CxUtils.IsEmpty(fromField.BaseNativeDataType))
			{
				return null;
			}
			XmlNode myMapNode = GetMapNode(fromServer.ServerTyperMNE, toServer.ServerTyperMNE, fromField.BaseNativeDataType, fromField);
			if (myMapNode == null)
			{
				return null;
			}
			return myMapNode.Attributes[TO_TYPE].Value;
		} 

		/// <summary>
		/// Maps from the logical type, looked up under LOGICAL by the enum's name, to the target
		/// server's bare ToType; null for a null server or no match, and unlike the overload above
		/// it does not check BaseNativeDataType.
		/// </summary>
		public static string GetBaseTypeMap(IxServer toServer, IxField fromField)
		{
			if (toServer == null)
			{
				return null;
			}
			string toTypeName = toServer.ServerTyperMNE;
			string fromTypeName = LOGICAL_SERVER;
			XmlNode myMapNode = GetMapNode(fromTypeName, toTypeName, fromField.LogicalDataType.ToString(), fromField);
			if (myMapNode == null)
			{
				return null;
			}
			return myMapNode.Attributes[TO_TYPE].Value;
		} 

		/// <summary>
		/// Same lookup as the two-server GetBaseTypeMap, but a Map carrying a Formula yields that
		/// formula with the field's sizes filled in rather than the bare ToType.
		/// </summary>
		public static string GetFullTypeMap(IxServer fromServer, IxServer toServer, IxField fromField) 
		{
			if (CxUtils.IsEmpty(fromField.BaseNativeDataType))
			{
				return null;
			}
			XmlNode myMapNode = GetMapNode(fromServer.ServerTyperMNE, toServer.ServerTyperMNE, fromField.BaseNativeDataType, fromField);
			if (myMapNode == null)
			{
				return null;
			}
			// A Map without Formula falls back to ToType, so full and base results agree for such
			// types.
			if (myMapNode.Attributes[TYPE_FORMULA] == null)
			{
				return myMapNode.Attributes[TO_TYPE].Value;
			}
			string formula = myMapNode.Attributes[TYPE_FORMULA].Value;
			return TransformFormula(formula, fromField);
		} 

		/// <summary>
		/// Logical-to-server counterpart of the method above, starting from LOGICAL and the enum
		/// name of the field's logical type.
		/// </summary>
		public static string GetFullTypeMap(IxServer toServer, IxField fromField) 
		{
			if (toServer == null)
			{
				return null;
			}
			string toTypeName = toServer.ServerTyperMNE;
			string fromTypeName = LOGICAL_SERVER;
			XmlNode myMapNode = GetMapNode(fromTypeName, toTypeName, fromField.LogicalDataType.ToString(), fromField);
			if (myMapNode == null)
			{
				return null;
			}
			if (myMapNode.Attributes[TYPE_FORMULA] == null)
			{
				return myMapNode.Attributes[TO_TYPE].Value;
			}
			string formula = myMapNode.Attributes[TYPE_FORMULA].Value;
			return TransformFormula(formula, fromField);
		} 

		/// <summary>
		/// Builds a CxColumn for a server field: the logical type comes from the server-to-LOGICAL
		/// map and the native type string from that map's Formula when present; null when the field
		/// has no base native type.
		/// </summary>
		public static IxField DefineField(IxServer server, IxField serverField)
		{
			if (CxUtils.IsEmpty(serverField.BaseNativeDataType))
			{
				return null;
			}
			string serverTypeName = server.ServerTyperMNE;
			string logicalTypeName = LOGICAL_SERVER;
			XmlNode logicalMapNode = GetMapNode(serverTypeName, logicalTypeName, serverField.BaseNativeDataType, serverField);
			// With no matching Map the column is still built, with Unknown logical type and the
			// unchanged base native type.
			NxLogicalDataType myLogicalType = NxLogicalDataType.Unknown;
			string myNativeDataType = serverField.BaseNativeDataType;
			if (logicalMapNode != null)
			{
				// Here ToType holds a logical type name, parsed case-insensitively by
				// StrToLogical.
				string strLogicalType = logicalMapNode.Attributes[TO_TYPE].Value;
				myLogicalType = StrToLogical(strLogicalType);
				if (logicalMapNode.Attributes[TYPE_FORMULA] != null)
				{
					string formula = logicalMapNode.Attributes[TYPE_FORMULA].Value;
					myNativeDataType = TransformFormula(formula, serverField);
				}
			}
			return new CxColumn(serverField.Name, myLogicalType, serverField.Length, serverField.Precision,
				serverField.Scale, serverField.AllowNulls, serverField.BaseNativeDataType, myNativeDataType); 
		}

		/// <summary>
		/// Returns a server field's type in the form given by the server-to-DISPLAY_NATIVE map,
		/// formula expanded when present, or null without a base type or a match.
		/// </summary>
		public static string GetDisplayFullTypeNap(IxServer server, IxField serverField) 
		{
			if (CxUtils.IsEmpty(serverField.BaseNativeDataType))
			{
				return null;
			}
			string serverTypeName = server.ServerTyperMNE;
			string logicalTypeName = DISPLAY_NATIVE;
			XmlNode logicalMapNode = GetMapNode(serverTypeName, logicalTypeName, serverField.BaseNativeDataType, serverField);
			if (logicalMapNode == null)
			{
				return null;
			}
			if (logicalMapNode.Attributes[TYPE_FORMULA] == null)
			{
				return logicalMapNode.Attributes[TO_TYPE].Value;
			}
			string formula = logicalMapNode.Attributes[TYPE_FORMULA].Value;
			return TransformFormula(formula, serverField);
		}

		/// <summary>
		/// The three stages run in order, and any stage that finds nothing ends the search with
		/// null.
		/// </summary>
		protected static XmlNode GetMapNode(string fromServerType, string toServerType, string fromType, IxField fromField)
		{
			XmlNode myServerMapNode = GetServerNode(fromServerType, toServerType);
			if (myServerMapNode == null) 
			{
				return null;
			}
			ICollection myFromNodes = GetFromTypeNodes(myServerMapNode, fromType);
			if (myFromNodes.Count == 0) 
			{
				return null;
			}
			return GetBestFromNode(myFromNodes, fromField);
		}

		/// <summary>
		/// The map's root children are named after source server types and their children after
		/// target types; both names are compared case-sensitively and the first match wins.
		/// </summary>
		protected static XmlNode GetServerNode(string fromServerType, string toServerType)
		{
			XmlNode myTypeMapNode = null;
			foreach (XmlNode myNode in TypeMap.DocumentElement.ChildNodes)
			{
				if (myNode.Name == fromServerType)
				{
					myTypeMapNode = myNode;
					break;
				}
			}
			if (myTypeMapNode == null)
			{
				return null;
			}
			foreach (XmlNode myNode in myTypeMapNode.ChildNodes)
			{
				if (myNode.Name == toServerType)
				{
					return myNode;
				}
			}
			return null;
		}

		protected static XmlNode GetServerNode(IxServer fromServer, IxServer toServer)
		{
			return GetServerNode(fromServer.ServerTyperMNE, toServer.ServerTyperMNE);
		}

		/// <summary>
		/// Collects every child named Map, ignoring case, whose FromType attribute equals fromType
		/// ignoring case.
		/// </summary>
		protected static ICollection GetFromTypeNodes(XmlNode mapNode, string fromType)
		{
			ArrayList myResult = new ArrayList();
			foreach (XmlNode myMap in mapNode.ChildNodes)
			{
				if (myMap.Name.ToUpper() != MAP_NAME.ToUpper())
				{
					continue;
				}
				string myFromType = myMap.Attributes[FROM_TYPE].Value.ToUpper();
				if (myFromType == fromType.ToUpper())
				{
					myResult.Add(myMap);
				}
			}
			return myResult;
		}

		/// <summary>
		/// Filters candidates by their conditions, then picks the lowest Priority: a missing
		/// Priority counts as 9, ties keep the earlier node, and because the search starts at 10 a
		/// node with Priority 10 or more is never chosen. Example: priorities 5, none and 3 give
		/// the node with 3; null when nothing passes.
		/// </summary>
		protected static XmlNode GetBestFromNode(ICollection fromNodes, IxField fromField)
		{
			ArrayList myFromNodes = new ArrayList();
			foreach (XmlNode myNode in fromNodes)
			{
				if (IsProperNode(myNode, fromField))
				{
					myFromNodes.Add(myNode);
				}
			}
			int myBestPRty;
			int myBestPRtyVal = 10;
			XmlNode myBestNode = null;
			foreach (XmlNode myNode in myFromNodes)
			{
				if (myNode.Attributes[PRIORITY] == null)
				{
					myBestPRty = 9;
				}
				else
				{
					// A Priority that is not an integer makes int.Parse throw.
					myBestPRty = int.Parse(myNode.Attributes[PRIORITY].Value);
				}
				if (myBestPRtyVal > myBestPRty)
				{
					myBestPRtyVal = myBestPRty;
					myBestNode = myNode;
				}
			}
			return myBestNode;
		}

		/// <summary>
		/// Checks a Map's child conditions in document order against the field's SCALE, PRECISION
		/// or LENGTH. A hit on an OR condition accepts the node at once and a miss on an AND
		/// condition rejects it; other outcomes move on, and a node that runs out of conditions,
		/// including one with none, is accepted.
		/// </summary>
		protected static bool IsProperNode(XmlNode node, IxField fromField)
		{
			foreach (XmlNode myCompNode in node.ChildNodes)
			{
				string myOperation = myCompNode.Attributes[OPERATION].Value;
				string myAttribute = myCompNode.Attributes[ATTRIBUTE].Value;
				string myComp = myCompNode.Attributes[COMPARATOR].Value;
				string strMyValue = myCompNode.Attributes[VALUE].Value;
				object myMyValue = null;
				if (myAttribute.ToUpper() == SCALE_ATTRIBUTE)
				{
					myMyValue = fromField.Scale;
				}
				else if (myAttribute.ToUpper() == PRECISION_ATTRIBUTE)
				{
					myMyValue = fromField.Precision;
				}
				else if (myAttribute.ToUpper() == LENGTH_ATTRIBUTE)
				{
					myMyValue = fromField.Length;
				}
				// The Value string is converted to the runtime type of the field property so
				// Comparer.Default compares like with like; a Value that does not convert throws.
				object myValue = Convert.ChangeType(strMyValue, myMyValue.GetType());
				Comparer myComparer = Comparer.Default;
				int myCompVal = myComparer.Compare(myMyValue, myValue);
				bool hit = false;
				// Comparators that include equality are settled here; a '<=' or '>=' that is not
				// equal falls through to the strict checks below. Example: LENGTH 10 against '<='
				// 20 compares below zero and hits in the '<' branch; an unrecognised comparator
				// never hits.
				if ((myComp == "<=" || myComp == "==" || myComp == ">=") && myCompVal == 0)
				{
					hit = true;
				}
				else if (myComp == "!=")
				{
					if (myCompVal != 0)
					{
						hit = true;
					}
				}
				else if (myComp == "<=" || myComp == "<")
				{
					if (myCompVal < 0)
					{
						hit = true;
					}
				}
				else if (myComp == ">=" || myComp == ">")
				{
					if (myCompVal > 0)
					{
						hit = true;
					}
				}
				// Operation is compared ignoring case; an operation other than OR or AND leaves
				// its condition's outcome unused.
				if (hit && myOperation.ToUpper() == "OR")
				{
					return true;
				}
				if (! hit && myOperation.ToUpper() == "AND")
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Replaces the LENGTH, SCALE and PRECISION placeholders, written in angle brackets in any
		/// case, with the field's values. Example: 'DECIMAL(&lt;Precision&gt;,&lt;Scale&gt;)' with
		/// precision 10 and scale 2 becomes 'DECIMAL(10,2)'.
		/// </summary>
		protected static string TransformFormula(string formula, IxField field)
		{
			string myResult = ReplaceAttribute(formula, LENGTH_ATTRIBUTE, field.Length.ToString());
			myResult = ReplaceAttribute(myResult, SCALE_ATTRIBUTE, field.Scale.ToString());
			myResult = ReplaceAttribute(myResult, PRECISION_ATTRIBUTE, field.Precision.ToString());
			return myResult;
		}

		protected static XmlDocument m_TypeMap = null;

		protected static XmlDocument LoadTypeMap()
		{
			return CxXmlUtils.LoadXmlFromResource(typeof(CxTypeMapper).Assembly, TYPE_MAP_FILE);
		}

		private static string ReplaceAttribute(string formula, string name, string val)
		{
			// Regex.Escape makes the placeholder match literally, and IgnoreCase lets formulas
			// write it in any case.
			return Regex.Replace(formula, Regex.Escape("<" + name + ">"), val, RegexOptions.IgnoreCase);
		}

		// Lazy initialization
		protected static XmlDocument TypeMap
		{
			get 
			{
				// Loaded from the assembly's embedded resource on first access and reused while
				// non-null.
				if (m_TypeMap == null) {
					m_TypeMap = LoadTypeMap();
				}
				return m_TypeMap;
			}
		}

		/// <summary>
		/// Position in this array is the value StrToLogical casts to NxLogicalDataType, so the
		/// order must match the enum's.
		/// </summary>
		protected static string[] m_LogicalDataTypeNames = {"Integer", "String", "Decimal", "Datetime", "Binary", "Boolean", "Guid", "Unknown"};

		/// <summary>
		/// Returns the type whose name equals str ignoring case, e.g. 'DECIMAL' gives index 2; any
		/// unmatched name gives Unknown.
		/// </summary>
		protected static NxLogicalDataType StrToLogical(string str)
		{
			for (int i = 0; i != m_LogicalDataTypeNames.Length; i ++)
			{
				if (m_LogicalDataTypeNames[i].ToUpper() == str.ToUpper())
				{
					return (NxLogicalDataType) i;
				}
			}
			return NxLogicalDataType.Unknown;
		}
    }
}
