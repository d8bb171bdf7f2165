/*
 * Describes one insertable expression element: a name, title and description plus the text to
 * insert, which is either a fixed string or computed on demand by a delegate. Instances sort by
 * name without regard to case, and the flags and Tag carry per-element options for the UI that
 * shows them.
 */
using System;

namespace DalvoTra.WinGuiConsole
{
	public class CxExpressionElement : System.IComparable
	{
		public delegate string DxGetTextToInsert(CxExpressionElement expressionElement);

		protected string m_Name = "";
		protected string m_NameToInsert = "";
		protected string m_Title = "";
		protected string m_Description = "";
		protected string m_TextToInsert = "";
		protected DxGetTextToInsert m_GetTextToInsert = null;
		protected bool m_InsertByDblClick = true;
		protected bool m_DoDrag = true;
		protected bool m_ShowPopup = true;
		protected object m_Tag;
		/// <summary>
		/// Dynamic variant: the text is produced by the delegate each time TextToInsert is read,
		/// and m_TextToInsert stays empty.
		/// </summary>
		public CxExpressionElement(string name, string title, string description, DxGetTextToInsert getTextToInsert)
		{
			m_Name = name;
			m_Title = title;
			m_Description = description;
			m_GetTextToInsert = getTextToInsert;
		}
		public CxExpressionElement(string name, string title, string description, string textToInsert)
		{
			m_Name = name;
			m_Title = title;
			m_Description = description;
			m_TextToInsert = textToInsert;
		}
		public string Name
		{
			get{ return(m_Name); }
		}
		public string Title
		{
			get{ return(m_Title); }
		}
		public string Description
		{
			get{ return(m_Description); }
		}
		public string TextToInsert
		{
			// A non-null delegate always wins over the stored string, so the value can differ
			// between reads.
			get{ return((m_GetTextToInsert == null) ? m_TextToInsert : m_GetTextToInsert(this)); }
		}
		public bool InsertByDblClick
		{
			get{ return(m_InsertByDblClick); }
			set{ m_InsertByDblClick = value; }
		}
		public bool DoDrag
		{
			get{ return(m_DoDrag); }
			set{ m_DoDrag = value; }
		}
		public string NameToInsert
		{
			get{ return(m_NameToInsert); }
			set{ m_NameToInsert = value; }
		}
		public bool ShowPopup
		{
			get{ return(m_ShowPopup); }
			set{ m_ShowPopup = value; }
		}
		public object Tag
		{
			get{ return(m_Tag); }
			set{ m_Tag = value; }
		}
		/// <summary>
		/// Compares upper-cased names, so "abs" and "ABS" are equal. Passing anything other than a
		/// CxExpressionElement throws InvalidCastException. A null other name sorts this element
		/// after it.
		/// </summary>
		public int CompareTo(object obj)
		{
			string otherName = ((CxExpressionElement)obj).Name;
			return(m_Name.ToUpper().CompareTo(otherName != null ? otherName.ToUpper() : null));
		}
	}
}
