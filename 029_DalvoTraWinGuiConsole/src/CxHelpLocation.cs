/*
 * Holds a help URL and topic pair and reports whether either part is missing. The static
 * GetIs*Empty helpers also treat a null location as empty, so callers can test an optional
 * location in one call.
 */
using System.Windows.Forms;

using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxHelpLocation
	{
		protected string m_HelpUrl;
		protected string m_HelpTopic;


		public CxHelpLocation(string helpUrl, string helpTopic)
		{
			m_HelpUrl = helpUrl;
			m_HelpTopic = helpTopic;
		}

		/// <summary>
		/// Counts as empty when either part is empty by CxUtils.IsEmpty. For example, a URL with no
		/// topic makes IsEmpty true while IsFileEmpty stays false.
		/// </summary>
		protected bool GetIsEmpty()
		{
			return CxUtils.IsEmpty(HelpUrl) || CxUtils.IsEmpty(HelpTopic);
		}

		protected bool GetIsFileEmpty()
		{
			return CxUtils.IsEmpty(HelpUrl);
		}

		protected bool GetIsTopicEmpty()
		{
			return CxUtils.IsEmpty(HelpTopic);
		}

		public static bool GetIsEmpty(CxHelpLocation l)
		{
			return l == null || l.IsEmpty;
		}

		public static bool GetIsFileEmpty(CxHelpLocation l)
		{
			return l == null || l.IsFileEmpty;
		}

		public static bool GetIsTopicEmpty(CxHelpLocation l)
		{
			return l == null || l.IsTopicEmpty;
		}

		public string HelpUrl
		{
			get
			{
				return m_HelpUrl;
			}
			set
			{
				m_HelpUrl = value;
			}
		}

		public string HelpTopic
		{
			get
			{
				return m_HelpTopic;
			}
			set
			{
				m_HelpTopic = value;
			}
		}
		
		public bool IsEmpty
		{
			get
			{
				return GetIsEmpty();
			}
		}
		
		public bool IsFileEmpty
		{
			get
			{
				return GetIsFileEmpty();
			}
		}
		
		public bool IsTopicEmpty
		{
			get
			{
				return GetIsTopicEmpty();
			}
		}
	}
}
