using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Data.OracleClient;
using System.Xml;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// The class instance represents an application used in repository.
	/// The functions of the class - to store information about repository applications and
	/// to create and destroy repository objects.
	/// </summary>
	public class CxRepositoryApplication : IEnumerable, IxDisplayable, IxRepositoryActionOwner
	{
    #region Application Event Handler

		/// <summary>
		/// The assembly folder.
		/// </summary>
		public const string APP_EVENTS_ASSEMBLY_FOLDER = "ApplicationEventsAssemblyFolder";
		/// <summary>
		/// The assembly name.
		/// </summary>
		public const string APP_EVENTS_ASSEMBLY_NAME = "ApplicationEventsAssemblyName";
		/// <summary>
		/// The class name.
		/// </summary>
		public const string APP_EVENTS_CLASS_NAME = "ApplicationEventsClassName";
		/// <summary>
		/// The name of the method, that checks if the application is allowed to close or not.
		/// </summary>
		public const string CAN_CLOSE_METHOD_NAME = "CanClose";
		/// <summary>
		/// The name of the method, that performs user registration.
		/// </summary>
		public const string CHECK_REGISTRATION_METHOD_NAME = "CheckRegistration";
		/// <summary>
		/// The method, that processes the event of console options changing.
		/// </summary>
		public const string OPTIONS_CHANGED_METHOD_NAME = "OptionsChanged";
		/// <summary>
		/// The method, that gets the list that is shown the splash screen.
		/// </summary>
		public const string GET_DISPLAY_STATUS_METHOD_NAME = "GetDisplayStatus";
		/// <summary>
		/// The method, that checks if it is possible to save the repository.
		/// </summary>
		public const string CHECK_SAVE_PERMISSION_METHOD_NAME = "CheckSavePermission";
		/// <summary>
		/// The method, that gets the object to be shown in the About console dialog.
		/// </summary>
		public const string GET_ABOUT_OBJECT_METHOD_NAME = "GetAboutObject";

		#endregion
		#region Constructors & Destructor

		/// <summary>
		/// Creates the instance of the specified class that is inherited from CxRepositoryApplication.
		/// </summary>
		/// <param name="appDesc">An object, that contains the application structure definition.</param>
		/// <returns>The created instance of the application.</returns>
        protected internal static CxRepositoryApplication Create(CxRepositoryApplicationDesc appDesc)
        {
            CxRepository rep = appDesc.Repository;
            // An empty folder is passed when either ignore flag is set, so the default assembly is
            // looked up without an application folder.
            string appFolder = !rep.IgnoreApplicationAssemblyFolder && !rep.IgnoreClassNames ? GetAssemblyFolder(appDesc.ApplicationDescRow) : "";
            // With IgnoreClassNames set, the stored class and assembly names are skipped and the
            // base CxRepositoryApplication in this library is created instead.
            string appAssemblyName = !rep.IgnoreClassNames ? GetAssemblyName(appDesc.ApplicationDescRow) : "DalvoTra.Repository.dll";
            string appClassName = !rep.IgnoreClassNames ? GetClassName(appDesc.ApplicationDescRow) : "DalvoTra.Repository.CxRepositoryApplication";
			// The created class must expose a constructor taking a CxRepositoryApplicationDesc,
			// because only that signature is passed for the lookup.
			return (CxRepositoryApplication)CxUtils.CreateInstance(appFolder, appAssemblyName, appClassName, new Type[] { typeof(CxRepositoryApplicationDesc) }, new object[] { appDesc });
		}
		
		/// <summary>
		/// The protected constructor is intended for serialization only.
		/// </summary>
		protected CxRepositoryApplication()
		{
			m_IsLoaded = false;
		}
        
		/// <summary>
		/// The constructor used internally for creation of the new application.
		/// </summary>
		/// <param name="appDesc">An object, that contains the application structure definition.</param>
        public CxRepositoryApplication(CxRepositoryApplicationDesc appDesc) : this()
		{
            // The repository must be set before Init and before the console attributes are read,
            // since both go through m_Repository.
            m_Repository = appDesc.Repository;
            Init(appDesc.ApplicationDescRow);
			InitActions(appDesc.ActionDescRows);
			// Console attributes are read after Init because they are looked up by m_Code, which
			// Init sets.
			m_ConsoleAttr = m_Repository.GetApplicationConsoleAttrList(m_Code);
			// The constructor registers the application in the repository's list; Dispose removes
			// it again.
			m_Repository.Applications.Add(this);
		}
		/// <summary>
		/// Disposes the object instance and all objects that belong to it.
		/// </summary>
        protected internal virtual void Dispose()
        {
			// Each collection is disposed once and then set to null, so a second Dispose call
			// skips it.
			if(m_Objects != null)
			{
				m_Objects.Dispose();
				m_Objects = null;
			}
			if(m_Actions != null)
			{
				m_Actions.Dispose();
				m_Actions = null;
			}
			if((m_Repository != null) && (m_Repository.Applications != null))
			{
				m_Repository.Applications.Remove(this);
			}
			m_IsDisposed = true;
			m_IsLoaded = false;
		}
		#endregion

		#region Private Variables

		/// <summary>
		/// An application code.
		/// </summary>
		protected string m_Code;
		/// <summary>
		/// An application name.
		/// </summary>
		protected string m_Name;
		/// <summary>
		/// An application version
		/// </summary>
		protected string m_Version;
		/// <summary>
		/// A build identifier.
		/// </summary>
		protected int m_BuildNumber;
		/// <summary>
		/// A folder containing the application files
		/// </summary>
		protected string m_Folder;
		/// <summary>
		/// An application assembly name
		/// </summary>
		protected string m_AssemblyName;
		/// <summary>
		/// The repository that contains the application.
		/// </summary>
		protected CxRepository m_Repository;
		/// <summary>
		/// The list of all objects belonging to the application.
		/// </summary>
		protected CxRepositoryObjectCollection m_Objects = new CxRepositoryObjectCollection();
		/// <summary>
		/// The list of all actions available for the application.
		/// </summary>
		protected CxRepositoryActionCollection m_Actions = new CxRepositoryActionCollection();
		/// <summary>
		/// Actions whose IsValidForChildren is true are kept here; InitActions never adds to
		/// m_Actions itself.
		/// </summary>
		protected ArrayList m_GlobalActions = new ArrayList();
		/// <summary>
		/// True if all objects of the application are already loaded.
		/// </summary>
		protected bool m_IsLoaded;
		/// <summary>
		/// The application runtime object.
		/// </summary>
		protected object m_Tag;
		/// <summary>
		/// The application console attributes.
		/// </summary>
		protected NameValueCollection m_ConsoleAttr;
		/// <summary>
		/// An indicator showing that the object is disposed.
		/// </summary>
		protected bool m_IsDisposed = false;

		#endregion

		#region Private and internal methods

		protected virtual void Init(DataRow appDescRow)
		{
			m_Code = GetCode(appDescRow);
			m_Name = appDescRow["Application_Name"].ToString();
			m_Version = appDescRow["Application_Version"].ToString();
			m_Folder = GetAssemblyFolder(appDescRow);
			m_AssemblyName = GetAssemblyName(appDescRow);
			// A missing or non-numeric build value gives build number 0 instead of an exception.
			m_BuildNumber = CxUtils.ParseInt(CxUtils.GetFieldValue(appDescRow, "Application_Build", 0), 0);
		}

		protected virtual void InitActions(DataRow[] actionDescRows)
		{
			// Both lists are cleared first so that calling InitActions again replaces the actions
			// rather than adding duplicates.
			m_Actions.Clear();
			m_GlobalActions.Clear();
			if(actionDescRows != null)
			{
				// Rows are sorted first so that the global actions keep the order set by
				// SortActionDescRows.
				CxRepositoryAction.SortActionDescRows(ref actionDescRows);
				for(int i = 0; i < actionDescRows.Length; i++)
				{
					CxRepositoryAction action = new CxRepositoryAction(this, actionDescRows[i]);
					if(action != null && action.IsValidForChildren)
					{
						m_GlobalActions.Add(action);
					}
				}
			}
		}

		protected virtual string GetDisplayName()
		{
			return Name;
		}

		protected virtual string GetDisplayNameAndVersion()
		{
			return Name + " " + Version;
		}

		/// <summary>
		///  Gets the application type code. Used internally by the framework only.
		/// </summary>
		/// <param name="row">A data row from the RP_APPLICATION_DESC table view.</param>
		/// <returns>The application type code.</returns>
        protected internal static string GetCode(DataRow row)
		{
			return row["Application_Cd"].ToString();
		}

		/// <summary>
		/// Gets the application class name. Used internally by the framework only.
		/// </summary>
		/// <param name="row">A data row from the RP_APPLICATION_DESC table view.</param>
		/// <returns>The application class name.</returns>
        protected internal static string GetClassName(DataRow row)
		{
			return row["Application_Class_Name"].ToString();
		}

		/// <summary>
		/// Gets the application assembly containing the application class.
		/// </summary>
		/// <param name="row">A data row from the RP_APPLICATION_DESC table view.</param>
		/// <returns>The application assembly.</returns>
        protected internal static string GetAssemblyName(DataRow row)
		{
			return row["Application_Class_Assembly"].ToString();
		}

		/// <summary>
		/// Gets the folder containing the application files. Used internally by the framework only.
		/// </summary>
		/// <param name="row">A data row from the RP_APPLICATION_DESC table view.</param>
		/// <returns>The application files folder.</returns>
        protected internal static string GetAssemblyFolder(DataRow row)
		{
			return row["Application_Folder"].ToString();
		}

		/// <summary>
		/// Checks if it is allowed to add an object to the application.
		/// </summary>
		/// <param name="newClassCd">The class code of the object to check.</param>
		/// <returns>True if it is allowed to add an object to the application.</returns>
        protected internal virtual bool AllowAdd(string newClassCd)
		{
			// The repository rule is checked first; subscribers to ObjectAdding are asked only
			// when it allows the add, and any of them can set Cancel to refuse.
			bool result = this.Repository.AllowObjectAdd(this, newClassCd);
			if(ObjectAdding != null)
			{
				if(result)
				{
					CxRepositoryObjectAddingEventArgs e = new CxRepositoryObjectAddingEventArgs(this, newClassCd);
					ObjectAdding(this, e);
					result = !e.Cancel;
				}
			}
			return result;
		}
		#endregion

		#region Public Methods

        public CxRepositoryObject AddChild(string classCd)
		{
            // Load runs first so that the application's stored objects and the options object
            // exist before a new child is added.
            Load();
            return m_Repository.AddObject(classCd, null);
		}

		public CxRepositoryObject NewChild(string classCd)
		{
			Load();
			return m_Repository.NewObject(classCd, null);
		}

		public CxRepositoryObject AddTempChild(string classCd)
		{
			Load();
			return m_Repository.AddTempObject(classCd, null);
		}
		
		/// <summary>
		/// Loads all objects of the application from the databases.
		/// </summary>
		public void Load()
		{
			if (!IsLoaded)
			{
                // m_IsLoaded is set right after loading and before the options object is added,
                // because AddChild calls Load again and would otherwise recurse.
                m_Repository.LoadApplication(this);
                m_IsLoaded = true;
				// The options object is created on every first load when an options class code is
				// set; subclasses turn this on by overriding GetOptionsClassCode.
				if (CxUtils.NotEmpty(GetOptionsClassCode()))
				{
					AddChild(GetOptionsClassCode());
				}
			}
		}

		/// <summary>
		/// Saves all changes made with the objects of the application.
		/// </summary>
		public void Save()
		{
			m_Repository.SaveObjects(this);
		}

        /// <summary>
        /// Gets the console attribute of the application specified by the attribute name.
        /// </summary>
        /// <param name="attrName">An attribute name.</param>
        /// <returns>The attribute value.</returns>
        public virtual string GetConsoleAttr(string attrName)
		{
			// Unlike HasConsoleAttr, this throws on a missing attribute, so callers that are
			// unsure should test with HasConsoleAttr first.
			string value = m_ConsoleAttr[attrName];
			if(value == null)
			{
				throw new ExRepositoryApplicationException(this, "Console attribute \"" + attrName + "\" not found.");
			}
			return value;
		}

		public virtual bool HasConsoleAttr(string attrName)
		{
			return m_ConsoleAttr[attrName] != null;
		}

		public virtual bool HasNonEmptyConsoleAttr(string attrName)
		{
			return CxUtils.NotEmpty(m_ConsoleAttr[attrName]);
		}
        
		public virtual CxRepositoryApplication GetPrev()
		{
			// When the application is not in the list, IndexOf returns -1 and GetPrev gives null,
			// while GetNext gives the first application.
			int index = m_Repository.Applications.IndexOf(this);
			if(index - 1 >= 0)
			{
				return m_Repository.Applications[index - 1];
			}
			return null;
		}

		public virtual CxRepositoryApplication GetNext()
		{
			int index = m_Repository.Applications.IndexOf(this);
			if(index + 1 < m_Repository.Applications.Count)
			{
				return m_Repository.Applications[index + 1];
			}
			return null;
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Gets the enumerator of object instances that belong to the application.
		/// </summary>
		/// <returns>The enumerator of all the application instances.</returns>
		public IEnumerator GetEnumerator()
		{
            return new CxRepositoryObjectEnumerator(this);
		}

		public CxRepositoryObjectEnumerator GetAutoLoadEnumerator()
		{
            CxRepositoryObjectEnumerator result = new CxRepositoryObjectEnumerator(this);
            // Unlike GetEnumerator, this enumerator has AutoLoadObjects set to true.
            result.AutoLoadObjects = true;
            return result;
        }

        #endregion

        #region IxRepositoryActionOwner members

        public virtual string GetActionName(CxRepositoryAction action, string name)
        {
            return name;
        }

		public virtual string GetActionDescription(CxRepositoryAction action, string description)
		{
			return description;
		}
        
		public virtual bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			return currentState;
		}
		public IList GetActions()
		{
			return m_Actions;
		}

		public CxRepositoryAction FindAction(string actionCd)
		{
			return Actions.Find(actionCd);
		}

		public CxRepositoryApplication GetApplication()
		{
			return this;
		}
		#endregion

		#region Events
		
		/// <summary>
		/// Adds predefined objects.
		/// </summary>
		public virtual void CreatePredefinedChildren()
		{
		}

		/// <summary>
		/// Checks if it is possible to save the application.
		/// </summary>
		public virtual void CheckSavePermission()
		{
			// A new handler instance is created for each call, so the handler cannot keep state
			// between calls.
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				// Only a method with the given name taking one CxRepositoryApplication parameter
				// is found; if none exists, the call is skipped.
				MethodInfo method = GetAppEventHandlerMethod(handler, CHECK_SAVE_PERMISSION_METHOD_NAME);
				if(method != null)
				{
					method.Invoke(handler, new object[] { this });
				}
			}
		}
		
		/// <summary>
		/// Gets the name of the application that is used in the repository navigator.
		/// </summary>
		/// <returns>The name of the application.</returns>
        public virtual string GetObjectMenuName()
		{
			return Name;
		}

		/// <summary>
		/// Gets options class code. By default, returns the empty string.
		/// </summary>
		/// <returns>Options class code.</returns>
		public virtual string GetOptionsClassCode()
		{
			return "";
		}

		public CxRepositoryObject FindObjectByName(string name)
		{
			foreach(CxRepositoryObject obj in Objects)
			{
				if(CxUtils.Equals(obj.Name, name) && !obj.IsTemporary)
				{
					return obj;
				}
			}
			return null;
		}

		public CxRepositoryObject FindObjectByClass(string classCd)
		{
			foreach(CxRepositoryObject obj in Objects)
			{
				if((obj.ClassCd == classCd) && !obj.IsTemporary)
				{
					return obj;
				}
			}
			return null;
		}
		
		protected bool GetIsAppEventHandlerExist()
		{
			// The class name must be non-empty, but the assembly name and folder only have to be
			// present; they may be empty strings.
			return (HasConsoleAttr(APP_EVENTS_CLASS_NAME) && CxUtils.NotEmpty(GetConsoleAttr(APP_EVENTS_CLASS_NAME))) &&
				   (HasConsoleAttr(APP_EVENTS_ASSEMBLY_NAME) && (HasConsoleAttr(APP_EVENTS_ASSEMBLY_FOLDER)));
		}
		
		/// <summary>
		/// Creates an application event handler.
		/// </summary>
		/// <returns></returns>
		protected object CreateAppEventHandler()
		{
			string className = GetConsoleAttr(APP_EVENTS_CLASS_NAME);
			string assemblyName = GetConsoleAttr(APP_EVENTS_ASSEMBLY_NAME);
			string folder = GetConsoleAttr(APP_EVENTS_ASSEMBLY_FOLDER);
            return CxUtils.CreateInstance(folder, assemblyName, className);
		}

		protected MethodInfo GetAppEventHandlerMethod(object handler, string methodName)
		{
			if(handler != null)
			{
				Type type = handler.GetType();
				// Non-public instance methods are matched as well, so handler methods do not need
				// to be public.
				return type.GetMethod(methodName, BindingFlags.Instance | 
					                               BindingFlags.Public | 
												   BindingFlags.NonPublic, null, new Type[] {typeof(CxRepositoryApplication)}, null);
			}
			return null;
		}

		/// <summary>
		/// Determines if it is allowed to close the application.
		/// </summary>
		/// <returns>True if it is allowed to close the application.</returns>
		public virtual bool CanClose()
		{
			// An application that was never loaded can always close, and its handler is not asked.
			if(!IsLoaded)
			{
				return true;
			}
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				MethodInfo method = GetAppEventHandlerMethod(handler, CAN_CLOSE_METHOD_NAME);
				if(method != null)
				{
					object result = method.Invoke(handler, new object[] { this });
					// A handler result that is not a bool is ignored and closing is allowed.
					if(result is bool)
                    {
						return (bool)result;
                    }
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the registration handler.
		/// </summary>
		public virtual void CheckRegistration()
		{
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				MethodInfo method = GetAppEventHandlerMethod(handler, CHECK_REGISTRATION_METHOD_NAME);
				if(method != null)
				{
					method.Invoke(handler, new object[] { this } );
				}
			}
		}

		/// <summary>
		/// Executes when the console options are changed.
		/// </summary>
		public virtual void OptionsChanged()
		{
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				MethodInfo method = GetAppEventHandlerMethod(handler, OPTIONS_CHANGED_METHOD_NAME);
				if(method != null)
				{
					method.Invoke(handler, new object[] { this } );
				}
			}
		}

		/// <summary>
		/// Forms a list of strings to be displayed on the splash screen.
		/// When the application starts, a list of strings, returned by the metod, is shown on the splash screen.
		/// By overriding the method you may display your own information (e.g. a support contact).
		/// </summary>
		/// <returns>The list of strings that is shown the splash screen.</returns>
		public virtual IList GetDisplayStatus()
		{
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				MethodInfo method = GetAppEventHandlerMethod(handler, GET_DISPLAY_STATUS_METHOD_NAME);
				if(method != null)
				{
					object result = method.Invoke(handler, new object[] { this } );
					// A handler result that is not an IList gives null, the same as having no
					// handler.
					if(result is IList)
					{
						return (IList)result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the object to be shown in About console dialog.
		/// </summary>
		/// <returns>An object that is to be shown in About dialog.</returns>
		public virtual object GetAboutObject()
		{
			if(GetIsAppEventHandlerExist())
			{
				object handler = CreateAppEventHandler();
				MethodInfo method = GetAppEventHandlerMethod(handler, GET_ABOUT_OBJECT_METHOD_NAME);
				if(method != null)
				{
					return method.Invoke(handler, new object[] { this } );
				}
			}
			return null;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the value of an option of the application.
		/// </summary>
		/// <param name="propName">The option name.</param>
		/// <returns>The option value.</returns>
		public object GetOptionsPropertyValue(string propName)
		{
			CxRepositoryObject options = Options;
			if(options != null)
			{
				CxAbstractProperty property = options.FindProperty(propName);
				if(property != null)
				{
					return property.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the value of an option of the application.
		/// </summary>
		/// <param name="propName">The option name.</param>
		/// <param name="value">The option value.</param>
		public void SetOptionsPropertyValue(string propName, object value)
		{
			CxRepositoryObject options = Options;
			if(options != null)
			{
				CxAbstractProperty property = options.FindProperty(propName);
				if(property != null)
				{
					// Setting an unknown option name, or setting any option while Options is null,
					// is silently ignored.
					property.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets the list of the all actions that do not belong to the repository objects.
		/// This actions may be added to all the console sections of the zero level.
		/// (An action is valid for the zero level console sections, if its StaticAction attribute is not equal to 0).
		/// </summary>
		/// <returns>An IList object containing all the actions that do not belong to the objects.</returns>
		public IList GetGlobalActions()
		{
			return m_GlobalActions;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The application code.
		/// </summary>
		public string Code
		{
			get
			{
				return m_Code;
			}
		}
		
		/// <summary>
		/// The application name.
		/// </summary>
		public string Name
		{
			get
			{
				return GetName();
			}
		}
		
		/// <summary>
		/// The application version.
		/// </summary>
		public string Version
		{
			get
			{
				return GetVersion();
			}
		}

		/// <summary>
		/// The application build number.
		/// </summary>
		public int BuildNumber
		{
			get
			{
				return GetBuildNumber();
			}
		}

		/// <summary>
		/// The combination of the application version and build number joined with a dot (e.g. "1.2.3").
		/// </summary>
		public string VersionAndBuild
		{
			get
			{
				// For example, version "1.2" with build 3 gives "1.2.3".
				return Version + "." + BuildNumber.ToString();
			}
		}

		/// <summary>
		/// The application repository version.
		/// </summary>
		public Version RepositoryVersion
		{
			get
			{
				return GetRepositoryVersion();
			}
		}

		/// <summary>
		/// The application assembly version.
		/// </summary>
		public Version AssemblyVersion
		{
			get
			{
				// This is the version of the assembly holding the actual runtime type, which can
				// be a subclass in another assembly.
				return GetType().Assembly.GetName().Version;
			}
		}

		/// <summary>
		/// The application file folder.
		/// </summary>
		public string Folder
		{
			get
			{
				return m_Folder;
			}
		}
		
		/// <summary>
		/// The application display name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return GetDisplayName();
			}
		}

		/// <summary>
		/// The combination of the application display name and version.
		/// </summary>
		public string DisplayNameAndVersion
		{
			get
			{
				return GetDisplayNameAndVersion();
			}
		}
		
		/// <summary>
		/// The combination of company name and the application display name.
		/// </summary>
		public string MarketName
        {
            get 
            {
				string companyName = GetCompanyPrefix();
				return companyName + DisplayName;
            }
        }
		
		/// <summary>
		/// The combination of company name and the application dispaly name and version.
		/// </summary>
		public string MarketNameAndVersion
        {
            get 
            {
				string companyName = GetCompanyPrefix();
				return companyName + DisplayNameAndVersion;
            }
        }

		/// <summary>
		/// The classes of all objects that belong to the application.
		/// </summary>
		public CxRepositoryObjectCollection Objects
		{
			get
			{
                return m_Objects;
			}
		}

		/// <summary>
		/// The repository that contains the application.
		/// </summary>
		public CxRepository Repository
		{
			get
			{
                return m_Repository;
			}
		}

		/// <summary>
		/// True if the application objects are loaded.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return m_IsLoaded;
			}
		}

		/// <summary>
		/// The application runtime object.
		/// </summary>
		public object Tag
		{
			get
			{
				return m_Tag;
			}
			set
			{
				m_Tag = value;
			}
		}
		
		/// <summary>
		/// The application assembly name.
		/// </summary>
		public string AssemblyName
		{
			get
			{
				return m_AssemblyName;
			}
		}

		/// <summary>
		/// The list of all actions available for the application.
		/// </summary>
		public CxRepositoryActionCollection Actions
		{
			get
			{
				return m_Actions;
			}
		}
		
        public CxRepositoryAction DefaultAction
        {
            get { return null; }
        }

		/// <summary>
		/// Indicates if the object is disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return m_IsDisposed;
			}
		}

		/// <summary>
		/// An object containing the available console options.
		/// </summary>
		public CxRepositoryObject Options
		{
			get
			{
				// Options is null until the application is loaded, so reading or writing an option
				// before Load does nothing.
				if (IsLoaded && m_Repository != null && CxUtils.NotEmpty(GetOptionsClassCode()))
				{
					return m_Repository.FindObjectByClass(this.Objects, GetOptionsClassCode());
				}
				return null;
			}
		}

		public bool IsValidStatePersistent
		{
			get
			{
				return GetIsValidStatePersistent();
			}
		}

		public bool IsValidateBeforeSaveEnabled
		{
			get
			{
				return GetIsValidateBeforeSaveEnabled();
			}
		}
		#endregion
		#region IxDisplayable Members
		
		/// <summary>
		/// Indicates if the object state is checked in the console check box.
		/// </summary>
		/// <param name="action">A check box object.</param>
		/// <param name="currentState">The object state. Initial value is not important.</param>
		/// <returns>True, if the object is checked in the check box.</returns>
		public virtual bool GetIsActionInitiallyChecked(CxRepositoryAction action, bool currentState)
		{
			return currentState;
		}

		#endregion
		#region XML Import Export
		
		/// <summary>
		/// Empty method used for modifying (extending) the export file attributes
		/// </summary>
		public virtual NameValueCollection GetExportFileCustomAttributes()
		{
			return null;
		}

		/// <summary>
		/// Empty method used for modifying (extending) the export file content
		/// Invoked immediately before saving the XmlDocument to the output stream
		/// </summary>
		public virtual void DoBeforePutXml(XmlDocument doc)
		{
		}
		
		protected Version GetRepositoryVersion()
		{
			if(CxUtils.NotEmpty(Version))
			{
				string versionAndBuild = Version + "." + BuildNumber.ToString(); //3.0.0.0
				try
				{
					return new Version(versionAndBuild);
				}
				catch
				{
				}
			}
			//если не получилось извлечь, то возвращается версия репозитория 1.0.0.0

			return new Version(1, 0, 0, 0);
		}

		#endregion
		#region Path

		/// <summary>
		/// Gets the repository object by name path. Path consists of several names separated with a backslash.
		/// </summary>
		/// <param name="path">A name path (e.g. "Task1\View1").</param>
		/// <returns>A repository object or null.</returns>
		public CxRepositoryObject FindObjectByNamePath(string path)
		{
			if(CxUtils.NotEmpty(path))
			{
				Load();
				// Only the first name is matched against top-level objects, and temporary objects
				// are skipped there; later names are matched against ActiveObjects with an ordinal
				// equality check.
				string[] names = path.Split('\\');
				CxRepositoryObject obj = null;
				for(int i = 0; i < names.Length; i++)
				{
					if(i == 0) //находим объект высшего уровня
					{
						obj = FindObjectByName(names[i]);
					}
					else //находим дочерние объекты
					{
						CxRepositoryObject parentObj = obj;
						obj = null;
						foreach(CxRepositoryObject subObj in parentObj.ActiveObjects)
						{
							if(subObj.Name == names[i])
							{
								obj = subObj;
								break;
							}
						}
					}
					// The search stops at the first name that is not found and returns null, never
					// a partial match.
					if(obj == null) //если имя объекта не найдено, то выходим из цикла и возвращаем объект
					{
						break;
					}
				}
				return obj;
			}
			return null;
		}

        public virtual bool GetConsoleActionState(string consoleActionCode,NxRepositoryActionState state, bool currentState)
		{
			return currentState;
		}

        public virtual CxRepositoryObject CreateObject(CxRepositoryObjectDesc objDesc)
        {
            return null;
        }

        #endregion
		#region Virtual methods

		protected virtual string GetName()
		{
			return m_Name;
		}
		
		protected virtual string GetVersion()
		{
			return m_Version;
		}
		
		protected virtual int GetBuildNumber()
		{
			return m_BuildNumber;
		}

		protected virtual bool GetIsValidStatePersistent()
		{
			if (Repository == null) { return false; }
			
			return Repository.SaveValidStateToDatabase;
		}

		protected virtual bool GetIsValidateBeforeSaveEnabled()
		{
			return true;
		}
		
		protected virtual string GetCompanyPrefix()
		{
			// The prefix ends in a space so that MarketName reads as the prefix followed by the
			// display name.
			return "Contoso ";
		}

		#endregion
        #region Events

        public event CxRepositoryObjectAddingHandler ObjectAdding;

        #endregion
    }
}
