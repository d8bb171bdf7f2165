using System.Collections;
using System.Xml;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// A rule template read from the function catalog: a named kind of value (for example a
	/// reference or a null value) with one or more alternatives, each of them a script text with
	/// %Argument% placeholders. A template is found by its type, kind and name.
	/// </summary>
	public class CxTemplate
	{
		#region Constants

		protected const string ATTR_NAME = "name";
		protected const string ATTR_KIND = "kind";
		protected const string ATTR_TYPE = "type";
		protected const string ATTR_CAPTION = "caption";
		protected const string ATTR_EXPRESSION_CLASS = "expressionClass";
		protected const string ATTR_DEFAULT_ALTERNATIVE = "defaultAlternative";
		protected const string TAG_DESCRIPTION = "description";
		protected const string TAG_COMMENTS = "comments";
		protected const string TAG_ALTERNATIVE = "alternative";

		#endregion

		#region Constructors

		/// <summary>
		/// Reads the template from its element. The default alternative is the one named by the
		/// defaultAlternative attribute, else the first one; a template without alternatives (a
		/// template group) has none.
		/// </summary>
		public CxTemplate(XmlElement e)
		{
			m_TemplateName = CxXmlUtils.GetAttr(e, ATTR_NAME, "");
			m_Kind = CxXmlUtils.GetAttr(e, ATTR_KIND, "");
			m_Type = CxXmlUtils.GetAttr(e, ATTR_TYPE, "");
			m_Caption = CxXmlUtils.GetAttr(e, ATTR_CAPTION);
			m_TemplateExpressionClassName = CxXmlUtils.GetAttr(e, ATTR_EXPRESSION_CLASS, CxTemplateExpression.DefaultClassName);
			m_Description = GetElementText(e, TAG_DESCRIPTION);
			m_Comments = GetElementText(e, TAG_COMMENTS);

			foreach (XmlElement altElement in e.SelectNodes(TAG_ALTERNATIVE))
			{
				CxTemplateAlternative alt = new CxTemplateAlternative(altElement);
				m_Alternatives[alt.Name] = alt;
				m_AlternativeType.Add(alt.Name);
			}
			string defaultName = CxXmlUtils.GetAttr(e, ATTR_DEFAULT_ALTERNATIVE);
			m_DefaultAlternative = (CxTemplateAlternative)(defaultName != null ? m_Alternatives[defaultName] : null);
			if (m_DefaultAlternative == null && m_AlternativeType.Count > 0)
			{
				m_DefaultAlternative = (CxTemplateAlternative)m_Alternatives[m_AlternativeType[0]];
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Trimmed text of the named child element, or "" when there is none.
		/// </summary>
		static public string GetElementText(XmlElement e, string tagName)
		{
			XmlElement child = e[tagName];
			return child != null ? child.InnerText.Trim() : "";
		}

		public override string ToString()
		{
			return Caption;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return m_TemplateName; }
		}

		public string Kind
		{
			get { return m_Kind; }
		}

		public string Type
		{
			get { return m_Type; }
		}

		/// <summary>
		/// The name when no caption is given.
		/// </summary>
		public string Caption
		{
			get { return CxUtils.IsEmpty(m_Caption) ? m_TemplateName : m_Caption; }
		}

		public string Description
		{
			get { return m_Description; }
		}

		public string Comments
		{
			get { return m_Comments; }
		}

		/// <summary>
		/// Full name of the CxTemplateExpression class that an expression of this template is
		/// made of.
		/// </summary>
		public string TemplateExpressionClassName
		{
			get { return m_TemplateExpressionClassName; }
		}

		/// <summary>
		/// Alternatives by name.
		/// </summary>
		public IDictionary Alternatives
		{
			get { return m_Alternatives; }
		}

		/// <summary>
		/// Names of the alternatives in the order of the catalog.
		/// </summary>
		public IList AlternativeType
		{
			get { return m_AlternativeType; }
		}

		public CxTemplateAlternative DefaultAlternative
		{
			get { return m_DefaultAlternative; }
		}

		/// <summary>
		/// The group that lists this template, set when the group takes it.
		/// </summary>
		public CxTemplateGroup Group
		{
			get { return m_Group; }
			set { m_Group = value; }
		}

		#endregion

		#region Protected Fields

		protected string m_TemplateName;
		protected string m_Kind;
		protected string m_Type;
		protected string m_Caption;
		protected string m_Description;
		protected string m_Comments;
		protected string m_TemplateExpressionClassName;
		protected Hashtable m_Alternatives = new Hashtable();
		protected ArrayList m_AlternativeType = new ArrayList();
		protected CxTemplateAlternative m_DefaultAlternative;
		protected CxTemplateGroup m_Group;

		#endregion
	}
}
