/*
 * Describes a database reachable through connection settings and copies one such database into
 * another. The abstract base reads server, database, user, password, authentication mode and a
 * recreate flag from a name-value collection. It builds a connection string from them and lazily
 * loads a schema description through GetConnection, and changing any connection setting except the
 * recreate flag discards the cached schema. Migrate, called on the target with a source, may drop
 * and then create the target, copies every source table's rows, adds primary and unique keys, then
 * foreign keys, and finally closes the target. The two subclasses supply the SQL Server and Access
 * specifics for existence, creation, dropping and connections.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.OleDb;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.OleDb.Access;

namespace DalvoTra.RepositoryMigration.Database
{
	/// <summary>
	/// Summary description for CxAbstractDataSource.
	/// </summary>
	public abstract class CxAbstractDataSource
	{
    public const string ARGUMENT_DATABASE = "Database";
    public const string ARGUMENT_SERVER = "Server";
    public const string ARGUMENT_USER = "User";
    public const string ARGUMENT_PASSWORD = "Password";
    public const string ARGUMENT_AUTHENTICATION = "AuthMode";
    public const string ARGUMENT_RECREATE = "Recreate";

    /// <summary>
    /// Schema for source database.
    /// </summary>
    private string              m_Database      = null;
    /// <summary>
    /// Name of server.
    /// </summary>
    private string              m_ServerName    = null;
    /// <summary>
    /// User name.
    /// </summary>
    private string              m_UserName      = null;
    /// <summary>
    /// User password.
    /// </summary>
    private string              m_Password      = null;
    /// <summary>
    /// Authentication mode.
    /// </summary>
    private NxSqlAuthMode       m_AuthMode      = NxSqlAuthMode.NxUnknown;
    /// <summary>
    /// Specifies is recreation is called
    /// </summary>
    private bool                m_doRecreate    = false;
    /// <summary>
    /// Source schema
    /// </summary>
    protected CxDbSchemaDescription m_Schema    = null;
    

    public CxAbstractDataSource()
    {
    }
		/// <summary>
		/// Missing keys fall back to empty strings, to "Unknown" for the authentication mode and to
		/// "false" for Recreate. The mode is matched case-insensitively against NxSqlAuthMode
		/// names, and a value that does not parse throws from Enum.Parse or Boolean.Parse. With a
		/// null collection every field keeps its default.
		/// </summary>
		public CxAbstractDataSource( NameValueCollection arguments )
		{
      if( arguments!=null )
      {
        m_Database    = CxUtils.Nvl( arguments[ARGUMENT_DATABASE  ], string.Empty );
        m_ServerName  = CxUtils.Nvl( arguments[ARGUMENT_SERVER    ], string.Empty );
        m_UserName    = CxUtils.Nvl( arguments[ARGUMENT_USER      ], string.Empty );
        m_Password    = CxUtils.Nvl( arguments[ARGUMENT_PASSWORD  ], string.Empty );
        m_AuthMode    = (NxSqlAuthMode)Enum.Parse( 
          typeof( NxSqlAuthMode ), CxUtils.Nvl( arguments[ARGUMENT_AUTHENTICATION], "Unknown" ), true );
        m_doRecreate  = Boolean.Parse  ( CxUtils.Nvl( arguments[ARGUMENT_RECREATE], "false" ));
      }
    }

    public abstract bool ExistDatabase();
    public abstract void CreateDatabase();
    public abstract void CloseDatabase();
    public abstract void DropDatabase();

    /// <summary>
    /// Flattens the tables of every user schema in the catalog named by Database; the first call
    /// loads and caches Schema.
    /// </summary>
    public virtual IList GetTables()
    {
      ArrayList list = new ArrayList();

      foreach( CxDbUserSchemaDescription userSchema in Schema.GetCatalog(Database).UserSchemas )
        list.AddRange( userSchema.Tables );
      return list;
    }
    public virtual IList GetViews()
    {
      ArrayList list = new ArrayList();

      foreach( CxDbUserSchemaDescription userSchema in Schema.GetCatalog(Database).UserSchemas )
        list.AddRange( userSchema.Views );
      return list;
    }
    /// <summary>
    /// Collects constraints from tables only, so views contribute none.
    /// </summary>
    public virtual IList GetConstraints()
    {
      ArrayList list = new ArrayList();

      foreach( CxDbUserSchemaDescription userSchema in Schema.GetCatalog(Database).UserSchemas )
      {
        foreach( CxDbTableDescription  table in userSchema.Tables )
          list.AddRange( table.Constraints );
      }
      return list;
    }
    /// <summary>
    /// Both the connection description and the service name are derived from the same
    /// ConnectionString; subclasses override this to choose the service or connection class
    /// differently.
    /// </summary>
    public virtual CxAbstractConnection GetConnection( IxMessager messager )
    {
      CxDbConnectionDescription desc = new CxDbConnectionDescription( ConnectionString );
      return CxConnectionImplDesc.CreateByTechnology( 
        messager, CxConnectionImplDesc.OleDbConnectionStringToService(ConnectionString), desc.Technology, ConnectionString );
    }
    /// <summary>
    /// Order matters: tables are filled before any keys exist, and primary and unique keys are
    /// created before the foreign keys that reference them. Each table in each pass has its own try
    /// block, so an exception is printed, "done" is still written, and the loop moves on to the
    /// next table.
    /// </summary>
    public virtual void Migrate( CxAbstractDataSource source )
    {
      // With Recreate unset, an existing database is kept and the data is copied into it.
      if( DoRecreate )
        DropDatabase();
      // After DropDatabase this check is false, so a recreate always ends in CreateDatabase.
      if( !ExistDatabase() )
        CreateDatabase();

      CxSimpleMessager messager = new CxSimpleMessager();

      // Copy data
      CxReaderInserterAlgorithm algo = new CxReaderInserterAlgorithm( messager );
      algo.SourceConnection = source.GetConnection( messager );
      algo.TargetConnection = GetConnection( messager );
      // Lets the inserter create a missing target table, since a newly created database starts
      // empty.
      algo.CreateIfNotExists= true;
      foreach( CxDbTableDescription table in source.GetTables() )
      {
        Console.Write( "{0}... ", table.Name );
        algo.TargetStorageName = table.Name;
        try
        {
          // Each table is read through a clone of the source connection rather than through
          // SourceConnection itself.
          CxAbstractConnection sourceConnection = algo.SourceConnection.Clone();
          IDataReader reader = sourceConnection.OpenStorageReader( table.Name, 0, null );
          CxColumn[]  columns= sourceConnection.GetSchema( reader );
          // The same column array is passed as both source and target columns, so columns map one
          // to one by the source schema.
          algo.InsertFromReader( reader, columns, columns, NxInsertType.NxDelete, table );
          if( algo.TargetConnection.IsOpened )
            algo.TargetConnection.Close();
        }
        catch( Exception x )
        {
          Console.WriteLine( x.Message );
        }
        Console.WriteLine( "done" );
      }

      // Create primary keys  
      foreach( CxDbTableDescription table in source.GetTables() )
      {
        Console.Write( "Primary and unique keys for {0}... ", table.Name );
        try
        {
          foreach( CxDbConstraintDescription constraint in table.Constraints )
          {
            // Only primary key and unique constraints are handled in this pass; foreign keys wait
            // for the next one.
            if( constraint is CxDbPrimaryKeyConstraintDescription )
              algo.TargetConnection.CreateStoragePk( table.Name, constraint.Columns, null );
            else if( constraint is CxDbUniqueConstraintDescription )
              algo.TargetConnection.CreateUnique( table.Name, constraint.Columns, null );
          }
        }
        catch( Exception x )
        {
          Console.WriteLine( x.Message );
        }
        Console.WriteLine( "done" );
      }

      // Create foreign keys
      foreach( CxDbTableDescription table in source.GetTables() )
      {
        Console.Write( "Foreign keys for {0}... ", table.Name );
        try
        {
          foreach( CxDbConstraintDescription constraint in table.Constraints )
          {
            if( constraint is CxDbForeignKeyConstraintDescription )
            {
              CxDbForeignKeyConstraintDescription fk = (CxDbForeignKeyConstraintDescription)constraint;
              // Columns of this table are paired with PrimaryColumns of the table named by
              // ReferencedName.
              algo.TargetConnection.CreateStorageFk( table.Name, fk.ReferencedName, fk.Columns, fk.PrimaryColumns, null, null );
            }
          }
        }
        catch( Exception x )
        {
          Console.WriteLine( x.Message );
        }
        Console.WriteLine( "done" );
      }
      CloseDatabase();
    }

    /// <summary>
    /// Called only by the Schema getter, on first use or after a connection setting has cleared the
    /// cache.
    /// </summary>
    protected virtual CxDbSchemaDescription GetSchema()
    {
      return new CxDbSchemaDescription( GetConnection(new CxSimpleMessager()), ConnectionString );
    }


    /// <summary>
    /// This setter, like those of Server, UserName, Password and AuthenticationMode, clears
    /// m_Schema so the next Schema read reloads it with the new connection string.
    /// </summary>
    public string Database
    {
      get{ return    m_Database; }
      set
      { 
        m_Database  = value; 
        m_Schema    = null;
      }
    }
    public string Server
    {
      get{ return    m_ServerName; }
      set
      { 
        m_ServerName= value;
        m_Schema    = null;
      }
    }
    public string UserName
    {
      get{ return      m_UserName; }
      set
      { 
        m_UserName  = value; 
        m_Schema    = null;
      }
    }
    public string Password
    {
      get{ return m_Password; }
      set
			{ 
        m_Password  = value; 
        m_Schema    = null;
      }
    }
	  public NxSqlAuthMode AuthenticationMode
	  {
      get{ return m_AuthMode; }
      set
	    { 
        m_AuthMode  = value; 
        m_Schema    = null;
      }
    }
	  /// <summary>
	  /// Changing this leaves the cached schema in place, since the flag is not part of the
	  /// connection string.
	  /// </summary>
	  public bool DoRecreate
	  {
      get{ return m_doRecreate; }
      set
	    { 
        m_doRecreate= value; 
      }
    }

	  /// <summary>
	  /// If GetSchema returns null, as the Access source does for a missing file, nothing is cached
	  /// and every later read tries again.
	  /// </summary>
	  protected CxDbSchemaDescription Schema
	  {
      get
	    { 
        if( m_Schema==null )
          m_Schema = GetSchema();
        return m_Schema; 
      }
    }
    /// <summary>
    /// Combines all five connection settings; the Access source overrides this with a file-based
    /// string.
    /// </summary>
    public virtual string ConnectionString
    {
      get{ return CxSqlUtils.GetConnectionString( m_ServerName, m_UserName, m_Password, m_Database, m_AuthMode ); }
    }
	}
  /// <summary>
  /// SQL Server data source whose existence test looks up Database among the server's catalogs;
  /// create, drop and close do nothing.
  /// </summary>
  public class CxMSSQLDataSource : CxAbstractDataSource
  {
    /// <summary>
    /// ADO Container identifier as MSSQL, MSSQL2005....
    /// </summary>
    private string  m_Service;

    public string Service
    {
      get
      {
        // An unset or empty service reads as "MSSQL".
        if( CxUtils.IsEmpty(m_Service) )
          return "MSSQL";
        return m_Service; 
      }
      set
      {
        // Accepts only "MSSQL", "MSSQL2005", null or empty, compared case-sensitively; any other
        // value throws.
        if( value!="MSSQL" && value!="MSSQL2005" && !CxUtils.IsEmpty(value) )
          throw new Exception( "Service can be 'MSSQL or MSSQL2005" );
        m_Service = value;
      }
    }

    public CxMSSQLDataSource()
    {
    }

    public CxMSSQLDataSource( NameValueCollection arguments ) : base(arguments)
    {
    }

    public override CxAbstractConnection GetConnection( IxMessager messager )
    {
      CxDbConnectionDescription desc = new CxDbConnectionDescription( ConnectionString );
      return CxConnectionImplDesc.CreateByTechnology( 
        messager, CxConnectionImplDesc.NameToDisplayName(Service), desc.Technology, ConnectionString );
    }
    /// <summary>
    /// Any exception while loading the schema counts as not existing. Otherwise the database exists
    /// only when some catalog name equals Database exactly.
    /// </summary>
    public override bool ExistDatabase()
    {
      try
      {
        if( Schema==null )
          return false;
      }
      catch( Exception )
      {
        return false;
      }
      foreach( CxDbCatalogDescription catalog in Schema.Catalogs )
      {
        if( catalog.Name==Database )
          return true;
      }
      return false;
    }
    public override void CreateDatabase()
    {
    }
    public override void DropDatabase()
    {
    }
    public override void CloseDatabase()
    {
    }
  }

  /// <summary>
  /// CxAccessDataSource returns schema of MS Access database.
	/// </summary>
	public class CxAccessDataSource : CxAbstractDataSource
	{
    /// <summary>
    /// Access instance.
    /// </summary>
    dao.Database m_AccessDB = null;


    public CxAccessDataSource()
    {
    }
    public CxAccessDataSource( NameValueCollection arguments ) : base(arguments)
    {
    }

    /// <summary>
    /// Requires both a loaded schema and a file at the Database path.
    /// </summary>
    public override bool ExistDatabase()
    {
      if( Schema==null )
        return false;
      return File.Exists( Database );  
    }
    /// <summary>
    /// Database is used as the file path. When a password is set it is appended as pwd to the DAO
    /// option string, and the new database is closed at once so later connections open it
    /// themselves.
    /// </summary>
    public override void CreateDatabase()
    {
      dao.DBEngine DBE = new dao.DBEngineClass();
      string optStr= ";LANGID=0x0409;CP=1252;COUNTRY=0;"+(CxUtils.NotEmpty(Password) ? string.Format( "pwd={0}", Password ) : string.Empty );
      m_AccessDB   = DBE.CreateDatabase( Database, optStr, null );
      m_AccessDB.Close();
    }
    /// <summary>
    /// The disposed schema stays cached, so the ExistDatabase call that follows in Migrate sees a
    /// non-null Schema and returns false because the file is gone.
    /// </summary>
    public override void DropDatabase()
    {
      if( Schema!=null )
        Schema.Dispose();
      File.Delete( Database );
    }
    public override void CloseDatabase()
    {
    }
    public override CxAbstractConnection GetConnection( IxMessager messager )
    {
      return new CxAccessConnection( messager, ConnectionString );
    }
    /// <summary>
    /// Returns null for a missing file instead of connecting, so Schema stays unloaded until the
    /// file exists.
    /// </summary>
    protected override CxDbSchemaDescription  GetSchema()
    {
      if( File.Exists(Database) )
        return new CxDbSchemaDescription( GetConnection(new CxSimpleMessager()), ConnectionString );
      return null;
    }
    /// <summary>
    /// Uses only the file path and password; Server, UserName and AuthenticationMode play no part
    /// for Access.
    /// </summary>
    public override string ConnectionString
    {
      get{ return CxOleDbUtils.GetAccessConnectionString( Database, Password ); }
    }
  }
}
