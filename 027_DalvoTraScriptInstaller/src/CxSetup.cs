using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// This class encapsulates a "current" setup.  Its methods and properties are
	/// implemented as static members to facilitate access from other classes with 
	/// a minimum of references to cxSetup objects.
	/// </summary>
	public class CxSetup
	{
		/// <summary>
		/// All collections below are static, so there is one setup per process and LoadFrom
		/// replaces its contents rather than creating a new instance.
		/// </summary>
		protected static NameValueCollection m_Properties = new NameValueCollection();
		protected static NameValueCollection m_Variables = new NameValueCollection();
		protected static NameValueCollection m_Command = new NameValueCollection();
		protected static NameValueCollection m_StorableVariables = new NameValueCollection();

		protected static ArrayList m_PageList = new ArrayList();
		protected static Hashtable m_PageTable = new Hashtable();
		protected static CxSettingsStorage m_SettingsStorage = 
			new CxSettingsStorage(CxConst.REGISTRY_KEY, "Software\\DalvoTra\\GS ScriptInstaller");

		// The name of the application is a public variable because it is often
		// used before the setup is loaded
		public static string ApplicationName = "";

		/// <summary>
		/// Load all properties of itself from the given XML document.
		/// </summary>
		/// <param name="doc"></param>
		public static void LoadFrom(XmlDocument doc)
		{
			// Throws if the root element has no Application attribute; every later step depends on
			// it.
			ApplicationName = doc.DocumentElement.Attributes["Application"].Value;
			// Missing sections are tolerated: LoadXmlAttrList clears the collection and leaves it
			// empty when the element is null.
			LoadXmlAttrList(m_Properties, doc.DocumentElement["Properties"]);
			LoadXmlAttrList(m_Variables, doc.DocumentElement["Variables"]);
			LoadXmlAttrList(m_Command, doc.DocumentElement["Command"]);
			LoadXmlAttrList(m_StorableVariables, doc.DocumentElement["StorableVariables"]);
			// Add/override standard variables
			m_Variables["Application"] = ApplicationName;

			// Load pages
			m_PageList.Clear();
			m_PageTable.Clear();

			// Unlike the attribute sections, a missing Pages element makes the loop below throw.
			XmlElement pagesEl = doc.DocumentElement["Pages"];
			CxPage page;
			for (int i = 0; i < pagesEl.ChildNodes.Count; i++)
			{
				// Skips comments, whitespace and other non-element nodes so only real page
				// definitions count toward page indexes.
				if (pagesEl.ChildNodes[i] is XmlElement)
				{
					page = new CxPage((XmlElement)pagesEl.ChildNodes[i]);
					m_PageList.Add(page);
					// Hashtable.Add throws on a duplicate page name, so every page name must be
					// unique within the document.
					m_PageTable.Add(page.Name, page);
				}
			}

			// Clean-up m_StorableVariables from unneeded variables
			string[] svkeys = m_StorableVariables.AllKeys;
			// The snapshot of variable names is taken after the Application variable is added, so
			// Application can also be storable.
			string[] vkeys = m_Variables.AllKeys;
			foreach (string svkey in svkeys)
			{
				if (Array.IndexOf(vkeys, svkey) < 0)
				{
					// Removing while iterating is allowed here because svkeys is a copy of the
					// keys, not the live collection.
					m_StorableVariables.Remove(svkey);
				}
			}

			// Load storable variable values from the storage
			ReadStorableVariables();
		}

		/// <summary>
		/// Initialize a collection object from an XML element according to the <Properties> format.
		/// Separate procedure to preserve parameters order.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="e"></param>
		public static void LoadXmlAttrList(NameValueCollection c, XmlElement e)
		{
			if (c != null)
			{
				// Clearing first means a reload never keeps values from a previous document.
				c.Clear();
				if (e != null)
				{
					foreach (XmlAttribute att in e.Attributes)
					{
						// Assigning by indexer lets a repeated attribute name overwrite the
						// earlier value instead of adding a second value.
						c[att.Name] = att.Value.Nvl();
					}
				}
			}
		}


		/// <summary>
		/// Get a page with the particular index
		/// </summary>
		public static CxPage GetPage(int index)
		{
			// An index outside 0..PageCount-1 throws rather than returning null, unlike the lookup
			// by name.
			return (CxPage)m_PageList[index];
		}

		/// <summary>
		/// Get a page with the particular name
		/// </summary>
		public static CxPage GetPage(string name)
		{
			return (CxPage)m_PageTable[name];
		}

		/// <summary>
		/// Get an index of a page with the particular name
		/// </summary>
		public static int IndexOfPage(string name)
		{
			CxPage page = GetPage(name);
			// Returns -1 for an unknown name, matching ArrayList.IndexOf for a page not in the
			// list.
			return page == null ? -1 : m_PageList.IndexOf(page);
		}

		/// <summary>
		/// Get an index of the given page 
		/// </summary>
		public static int IndexOfPage(CxPage page)
		{
			return m_PageList.IndexOf(page);
		}

		/// <summary>
		/// Replace all occurrences of [name] in the given string with the property content 
		/// </summary>
		public static string ReplaceParamsWithValues(string s, bool isParamQuotationUsed)
		{
			if (s != null)
			{
				string val;
				// Keys are replaced in collection order, so a value that itself contains [name]
				// can be expanded by a later key but not by an earlier one.
				foreach (string key in m_Variables.AllKeys)
				{
					val = m_Variables[key];
					if (isParamQuotationUsed)
					{
						// Quoting happens per value before substitution, so text outside
						// placeholders is never quoted.
						val = val.QuoteString();
					}
					s = s.Replace("[" + key + "]", val);
				}
			}
			// A null input yields the Nvl result of null rather than null itself.
			return s.Nvl();
		}

		/// <summary>
		/// Replace all occurrences of [name] in the given string with the property content 
		/// </summary>
		public static string ReplaceParamsWithValues(string s)
		{
			return ReplaceParamsWithValues(s, false);
		}

		/// <summary>
		/// Parse the command line and put resulting parameters as current properties 
		/// </summary>
		/// <param name="args"></param>
		public static void ParseCmdLine(string[] args)
		{
			NameValueCollection parsed = CxUtils.ParseArguments(args);
			foreach(string key in parsed.AllKeys)
			{
				// Command-line arguments go into Variables, not Properties, so they override
				// values loaded from the XML for the same name.
				Variables[key] = parsed[key];
			}
		}

		/// <summary>
		/// Read all storable variables from the storage
		/// </summary>
		/// <param name="varNames">
		/// If empty, process all storable variables.
		/// Otherwise, process only given variable names (pairs of variable name and value);
		/// each such variable must be accessible from m_Command.Variables
		/// </param>
		public static void ReadStorableVariables(params string[] varNames)
		{
			NameValueCollection settings = new NameValueCollection();
			// Settings are keyed by application name plus version, so values saved for one version
			// are not read by another.
			m_SettingsStorage.Read(ApplicationNameAndVersion, settings);
			string[] currVarNames = m_Variables.AllKeys;
			if (varNames == null || varNames.Length == 0)
			{
				varNames = m_StorableVariables.AllKeys;
			}
			foreach (string v in settings)
			{
				// Only names that are both already defined as variables and requested are
				// restored; stored values for unknown names are ignored.
				if (Array.IndexOf(currVarNames, v) >= 0 && Array.IndexOf(varNames, v) >= 0)
				{
					m_Variables[v] = settings[v];
				}
			}
		}

		/// <summary>
		/// Save all storable variables from the storage
		/// </summary>
		/// <param name="varNames">
		/// If empty, process all storable variables.
		/// Otherwise, process only given variable names (pairs of variable name and value).
		/// Each such variable must be accessible from m_Command.Variables;
		/// </param>
		public static void SaveStorableVariables(params string[] varNames)
		{
			NameValueCollection settings = new NameValueCollection();
			string[] currVarNames = m_Variables.AllKeys;
			if (varNames == null || varNames.Length == 0)
			{
				varNames = m_StorableVariables.AllKeys;
			}
			foreach (string varName in varNames)
			{
				if (Array.IndexOf(currVarNames, varName) >= 0)
				{
					// Null values are stored as their Nvl form so the storage never receives a
					// null.
					settings.Add(varName, m_Variables[varName].Nvl());
				}
			}
			m_SettingsStorage.Write(ApplicationNameAndVersion, settings);
		}

		/// <summary>
		/// Returns the collection of properties of the setup. 
		/// </summary>
		public static NameValueCollection Properties
		{
			get { return m_Properties; }
		}

		/// <summary>
		/// Returns the collection of current variables of the setup. 
		/// </summary>
		public static NameValueCollection Variables
		{
			get { return m_Variables; }
		}

		/// <summary>
		///  The name of setup dialog used to install the application 
		/// </summary>
		public static string SetupDialogClass
		{
			get { return m_Properties["SetupDialogClass"]; }
		}

		/// <summary>
		/// The assembly containing setup dialog used to install the application 
		/// </summary>
		public static string SetupDialogAssembly
		{
			get {  return m_Properties["SetupDialogAssembly"]; }
		}

		/// <summary>
		/// Returns the collection of command properties of the setup. 
		/// </summary>
		public static NameValueCollection Command
		{
			get { return m_Command; }
		}

		/// <summary>
		/// Get/set the Cab File Name property
		/// </summary>
		public static string CabFileName
		{
			get { return m_Command["CabFileName"]; }
			set { m_Command["CabFileName"] = value; }
		}

		/// <summary>
		/// Returns the file name of the command
		/// </summary>
		public static string CommandFileName
		{
			get { return m_Command["FileName"]; }
		}

		/// <summary>
		/// Returns command line parameters
		/// </summary>
		public static string CommandParameters
		{
			get { return m_Command["Parameters"]; }
		}

		/// <summary>
		/// Returns whether command line parameter values are quoted
		/// </summary>
		public static bool IsParamQuotationUsed
		{
			get { return m_Command["QuoteParameters"].ParseBool(); }
		}

		/// <summary>
		/// Returns the page count of the setup 
		/// </summary>
		public static int PageCount
		{
			get { return m_PageList.Count; }
		}

		/// <summary>
		/// Get/set the Log File Name (empty => default)
		/// </summary>
		public static string LogFileName
		{
			get { return m_Variables["LogFileName"]; }
			set { m_Variables["LogFileName"] = value; }
		}

		/// <summary>
		/// Install/Modify/Remove 
		/// </summary>
		public static string InstallMode
		{
			get { return m_Variables["InstallMode"]; }
			set { m_Variables["InstallMode"] = value; }
		}

		/// <summary>
		/// Get/set the current setup version
		/// </summary>
		public static string Version
		{
			get { return m_Variables["Version"]; }
			set { m_Variables["Version"] = value; }
		}

		/// <summary>
		/// Get the application name and its version (if provided)
		/// </summary>
		public static string ApplicationNameAndVersion
		{
			// Example: ApplicationName "App" with Version "2.0" gives "App 2.0"; an empty Version
			// gives just "App".
			get { return ApplicationName + (Version.NotEmpty() ? " " + Version : ""); }
		}

		/// <summary>
		/// Is the setup installed on this machine?
		/// Note: The IsInstalled variable should be used
		/// instead of using a registry directly
		/// </summary>
		public static bool IsInstalled
		{
			get { return m_Variables["IsInstalled"].ParseBool(); }
			// Written as "True"/"False" so the value round-trips through ParseBool and can be
			// stored like any other variable.
			set { m_Variables["IsInstalled"] = value ? "True" : "False"; }
		}
	}
}
