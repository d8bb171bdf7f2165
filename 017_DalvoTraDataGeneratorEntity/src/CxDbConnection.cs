using System;
using System.Xml;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity {
	/// <summary>
  /// Entity that represents a Database connection object
	/// </summary>
  public class CxDbConnection : CxAbstractNativeConnection {

    protected string m_Provider;
    protected string m_Database;
    protected string m_DataSource;
    protected string m_UserID;
    protected string m_Password;
    protected string m_Technology;
    protected string m_Server;
    protected CxDbSchemaDescription m_SchemaDescription = null;
    protected NxConnectionType m_ConnectionType = NxConnectionType.OleDb;

    public CxDbConnection(CxRepositoryObjectDesc objDesc) : base(objDesc) {
    }

    protected override NxAbstractConnectionType GetAbstractConnectionType() {
      return NxAbstractConnectionType.Db;
    }

    /// <summary>
    /// Creates implementation of the Writer Connection.
    /// </summary>
    /// <param name="messager">Messager</param>
    /// <returns>Connection implementation</returns>
    protected override DalvoTra.Data.CxAbstractConnection CreateWriterConnection(IxMessager messager) {
      DalvoTra.Data.CxAbstractConnection r = CxConnectionImplDesc.CreateByTechnology(messager, Server, 
                                                                       Technology, ConnectionString);
      return r;
    }

    #region Properties
    /// <summary>
    /// It refreshes connection parameters
    /// </summary>
    protected override void Loaded () {
      base.Loaded();
      RefreshConnectionParams();
    }
    #endregion

    #region Notifiers

    /// <summary>
    /// It receives notifications of property changed event.
    /// </summary>
    /// <param name="property">Changed property</param>
    /// <param name="oldValue">oldValue</param>
    /// <param name="newValue">newValue</param>
    protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue) {

      // A new connection string is parsed straight away, so the cached fields and the writer cache
      // stay consistent with it.
      if( property.Name == "ConnectionString" ) {
        RefreshConnectionParams(CxUtils.Nvl(newValue, "").ToString());
      }
      else if( (property.Name == "Technology" || property.Name == "RDBMS") &&
               !object.Equals(oldValue, newValue) ) {
        m_WriterConnection = null;
      }
      base.DoOnPropertyChanged(property, oldValue, newValue);
    }
    #endregion

    #region Properties

    /// <summary>
    /// It gets value of calculated property. 
    /// Descendants should overriding this method to loading value
    /// of property not traditionally or loading value in differend way to standard.
    /// </summary>
    /// <param name="property">Properties descriptor</param>
    /// <returns>Value of the property</returns>
    protected override object GetPropertyCalculatedValue (CxAbstractProperty property) {
      switch( property.Name ) {
        case "Type":
          return "Database";
        case "ConnectionType":
          return m_ConnectionType.ToString();
        case "Provider":
          return m_Provider;
        case "DataSource":
          return m_DataSource;
        case "Database":
          return m_Database;
        case "UserID":
          return m_UserID;
        case "Password":
          return m_Password;
        case "DisplayRDBMS":
          return GetDisplayServerName();
        case "DisplayTechnology":
          return GetDisplayTechnologyName();
        default :
          return base.GetPropertyCalculatedValue(property);
      }
    }

    protected string GetDisplayServerName() {
      return CxConnectionImplDesc.NameToDisplayName(Server);
    }

    protected string GetDisplayTechnologyName() {
      return CxConnectionImplDesc.NameToDisplayName(Technology);
    }

    /// <summary>
    /// Refreshation of the connection parameters 
    /// </summary>
    /// <param name="connectionString"></param>
    protected void RefreshConnectionParams(string connectionString) {
      CxDbConnectionDescription dbConnDesc = new CxDbConnectionDescription(connectionString);
      // The cached writer is dropped only when a parsed field actually changes. Re-setting the
      // same string keeps the open connection.
      if( m_Provider != dbConnDesc.Provider ||
        m_Database != dbConnDesc.Catalog ||
        m_DataSource != dbConnDesc.DataSource ||
        m_ConnectionType != dbConnDesc.ConnectionType ||
        m_UserID != dbConnDesc.User ||
        m_Password != dbConnDesc.Password ||
        m_Technology != dbConnDesc.Technology ) {
        // Any change in credentials or target means the old writer points at the wrong place, so
        // the next GetWriterConnection rebuilds it.
        m_WriterConnection = null;
      }
      m_Provider = dbConnDesc.Provider;
      m_Database = dbConnDesc.Catalog;
      m_DataSource = dbConnDesc.DataSource;
      m_ConnectionType = dbConnDesc.ConnectionType;
      m_UserID = dbConnDesc.User;
      m_Password = dbConnDesc.Password;
      m_Technology = dbConnDesc.Technology;
    }

    /// <summary>
    /// Refreshation of the connection parameters
    /// </summary>
    protected void RefreshConnectionParams () {
      RefreshConnectionParams(this.ConnectionString);
    }

    private bool ValidateDbConnection(IList result) {
      string err = "";

      CxValidationResultRecord rErrors = new CxValidationResultRecord(this);

      // Validation uses, and may create, the cached writer connection, so validating also opens it
      // as a side effect.
      DalvoTra.Data.CxAbstractConnection con = GetWriterConnection(new CxSimpleMessager());
      bool r = con.IsValidConnection(out err);
      if( !r ) {
        rErrors.Errors.Add(err);
        result.Add(rErrors);
      }
      return r;
    }

    protected override bool DoValidate (IList result, out bool childrenValidated) {
      bool r = this.ValidateDbConnection(result);

      // Base validation runs only when the connection check passes, because of short-circuit &&.
      // childrenValidated is then set to true whichever way it went, because it is an out
      // parameter.
      r = r && base.DoValidate(result, out childrenValidated);
      childrenValidated = true;

      return r;
    }
    #endregion


    #region Schema Description
    public override IList GetObjects(IList objDescs) {
      Hashtable h = new Hashtable();
      string fullName;

      // Objects already registered are indexed by EncodedName, so only the missing ones need
      // registering.
      foreach( CxAbstractRecordSet o in GetRegisteredObjects() ) {
        fullName = o.EncodedName;
        h[fullName] = o;
      }

      ArrayList notRegistered = new ArrayList();
      ArrayList fullNames = new ArrayList();

      foreach (CxDbTableDescription objDesc in objDescs) {
        fullName = objDesc.EncodedName;
        if (!h.ContainsKey(fullName)) {
          notRegistered.Add(objDesc);
          fullNames.Add(fullName);
        }
      }

      // All missing objects are registered in one batch call. Entries that could not be registered
      // come back null and are skipped below.
      IList notRegisteredObjects = RegisterObjects(fullNames);

      foreach (CxAbstractNativeRecordSet o in notRegisteredObjects) {
        if (o != null)
          h[o.EncodedName] = o;
      }

      ArrayList objs = new ArrayList();
      // The output keeps the order of objDescs. A name that could not be registered gives a null
      // entry.
      foreach (CxDbObjectDescription objDesc in objDescs) {
        objs.Add(h[objDesc.EncodedName]);
      }
      return objs;
    }
    #endregion

    protected override CxSchemaDescription GetSchemaDescription() {
      // Technology and Service are appended so that a change to either one also invalidates the
      // cached schema, not just a change to ConnectionString.
      string connStr = 
        this.ConnectionString + "Technology=" + Technology + ";" + "Service=" + Server + ";";

      // A cached schema built from a different effective string is disposed before it is replaced.
      if (m_SchemaDescription != null && 
          m_SchemaDescription.ConnectionDescription.ConnectionString != connStr) {
        m_SchemaDescription.Dispose();
        m_SchemaDescription = null;
      }
      // With an empty ConnectionString no schema is built and this returns null, so callers of
      // SchemaDescription must handle null.
      if (m_SchemaDescription == null && !CxUtils.IsEmpty(ConnectionString)) {
        this.m_SchemaDescription = new CxDbSchemaDescription(this.GetWriterConnection(new CxSimpleMessager()),
                                                             connStr);
      }
      return m_SchemaDescription;
    }

    /// <summary>
    /// Resets schema description
    /// </summary>
    public override void ResetSchemaDescription() {
      if (m_SchemaDescription != null) {
        m_SchemaDescription.Dispose();
        m_SchemaDescription = null;
      }
    }

    /// <summary>
    /// It generates full name for given physical name
    /// </summary>
    /// <param name="physicalName">Physical name</param>
    /// <returns>Composed name</returns>
    public override string GetDefaultFullName(string physicalName) {
      CxDbSchemaDescription schema = (CxDbSchemaDescription)SchemaDescription;
      IxServer server = schema.WriterConnection.Server;
      string catalog = schema.ConnectionDescription.Catalog;
      string owner = schema.DefaultOwner;
      return server.EncodeTableName(catalog, owner, physicalName);
    }

    /// <summary>
    /// It generates full PHYSICAL name for given physical name
    /// </summary>
    /// <param name="physicalName">Physical name</param>
    /// <returns>Encoded name</returns>
    public override string GetDefaultPhysicalFullName(string physicalName) {
      string fullName = GetDefaultFullName(physicalName);
      CxDbSchemaDescription schema = (CxDbSchemaDescription)SchemaDescription;
      IxServer server = schema.WriterConnection.Server;
      return server.EncodedToPhysicalName(fullName);
    }

    protected override IList GetNotRegisteredObjects() {
      return null;
    }

    protected override string GetText() {
      return ConnectionString;
    }

    /// <summary>
    /// Gets searching template
    /// </summary>
    /// <param name="fullName">Encoded name of the object</param>
    /// <returns>Searching template</returns>
    public override string[] GetSearchTemplate(string fullName) {

      string[] template = null;
      if (fullName != null) {
        // The last three decoded parts map to schema, catalog and table name, counted from the
        // end. For a two-part name only catalog and table are set. Empty parts are stored as null.
        string[] pn = CxUtils.DecodeComposedName(fullName);

        // If nothing could be decoded, the whole input is used as the table name with no
        // qualifiers.
        if (pn.Length == 0) {
          string[] r = new string[3];
          r[2] = fullName;
          return r;
        }
        string schema = null,
               catalog = null,
               tableName = null;


        if (pn.Length >= 3 && !CxUtils.IsEmpty(pn[pn.Length - 3])) {
          schema = pn[pn.Length - 3];
        }

        if (pn.Length >= 2 && !CxUtils.IsEmpty(pn[pn.Length - 2])) {
          catalog = pn[pn.Length - 2];
        }

        if (pn.Length >= 1 && !CxUtils.IsEmpty(pn[pn.Length - 1])) {
          tableName = pn[pn.Length - 1];
        }
        template = new string[] { schema, catalog, tableName };
      }
      return template;
    }

    /// <summary>
    /// Regestered object in a database connection
    /// </summary>
    /// <param name="name">Name of object to register</param>
    /// <returns>registered object</returns>
    protected override CxAbstractRecordSet RegisterObject(string name) {
      CxAbstractRecordSet result = null;
      string[] template = this.GetSearchTemplate(name);

      if (template != null) {
        CxDbTableDescription objDesc =
          (CxDbTableDescription)SchemaDescription.SearchObject(template);
        if (objDesc != null) {
          // A child table is added only after the schema lookup succeeds, so unknown names leave
          // no empty child behind.
          CxDbTable table = (CxDbTable)this.AddChild();
          table.Init(objDesc);
          result = table;
        }
      }
      return result;
    }

    #region Import

    /// <summary>
    /// It checks dependency tag if it is applicaple for the given an entity
    /// </summary>
    /// <param name="dependencyElement">XmlElement with dependency</param>
    /// <returns>if dependency is applicable then return true, false otherwise</returns>
    protected override bool GetCanBeUsedAsImportDependencyObject(XmlElement dependencyElement) {
      bool r = base.GetCanBeUsedAsImportDependencyObject(dependencyElement);
      if (r && dependencyElement != null) {
        string cs = CxXmlUtils.GetAttr(dependencyElement, "ConnectionString");
        // The comparison ignores case, and a null string counts the same as an empty one.
        if (CxUtils.Nvl(cs).ToUpper() != CxUtils.Nvl(this.ConnectionString).ToUpper()) {
          return false;
        }
      }
      return r;
    }
    #endregion

    #region Service methods

    protected override void Delete(bool checkBeforeDelete) {
      if( Project != null ) {
        // The project is notified before the base delete, while this connection is still attached
        // and can be found.
        Project.DoBeforeConnectionDelete(this);
      }
      base.Delete(checkBeforeDelete);
    }

    #endregion

    #region Accessors

    /// <summary>
    /// It gets the parent objects of CxProject type, because foreign key to owner table is placed 
    /// in the CxProject. 
    /// </summary>
    public CxProject Project {
      get {
        return (CxProject)FindParentByType(typeof(CxProject));
      }
    }

    /// <summary>
    /// Connection string
    /// </summary>
    public string ConnectionString {
      get {
        return (string) this["ConnectionString"];
      }
      set {
        this["ConnectionString"] = value;
      }
    }

    /// <summary>
    /// Server
    /// </summary>
    public string Server {
      get {
        return (string)this["RDBMS"];
      }
      set {
        this["RDBMS"] = value;
      }
    }

    /// <summary>
    /// Technology
    /// </summary>
    public string Technology {
      get {
        return (string)this["Technology"];
      }
      set {
        this["Technology"] = value;
      }
    }

    /// <summary>
    /// Provider
    /// </summary>
    public string Provider {
      get {
        return m_Provider;
      }
    }

    /// <summary>
    /// ConnectionType
    /// </summary>
    public NxConnectionType ConnectionType {
      get {
        return m_ConnectionType;
      }
    }

    /// <summary>
    /// UserID
    /// </summary>
    public string UserID {
      get {
        return m_UserID;
      }
    }

    /// <summary>
    /// Password
    /// </summary>
    public string Password {
      get {
        return m_Password;
      }
    }

    /// <summary>
    /// DataSource
    /// </summary>
    public string DataSource {
      get {
        return m_DataSource;
      }
    }

    /// <summary>
    /// Database
    /// </summary>
    public string Database {
      get {
        return m_Database;
      }
    }
    #endregion

    /// <summary>
    /// It gets signature of the entity. It can be used in generated scripts.
    /// </summary>
    public string GetSignature() {
      return string.Format("'{0}'", Name);
    }

    /// <summary>
    /// Validation of Connection
    /// </summary>
    /// <returns>Array of validation errors</returns>
    public override IList ValidateConnection () {
      ArrayList r = new ArrayList();
      ValidateDbConnection(r);
      return r;
    }
  }
}
