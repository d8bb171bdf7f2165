/*
 * Extends the repository installer with DataGenerator content: it seeds the application with its
 * folder tree and a session-log connection, and manages demo projects, meaning projects in the
 * projects folder whose IsDemoProject property is true. GetSampleProjects feeds both
 * DeleteSampleProjects and SetSampleProjectsConnection; the latter points every connection inside
 * each demo project at the SampleDb database. CopyToAccessDb migrates the SQL Server repository
 * into Access files, importing sample XML before each later migration, so each file captures the
 * repository as it stands at that step. Changes made here reach storage only through
 * Repository.Save.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.RepositoryInstaller;
using DalvoTra.RepositoryMigration.Database;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.RepositoryInstaller {
  public class CxDataGeneratorInstaller : CxInstaller {
    public CxDataGeneratorInstaller(string[] args) : base(args) {}

    //---------------------------------------------------------------------------------
    // CreatePredefinedObjects()
    //---------------------------------------------------------------------------------
    public override void CreatePredefinedObjects() {
      // Base setup runs first; the folders below hang off Application, and the method's only
      // persistence is the Repository.Save at its end.
      base.CreatePredefinedObjects();

      CxRepositoryApplication app = Application;

      CxRepositoryObject projectsFolder = app.AddChild("DGProjectsFolder");
      projectsFolder.Name = "Projects";

      CxRepositoryObject dictionariesFolder = app.AddChild("DGDictionariesFolder");
      dictionariesFolder.Name = "Dictionaries";

      CxRepositoryObject functionsFolder = app.AddChild("DGCustomFunctionsFolder");
      functionsFolder.Name = "Custom Functions";

      CxRepositoryObject dbConnectionsFolder = app.AddChild("DGDefaultConnectionsFolder");
      dbConnectionsFolder.Name = "Default Connections";

      CxRepositoryObject defaultDbConnection = dbConnectionsFolder.AddChild("DGSessionLogConnection");
      defaultDbConnection.Name = "Session Log";
      // The session-log connection targets the installer's own target database, in OLE DB form.
      defaultDbConnection["ConnectionString"] = GetTargetOleDbConnectionString();

      CxRepositoryObject lookupsFolder = app.AddChild("DGDictionaryLookUpsFolder");
      lookupsFolder.Name = "Lookups";

      CxRepositoryObject logFolder = app.AddChild("DGSessionsLogFolder");
      logFolder.Name = "Log";

      Repository.Save();
    }

    //---------------------------------------------------------------------------------
    // DisplayCustomParamsHelp()
    //---------------------------------------------------------------------------------
    protected override void DisplayCustomParamsHelp() {
      WriteLine("\r\nDataGenerator Parameters:");
      WriteLine("  Samples - Sample projects installation: Std, Pro or Scr.");
      WriteLine("    Std: Standard Edition.");
      WriteLine("    Pro: Professional Edition.");
      WriteLine("    Scr: Data Scrambling Edition.");
      WriteLine("  SampleDb - Database name to install sample project tables.");
      WriteLine("  CreateAccessDb=True - Create empty Access repository database.");
      WriteLine("  CreateAccessSamples=True - Create Access repository databases with sample projects.");
    }

    //---------------------------------------------------------------------------------
    // GetSampleProjects()
    //---------------------------------------------------------------------------------
    protected IList GetSampleProjects() {
      ArrayList list = new ArrayList();

      CxRepositoryObject folder = Application.FindObjectByClass("DGProjectsFolder");
      if (folder != null) {
        foreach(CxRepositoryObject obj in folder.ActiveObjects) {
          CxAbstractProperty prop = obj.FindProperty("IsDemoProject");
          // The type test also rejects a missing property, since null is never a CxBoolProperty,
          // as well as an IsDemoProject property of any other type.
          if (prop is CxBoolProperty && ((CxBoolProperty)prop).BoolValue == true) {
            list.Add(obj);
          }
        }
      }
      // Returns an empty list when the projects folder is absent, so both callers simply skip
      // their loops.
      return list;
    }

    //---------------------------------------------------------------------------------
    // DeleteSampleProjects()
    //---------------------------------------------------------------------------------
    public void DeleteSampleProjects() {
      // The list is built first, so Delete is not called while ActiveObjects is being enumerated;
      // nothing is saved here, and CopyToAccessDb saves after its next import.
      IList list = GetSampleProjects();
      foreach(CxRepositoryObject obj in list) {
        obj.Delete();
      }
    }

    //---------------------------------------------------------------------------------
    // SetSampleProjectsConnection()
    //---------------------------------------------------------------------------------
    public void SetSampleProjectsConnection() {
      IList list = GetSampleProjects();
      foreach(CxRepositoryObject obj in list) {
        CxRepositoryObject connectionsFolder = Repository.FindObjectByClass(obj.Objects, "DGDbConnectionsFolder");
        if (connectionsFolder != null) {
          // Every demo project gets the same string, built from the installer's server credentials
          // with the SampleDb parameter as the catalog.
          string connectionString = CxSqlUtils.GetConnectionString(Server, User, Password, CxUtils.Nvl(Params["SampleDb"]), AuthMode, NxConnectStringOptions.WithCatalog);
          foreach(CxRepositoryObject child in connectionsFolder.ActiveObjects) {
            CxAbstractProperty prop = child.FindProperty("ConnectionString");
            // Children without a ConnectionString property are left unchanged.
            if (prop != null) {
              prop.Value = connectionString;
            }
          }
        }
      }
      Repository.Save();
    }

    //---------------------------------------------------------------------------------
    // CopyToAccessDb()
    //---------------------------------------------------------------------------------
    public void CopyToAccessDb() {
      WriteLine("started.");

      // The source is the installer's SQL Server repository database, reached with the installer's
      // own server, version and credentials.
      CxMSSQLDataSource source = new CxMSSQLDataSource(new NameValueCollection());
      source.Server = Server;
      source.Service = Version;
      source.Database = Database;
      source.UserName = User;
      source.Password = Password;
      source.AuthenticationMode = AuthMode;

      CxAccessDataSource target = new CxAccessDataSource(new NameValueCollection()); 
      // One target object is reused for every file; only its Database path changes between Migrate
      // calls.
      target.DoRecreate = true;

      string TargetDir = @"MDB\";

      string TargetDb = TargetDir + @"RepositoryEmpty.mdb";
      WriteLine("Creating database '" + TargetDb + "'...");
      target.Database = GetFileName(TargetDb);
      // The empty file is migrated before any sample import, so it holds the repository as
      // installed.
      target.Migrate(source);

      // Sample files are built only when the CreateAccessSamples parameter parses as true.
      if (CxUtils.ParseBool(Params["CreateAccessSamples"])) {
        TargetDb = TargetDir + @"RepositoryStd.mdb";
        WriteLine("Creating database '" + TargetDb + "'...");
        XmlImport(GetFileName(@"DataGenerator\Samples\e-Store Std Access.xml"), "Projects", GetDefaultImportOptions());
        // The import is saved before migrating, so the imported projects are in the source
        // database that the migration reads.
        Repository.Save();
        target.Database = GetFileName(TargetDb);
        target.Migrate(source);

        TargetDb = TargetDir + @"RepositoryPro.mdb";
        WriteLine("Creating database '" + TargetDb + "'...");
        // Demo projects from the Std import are deleted first, so the Pro file carries the Pro
        // samples rather than both sets.
        DeleteSampleProjects();
        XmlImport(GetFileName(@"DataGenerator\Samples\e-Store Pro Access.xml"), "Projects", GetDefaultImportOptions());
        Repository.Save();
        target.Database = GetFileName(TargetDb);
        target.Migrate(source);

        TargetDb = TargetDir + @"RepositoryScr.mdb";
        WriteLine("Creating database '" + TargetDb + "'...");
        XmlImport(GetFileName(@"DataGenerator\Samples\e-Store Scr Access.xml"), "Projects", GetDefaultImportOptions());
        Repository.Save();
        target.Database = GetFileName(TargetDb);
        target.Migrate(source);
      }

      Write("Class method 'CopyToAccessDb' ");
    }
  }
}
