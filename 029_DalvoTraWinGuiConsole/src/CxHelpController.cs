using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Controls help system.
	/// </summary>
	public class CxHelpController : IxHelpController
	{
		#region Fields

		/// <summary>
		/// Default index file name.
		/// </summary>
		public const string HELP_INDEX_FILE_NAME = "HelpIndex.xml";
		/// <summary>
		/// Document type which can be read by help system.
		/// </summary>
		public const string HELP_INDEX_DOCUMENT_TYPE = "GS_Console_Help_Index";
		/// <summary>
		/// Name of root xml element in the index document.
		/// </summary>
		public const string ROOT_ELEMENT_NAME = "HelpIndex";
		/// <summary>
		/// Name of index xml element in the index document.
		/// </summary>
		public const string INDEX_ELEMENT_NAME = "index";
		/// <summary>
		/// Help file attribute name.
		/// </summary>
		public const string ATTR_HELP_FILE = "File";
		/// <summary>
		/// Help topic attribute name.
		/// </summary>
		public const string ATTR_HELP_TOPIC = "Topic";
		/// <summary>
		/// Current object's repository class.
		/// </summary>
		public const string ATTR_OBJECT_CLASS = "ObjectClass";
		/// <summary>
		/// Current object's repository name.
		/// </summary>
		public const string ATTR_OBJECT_NAME = "ObjectName";
		/// <summary>
		/// Current property name in repository.
		/// </summary>
		public const string ATTR_PROP_NAME = "PropertyName";
		/// <summary>
		/// Current application name.
		/// </summary>
		public const string ATTR_APP_NAME = "ApplicationName";
		/// <summary>
		/// Current form's type.
		/// </summary>
		public const string ATTR_FORM_CLASS = "FormClass";
		/// <summary>
		/// Current form's name.
		/// </summary>
		public const string ATTR_FORM_NAME = "FormName";
		/// <summary>
		/// Current control's type.
		/// </summary>
		public const string ATTR_CONTROL_CLASS = "ControlClass";
		/// <summary>
		/// Current control's name.
		/// </summary>
		public const string ATTR_CONTROL_NAME = "ControlName";
		/// <summary>
		/// Application specific help context.
		/// </summary>
		public const string ATTR_CUSTOM_CODE = "CustomCode";
		/// <summary>
		/// Default application index file (optional).
		/// </summary>
		protected static string m_DefaultIndexFile = null;
		/// <summary>
		/// Caches application index files.
		/// </summary>
		protected static Hashtable m_AppIndexFile = new Hashtable();
		/// <summary>
		/// Optional custom method which determines index element and context matches.
		/// </summary>
		protected DxHelpIndexAttributeMatch m_HelpIndexAttrMatch;
		/// <summary>
		/// Current form.
		/// </summary>
		protected Form m_Form;
		/// <summary>
		/// Current control.
		/// </summary>
		protected Control m_Control;
		/// <summary>
		/// Current object.
		/// </summary>
		protected Object m_Object;
		/// <summary>
		/// Application specific.
		/// </summary>
		protected string m_CustomCode;
		#endregion

		#region CtorDtor
		/// <summary>
		/// Initialize with no custom index attribute match method.
		/// </summary>
		public CxHelpController()
		{}
		/// <summary>
		/// Initialize with supplied custom index attribute match method.
		/// </summary>
		public CxHelpController(DxHelpIndexAttributeMatch helpIndexAttrMatch)
		{
			m_HelpIndexAttrMatch = helpIndexAttrMatch;
		}
		#endregion

		#region GetHelpLocation
		/// <summary>
		/// Attempts to load the current application's index file, then the default index file,
		/// and to find a match for the specified context.
		/// Returns null if no index file is available or nothing is found.
		/// </summary>
		public CxHelpLocation GetHelpLocation(Form form, Control control, Object contextObj,
			string contextCustomCode)
		{
			// Context fields live only for one lookup; the finally block clears them so the next
			// call never matches against a stale form, control or object.
			try
			{
				m_Form = form;
				m_Control = control;
				m_Object = contextObj;
				m_CustomCode = contextCustomCode;

				// The application index is tried first; the global default index is consulted only
				// when it is missing or yields no match.
				CxHelpLocation rslt = GetHelpLocation(GetApplicationIndexFile());
				if (rslt == null)
				{
					rslt = GetHelpLocation(this.DefaultIndexFile);
				}

				return rslt;
			}
			finally
			{
				m_Form = null;
				m_Control = null;
				m_Object = null;
				m_CustomCode = null;
			}
		}
		/// <summary>
		/// Calls command shell's help system with supplied parameters.
		/// </summary>
		public void ShowHelp(Form form, CxHelpLocation helpLoc)
		{
			// With no location found, the selected application's help file is opened at its table
			// of contents.
			if (CxHelpLocation.GetIsEmpty(helpLoc))
			{
				helpLoc = new CxHelpLocation(GetApplicationHelpFile(), "");
			}

			// If no help file can be determined at all, nothing is shown and no error is raised.
			if (!CxHelpLocation.GetIsFileEmpty(helpLoc))
			{
				// A missing help file throws here, before Help.ShowHelp is called.
				ValidateHelpFile(helpLoc);

				if (!CxHelpLocation.GetIsTopicEmpty(helpLoc))
				{
					Help.ShowHelp(form, helpLoc.HelpUrl, HelpNavigator.Topic, helpLoc.HelpTopic);
				}
				else//load help topics
				{
					Help.ShowHelp(form, helpLoc.HelpUrl, HelpNavigator.TableOfContents);
				}
			}
		}
		/// <summary>
		/// Make sure help file exist, otherwise exception is thrown.
		/// </summary>
		protected void ValidateHelpFile(CxHelpLocation loc)
		{
			if (!CxHelpLocation.GetIsFileEmpty(loc) && !File.Exists(loc.HelpUrl))
			{
				throw new ExException("Could not find help file '" + loc.HelpUrl + "'.");
			}
		}
		/// <summary>
		/// Load index file.
		/// </summary>
		protected XmlDocument LoadHelpIndex(string indexFile)
		{
			XmlDocument rslt = new XmlDocument();
			// Clearing the resolver means no external DTD or entity is fetched while loading the
			// index.
			rslt.XmlResolver = null;
			try
			{
				rslt.Load(indexFile);
				// DocumentType is null when the file has no DOCTYPE, so this line throws and the
				// wrapper below reports the file as unreadable.
				if (rslt.DocumentType.Name != HELP_INDEX_DOCUMENT_TYPE)
				{
					throw new ExException("Incorrect XML document type.");
				}
				if (rslt.DocumentElement == null)
				{
					throw new ExException("XML document root element could not be found.");
				}
				if (rslt.DocumentElement.Name == null ||
					rslt.DocumentElement.Name.ToLower() != ROOT_ELEMENT_NAME.ToLower())
				{
					throw new ExException("The name of XML document root element is incorrect.");
				}
			}
			catch (Exception exc)
			{
				// Every failure, including the type and root-name checks above, is rethrown
				// wrapped with the file name.
				throw new ExIncapsulatedException("Could not read help index file '" + indexFile + "'.\r\n" +
					"See details for error description.", exc);
			}

			return rslt;
		}
		/// <summary>
		/// Combine the index file's folder with the help file name.
		/// </summary>
		protected string GetFullHelpFileName(string indexFile, string helpFile)
		{
			return Path.Combine(Path.GetDirectoryName(indexFile), helpFile);
		}
		/// <summary>
		/// Get help location per supplied index file or null if no index file is given.
		/// </summary>
		protected CxHelpLocation GetHelpLocation(string indexFile)
		{
			if (CxUtils.NotEmpty(indexFile))
			{
				XmlDocument doc = LoadHelpIndex(indexFile);
				CxHelpLocation rslt = GetHelpLocation(doc.DocumentElement);
				if (!CxHelpLocation.GetIsEmpty(rslt))
				{
					// The help file name in the index is relative to the index file's folder, e.g.
					// index "C:\App\Help\HelpIndex.xml" and File "app.chm" give
					// "C:\App\Help\app.chm".
					rslt.HelpUrl = GetFullHelpFileName(indexFile, rslt.HelpUrl);
				}
				return rslt;
			}	
			return null;
		}
		/// <summary>
		/// Find best match and returns help location. Returns null if no match is found.
		/// </summary>
		protected CxHelpLocation GetHelpLocation(XmlElement rootElement)
		{
			if (rootElement != null)
			{
				String defHelpFile = CxXmlUtils.GetAttr(rootElement, ATTR_HELP_FILE);
				String indexElemName = INDEX_ELEMENT_NAME.ToLower();
				// Elements are scanned in document order and the first match wins, so more
				// specific entries must come before general ones in the index file.
				foreach (XmlNode node in rootElement.ChildNodes)
				{
					// Element names are compared case-insensitively, as is the root element name
					// in LoadHelpIndex.
					if (node is XmlElement && node.Name != null && node.Name.ToLower() == indexElemName)
					{
						XmlElement indexElem = (XmlElement) node;
						if (GetIsIndexElementMatch(indexElem))
						{
							return GetHelpLocationFromIndexElement(indexElem, defHelpFile);
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns true if this attribute holds help location value.
		/// </summary>
		protected bool GetIsLocationAttribute(string attrName)
		{
			return attrName == ATTR_HELP_FILE || attrName == ATTR_HELP_TOPIC;
		}
		/// <summary>
		/// Returns true if all none empty attributes in the index element match context attributes.
		/// </summary>
		protected bool GetIsIndexElementMatch(XmlElement element)
		{
			if (element != null)
			{
				int notEmptyCount = 0;
				foreach (XmlAttribute attr in element.Attributes)
				{
					if (!GetIsLocationAttribute(attr.Name))
					{
						notEmptyCount++;
					}
				}
				// An index element carrying only File and Topic has nothing to match on and so
				// never matches; otherwise every context attribute must match (logical AND).
				bool rslt = notEmptyCount > 0;
				if (notEmptyCount > 0)
				{
					foreach (XmlAttribute attr in element.Attributes)
					{
						// Location attributes are skipped here, so File and Topic never take part
						// in matching.
						if (!GetIsLocationAttribute(attr.Name) && !GetIsIndexAttributeMatch(attr.Name, attr.Value))
						{
							rslt = false;
							break;
						}
					}
				}
				return rslt;
			}
			return false;
		}
		/// <summary>
		/// Determine if current match. Custom match (m_HelpIndexAttrMatch) is called first
		/// and then object, application, form, control etc.
		/// </summary>
		protected bool GetIsIndexAttributeMatch(string attrName, string attrValue)
		{
			//custom method has first priority
			NxBoolEx isMatch = NxBoolEx.Default;
			if (m_HelpIndexAttrMatch != null)
			{
				isMatch = m_HelpIndexAttrMatch(attrName, attrValue);
			}
			// A custom matcher returning anything but Default decides the result outright, even
			// for the built-in attribute names below.
			if (isMatch != NxBoolEx.Default)
			{
				return CxUtils.GetBool(isMatch);
			}
			else if (attrName == ATTR_OBJECT_CLASS)
			{
				return GetObjectClass() == attrValue;
			}
			else if (attrName == ATTR_OBJECT_NAME)
			{
				return GetObjectName() == attrValue;
			}
			else if (attrName == ATTR_PROP_NAME)
			{
				return GetPropertyName() == attrValue;
			}
			else if (attrName == ATTR_APP_NAME)
			{
				return GetApplicationName() == attrValue;
			}
			else if (attrName == ATTR_FORM_CLASS)
			{
				return GetFormClass() == attrValue;
			}
			else if (attrName == ATTR_FORM_NAME)
			{
				return GetFormName() == attrValue;
			}
			else if (attrName == ATTR_CONTROL_CLASS)
			{
				return GetIsControlClassMatch(attrValue);
			}
			else if (attrName == ATTR_CONTROL_NAME)
			{
				return GetIsControlNameMatch(attrValue);
			}
			else if (attrName == ATTR_CUSTOM_CODE)
			{
				return m_CustomCode == attrValue;
			}
			// Unknown attribute names never match, so an element using them can never be selected
			// unless the custom matcher handles them.
			return false;
		}
		/// <summary>
		/// Return CxRepositoryObject from m_Object or (CxAbstractProperty).Owner or null.
		/// </summary>
		protected CxRepositoryObject GetRepositoryObject()
		{
			if (m_Object is CxRepositoryObject)
			{
				return (CxRepositoryObject) m_Object;
			}
			else if (m_Object is CxAbstractProperty)
			{
				return ((CxAbstractProperty) m_Object).Owner;
			}
			return null;
		}
		/// <summary>
		/// Get object's class.
		/// </summary>
		protected string GetObjectClass()
		{
			CxRepositoryObject obj = GetRepositoryObject();
			if (obj == null)
			{
				// No repository object yields an empty string, so ObjectClass="" would match
				// contexts without one.
				return "";
			}
			return obj.ClassCd;
		}
		/// <summary>
		/// Get object's name.
		/// </summary>
		protected string GetObjectName()
		{
			CxRepositoryObject obj = GetRepositoryObject();
			if (obj == null)
			{
				return "";
			}
			return obj.Name;
		}
		/// <summary>
		/// Get property name of the object.
		/// </summary>
		protected string GetPropertyName()
		{
			if (!(m_Object is CxAbstractProperty))
			{
				return "";
			}
			return ((CxAbstractProperty) m_Object).Name;
		}
		/// <summary>
		/// Return application name from current object.
		/// </summary>
		protected string GetApplicationName()
		{
			if (!(m_Object is CxRepositoryApplication))
			{
				return "";
			}
			return ((CxRepositoryApplication) m_Object).Code;
		}
		/// <summary>
		/// Get form class from current context.
		/// </summary>
		protected string GetFormClass()
		{
			if (m_Form == null)
			{
				return "";
			}
			return m_Form.GetType().FullName;
		}
		/// <summary>
		/// Get form name from current context.
		/// </summary>
		protected string GetFormName()
		{
			if (m_Form == null)
			{
				return "";
			}
			return m_Form.Name;
		}
		/// <summary>
		/// Returns true if attribute and context control are match.
		/// </summary>
		protected bool GetIsControlClassMatch(string name)
		{
			// The control and each ancestor up to, but not including, the form are tested, so an
			// entry for a container matches any control inside it.
			for (Control ctrl = m_Control; ctrl != null && !(ctrl is Form); ctrl = ctrl.Parent)
			{
				if (ctrl.GetType().FullName == name)
				{
					return true;
				}
				else if (ctrl.GetType().Assembly.GetType(name, false) is Type &&
					ctrl.GetType().Assembly.GetType(name, false).IsInstanceOfType(ctrl))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true if attribute and context control name match.
		/// </summary>
		protected bool GetIsControlNameMatch(string name)
		{
			for (Control ctrl = m_Control; ctrl != null && !(ctrl is Form); ctrl = ctrl.Parent)
			{
				if (ctrl.Name == name)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Return new instance of help location with updated default file in cases where
		/// it's not specified in the attributes.
		/// </summary>
		protected CxHelpLocation GetHelpLocationFromIndexElement(XmlElement element, string defaultHelpFile)
		{
			string helpFile = CxXmlUtils.GetAttr(element, ATTR_HELP_FILE);
			if (CxUtils.IsEmpty(helpFile))
			{
				// An element without its own File falls back to the File attribute on the root
				// element.
				helpFile = defaultHelpFile;
			}
			
			CxHelpLocation rslt = new CxHelpLocation(helpFile, 
				CxXmlUtils.GetAttr(element, ATTR_HELP_TOPIC));
			return rslt;
		}
		/// <summary>
		/// Attempt to get current application from the context. Returns null if no application is active in the context.
		/// </summary>
		protected CxRepositoryApplication GetCurrentApplication()
		{
			if (m_Object is CxRepositoryApplication)
			{
				return (CxRepositoryApplication) m_Object;
			}
			else if (m_Object is CxRepositoryObject && ((CxRepositoryObject) m_Object).Application != null)
			{
				return ((CxRepositoryObject) m_Object).Application;
			}
			else if (CxConsoleMainForm.Instance != null)
			{
				return CxConsoleMainForm.Instance.GetSelectedApplication();
			}
			return null;
		}
		/// <summary>
		/// Find index file for the supplied application.
		/// Returns application folder + HELP_INDEX_FILE_NAME or empty string
		/// if app is null or file does not exist.
		/// </summary>
		public string GetApplicationIndexFile(CxRepositoryApplication app)
		{
			if (app != null)
			{
				// Results, including the empty string for a missing file, are cached per
				// application code in a static table for the process lifetime, so an index added
				// later is not seen until restart.
				string rslt = (string) m_AppIndexFile[app.Code];
				if (rslt == null)
				{
					// Index path example: app folder "C:\Console" and application folder "Sales"
					// give "C:\Console\Sales\HelpIndex.xml".
					rslt = Path.Combine(Path.Combine(CxUtils.GetAppFolder(), app.Folder), HELP_INDEX_FILE_NAME);
					if (!File.Exists(rslt))
					{
						rslt = "";
					}
					m_AppIndexFile[app.Code] = rslt;
				}
				return rslt;
			}
			return "";
		}
		/// <summary>
		/// Find index file for the current application if any.
		/// May return empty string.
		/// </summary>
		protected string GetApplicationIndexFile()
		{
			return GetApplicationIndexFile(GetCurrentApplication());
		}
		/// <summary>
		/// Returns help file used by the current application or empty string if none is specified.
		/// </summary>
		public string GetApplicationHelpFile()
		{
			CxRepositoryApplication app = CxConsoleMainForm.Instance != null ? CxConsoleMainForm.Instance.GetSelectedApplication() : null;
			if (app != null)
			{
				string appFile = GetApplicationIndexFile(app);
				if (CxUtils.NotEmpty(appFile))
				{
					try
					{
						XmlDocument doc = LoadHelpIndex(appFile);
						string helpFile = CxXmlUtils.GetAttr(doc.DocumentElement, ATTR_HELP_FILE);
						if (CxUtils.NotEmpty(helpFile))
						{
							return GetFullHelpFileName(appFile, helpFile);
						}
					}
					catch (Exception)
					{
						// Any load error yields an empty help file so ShowHelp opens nothing
						// instead of throwing.
						return "";
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Optional. The file to load in the absence of app index file.
		/// Uses HELP_INDEX_FILE_NAME in the application folder if it exists,
		/// otherwise empty string.
		/// </summary>
		public string DefaultIndexFile
		{
			get
			{
				// The default index file is looked up once per process and the result, including
				// empty, is kept in a static field.
				if (m_DefaultIndexFile == null)
				{
					string indexFile = Path.Combine(CxUtils.GetAppFolder(), HELP_INDEX_FILE_NAME);
					m_DefaultIndexFile = File.Exists(indexFile) ? indexFile : "";
				}
				return m_DefaultIndexFile;
			}
		}
		#endregion
	}
}
