/*
 * Gives the data generator engine its view of a repository. It holds the repository and its data
 * generator application, and it builds engine wrappers for projects, custom functions, dictionary
 * lookups and custom lists on first access, then caches each list. A repository passed to a
 * constructor stays with the caller, so Close leaves it open; one created by Open is owned here,
 * and Close saves and disposes it. Named parameters must be set before Open reads them. The
 * collection and application-backed members need Init to have succeeded first.
 */
using System;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Utils;
using System.Collections;
using DalvoTra.Repository;

using DalvoTra.BaseEntityClasses.Entity;
using CxProject = DalvoTra.DataGenerator.Entity.CxProject;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	public class CxRALRepository
	{
        private string m_RepositoryType;
        public string RepositoryType
        {
            get
            {
                return m_RepositoryType;
            }
        }

        /// <summary>
        /// Free-form settings read by Open; a name that was never set reads back as null, and
        /// setting a name again replaces its value.
        /// </summary>
        private Hashtable m_Params = new Hashtable();
        public void SetParameter(string paramName, object paramValue)
        {
            m_Params[paramName] = paramValue;
        }

        public object GetParameter(string paramName)
        {
            return m_Params[paramName];
        }

		private const string CONSOLE_CD = "WinGuiConsole";
		private const string APPLICATION_CODE = "DataGenerator";

		private CxRepository m_UniRepository;
		private CxAbstractRepositoryReader m_RepositoryReader;
		private CxRepositoryApplication m_Application;
		/// <summary>
		/// True when the repository came from a caller, in which case Close does nothing.
		/// </summary>
		private bool m_IsExternallyOpened;

		private CxRALConnection m_LogConnection;
		private ArrayList m_Projects;
		private ArrayList m_Functions;
		private ArrayList m_LookUps;
		private ArrayList m_CustomLists;

		/// <summary>
		/// Reads and writes the application's DebugMode, so it needs a loaded application.
		/// </summary>
		public bool DemoMode
		{
			get
			{
				return ((CxDataGeneratorApplication)m_Application).DebugMode; 
			}
			set
			{
				((CxDataGeneratorApplication)m_Application).DebugMode = value;
			}
		}

		public bool IsRegistered
		{
			get
			{
				return ((CxDataGeneratorApplication)m_Application).Registration.IsRegistered;
			}
		}

		public bool IsClientServer
		{
			get
			{
				return CxDataGeneratorApplication.IsClientServerVersion;
			}
		}

		public bool IsPerformancePlugin
		{
			get
			{
				CxDataGeneratorApplication app = (CxDataGeneratorApplication)m_Application;
				return app.Registration.IsPerformance;
			}
		}

		/// <summary>
		/// Leaves the object unconnected, so Open must be called before the loaded collections are
		/// used.
		/// </summary>
		public CxRALRepository()
		{
		}

		public CxRALRepository(CxRepository repository)
		{
			Init(repository);
		}

		public CxRALRepository(CxRepositoryObject obj)
		{
			Init(obj.Repository);
		}

		/// <summary>
		/// Built once from the application's log connection string and reused by later reads.
		/// </summary>
		public CxRALConnection LogConnection
		{
			get
			{
				if(m_LogConnection != null) return m_LogConnection;

				m_LogConnection = LoadLogConnection();
				return m_LogConnection; 
			}
		}

		/// <summary>
		/// Like the other collection properties, this loads on first read and returns the same list
		/// afterwards. A missing folder yields an empty list, which is cached too.
		/// </summary>
		public ICollection Projects
		{
			get
			{
				if(m_Projects != null) return m_Projects;

				m_Projects = LoadProjects();
				return m_Projects; 
			}
		}

		public ICollection CustomFunctions
		{
			get
			{
				if(m_Functions != null) return m_Functions;

				m_Functions = LoadFunctions();
				return m_Functions;
			}
		}

		public ICollection LookUps
		{
			get
			{
				if(m_LookUps != null) return m_LookUps;

				m_LookUps = LoadLookUps();
				return m_LookUps;
			}
		}

		public ICollection CustomListLookUpSources
		{
			get
			{
				if(m_CustomLists != null) return m_CustomLists;

				m_CustomLists = LoadDictionarySources();
				return m_CustomLists;
			}
		}


		/// <summary>
		/// True from a successful Init until an owning Close; a failed Init leaves it false.
		/// </summary>
		public bool Connected
		{
			get
			{
				return m_UniRepository != null;
			}
		}

		public void Save()
		{
			m_UniRepository.Save();
		}

		/// <summary>
		/// Opens the repository named by the "ConnectionString" parameter and loads the data
		/// generator application from it. The repository is owned here, so Close saves and
		/// disposes it. With "UseCurrentFolder" set to TRUE the application's assemblies are
		/// taken from the program's own folder instead of the folder the repository names.
		/// </summary>
		public void Open()
		{
			CxRepository repository = new CxRepository(CONSOLE_CD, CxAbstractRepositoryReader.Create((string)GetParameter("ConnectionString")));
			repository.IgnoreApplicationAssemblyFolder = CxUtils.ParseBool(GetParameter("UseCurrentFolder"), false);
			repository.Load();
			Init(repository);
			// Set after Init, because Init marks every repository as external; in the reverse
			// order Close would skip saving and disposing.
			m_IsExternallyOpened = false;
		}

		public void Close()
		{
			if(null == m_UniRepository)
				return;

			if(m_IsExternallyOpened)
				return;

			// The finally block disposes and clears the repository even when Save throws, so a
			// second Close returns at once.
			try
			{
				m_UniRepository.Save();
			}
			finally
			{
				// Close repository
				m_UniRepository.Dispose();
				m_UniRepository = null;
			}
		}

		private void Init(CxRepository repository)
		{
			m_RepositoryReader = repository.Reader;
			m_UniRepository = repository;
			// Repositories supplied through a constructor keep this flag, while Open overrides it
			// afterwards.
			m_IsExternallyOpened = true;

			// Load Repository Application
			try
			{
				// Load Application
                m_Application = m_UniRepository.Applications[APPLICATION_CODE];
				if(m_Application == null)
				{
					ExResourceMsg error = ExResourceMsg.CreateMessage("RAL_002");
					error.SetParameter("APPLICATION_CODE",APPLICATION_CODE);
					throw error;
				}
				// The application is loaded only if the repository has not loaded it already.
				if(!m_Application.IsLoaded)
				{
					m_Application.Load();
				}
			}
			catch(Exception ex)
			{
				// On any failure here the repository is disposed and dropped before the exception
				// reaches the caller, so the object stays unconnected; this also happens to a
				// repository the caller handed in.
				m_UniRepository.Dispose();
				m_UniRepository = null;

				throw ex;
			}
		}

		private CxRALConnection LoadLogConnection()
		{
			CxDataGeneratorApplication app = (CxDataGeneratorApplication)m_Application;
			string connStr = app.LogConnectionString;

			CxRALConnection logConnection = new CxRALConnection(connStr,this,false);
			return logConnection;
		}

		private ArrayList LoadProjects()
		{
			// Finds the projects folder among the application's objects by its class name. Only
			// active children are wrapped, and each one must be a CxProject or the cast throws.
			CxRepositoryObject folder = m_UniRepository.FindObjectByClass(m_Application.Objects,"DGProjectsFolder");

			ArrayList projects = new ArrayList();
			if(folder == null) return projects;

			foreach(CxRepositoryObject prj in folder.ActiveObjects)
			{
				CxProject prjEntity = (CxProject)prj;
				projects.Add(new CxRALProject(prjEntity,this));
			}

			return projects;
		}

		private ArrayList LoadFunctions()
		{
			CxRepositoryObject folder = m_UniRepository.FindObjectByClass(m_Application.Objects,"DGCustomFunctionsFolder");

			ArrayList functions = new ArrayList();
			if(folder == null) return functions;

			foreach(CxRepositoryObject func in folder.ActiveObjects)
			{
				CxCustomFunction functionEntity = (CxCustomFunction)func;
				functions.Add(new CxRALCustomFunction(functionEntity,this,true));
			}

			return functions;
		}

		private ArrayList LoadLookUps()
		{
			CxRepositoryObject folder = m_UniRepository.FindObjectByClass(m_Application.Objects,"DGDictionaryLookUpsFolder");
			ArrayList lookUps = new ArrayList();
			if(folder == null) return lookUps;

			foreach(CxRepositoryObject obj in folder.ActiveObjects)
			{
				CxLookUp lkpEntity = (CxLookUp)obj;
				lookUps.Add(new CxRALLookUp(lkpEntity,this,true));
			}

			return lookUps;
		}

		private ArrayList LoadDictionarySources()
		{
			// Custom lists live in the dictionaries folder and are wrapped as lookup sources.
			CxRepositoryObject folder = m_UniRepository.FindObjectByClass(m_Application.Objects,"DGDictionariesFolder");
			ArrayList lookUpCustLists = new ArrayList();
			if(folder == null) return lookUpCustLists;

			foreach(CxRepositoryObject obj in folder.ActiveObjects)
			{
				CxCustomList cust = (CxCustomList)obj;
				lookUpCustLists.Add(new CxRALLookUpCustomListSource(cust,this,true));
			}

			return lookUpCustLists;
		}
    }
}
