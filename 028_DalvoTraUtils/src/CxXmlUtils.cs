using System.Reflection;
using System.Xml;

namespace DalvoTra.Utils
{
	/// <summary>
	/// XML helpers.
	/// </summary>
	public class CxXmlUtils
	{
		/// <summary>
		/// Value of the attribute, or null when the element has none.
		/// </summary>
		public static string GetAttr(XmlElement element, string name)
		{
			return GetAttr(element, name, null);
		}

		public static string GetAttr(XmlElement element, string name, string defValue)
		{
			return HasAttr(element, name) ? element.GetAttribute(name) : defValue;
		}

		public static bool HasAttr(XmlElement element, string name)
		{
			return element != null && element.HasAttribute(name);
		}

		/// <summary>
		/// Sets attributes given as name/value pairs.
		/// </summary>
		public static void AddAttributes(XmlElement element, params string[] nameValuePairs)
		{
			for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
			{
				element.SetAttribute(nameValuePairs[i], nameValuePairs[i + 1]);
			}
		}

		/// <summary>
		/// Appends a new child element.
		/// </summary>
		public static XmlElement CreateElement(XmlElement parent, string name)
		{
			return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
		}

		/// <summary>
		/// Returns the child element of that name emptied of its attributes and children, or a new one.
		/// </summary>
		public static XmlElement CreateElementOrClear(XmlElement parent, string name)
		{
			XmlElement element = parent[name];
			if (element == null) return CreateElement(parent, name);
			element.RemoveAll();
			return element;
		}

		public static XmlDocument CreateDocument(string rootName)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement(rootName));
			return doc;
		}

		public static string DocToString(XmlDocument doc)
		{
			return doc.OuterXml;
		}

		public static XmlDocument StringToDoc(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc;
		}

		/// <summary>
		/// Loads the XML document embedded in the assembly under the given file name.
		/// </summary>
		public static XmlDocument LoadXmlFromResource(Assembly assembly, string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(CxUtils.LoadStreamFromResource(assembly, fileName));
			return doc;
		}
	}
}
