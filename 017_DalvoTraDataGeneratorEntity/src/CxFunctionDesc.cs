/*
 * Describes one function: its name, display text, description, argument template and a
 * macro-replace object built from the arguments. It is built either directly or from an XML
 * element whose attributes and description child are read once; later access is read-only. Ids
 * listed in the replaceWithId attribute are registered with the macro-replace object using a token
 * derived from the name. As an IComparer it orders descriptions by name.
 */
using System;
using System.Collections;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CFunctionDesc.
	/// </summary>
	public class CxFunctionDesc : IComparer
	{
	   /// <summary>
	   /// Text starts as the name, and parentheses keep their default of true.
	   /// </summary>
	   public CxFunctionDesc(string name, string description, string arguments)
	   {
		 m_Name = name;
		 m_Text = name;
		 m_Description = description;
		 m_Arguments = arguments;
		 
		 m_Replace = new CxArgumentsMacroReplace(m_Arguments);
	   }
	   
	   
	   public CxFunctionDesc(XmlElement parent)
	   {
		 m_Name = CxXmlUtils.GetAttr(parent, NAME_TAG);
		 m_Text = CxXmlUtils.GetAttr(parent, TEXT_TAG);
		 string s = CxXmlUtils.GetAttr(parent, IS_HAS_PARENTHESES_TAG);
		 // Only the exact value "N" turns parentheses off; a missing or other value keeps the
		 // default true.
		 if (!CxUtils.IsEmpty(s) && s == "N")
		 {
			m_IsHasParentheses = false;
		 }
		 
		 m_Arguments = CxXmlUtils.GetAttr(parent, ARGUMENTS_TAG, "");
  		 m_Replace = new CxArgumentsMacroReplace(m_Arguments);
  		 
  		 
		 string s1 = CxXmlUtils.GetAttr(parent, DATA_TYPES_TAG, "");
		 if (!CxUtils.IsEmpty(s1))
		 {
		    // Applicable data types are split on ";"; when the attribute is missing the list stays
		    // empty.
		    m_ApplicableDataType =  CxUtils.DecomposeWithSeparator(s1, ";");
		 }
		 
		 // CDATA
		 XmlElement descEl = (XmlElement)parent.SelectSingleNode(DESC_TAG);
		 XmlElement cdataEl = (XmlElement)descEl.SelectSingleNode(DESC_SPECIAL_TAG);
		 // The description is the inner text of the first "description" child, so that element
		 // must exist.
		 m_Description = parent[DESC_TAG].InnerText;
		 // Spaces are trimmed first, then line-break characters, one character per pass. Example:
		 // "  \r\nSum \n" becomes "\r\nSum \n", then "Sum \n", then "Sum ", so a space lying
		 // inside the line breaks stays.
		 while(m_Description.StartsWith(" "))
		 {
		    m_Description = m_Description.Substring(1);
		 }
		 while(m_Description.EndsWith(" "))
		 {
		    m_Description = m_Description.Substring(0, m_Description.Length - 1);
		 }
                 while(m_Description.StartsWith("\n\r") || m_Description.StartsWith("\r") || m_Description.StartsWith("\n"))
		 {
		    m_Description = m_Description.Substring(1);
		 }
                 while(m_Description.EndsWith("\n\r") || m_Description.EndsWith("\r") || m_Description.EndsWith("\n"))
		 {
		    m_Description = m_Description.Substring(0, m_Description.Length - 1);
		 }
		 
		 // Checks whether the attribute REPLACE IS SPECIFIED
		 if (CxXmlUtils.HasAttr(parent, REPLACE_ID_TAG))
		 {
			string list = CxXmlUtils.GetAttr(parent, REPLACE_ID_TAG, "");
			if (!CxUtils.IsEmpty(list))
			{
				// Each comma-separated id is registered with the same token from ReplaceWithId.
				IList items = CxUtils.DecomposeWithSeparator(list, ","); 
				foreach(string id in items)
				{
					m_Replace.AddStatement(id, ReplaceWithId);
				}
			}
		 }
	   }
	   
	   public string ReplaceWithId
	   {
	      get
		  {
            // Example: the name SUM gives "MelroNex____SUM____ReplaceWithId".
            return string.Format("MelroNex____{0}____ReplaceWithId", Name);
		  }
	   }
	   public string Name
	   {
	      get
		  {
		     return m_Name;
		  }
	   }
	   
	   public string Description
	   {
	      get
		  {
		     return m_Description;
		  }
	   }

	   public string Arguments
	   {
	      get
		  {
			 // An empty value is returned unchanged; otherwise it is trimmed and padded with one
			 // space on each side, e.g. "a, b " becomes " a, b ".
			 if (CxUtils.IsEmpty(m_Arguments))
			 {
				return m_Arguments;
			 }
		     return " " + m_Arguments.Trim() + " ";
		  }
	   }
	   
	   public bool IsHasParentheses
	   {
	      get
		  {
		     return m_IsHasParentheses;
		  }
	   }
	   
	   public CxArgumentsMacroReplace Replace
	   {
	      get
		  {
		     return m_Replace;
		  }
	   }
	   
	   public override string ToString()
	   {
	      return Name;
	   }
	   
	   public int Compare(object x, object y)
	   {
	      // Both arguments must be CxFunctionDesc; names are compared with String.Compare, which
	      // is culture-sensitive.
	      CxFunctionDesc tx = ((CxFunctionDesc)x);
	      CxFunctionDesc ty = ((CxFunctionDesc)y);
	      
	      return String.Compare(tx.Name, ty.Name);
	   }
	   
	   public string Text
	   {
	      get
		  {
		     // An empty text falls back to the name.
		     if (CxUtils.IsEmpty(m_Text))
		     {
		        return m_Name;
		     }
		     return m_Text;
		  }
	   }
	   
	   protected const string NAME_TAG = "name";
	   protected const string TEXT_TAG = "text";
	   protected const string DESC_TAG = "description";
	   protected const string DESC_SPECIAL_TAG = "CDATA";
	   protected const string ARGUMENTS_TAG = "arguments";
	   protected const string DATA_TYPES_TAG = "applicableDataTypes";
	   protected const string REPLACE_ID_TAG = "replaceWithId";
	   protected const string IS_HAS_PARENTHESES_TAG = "IsHasParentheses";
	   
	   protected const string ARGUMENTS_RELACE_TAG = "argumentsReplace";
	   protected const string ARGUMENT_TAG = "argument";
	   protected const string ARGUMENT_FIND_TAG = "find";
	   protected const string ARGUMENT_REPLACE_TAG = "replace";
		
	   protected string m_Name;
	   protected string m_Description;
	   protected string m_Arguments;
	   protected CxArgumentsMacroReplace m_Replace;
	   protected string m_Text = "";
	   protected IList m_ApplicableDataType = new ArrayList();
	   protected bool m_IsHasParentheses = true;	   
	}   
}
