/*
 * Builds a template group from XML. It reads the comma-separated names under "templateList" as the
 * names allowed to join the group. AddTemplateInGroup accepts a template only if its name is
 * listed and no template with that name is already held, then points the template's Group at this
 * group.
 */
using System;
using System.Collections;
using System.Xml;

using DalvoTra.Utils;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	#region  CxTemplateGroup

	public class CxTemplateGroup : CxTemplate
	{

		#region  Public Constructors and Destructor

		public CxTemplateGroup(XmlElement parent) : base(parent)
		{
			// Get from Xml list of Templates that should be added to this group.
			XmlNode tmpNode = parent.SelectSingleNode(TAG_TEMPLATE_LIST);
			// If the element is missing or its text is empty, the allowed list stays empty and no
			// template can join.
			if (tmpNode != null)
			{
				string tmpTemplateList = tmpNode.InnerText;
				if (!CxUtils.IsEmpty(tmpTemplateList))
					m_AvailableTemplatesNameList = CxUtils.DecomposeWithSeparator(tmpTemplateList, ",");
			}
		}

		#endregion

		#region  Protected Type Constants

		protected const string TAG_TEMPLATE_LIST = "templateList";

		#endregion
	
		#region  Public Properties

		public IList AvailableList
		{
			get { return m_AvailableTemplatesNameList; }
		}

		public IList TemplateList
		{
			get { return m_TemplateList; }
		}
		#endregion

		#region  Public Methods

		public void AddTemplateInGroup( CxTemplate template )
		{
			// Names are matched with IndexOf and ==, so they must equal a listed entry exactly,
			// including case.
			if (IsTemplateFromGroup (template.Name) && !IsTemplateExists (template.Name)) 
			{
				m_TemplateList.Add( template );

				template.Group = this;
			}
		}

		public bool IsTemplateExists (string templateName)
		{
			foreach ( CxTemplate template in TemplateList ) 
			{
				if (template.Name==templateName) return true;
			}
			return false;
		}

		#endregion

		#region  Protected Methods

		public bool IsTemplateFromGroup (string templateName)
		{
			if (AvailableList.IndexOf (templateName)==-1) return false;
			return true;
		}
		#endregion	

		#region  Protected Fields

		protected string m_Name;
		protected IList m_TemplateList = new ArrayList();
		protected IList m_AvailableTemplatesNameList = new ArrayList();

		#endregion
	}
	#endregion
}
