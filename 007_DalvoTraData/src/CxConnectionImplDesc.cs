/*
 * Builds and queries a process-wide catalog of database connection implementations. On first use,
 * Initialize finds a providers folder beside the executing assembly. It parses services.xml there
 * into display data keyed by mne paths joined with "__". It then loads each DLL in that folder and
 * records every service/technology pair the DLL's assembly info reports. The static tables are
 * shared by all instances, and each public static entry point calls Initialize first. An instance
 * builds a service/technology table filtered by bulk mode and a sorted, duplicate-free service
 * list. CreateByTechnology turns display names back into internal names, picks a default
 * technology when none is given, and asks the matching assembly info for a connection.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Reflection;
using DalvoTra.Utils;

namespace DalvoTra.Data
{
	public class CxConnectionImplDesc
	{
		public const string PROVIDERS_DIRECTORY   = "DataGenerator\\Connectivity";
		public const string SERVICES_DESC_FILE    = "services.xml";
		public const string SERVICE_ATTRIBUTE_MNE = "mne";
		public const string SERVICE_ATTRIBUTE_DISPLAY_TEXT = "DisplayText";
		public const string SERVICE_ATTRIBUTE_DESCRIPTION  = "Description";

		// Database services and technologies.
		public const string MSSQL      = "MSSQL";
		public const string MSSQL2005  = "MSSQL2005";
		public const string ORACLE8    = "ORACLE8";
		public const string ORACLE9    = "ORACLE9";
		public const string ACCESS     = "ACCESS";
		public const string ACCESS2007     = "ACCESS2007";
		public const string DB2_UDB    = "DB2_UDB";
		public const string DB2_ZOS    = "DB2_ZOS";
		public const string SYBASE     = "SYBASE";
		public const string SYBASEASE  = "SYBASEASE";
		public const string INFORMIX   = "INFORMIX";
		public const string FOXPRO     = "FOXPRO";
		public const string CSV        = "CSV";
		public const string SQL92      = "SQL92";
		public const string CSHARP     = "CSHARP";

		public const string TEXT_FILE  = "TEXT_FILE";
		
		public const string TECHNOLY_NATIVE           = "Native";
		public const string TECHNOLY_NATIVE_WITH_BULK = "Native with bulk";
		public const string TECHNOLY_OLEDB            = "OleDb";
		public const string TECHNOLY_ODBC             = "ODBC";
		public const string TECHNOLY_DD               = "Data Direct";
		public const string TECHNOLY_DD_WITH_BULK     = "Data Direct with bulk";
		public const string TECHNOLY_CORALAB          = "CoraLab";
		public const string TECHNOLY_CORALAB_WITH_BULK = "CoraLab with bulk";

		/// <summary>
		/// Provider prefixes returned by GetOleDbProviderForService, which picks them by index.
		/// Inserting or reordering entries changes which service gets which provider. The two
		/// Oracle slots hold the same text.
		/// </summary>
		static string[] m_ProviderText = new string[]{"Provider=SQLOLEDB.1;",
													 "Provider=MSDAORA.1;",
													 "Provider=MSDAORA.1;",
													 "Provider=IBMDADB2;",
													 "Provider=Microsoft.Jet.OLEDB.4.0;",
													 "Provider=ASAProv.90;",
													 "Provider=IFXOLEDBC.2;",
													 "Provider=Microsoft.Jet.OLEDB.4.0;Property=TEXT",
						                             "Provider=VFPOLEDB",
						                             "Provider=SYBASEASE",
                                         			 "Provider=Microsoft.ACE.OLEDB.12.0;"
												};

		/// <summary>
		/// Holds the Description of each leaf entry of services.xml, keyed by its full mne path;
		/// ProcessNode fills it.
		/// </summary>
		protected static  Hashtable m_ConnDescriptions  = new Hashtable();   // Descriptions.
		static private string       m_ProvidersDirectory = PROVIDERS_DIRECTORY;
		/// <summary>
		/// Keyed by a full mne path such as "A__B__C", built in ProcessNode. The lookup helpers
		/// below scan it by key suffix or by value.
		/// </summary>
		static private Hashtable    m_DisplayNames      = new Hashtable();  // Full names with DisplayText <-> CxServerDisplayData.
		/// <summary>
		/// Holds one SxServiceMapItem per service/technology pair that a loaded assembly reports;
		/// m_LibNum indexes m_AssemblyInfoList.
		/// </summary>
		static protected ArrayList  m_MapList           = new ArrayList(); // Service and technology <-> assembly.
		/// <summary>
		/// Assembly info objects in load order. Once this list is non-empty, Initialize treats its
		/// work as done.
		/// </summary>
		static private ArrayList    m_AssemblyInfoList  = new ArrayList(); // Assemblies.

		static private CxConnectionImplDesc m_Instance;

		/// <summary>
		/// Rows pairing a service display name with a technology display name: one row per map item
		/// kept, plus the text file row.
		/// </summary>
		private string[,] m_ConServiceMap;
		private string[]  m_ConService;
		private bool      m_IsBulkMode;
		
		public CxConnectionImplDesc(bool isBulkMode)
		{
			// Must run first, because the loop reads the static map list that Initialize fills.
			Initialize();
			
			m_IsBulkMode = isBulkMode;
			
			ArrayList services     = new ArrayList();
			ArrayList technologies = new ArrayList();
			foreach(object obj in m_MapList)
			{
				SxServiceMapItem item = (SxServiceMapItem)obj;
				string service        = item.m_Service;
				if (service != null)
				{
					// Outside bulk mode, technologies whose name contains lowercase "bulk", such
					// as TECHNOLY_NATIVE_WITH_BULK, are left out of both lists.
					if (!isBulkMode  &&  item.m_Technology.IndexOf("bulk") >= 0)
						continue;
					services.Add(NameToDisplayName(service));
					technologies.Add(NameToDisplayName(item.m_Technology));
				}
			}

			// Add Text File implementation.
			services.Add(NameToDisplayName(TEXT_FILE));
			technologies.Add(NameToDisplayName(TECHNOLY_NATIVE));
			
			// Both lists have the same length here, so each row pairs a service with the
			// technology added alongside it. The text file row guarantees at least one row.
			m_ConServiceMap = new string[services.Count, 2];
			for(int i=0; i!=services.Count; i++)
			{
				m_ConServiceMap[i, 0] = services[i].ToString();
				m_ConServiceMap[i, 1] = technologies[i].ToString();
			}

			// Sorting makes duplicates adjacent so the loop can drop them. For [A, A, B], index 1
			// is removed without advancing i; A is then compared with B and the loop stops,
			// leaving [A, B].
			services.Sort();
			for(int i=1; i<services.Count; )
			{
				if (services[i-1].ToString() == services[i].ToString())
					services.RemoveAt(i);
				else
					i++;
			}
			
			m_ConService = (string[])services.ToArray(typeof(string));
		}

		//---------------------------------------------------------------------------
		/// <summary> Set - Directory where providers are stored. Usefull for testing purposes.</summary>
		static public string ProvidersDirectory
		{
			get {return m_ProvidersDirectory;}
			set {m_ProvidersDirectory = value;}
		}

		//---------------------------------------------------------------------------
		/// <summary> Retrieve array of really supported Service names.</summary>
		public string[] ConServiceNames
		{
			get {return m_ConService;}
		}


		//---------------------------------------------------------------------------
		/// <summary> Newly defined method to achieve an instance of this class,
		///           required for nonstatic methods invocation. </summary>
		static public CxConnectionImplDesc GetInstance(bool isBulkMode)
		{
			// Only one instance is cached, and asking for the other bulk mode rebuilds and
			// replaces it, so callers that alternate modes rebuild each time.
			if (m_Instance == null  ||  m_Instance.m_IsBulkMode != isBulkMode)
				m_Instance = new CxConnectionImplDesc(isBulkMode);

			return m_Instance;
		}

		/// <summary> Detects a service name based on OleDb connection string's Provider part
		/// </summary>
		static public string OleDbConnectionStringToService(string connectionString)
		{
			DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription connDesc = new DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription(connectionString);
			
			// Oracle always maps to ORACLE8. ODBC yields null, which CreateByConnectionString
			// reaches only when the description has no Service of its own. Any other type gives an
			// empty string.
			if (connDesc.ConnectionType == NxConnectionType.MSAccess)
				return ACCESS;
			if (connDesc.ConnectionType == NxConnectionType.MSAccess2007)
				return ACCESS2007;
			else if (connDesc.ConnectionType == NxConnectionType.IBMDB2)
				return DB2_UDB;
			else if (connDesc.ConnectionType == NxConnectionType.INFORMIX)
				return INFORMIX;
			else if (connDesc.ConnectionType == NxConnectionType.ODBC)
				return null; // Have to be resolved with the help of .Service
			else if (connDesc.ConnectionType == NxConnectionType.MSSQLServer)
				return MSSQL;
			else if (connDesc.ConnectionType == NxConnectionType.MSOracle)
				return ORACLE8;
			else if (connDesc.ConnectionType == NxConnectionType.SYBASE)
				return SYBASE;
			else if (connDesc.ConnectionType == NxConnectionType.TextFile)
				return TEXT_FILE;
			else if (connDesc.ConnectionType == NxConnectionType.FOX_PRO)
				return FOXPRO;
			else 
				return string.Empty;
		}

		/// <summary> Compare two service names taking into account Oracle version</summary>
		public bool IsOleDbServiceEqual(string oleDbDefinedService, string service)
		{
			// Either argument may be a display name or an internal name. DisplayNameToName passes
			// internal names through unchanged, so mixed forms still compare.
			oleDbDefinedService = DisplayNameToName(oleDbDefinedService);
			service = DisplayNameToName(service);
			
			if (oleDbDefinedService == service)
				return true;
			// ORACLE8 and ORACLE9 count as equal in any combination.
			if (service == ORACLE8 || service == ORACLE9)
				if (oleDbDefinedService == ORACLE8 || oleDbDefinedService == ORACLE9)
				return true;
			if (service == DB2_UDB && oleDbDefinedService == DB2_UDB)
				return true;
			
			return false;
		}

		/// <summary> Return for this service standard for the specified provider for this technology
		/// </summary>
		public string GetOleDbProviderForService(string service)
		{
			// Accepts either a display name or an internal name.
			service = DisplayNameToName(service);

			if (service == MSSQL  ||  service == MSSQL2005)
				return m_ProviderText[0];
			if (service == ORACLE8)
				return m_ProviderText[1];
			if (service == ORACLE9)
				return m_ProviderText[2];
			if (service == DB2_UDB)
				return m_ProviderText[3];
			if (service == ACCESS)
				return m_ProviderText[4];
			if (service == SYBASE)
				return m_ProviderText[5];
			if (service == INFORMIX)
				return m_ProviderText[6];
			if (service == TEXT_FILE)
				return m_ProviderText[7];
			if (service == FOXPRO)
				return m_ProviderText[8];
			if (service == SYBASEASE)
				return m_ProviderText[9];
			if (service == ACCESS2007)
				return m_ProviderText[10];

			// Services with no entry above, such as DB2_ZOS, CSV or SQL92, get an empty string.
			return string.Empty;
		}

		//---------------------------------------------------------------------------
		/// <summary> Return names of technologies available for some service - without hardcoding between them </summary>
		public string[] GetAvailableTechnologyNames(string service)
		{
			ArrayList technologies = new ArrayList();
			
			// Length of a two-dimensional array counts every element, so dividing by the two
			// columns gives the row count. The table stores display names, so service must be
			// passed in the form NameToDisplayName returns.
			for(int i=0; i!=m_ConServiceMap.Length/2; i++)
				if (m_ConServiceMap[i, 0] == service)
					technologies.Add(NameToDisplayName(m_ConServiceMap[i, 1]));

			return (string[])technologies.ToArray(typeof(string));
		}

		/// <summary>
		/// Create an adaptor instance for connection described by a OleDb connection string
		/// </summary>
		static public CxAbstractConnection CreateByConnectionString(string connectionString)
		{
			DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription connDesc  = new DalvoTra.Data.DbSchemaDescription.CxDbConnectionDescription(connectionString);
			string service = null;

			// A Service named in the connection description takes precedence over the one derived
			// from the provider.
			if (CxUtils.IsEmpty(connDesc.Service))
				service = OleDbConnectionStringToService(connectionString);
			else
				service = connDesc.Service;
			
			// If the description's Technology is null, CreateByTechnology picks the service's
			// default technology.
			return CreateByTechnology(new CxSimpleMessager(), service, connDesc.Technology, connectionString);
		}


		//---------------------------------------------------------------------------
		/// <summary> Create Implementation class with error return to avoid run-time errors.</summary>
		static public CxAbstractConnection CreateByTechnology(IxMessager messager, string service, string technology, string connectionString)
		{
			// Without a providers folder or loadable assemblies the map stays empty, and every
			// call ends in the exception below.
			Initialize();

			service   = DisplayNameToName(service);
			technology = DisplayNameToName(technology);

			// Services not listed below, such as CSV or TEXT_FILE, keep a null technology and can
			// match only a map item whose technology is null.
			if (technology == null) // No technology given - choose the default one for the service
			{
				if (service == MSSQL  ||  service == MSSQL2005  ||  service == ORACLE8   ||  service == ORACLE9  ||
					service == DB2_UDB  ||  service == DB2_ZOS  ||  service == SYBASEASE)
					technology = TECHNOLY_NATIVE;
				else if (service == ACCESS  ||  service == ACCESS2007  ||  service == INFORMIX  ||  service == SYBASE   ||  service == FOXPRO)
					technology = TECHNOLY_OLEDB;
			}

			// The first item matching both names wins. Its m_LibNum selects the assembly info that
			// reported the pair, and that object builds the connection using the given messager.
			foreach(object obj in m_MapList)
			{
				SxServiceMapItem item = (SxServiceMapItem)obj;
				if (item.m_Service == service  &&  item.m_Technology == technology)
					return ((IxAssemblyInfo)m_AssemblyInfoList[item.m_LibNum]).CreateAbstractConnection(messager, service, technology, connectionString);
			}
			
			throw new ExException("Can't find implementation for '" + service + "' and technology '" + technology + "'. Load Assembly location" + Assembly.GetExecutingAssembly().Location);
		}

		//---------------------------------------------------------------------------
		/// <summary> Recursive services settings loading method.</summary>
		protected static void ProcessNode(XmlNode node, CxServerDisplayData parentData)
		{
			// Only elements take part; comments and other node kinds are ignored, including when
			// they appear as children.
			if (node.NodeType != XmlNodeType.Element)
				return;

			// Get full mne name.
			CxServerDisplayData curParent = parentData;
			string fullMne = "";
			
			// Walks up the parent chain, prepending each short mne. For parents A then B and a
			// node mne C, fullMne becomes "B__", then "A__B__", and finally "A__B__C".
			while(curParent != null)
			{
				fullMne = curParent.ShortMne + "__" + fullMne;
				curParent = curParent.Parent;
			}
			fullMne = fullMne + node.Attributes.GetNamedItem(SERVICE_ATTRIBUTE_MNE).Value;

			// A path already present is skipped together with its whole subtree, so a repeated
			// load adds nothing.
			if (!m_DisplayNames.ContainsKey(fullMne))
			{
				// Each element must carry the mne, DisplayText and Description attributes. If one
				// is missing, GetNamedItem returns null and reading Value fails.
				CxServerDisplayData data = new CxServerDisplayData(node.Attributes.GetNamedItem(SERVICE_ATTRIBUTE_MNE).Value, fullMne,
																   node.Attributes.GetNamedItem(SERVICE_ATTRIBUTE_DISPLAY_TEXT).Value,
																   node.Attributes.GetNamedItem(SERVICE_ATTRIBUTE_DESCRIPTION).Value, ref parentData);
				m_DisplayNames.Add(fullMne, data);

				// Any child node, including a comment, makes this node a branch, so its
				// description is not stored in m_ConnDescriptions.
				if (node.HasChildNodes)
				{
					foreach(XmlNode curNode in node.ChildNodes)
						ProcessNode(curNode, data);
				}
				else 
				{
					// A leaf at the top level has no parent, and this is treated as an invalid
					// file.
					if (parentData == null)
						throw new Exception("Connectivity file is not valid");

					string key   = fullMne;
					if (!m_ConnDescriptions.ContainsKey(key))
						m_ConnDescriptions.Add(key, data.Description);
				}
			}
		}

		//---------------------------------------------------------------------------
		/// <summary> Class initialialization with view of loading external dlls
		///           and storing provider/service mapping to them.</summary>
		protected static void Initialize()
		{
			// Once an assembly info is stored, the rest is skipped. If none was ever found, every
			// call repeats the folder search and the XML parse.
			if (m_AssemblyInfoList.Count > 0)
				return;

			// Get providers directory.
			Assembly execAssembly  = Assembly.GetExecutingAssembly();
			string assemblyName    = execAssembly.GetName().Name;
			string directory       = execAssembly.Location;
			// Cuts Location at the last case-insensitive occurrence of the assembly name, leaving
			// its folder. For ...\Bin\Lib.dll with name Lib, this gives ...\Bin\.
			int ind                = directory.ToUpper().LastIndexOf(assemblyName.ToUpper());
			directory              = directory.Substring(0, ind);
			DirectoryInfo dirInfo  = new DirectoryInfo(directory + "\\" + ProvidersDirectory);
			// A missing providers folder leaves every table empty and initialization not marked as
			// done.
			if (!dirInfo.Exists)
				return;

			// Get display names.
			FileInfo fileInfo  = new FileInfo(dirInfo.FullName + "\\" + SERVICES_DESC_FILE);
			if (fileInfo.Exists)
			{
				XmlDocument doc    = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				doc.XmlResolver    = null;
				doc.Load(fileInfo.FullName);
				
				if (doc.DocumentElement.ParentNode.HasChildNodes)
				{
					// Top-level elements are processed with no parent, so their full mne is just
					// their own mne.
					foreach(XmlNode curNode in doc.DocumentElement.ChildNodes)
						ProcessNode(curNode, null);
				}
			}
			
			// Get assemblies.
			FileInfo[] files = dirInfo.GetFiles();
			foreach(FileInfo fileItem in files)
			{
				// This is a case-sensitive substring test on the file name. Files that fail to
				// load are skipped without any message.
				if (fileItem.Name.IndexOf(".dll") == -1)
					continue;
				
				Assembly asm     = null;
				// Load DLL assembly.
				try
					{asm             = Assembly.LoadFrom(fileItem.FullName);}
				catch (Exception)
					{continue;}
				
				foreach(Type type in asm.GetTypes())
				{
					// The interface is matched by name. The break below stops at the first
					// non-abstract match, so each DLL contributes at most one assembly info.
					if (type.IsAbstract || type.GetInterface("IxAssemblyInfo") == null)
						continue;
							
					// Initialize assembly info.
					IxAssemblyInfo assemblyInfo = (IxAssemblyInfo)Activator.CreateInstance(type);
					string[] services     = assemblyInfo.GetServices();
					
					foreach(string service in services)
					{
						string[] technologies = assemblyInfo.GetTechnologies(service);
						foreach(string technology in technologies)
						{
							// Fill service-technology mapping list.
							SxServiceMapItem item = new SxServiceMapItem();
							item.m_Service        = service;
							item.m_Technology     = technology;
							// The count before the Add below equals the index this assembly info
							// will receive. m_LibNum and LibNum stay correct only while that Add
							// remains after these loops.
							item.m_LibNum         = m_AssemblyInfoList.Count;
							m_MapList.Add(item);

							// Set service's data class to correspond DLL.
							string mne            = "__" + service;
							// Marks the first display entry whose key ends in "__" plus the
							// service. The end-position test rejects keys where the match stops
							// early, such as "X__MSSQL2005" for MSSQL. When several keys match,
							// Hashtable order decides which one is marked.
							foreach(string key in m_DisplayNames.Keys)
							{
								if (key.IndexOf(mne) != -1  &&  (key.IndexOf(mne) + mne.Length) == key.Length)
								{
									((CxServerDisplayData)m_DisplayNames[key]).LibNum = m_AssemblyInfoList.Count;
									break;
								}
							}
							// Set technology's data class to correspond DLL.
							mne = service + "__" + technology;
							foreach(string key in m_DisplayNames.Keys)
							{
								if (key.IndexOf(mne) != -1  &&  (key.IndexOf(mne) + mne.Length) == key.Length)
								{
									((CxServerDisplayData)m_DisplayNames[key]).LibNum = m_AssemblyInfoList.Count;
									break;
								}
							}
						}
					}
					
					// Store instance assembly info library into list.
					m_AssemblyInfoList.Add(assemblyInfo);
					break;
				}
			}
			
			
		}

#region Utils.
		//---------------------------------------------------------------------------
		public static string DisplayDataToMne(CxServerDisplayData serverData)
		{
			Initialize();

			// A reverse lookup by linear scan. Returns null for null input or for data not held in
			// the table.
			if (serverData == null)
				return null;
			
			if (m_DisplayNames.ContainsValue(serverData))
			{
				IDictionaryEnumerator enumerator = m_DisplayNames.GetEnumerator();

				while(enumerator.MoveNext())
					if ((CxServerDisplayData)enumerator.Value == serverData)
						return (string)enumerator.Key;

				return null;
			}
			else
				return null;
		}

		//---------------------------------------------------------------------------
		public static CxServerDisplayData MneToServerDisplayData(string name)
		{
			// Expects the full mne path as the key; for top-level entries this equals the short
			// mne.
			Initialize();
			
			if (name != null  &&  m_DisplayNames.ContainsKey(name))
			{
				if (m_DisplayNames[name] != null)
					return ((CxServerDisplayData)m_DisplayNames[name]);
				else
					return null;
			}
			else
				return null;
		}

		//---------------------------------------------------------------------------
		public static string ServerDisplayDataToMne(CxServerDisplayData data)
		{
			Initialize();

			if (data != null  &&  m_DisplayNames.ContainsValue(data))
			{
				foreach(string key in m_DisplayNames.Keys)
					if (m_DisplayNames[key] == (object)data)
						return key;

				return null;
			}
			else
				return null;
		}

		//---------------------------------------------------------------------------
		/// <summary> Retrieve display name by short mne name. </summary>
		public static string MneToDisplayName(string mne)
		{
			Initialize();
			
			// Looks up by full key and returns the input unchanged when it is unknown. The short
			// mne of a nested entry is therefore returned as given.
			if (mne != null  &&  m_DisplayNames.ContainsKey(mne))
			{
				if (m_DisplayNames[mne] != null)
					return ((CxServerDisplayData)m_DisplayNames[mne]).DisplayText;
				else
					return mne;
			}
			else
				return mne;
		}

		//---------------------------------------------------------------------------
		/// <summary> Retrieve display name by original name. </summary>
		public static string NameToDisplayName(string name)
		{
			Initialize();
			
			if (name != null)
			{
				// Only nested entries can match, since top-level keys contain no "__". The first
				// key in Hashtable order ending in "__" plus the name supplies the display text;
				// an unmatched name is returned unchanged.
				string mne            = "__" + name;
				foreach(string key in m_DisplayNames.Keys)
				{
					if (key.IndexOf(mne) != -1  &&  (key.IndexOf(mne) + mne.Length) == key.Length)
						return ((CxServerDisplayData)m_DisplayNames[key]).DisplayText;
				}

				return name;
			}
			else
				return name;
		}

		//---------------------------------------------------------------------------
		/// <summary> Retrieve original name by display name. </summary>
		public static string DisplayNameToName(string displayName)
		{
			Initialize();
			
			if (displayName != null)
			{
				foreach(CxServerDisplayData item in m_DisplayNames.Values)
					if (item.DisplayText.ToUpper() == displayName.ToUpper()  &&  item.ShortMne.IndexOf("_ALL") == -1)
						return item.ShortMne;

				// These two literal display names are recognized even when services.xml lacks them
				// or was not loaded.
				if (displayName == "Oracle9")
					return ORACLE9;

				if (displayName == "MS Access")
					return ACCESS;

				// Any other string, including an internal name, passes through unchanged, which
				// lets callers use either form.
				return displayName;
			}
			else
				return displayName;
		}

		//---------------------------------------------------------------------------
		public ICollection DisplayInfo
		{
			get 
			{
				Initialize();
				// Returns the shared table's live values collection rather than a copy.
				return m_DisplayNames.Values;
			}
		}
#endregion
	}
}
