/*
 * Application object for the data generator. It hands out the top-level repository folders
 * (projects, dictionaries, custom functions), maps two class codes to concrete entity types, and
 * guards import with a demo-version attribute that it also writes on export. It holds debug mode
 * and engine status and progress for the UI. It derives licence-dependent behaviour (bulk mode,
 * multithreading, session limits, console actions) from compile-time flags and from the
 * CxRegistration created in the constructor.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity {
  /// <summary>
  /// The application class provides access to core services, global variables, etc.
  /// </summary>
  public class CxDataGeneratorApplication : DalvoTra.BaseEntityClasses.Entity.PrileRexApplication{

    /// <summary>
    /// Compile-time switches, all false here. IsScrambler, IsClientServerVersion and IsServer
    /// return them, so with these values every client-server branch below takes its
    /// not-client-server path.
    /// </summary>
    protected const bool IS_SCRAMBLER = false;
    protected const bool IS_CLIENT_SERVER = false;
    protected const bool IS_SERVER = false;

    public const string APP_NAME = "DataGenerator";
    public const string APP_MARKET_NAME = "Fabrikam DataGenerator";
    public const string ENGINE_SERVICE_NAME = "Fabrikam DataGenerator Engine";
    public const string ENGINE_IDLE = "Engine Status: Idle";
    /// <summary>
    /// The {1:##0%} format multiplies by 100, so a value of 0.42 prints as 42%.
    /// </summary>
    public const string ENGINE_PROGRESS = "Engine Status: Running '{0}' - {1:##0%}";
    public const string ENGINE_STATUS = "Engine Status: {0}";

    private bool m_DebugMode = false;
    private string m_engineStatus;
    /// <summary>
    /// Starts at -1 until a value is set through EngineProgress.
    /// </summary>
    private int m_engineProgress = -1;

    public CxDataGeneratorApplication(CxRepositoryApplicationDesc appDesc) : base (appDesc) {
      // Registration is created with the application. IsBulkMode, IsMultiThread,
      // IsSessionLimitExceeded and GetConsoleActionState read it without a null check.
      m_Registration = new CxRegistration(this);
    }

    protected override string GetCompanyPrefix() {
      return "Fabrikam ";
    }

    protected override void Dispose () {
      base.Dispose();
    }

    public override string GetOptionsClassCode() {
      return "DGOptions";
    } 

    public BaseEntityClasses.Entity.CxFolder ProjectsFolder {
      get {
        return (BaseEntityClasses.Entity.CxFolder) Repository.FindObjectByClass(Objects, "DGProjectsFolder");
      }
    }

    public CxRepositoryObject DictionariesFolder {
      get {
        return Repository.FindObjectByClass(Objects, "DGDictionariesFolder");
      }
    }

    public ICollection Dictionaries {
      get {
        return DictionariesFolder.ActiveObjects;
      }
    }

    /// <summary>
    /// Static so any repository object can reach its own application's dictionaries. Each active
    /// child is cast to CxCustomList, and the first exact, case-sensitive name match wins. The
    /// result is null when the folder is missing or no name matches.
    /// </summary>
    public static CxCustomList GetDictionaryByName(CxRepositoryObject obj, string name) {
      CxRepositoryObject dictionariesFolder = ((CxDataGeneratorApplication)obj.Application).DictionariesFolder;

      if (dictionariesFolder != null) {
        foreach (CxCustomList dictionary in dictionariesFolder.ActiveObjects) {
          if (dictionary.Name == name) {
            return dictionary;
          }
        }
      }
      return null;
    }

    public BaseEntityClasses.Entity.CxFolder CustomFunctionsFolder {
      get {
        return (BaseEntityClasses.Entity.CxFolder)Repository.FindObjectByClass(Objects, "DGCustomFunctionsFolder");
      }
    }

    /// <summary>
    /// The base result is ignored, so this always reports true.
    /// </summary>
    protected override bool GetIsValidStatePersistent () {
      base.GetIsValidStatePersistent();
      return true;
    }

    protected override bool GetIsValidateBeforeSaveEnabled () {
      return false;
    }

    #region Import Export
    /// <summary>
    /// The DemoVersion value "Y" or "N" written here is what DoBeforePutXml reads when a file is
    /// imported.
    /// </summary>
    public override NameValueCollection GetExportFileCustomAttributes () {

      NameValueCollection r = new NameValueCollection();
      r["DemoVersion"] = Registration != null && Registration.IsDemoVersion ? "Y" : "N";
      return r;
    }

    public override void DoBeforePutXml (XmlDocument doc) {
      if( doc != null && doc.DocumentElement != null) {
        string DemoVersion = CxXmlUtils.GetAttr(doc.DocumentElement, "DemoVersion");

        // Import is refused only when the source is flagged as demo and this registration is not a
        // demo. A missing root, or an attribute that does not parse as true, lets import proceed.
        if( CxUtils.ParseBool(DemoVersion) && Registration != null && !Registration.IsDemo) {
          throw new ExInvalidImportSourceException(ExResourceMsg.CreateMessage("DG_ENTITY_012", "MARKET", MarketName).Message);
        }
      }
      return;
    }
    #endregion

    #region DebugMode
    public bool DebugMode {
      get {
        return m_DebugMode;
      }
      set {
        m_DebugMode = value;
      }
    }

    public string DebugModeCaption {
      get {
        return GetDebugModeCaption(DebugMode);
      }
    }


    public string EngineStatus {
      get {
        // A null or empty status falls back to ENGINE_IDLE.
        if (!CxUtils.IsEmpty(m_engineStatus)) {
          return m_engineStatus;
        }
        return ENGINE_IDLE;
      }
      set {
        m_engineStatus = value;
      }
    }

    public int EngineProgress {
      get {
        return m_engineProgress;
      }
      set {
        m_engineProgress = value;
      }
    }
    

    public static string GetDebugModeCaption(bool isDebugMode) {
      if (!isDebugMode) {
        return "Production";
      }
      else {
        return "Debug";
      }
    }
    #endregion

    #region Registration
    protected CxRegistration m_Registration;

    public CxRegistration Registration {
      get {
        return m_Registration;
      }
    }
    #endregion

    #region LogConnectionString
    public string LogConnectionString {
      get {
        return GetLogConnectionString();
      }
    }

    protected string GetLogConnectionString() {
      if (Repository != null && Repository.Reader != null) {
        return Repository.Reader.ConnectionString;
      }
      return "";
    }
    #endregion

    /// <summary>
    /// Null-safe chain: false when obj is null, when its application is another type, or when there
    /// is no registration.
    /// </summary>
    public static bool GetIsScrambling(CxRepositoryObject obj) {
      return obj != null && (obj.Application is CxDataGeneratorApplication) &&
             ((CxDataGeneratorApplication) obj.Application).Registration != null &&
              ((CxDataGeneratorApplication) obj.Application).Registration.IsScrambling;
    }

    /// <summary>
    /// Needs a non-null Registration even though the result itself comes only from DebugMode.
    /// </summary>
    public static bool GetIsDebugMode(CxRepositoryObject obj) {
      return obj != null && (obj.Application is CxDataGeneratorApplication) &&
             ((CxDataGeneratorApplication) obj.Application).Registration != null &&
             ((CxDataGeneratorApplication) obj.Application).DebugMode;
    }

    public override bool GetConsoleActionState(string consoleActionCode, NxRepositoryActionState state, bool currentState) {
      switch (consoleActionCode) {
      case "RepositoryConnection":
          // The RepositoryConnection action is enabled only outside the client-server version,
          // when predefined items are not being edited, and without a performance registration.
          // Other codes go to the base class.
          return !IsClientServerVersion && !Repository.EditPredefinedItems && 
                 !Registration.IsPerformance;
      }
      return base.GetConsoleActionState(consoleActionCode, state, currentState);
    }

    /// <summary>
    /// DGRunField and DGDbField get their own entity types; every other class code uses the base
    /// factory.
    /// </summary>
    public override CxRepositoryObject CreateObject(CxRepositoryObjectDesc objDesc) {
      switch (objDesc.ClassDesc.ClassCd) {
        case "DGRunField":
          return new CxRunField(objDesc);
        case "DGDbField":
          return new CxDbField(objDesc);
        default:
          return base.CreateObject(objDesc);
      }
    }

    protected override string GetName() {
      return APP_NAME;
    }

    public static bool IsScrambler {
      get {
        return IS_SCRAMBLER;
      }
    }

    public static bool IsClientServerVersion {
      get {
        return IS_CLIENT_SERVER;
      }
    }

    public static bool IsServer {
      get {
        return IS_SERVER;
      }
    }

    /// <summary>
    /// It indicates that in the case of Client-Server Version
    /// application works in the client mode
    /// </summary>
    public bool IsClientServerMode {
      get {
        // Debug mode or an Access repository reader always mean not client-server mode. Otherwise
        // the result needs both the client-server version and a non-empty ServerName option.
        if (DebugMode || Repository.Reader is CxAccessRepositoryReader) {
          return false;
        }
        bool r = IsClientServerVersion;
        if (r) {
          string serverName = string.Empty;
          serverName = Convert.ToString(GetOptionsPropertyValue("ServerName"));
          if (CxUtils.IsEmpty(serverName))
            r = false;
        }
        return r;
      }
    }

    /// <summary>
    /// It means that the work in the bulk manner is allowed
    /// </summary>
    public bool IsBulkMode {
      get {
        // Outside debug mode, bulk work is on for the client-server version or a performance
        // registration; debug mode turns it off.
        if (!DebugMode) {
          if (IsClientServerVersion || Registration.IsPerformance) {
            return true;
          }
        }
        return false;
      }
    }

    public bool IsSessionLimitExceeded(int curSessionCnt) {
      if (IsClientServerVersion) {
        return false;
      }
      // A performance registration allows one existing session, so a count of 1 gives false and 2
      // gives true. Any other registration allows none, so a count of 1 already gives true.
      if (Registration.IsPerformance && curSessionCnt < 2) {
        return false;
      }
      if (curSessionCnt < 1) {
        return false;
      }
      return true;
    }

    public bool IsMultiThread {
      get {
        // The same test as IsBulkMode without the DebugMode check, so debug mode with a
        // performance registration is multithreaded but not bulk.
        if (IsClientServerVersion || Registration.IsPerformance) {
          return true;
        }
        return false;
      }
    }
  }
}
