/*
 * Reads and writes repository metadata and object records in a SQL Server database, and drives
 * object locking through stored procedures. The reads are SELECT statements that return DataTables
 * or, for references, a reader whose rows are filtered in memory. Writes build INSERT, UPDATE and
 * DELETE text from a DataRow's columns, with positional @0, @1… parameters whose types and sizes
 * come from parallel arrays. Lock calls take a monitor on the shared m_Connection, then join its
 * current transaction if one is open. Object-tree queries walk Parent_Id links in Objects.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections;
using DalvoTra.Data.NetProvider;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
  public class CxSqlRepositoryReader : CxAbstractRepositoryReader
  {
    /// <summary>
    /// Takes no connection string; only derived classes can call it.
    /// </summary>
    protected CxSqlRepositoryReader() 
    {
    }

    public CxSqlRepositoryReader( string connectionString ) : base( connectionString )
    {
    }

    private SqlParameter[] CreateConditionParams( string appCode, string parentObjectId, string objectId )
    {
      if( CxUtils.IsEmpty( parentObjectId ) )
      {
        if( CxUtils.IsEmpty( objectId ) )
        {
          return new SqlParameter[] { new SqlParameter("@1", SqlDbType.VarChar, 50) };
        }
        else
        {
          return new SqlParameter[] { new SqlParameter("@1", SqlDbType.VarChar, 50),
                                      new SqlParameter("@2", SqlDbType.UniqueIdentifier ) };
        }
      }
      else
      {
        return new SqlParameter[] { new SqlParameter("@1", SqlDbType.VarChar, 50 ),
                                    new SqlParameter("@2", SqlDbType.UniqueIdentifier )};
      }
    }

    /// <summary>
    /// Gives the values for CreateConditionParams by position. Example: parentObjectId empty and
    /// objectId set gives { appCode, Guid(objectId) }. A non-GUID id string makes the Guid
    /// constructor throw.
    /// </summary>
    private object[] CreateParamValues( string appCode, string parentObjectId, string objectId )
    {
      if( CxUtils.IsEmpty( parentObjectId ) )
      {
        if( CxUtils.IsEmpty( objectId ) )
        {
          return new object[] { appCode };
        }
        else
        {
          return new object[] { appCode, new Guid(objectId) };
        }
      }
      else
      {
        return new object[] { appCode, new Guid(parentObjectId) };
      }
    }

    /// <summary>
    /// Picks the object filter. A parent id takes priority and returns its children. An object id
    /// alone selects that object. With neither, the filter selects top-level objects whose
    /// Parent_Id is NULL.
    /// </summary>
    protected string GetSqlObjectCondition( string appCode, string parentObjectId, string objectId )
    {
      if( CxUtils.IsEmpty( parentObjectId ) )
      {
        if( CxUtils.IsEmpty( objectId ) )
        {
          return "o.Parent_Id IS NULL";
        }
        else
        {
          return "o.Object_Id = @2";
        }
      }
      else
      {
        return "o.Parent_Id = @2";
      }
    }

    protected internal override DataTable ReadObjectsTable( string appCode, string parentObjectId, string objectId, bool loadAllChildren )
    {
      // SQL SELECT to read Objects table
      string SQL = "SELECT o.*, c.Class_Name,        (SELECT TOP 1 COUNT(1)           FROM Objects o1          WHERE o1.Parent_Id = o.Object_Id)        AS Children_Count,        (SELECT TOP 1 COUNT(1)           FROM Objects o2, Classes c2          WHERE o2.Parent_Id = o.Object_Id            AND o2.Class_Cd = c2.Class_Cd            AND c2.Is_Hidden = 'N')        AS Visible_Children_Count   FROM Objects o, Classes c  WHERE o.Class_Cd = c.Class_Cd    AND c.Application_Cd = @1    AND " + GetSqlObjectCondition( appCode, parentObjectId, objectId);

      SqlParameter[] conditionParams = CreateConditionParams( appCode, parentObjectId, objectId );      
      object[]       paramValues = CreateParamValues( appCode, parentObjectId, objectId );
      // Values are assigned by index. This works because both helper arrays have the same length
      // for every branch, either 1 or 2.
      for( int i = 0; i < conditionParams.Length; i++ )
      {
        conditionParams[i].Value = paramValues[i];
      }

      DataTable dataTable = GetQueryResult( SQL, conditionParams, false );
      
      return dataTable;
    }

    /// <summary>
    /// Asks sp_GetIsObjectAvailable whether the object can take a lock of the given mask. A
    /// positive return value means true. The host currently holding the lock comes back through an
    /// output parameter.
    /// </summary>
    protected override bool InternalGetIsObjectAvailable( string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo,
                                                          NxLockOptions options )
    {
      bool result = false;
      // Locking on the shared connection wrapper serializes commands from different threads on the
      // single underlying connection.
      lock( m_Connection )
      {
        SqlConnection connection = (SqlConnection)m_Connection.GetConnection();
        SqlCommand cmd = new SqlCommand();
        try
        {
          cmd.Connection = connection;
          // The command must join the open transaction. Otherwise SQL Server rejects a command on
          // a connection that has a pending transaction.
          if( m_Connection.Transaction != null )
          {
            cmd.Transaction = (SqlTransaction)m_Connection.Transaction;
          }
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.CommandText = "sp_GetIsObjectAvailable";

          SqlParameter param;
          param = cmd.Parameters.Add( "RETURN_VALUE", SqlDbType.Int );
          param.Direction = ParameterDirection.ReturnValue;
          SqlParameter paramObjectId = cmd.Parameters.Add( "@@ObjectId", SqlDbType.UniqueIdentifier );
          SqlParameter paramLockType = cmd.Parameters.Add( "@@LockTypeMask", SqlDbType.Int );
          SqlParameter paramLockTimeOut = cmd.Parameters.Add( "@@LockTimeOut", SqlDbType.Int );
          SqlParameter paramLockedByHost = cmd.Parameters.Add( "@@LockedByHost", SqlDbType.VarChar, 128 );
          paramLockedByHost.Direction = ParameterDirection.Output;

          paramObjectId.Value = new Guid( objectId );
          paramLockType.Value = lockInfo.LockTypeMask;
          // The timeout passed to the procedure is fixed at 60 and is not taken from lockInfo or
          // options.
          paramLockTimeOut.Value = 60;

          cmd.ExecuteNonQuery();

          // The output value is read only after ExecuteNonQuery, because output parameters are
          // filled when the command completes.
          if( lockedByInfo != null )
          {
            lockedByInfo.WorkstationName = CxUtils.ToString( paramLockedByHost.Value );
          }
          result = Convert.ToInt32( param.Value ) > 0;
        }
        finally
        {
          cmd.Dispose();
        }
      }
      return result;
    }

    /// <summary>
    /// Requests a lock through sp_LockObject, sending the lock level, type id, type name,
    /// permanence flag and type mask. The result is true when the procedure's return value is
    /// positive. The host holding a conflicting lock is copied into lockedByInfo when one is
    /// supplied.
    /// </summary>
    protected override bool InternalLockObject( string objectId, CxLockAbstract lockInfo, CxLockerInfo lockedByInfo,
                         NxLockOptions options )
    {
      bool result = false;
      lock( m_Connection )
      {
        SqlConnection connection = (SqlConnection)m_Connection.GetConnection();
        SqlCommand cmd = new SqlCommand();
        try
        {
          cmd.Connection = connection;
          if( m_Connection.Transaction != null )
          {
            cmd.Transaction = (SqlTransaction)m_Connection.Transaction;
          }
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.CommandText = "sp_LockObject";

          SqlParameter param;
          param = cmd.Parameters.Add( "RETURN_VALUE", SqlDbType.Int );
          param.Direction = ParameterDirection.ReturnValue;
          SqlParameter paramObjectId = cmd.Parameters.Add( "@@ObjectId", SqlDbType.UniqueIdentifier );
          SqlParameter paramLockLevel = cmd.Parameters.Add( "@@LockLevel", SqlDbType.VarChar, 1 );
          SqlParameter paramLockType = cmd.Parameters.Add( "@@LockTypeId", SqlDbType.Int );
          SqlParameter paramLockTypeName = cmd.Parameters.Add( "@@LockTypeName", SqlDbType.VarChar, 20 );
          SqlParameter paramIsPermanent = cmd.Parameters.Add( "@@IsPermanent", SqlDbType.VarChar, 1 );

          SqlParameter paramMask = cmd.Parameters.Add( "@@LockTypeMask", SqlDbType.Int );
          SqlParameter paramLockTimeOut = cmd.Parameters.Add( "@@LockTimeOut", SqlDbType.Int );
          SqlParameter paramOverride = cmd.Parameters.Add( "@@OverrideLock", SqlDbType.VarChar, 1 );
          SqlParameter paramLockedByHost = cmd.Parameters.Add( "@@LockedByHost", SqlDbType.VarChar, 128 );

          paramLockedByHost.Direction = ParameterDirection.Output;

          paramObjectId.Value = new Guid( objectId );
          paramLockLevel.Value = lockInfo.LockLevelCode;
          paramLockType.Value = lockInfo.LockType;
          paramLockTypeName.Value = lockInfo.LockTypeName;
          // Booleans and the Override option flag are sent as 'Y'/'N' single characters, matching
          // the VarChar(1) parameters.
          paramIsPermanent.Value = lockInfo.IsPermanent ? "Y" : "N";

          paramMask.Value = lockInfo.LockTypeMask;
          paramLockTimeOut.Value = 60;
          paramOverride.Value = (options & NxLockOptions.Override) != 0 ? "Y" : "N";

          cmd.ExecuteNonQuery();

          if( lockedByInfo != null )
          {
            lockedByInfo.WorkstationName = CxUtils.ToString( paramLockedByHost.Value );
          }

          result = Convert.ToInt32( param.Value ) > 0;
        }
        finally
        {
          cmd.Dispose();
        }
      }
      return result;
    }

    /// <summary>
    /// Releases the lock identified by object id, lock level and lock type through sp_UnLockObject.
    /// It reads no return value, so the caller learns of failure only through an exception.
    /// </summary>
    protected override void InternalUnLockObject( string objectId, CxLockAbstract lockInfo, NxLockOptions options )
    {
      lock( m_Connection )
      {
        SqlConnection connection = (SqlConnection)m_Connection.GetConnection();
        SqlCommand cmd = new SqlCommand();
        try
        {
          cmd.Connection = connection;
          if( m_Connection.Transaction != null )
          {
            cmd.Transaction = (SqlTransaction)m_Connection.Transaction;
          }
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.CommandText = "sp_UnLockObject";

          SqlParameter param;
          param = cmd.Parameters.Add( "@@ObjectId", SqlDbType.UniqueIdentifier );
          SqlParameter paramLockLevel = cmd.Parameters.Add( "@@LockLevel", SqlDbType.VarChar, 1 );
          SqlParameter paramLockType = cmd.Parameters.Add( "@@LockTypeId", SqlDbType.Int );

          param.Value = new Guid( objectId );
          paramLockLevel.Value = lockInfo.LockLevelCode;
          paramLockType.Value = lockInfo.LockType;

          cmd.ExecuteNonQuery();
        }
        finally
        {
          cmd.Dispose();
        }
      }
    }

    protected override bool GetIsObjectLockSupported()
    {
      return true;
    }

    protected string GetWhereCondition( string[] fieldArray )
    {
      string whereCond = "";
      for( int i = 0; i < fieldArray.Length; i++ )
      {
        whereCond = whereCond + ( whereCond.Length > 0 ? " AND " : "" ) +
                    fieldArray[i] + " = @" + i;
      }
      return whereCond;
    }

    /// <summary>
    /// Returns column names in the table's own column order, not in includedFields order. A null
    /// includedFields selects every column. The type and size arrays used by the write helpers are
    /// indexed by position in this list.
    /// </summary>
    protected ArrayList GetIncludedList( DataRow row, string[] includedFields )
    {
      ArrayList fieldNames = new ArrayList();
      foreach(DataColumn column in row.Table.Columns )
      {
        if( includedFields == null || Array.IndexOf( includedFields, column.ColumnName ) >= 0 )
        {
          fieldNames.Add( column.ColumnName );
        }
      }
      return fieldNames;
    }

    protected int InsertRecord( string tableName, DataRow row, string[] includedFields, SqlDbType[] sqlTypes, int[] sizes )
    {
        ArrayList fieldNames = GetIncludedList( row, includedFields );
        string fieldList = "";
        string paramList = "";
        for( int i = 0; i < fieldNames.Count; i++ )
        {
          string fieldName = (string)fieldNames[i];
          fieldList = fieldList + (fieldList.Length > 0 ? ", " : "") + fieldName;
          paramList = paramList + (paramList.Length > 0 ? ", " : "") + "@" + i;
        }
      
        SqlParameter[] cmdParams = new SqlParameter[fieldNames.Count];
        for( int i = 0; i < fieldNames.Count; i++ )
        {
            string fieldName = (string)fieldNames[i];
            cmdParams[i] = CreateSqlParameter( "@" + i, sqlTypes[i], sizes[i], row[fieldName] );
        }
        return ExecCommand( "INSERT INTO " + tableName + " (" + fieldList + ") VALUES (" + paramList + ")", cmdParams );
    }
    protected int InsertRecord( string tableName, DataRow row, SqlDbType[] sqlTypes, int[] sizes )
    {
      return InsertRecord( tableName, row, null, sqlTypes, sizes );
    }

    protected int UpdateRecord( string tableName, DataRow row, string[] pkFields, string[] includedFields, SqlDbType[] sqlTypes, int[] sizes )
    {
        ArrayList updFieldNames = GetIncludedList( row, includedFields );
        string updFields = "";
        SqlParameter[] cmdParams = new SqlParameter[updFieldNames.Count];
        int cnt = 0;
        for( int i = pkFields.Length; i < updFieldNames.Count; i++ )
        {
          string updFieldName = (string)updFieldNames[i];
          updFields = updFields + (updFields.Length > 0 ? ", " : "") + updFieldName + " = @" + cnt;
          cmdParams[cnt] = CreateSqlParameter( "@" + cnt, sqlTypes[i], sizes[i], row[updFieldName] );
          cnt++;
        }
      
        string whereCode = "";
        for( int i = 0; i < pkFields.Length; i++ )
        {
          // Key parameters reuse sqlTypes[i] and sizes[i] from index 0, which lines up only while
          // the key columns lead the list.
          cmdParams[cnt] = CreateSqlParameter( "@" + cnt, sqlTypes[i], sizes[i], row[pkFields[i]] );
          if( i > 0 )
          {
            whereCode += " AND ";
          }
          whereCode = whereCode + pkFields[i] + "= @" + cnt;
          cnt++;
        }
        return ExecCommand( "UPDATE " + tableName + " SET " + updFields + " WHERE " + whereCode, cmdParams );
    }

    protected int UpdateRecord( string tableName, DataRow row, string[] pkFields, SqlDbType[] sqlTypes, int[] sizes )
    {
      return UpdateRecord( tableName, row, pkFields, null, sqlTypes, sizes );
    }

    protected int DeleteRecord( string tableName, DataRow row, string[] pkFields, SqlDbType[] sqlTypes, int[] sizes )
    {
      SqlParameter[] cmdParams = new SqlParameter[pkFields.Length];
      for( int i = 0; i < pkFields.Length; i++ )
      {
        cmdParams[i] = CreateSqlParameter( "@" + i, sqlTypes[i], sizes[i], row[pkFields[i]] );
      }
      return ExecCommand( "DELETE FROM " + tableName + " WHERE " + GetWhereCondition( pkFields ), cmdParams );
    }

    protected internal override DataTable ReadClassesTable()
    {
      // Application_Cd and Is_Hidden are selected explicitly before the wildcard columns, because
      // c.* and a.* bring in same-named columns.
      return GetQueryResult(
        "SELECT a.Application_Cd AS Application_Cd,        c.Is_Hidden AS Is_Hidden,        c.*, a.*   FROM Classes c, Applications a  WHERE c.Application_Cd = a.Application_Cd" );
    }

    protected internal override DataTable ReadClassInheritanceTable()
    {
      return GetQueryResult(
                             "SELECT ci.*   FROM Class_Inheritance ci" +
                             "  ORDER BY ci.Class_Cd, ci.Ancestor_Sqk" );
    }

    protected internal override DataTable ReadPropertiesTable()
    {
      return GetQueryResult(
        "SELECT pc.Property_Class_Cd AS Property_Class_Cd,        p.*, pc.*   FROM Properties p, Property_Classes pc  WHERE p.Property_Class_Cd = pc.Property_Class_Cd" );
    }

    protected internal override DataTable ReadLookupLocationTable()
    {
      return GetQueryResult(
        "SELECT l.*   FROM Lookup_Locations l" );
    }

    protected internal override DataTable ReadActionsTable()
    {
      return GetQueryResult(
        "SELECT ag.Action_Group_Cd AS Action_Group_Cd,        a.*, ag.*   FROM Actions a, Action_Groups ag  WHERE a.Action_Group_Cd = ag.Action_Group_Cd  ORDER BY a.Action_Cd" );
    }

    protected internal override DataTable ReadClassActionsTable()
    {
      return GetQueryResult(
        "SELECT a.Action_Cd AS Action_Cd,        ag.Action_Group_Cd AS Action_Group_Cd,        a.*, ca.*, ag.*   FROM Actions a, Class_Actions ca, Action_Groups ag  WHERE a.Action_Cd = ca.Action_Cd    AND a.Action_Group_Cd = ag.Action_Group_Cd" );
    }

    protected internal override DataTable ReadApplicationActionsTable()
    {
      return GetQueryResult(
        "SELECT a.Action_Cd AS Action_Cd,        ag.Action_Group_Cd AS Action_Group_Cd,        a.*, aa.*, ag.*   FROM Actions a, Application_Actions aa, Action_Groups ag  WHERE a.Action_Cd = aa.Action_Cd    AND a.Action_Group_Cd = ag.Action_Group_Cd" );
    }

    protected internal override DataTable ReadApplicationsTable()
    {
      // Only applications with Is_Hidden = 'N' are returned, sorted by code.
      return GetQueryResult(
        "SELECT a.*   FROM Applications a  WHERE a.Is_Hidden = 'N'  ORDER BY a.Application_Cd" );
    }

    protected internal override DataTable ReadConsoleAttrTable( string consoleCd )
    {
      // The console code is bound as VarChar(50) parameter @0, not concatenated into the SQL.
      string sql = "SELECT ca.*   FROM Gui_Console_Attrs ca  WHERE ca.Gui_Console_Cd = @0  ORDER BY ca.Gui_Console_Attr_Cd";
      SqlParameter[] cmdParams = new SqlParameter[] { CreateSqlParameter("@0", SqlDbType.VarChar, 50, consoleCd ) };
      return GetQueryResult(sql, cmdParams, false );
    }

    protected internal override DataTable ReadConsoleAttrValuesTable( string consoleCd )
    {
      string sql = "SELECT av.*   FROM Gui_Console_Attr_Values av  WHERE av.Gui_Console_Cd = @0";
      SqlParameter[] cmdParams = new SqlParameter[] { CreateSqlParameter("@0", SqlDbType.VarChar, 50, consoleCd ) };
      return GetQueryResult(sql, cmdParams, false );
    }

    protected internal override DataTable ReadDomainsTable()
    {
      return GetQueryResult(
        "SELECT d.*   FROM Domain_Values d  ORDER BY d.Domain_Cd, d.Domain_Value_Sqk, d.Domain_Value_Name" );
    }

    protected internal override int InsertReferenceRecord( DataRow row )
    {
      // The four types and sizes line up with the columns that GetIncludedList picks from
      // m_ObjRefAllFields, in table column order.
      return InsertRecord( "Object_References", row, m_ObjRefAllFields,
        new SqlDbType[]{ SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.VarChar, SqlDbType.UniqueIdentifier },
        new int[]{ 16, 50, 50, 16 } );
    }

    protected internal override int UpdateReferenceRecord( DataRow row )
    {
      return UpdateRecord( "Object_References", row, m_ObjRefPkFields, m_ObjRefAllFields,
        new SqlDbType[]{SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.VarChar,
                     SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.VarChar, 
                     SqlDbType.UniqueIdentifier},
        new int[]{ 16, 50, 50, 16, 50, 16 } );
    }

    protected internal override int DeleteReferenceRecord( DataRow row )
    {
      return DeleteRecord( "Object_References", row, m_ObjRefPkFields, 
        new SqlDbType[]{SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.VarChar },
        new int[]{ 16, 50, 50 } );
    }

    protected internal override int InsertObjectRecord( DataRow row )
    {
      // No included-field list is passed, so every column of the row's table is inserted. The nine
      // types and sizes are matched positionally and must follow that table's column order. The
      // Image column gets Int32.MaxValue as its size.
      return InsertRecord( "Objects", row, 
        new SqlDbType[]{SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.UniqueIdentifier, SqlDbType.VarChar, 
                     SqlDbType.Int, SqlDbType.DateTime, SqlDbType.DateTime, SqlDbType.Char, SqlDbType.Image},
        new int[]{ 16, 50, 16, 100, 4, 8, 8, 1, Int32.MaxValue } );
    }

    protected internal override int UpdateObjectRecord( DataRow row )
    {
      // Updates use all columns with m_ObjectPkFields as the key. The leading key columns are
      // excluded from SET by UpdateRecord.
      return UpdateRecord( "Objects", row, m_ObjectPkFields,
        new SqlDbType[]{SqlDbType.UniqueIdentifier, SqlDbType.VarChar, SqlDbType.UniqueIdentifier, SqlDbType.VarChar, 
                     SqlDbType.Int, SqlDbType.DateTime, SqlDbType.DateTime, SqlDbType.Char,
                     SqlDbType.Image},
        new int[]{ 16, 50, 16, 100, 4, 8, 8, 1, Int32.MaxValue } );
    }

    protected internal override int DeleteObjectRecord( DataRow row )
    {
      // Objects is deleted by a single GUID key, so one type and one size suffice.
      return DeleteRecord( "Objects", row,  m_ObjectPkFields,
        new SqlDbType[]{SqlDbType.UniqueIdentifier },
        new int[]{ 16 } );
    }

    /// <summary>
    /// Returns the chain from the application down to the object. Example: C's parent is B, B's
    /// parent is A, A has no parent, and the application is "APP". The collected list [C, B, A,
    /// APP] is reversed to [APP, A, B, C]. If the object is missing, only its id comes back.
    /// </summary>
    protected internal override string[] GetObjectPath( string id )
    {
      ArrayList path = new ArrayList();
      path.Add( id );

      string objId = id;
      DataTable table;
      SqlParameter param;

      // Each pass runs one query for the current object's parent. The walk stops at a row whose
      // Parent_Id converts to an empty string (DBNull.ToString is empty) or when the id is not
      // found. A Parent_Id cycle would keep this loop running.
      while(true)
      {
        param = new SqlParameter( "@0", SqlDbType.UniqueIdentifier );
        param.Value = new Guid( objId );
        
        table = GetQueryResult( 
          @"SELECT Parent_Id
  FROM Objects
 WHERE Object_Id = @0", new SqlParameter[] { param }, false );
        if( table.Rows.Count > 0 )
        {
          objId = table.Rows[0]["Parent_Id"].ToString();
          if( CxUtils.IsEmpty( objId ) )
          {
            break;
          }
          else
          {
            path.Add( objId );
          }
        }
        else
        {
          break;
        }
      }

      param = new SqlParameter( "@0", SqlDbType.UniqueIdentifier );
      param.Value = new Guid( id );
      // The application code is looked up from the starting object's class, not the root's.
      table = GetQueryResult( 
        @"SELECT c.Application_Cd
  FROM Classes c, Objects o
 WHERE o.Class_Cd = c.Class_Cd
   AND o.Object_Id = @0", new SqlParameter[] { param }, false );

      try
      {
        if( table.Rows.Count > 0 )
        {
          path.Add( table.Rows[0]["Application_Cd"].ToString() );
        }
      }
      finally
      {
        table.Dispose();
      }

      if( path.Count > 0 )
      {
        string[] arrPath = new String[path.Count];
        for( int i = 0; i < path.Count; i++ )
        {
          // Writing from the end reverses the list, so the collected leaf-to-root order becomes
          // root-first.
          arrPath[path.Count - i - 1] = path[i].ToString();
        }
        return arrPath;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Returns the Object_Name values of direct children only, not of deeper descendants. An object
    /// with no children gives an empty list.
    /// </summary>
    public override IList GetUsedObjectsNames( string id )
    {
      IList hier = new ArrayList();
      SqlParameter param;
      param = new SqlParameter( "@0", SqlDbType.UniqueIdentifier );
      param.Value = new Guid( id );
      DataTable objsTable = GetQueryResult( 
        @"SELECT Object_Name
  FROM Objects
 WHERE Parent_Id = @0", new SqlParameter[] { param }, false );

      foreach( DataRow row in objsTable.Rows )
        hier.Add( row[ "Object_Name" ].ToString() );

      objsTable.Dispose();
      return hier;
    }

    /// <summary>
    /// Lists the distinct objects that reference the given id. The result is null rather than an
    /// empty array when nothing refers to it.
    /// </summary>
    protected internal override string[] FindReferences( string id )
    {
      string[] arrRes = null;
      DataTable table = GetQueryResult( 
        @"SELECT DISTINCT Object_Id
  FROM Object_References
 WHERE Ref_Object_Id = @0", new SqlParameter[] { CreateSqlParameter( "@0", SqlDbType.UniqueIdentifier, 16, new Guid(id) ) }, false ); 
      try
      {
        if( table.Rows.Count > 0 )
        {
          arrRes = new string[table.Rows.Count];
          for( int i = 0; i < table.Rows.Count; i++ )
          {
            arrRes[i] = table.Rows[i]["Object_Id"].ToString();
          }
        }
      }
      finally
      {
        table.Dispose();
      }
      return arrRes;
    }

    /// <summary>
    /// Streams every reference row and keeps only rows whose Ref_Object_Id string form is a key in
    /// objects. Keys must therefore match Guid.ToString output. The output table names its columns
    /// RefObjectId and ObjectId, in the same order as the SELECT.
    /// </summary>
    protected internal override DataTable FindReferencesAll( IDictionary objects )
    {
      string sql = @"SELECT DISTINCT Ref_Object_Id, Object_Id
  FROM Object_References
 ORDER BY Ref_Object_Id ";
      IDataReader reader = null;
      DataTable table = new DataTable();
      table.Columns.Add( "RefObjectId", typeof(Guid) );
      table.Columns.Add( "ObjectId", typeof(Guid) );
      try
      {
        reader = GetQueryResultReader( sql, null, false );
        object[] values = new object[2];
        while( reader.Read() )
        {
          if( objects.Contains( reader[0].ToString() ) )
          {
            // GetValues fills the reused two-slot array. Rows.Add copies those values into a new
            // row, so reusing the array on the next read is fine.
            reader.GetValues( values );
            table.Rows.Add( values );
          }
        }
      }
      finally
      {
        // Closing the reader in finally releases the connection for later commands even when
        // filtering throws.
        if( reader != null )
          reader.Close();
      }
      return table;
    }

    /// <summary>
    /// Sets Modification_Date on one object. A non-GUID id throws before any SQL runs.
    /// </summary>
    protected internal override void UpdateObjectModificationDate( string id, DateTime date )
    {
      string sql = "UPDATE Objects SET Modification_Date = @0 WHERE Object_Id = @1"; 
      SqlParameter[] cmdParams = new SqlParameter[2] 
        { 
          CreateSqlParameter("@0", SqlDbType.DateTime, 8, date), 
          CreateSqlParameter("@1", SqlDbType.UniqueIdentifier, 16, new Guid( id )  ) 
        };
      ExecCommand( sql, cmdParams );
    }

    /// <summary>
    /// The -1 size falls below the size &gt; 0 test, so the parameter keeps its default size.
    /// </summary>
    private SqlParameter CreateSqlParameter( string paramName, SqlDbType sqlType, object paramValue )
    {
      return CreateSqlParameter( paramName, sqlType, -1, paramValue );
    }

    private SqlParameter CreateSqlParameter( string paramName, SqlDbType sqlType, int size, object paramValue )
    {
      SqlParameter cmdParam = new SqlParameter();
      cmdParam.ParameterName = paramName;
      cmdParam.SqlDbType = sqlType;
      if( size > 0 )
      {
        cmdParam.Size = size;
      }
      
      // Null and DBNull both become DBNull.Value, so nullable DataRow columns are written as SQL
      // NULL.
      if( paramValue == null || paramValue == DBNull.Value )
      {
        cmdParam.Value = DBNull.Value;
      }
      else if( sqlType == SqlDbType.UniqueIdentifier && !(paramValue is Guid) )
      {
        cmdParam.Value = new Guid( paramValue.ToString() );
      }
      else
      {
        cmdParam.Value = paramValue;
      }
      return cmdParam;
    }

		/// <summary>
		/// Removes every lock row for the object in one statement, whatever its level or type,
		/// without going through sp_UnLockObject or taking the connection monitor.
		/// </summary>
		protected internal override void DeleteObjectLocks( string objectId )
		{
			string sql = "DELETE FROM Object_Locks WHERE Object_Id = @0";
			SqlParameter param = CreateSqlParameter( "@0", SqlDbType.UniqueIdentifier, 16, new Guid( objectId ) );
			ExecCommand( sql, new SqlParameter[] { param } );
		}
  }
}
