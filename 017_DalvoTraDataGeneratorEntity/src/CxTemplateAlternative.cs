using System;
using System.Collections;
using System.Xml;

using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// One way of writing a template: the script text and its sample with %Argument%
	/// placeholders, the comments the display text is made of, and the arguments.
	/// </summary>
	public class CxTemplateAlternative
	{
		#region Constants

		protected const string ATTR_NAME = "name";
		protected const string ATTR_IS_SOURCE_VALUE = "isSourceValue";
		protected const string TAG_TEXT = "text";
		protected const string TAG_SAMPLE = "sample";
		protected const string TAG_COMMENTS = "comments";
		protected const string TAG_ARGUMENTS = "arguments";

		#endregion

		#region Constructors

		/// <summary>
		/// Arguments are read as CxTemplateArgument definitions, one child element of the
		/// arguments element each.
		/// </summary>
		public CxTemplateAlternative(XmlElement e)
		{
			m_Name = CxXmlUtils.GetAttr(e, ATTR_NAME, "");
			m_IsSourceValue = CxXmlUtils.GetAttr(e, ATTR_IS_SOURCE_VALUE) == "Y";
			m_Text = CxTemplate.GetElementText(e, TAG_TEXT);
			m_Sample = CxTemplate.GetElementText(e, TAG_SAMPLE);
			m_Comments = CxTemplate.GetElementText(e, TAG_COMMENTS);
			m_Arguments = CxAbstractDefinition.ReadDefinitionListFromXml(e[TAG_ARGUMENTS], typeof(CxTemplateArgument));
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return m_Name;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return m_Name; }
		}

		public string Text
		{
			get { return m_Text; }
		}

		public string Sample
		{
			get { return m_Sample; }
		}

		public string Comments
		{
			get { return m_Comments; }
		}

		/// <summary>
		/// True when the alternative takes the value from the source record set.
		/// </summary>
		public bool IsSourceValue
		{
			get { return m_IsSourceValue; }
		}

		public IList Arguments
		{
			get { return m_Arguments; }
		}

		public string[] ArgumentNames
		{
			get
			{
				string[] names = new string[m_Arguments.Count];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = ((CxTemplateArgument)m_Arguments[i]).Name;
				}
				return names;
			}
		}

		public Type[] ArgumentTypes
		{
			get
			{
				Type[] types = new Type[m_Arguments.Count];
				for (int i = 0; i < types.Length; i++)
				{
					types[i] = ((CxTemplateArgument)m_Arguments[i]).Type;
				}
				return types;
			}
		}

		#endregion

		#region Protected Fields

		protected string m_Name;
		protected string m_Text;
		protected string m_Sample;
		protected string m_Comments;
		protected bool m_IsSourceValue;
		protected IList m_Arguments;

		#endregion
	}
}
