/*
 * Runs a migration from an SQL Server source into an Access target, configured from one set of
 * command-line arguments split by the "Source" and "Target" key prefixes. Migrate builds both data
 * sources, lets the target pull from the source, and reports each outcome on the console instead
 * of throwing.
 */
using System;
using System.Collections.Specialized;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.OleDb;

namespace DalvoTra.RepositoryMigration.Database
{
	/// <summary>
	/// Migrates an MS SQL database into an MS Access database.
	/// </summary>
	public class CxMigrator
	{
    private const string       PREFIX_SOURCE   = "Source";
    private const string       PREFIX_TARGET   = "Target";

    // Arguments from command line.
    private NameValueCollection m_SourceArguments = null;
    private NameValueCollection m_TargetArguments = null;

    public CxMigrator()
    {
    }
    /// <summary>
    /// GetArguments enumerates the collection's keys, so arguments must not be null here.
    /// </summary>
    public CxMigrator( NameValueCollection arguments )
    {
      m_SourceArguments = GetArguments( arguments, PREFIX_SOURCE );
      m_TargetArguments = GetArguments( arguments, PREFIX_TARGET );
    }
    
    public NameValueCollection SourceArguments
	  {
      get{ return m_SourceArguments; }
      set{ m_SourceArguments = value; }
    }
    public NameValueCollection TargetArguments
	  {
      get{ return m_TargetArguments; }
      set{ m_TargetArguments = value; }
    }

    /// <summary>
    /// A failure while building either data source stops before anything is changed; a failure
    /// escaping target.Migrate ends with "Migration failed". Errors on single tables are caught
    /// inside target.Migrate and do not reach here.
    /// </summary>
    public void Migrate()
    {
      // Open source database
      CxMSSQLDataSource source = null;
      try
      {
        source = new CxMSSQLDataSource( m_SourceArguments );
      }
      catch( Exception x )
      {
        Console.WriteLine( "Exception in source: {0}", x.Message );
        return;
      }

      // Open or create target database
      CxAccessDataSource target = null;
      try
      {
        target = new CxAccessDataSource( m_TargetArguments );
      }
      catch( Exception x )
      {
        Console.WriteLine( "Exception in target: {0}", x.Message );
        return;
      }

      Console.WriteLine( "Migration started:" );

      try
      {
        target.Migrate( source );
      }
      catch( Exception x )
      {
        Console.WriteLine( "Exception: {0}", x.Message );
        Console.WriteLine( "Migration failed" );
        return;
      }
      Console.WriteLine( "Migration completed." );
    }
    
    /// <summary>
    /// Overwrites both stored collections before running, so values set through the constructor or
    /// properties are replaced.
    /// </summary>
    public void Migrate( NameValueCollection source, NameValueCollection target )
    {
      m_SourceArguments = source;
      m_TargetArguments = target;
      Migrate();
    }


    /// <summary>
    /// Keeps only keys that begin with prefix and strips it, so "SourceServer" becomes "Server",
    /// while a key equal to the prefix itself is kept whole. Matching is case-sensitive, and values
    /// are trimmed of carriage returns and spaces at both ends.
    /// </summary>
    public static NameValueCollection GetArguments( NameValueCollection arguments, string prefix )
    {
      NameValueCollection result  = new NameValueCollection();
      char[]              charsToTrim  = {'\r',' '};
      foreach( string key in arguments.Keys )
      {
        if( key.IndexOf(prefix)==0 )
        {
          string newKey = key==prefix ? key : key.Remove(0,prefix.Length);
          result.Add( newKey, arguments[key].Trim(charsToTrim) );
        }
      }
      return result;
    }
	}
}
