/*
 * Implements repository reading and writing against Oracle on top of CxAbstractRepositoryReader.
 * Metadata and object tables are read with SQL text built here and run through the base helpers
 * GetQueryResult and GetQueryResultReader. Object and reference rows are written by generic
 * Insert/Update/DeleteRecord helpers that turn a DataRow's columns into positional ":n" parameters
 * for ExecCommand. Object locks go through the sp_GetIsObjectAvailable, sp_LockObject and
 * sp_UnLockObject stored procedures, each run while holding a monitor on the shared m_Connection.
 * Every GUID string sent as a Raw parameter is first reordered into bytes by GetValidGuidByte, and
 * GUID columns read back are passed through rawtoguid in the SELECT.
 */
using System;
using System.Collections;
using System.Data;

using System.Data.OracleClient;

using DalvoTra.Data.NetProvider;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// Oracle flavour of the repository reader; the base class owns the connection (m_Connection)
	/// and the query/command helpers, while this class supplies the Oracle SQL, parameter types and
	/// byte layout for GUID keys.
	/// </summary>
	internal class CxOracleRepositoryReader : CxAbstractRepositoryReader
	{
		//---------------------------------------------------------------------
		protected CxOracleRepositoryReader() {}
		//---------------------------------------------------------------------
		public CxOracleRepositoryReader( string connectionString ) 
			: base( connectionString )
		{
		} 
		//---------------------------------------------------------------------
		private OracleParameter[] CreateConditionParams( string appCode, 
			string parentObjectId, string objectId )
		{	
			// Builds the parameter slots that match the condition chosen by GetSqlObjectCondition:
			// ":1" always holds the application code, and ":2" exists only when a parent or object
			// id is part of the filter.
			if( CxUtils.IsEmpty(parentObjectId ) )
			{
				// With neither id set, the condition has no ":2" placeholder, so only the
				// application code parameter is created.
				if( CxUtils.IsEmpty( objectId ) )
				{
					return new OracleParameter[] 
					{
						new OracleParameter( ":1", 
						OracleType.VarChar, 
						50 )
					};
				}
					
				return new OracleParameter[] 
				{
					new OracleParameter( ":1", 
					OracleType.VarChar, 
					50 ),
					new OracleParameter( ":2", OracleType.VarChar )
				};
			}
				
			return new OracleParameter[] 
			{
				new OracleParameter( ":1", 
				OracleType.VarChar, 
				50 ),
				new OracleParameter( ":2", OracleType.VarChar )
			};
		}
		//---------------------------------------------------------------------
		private object[] CreateParamValues( string appCode, 
			string parentObjectId, string objectId )
		{	
			// Must pick its case in the same order as CreateConditionParams and
			// GetSqlObjectCondition, because ReadObjectsTable copies these values into those
			// parameters by position.
			if( CxUtils.IsEmpty(parentObjectId ) )
			{
				if( CxUtils.IsEmpty( objectId ) )
				{
					return new object[] { appCode };
				}
					
				return new object[] { appCode, objectId };
			}
				
			// A non-empty parent id takes precedence, so objectId is ignored whenever
			// parentObjectId is set.
			return new object[] { appCode, parentObjectId };
		}
		//---------------------------------------------------------------------
		protected string GetSqlObjectCondition( string appCode, 
			string parentObjectId, 
			string objectId )
		{	
			// Chooses one of three filters: root objects (no parent), a single object by id, or
			// the direct children of a parent. For example, parentObjectId empty and objectId "X"
			// gives "rawtoguid(o.Object_Id) = :2" with ":2" bound to "X".
			if( CxUtils.IsEmpty(parentObjectId ) )
			{
				if( CxUtils.IsEmpty( objectId ) )
				{
					return "o.Parent_Id IS NULL";	
				}
					
				return "rawtoguid(o.Object_Id) = :2";
			}
				
			return "rawtoguid(o.Parent_Id) = :2";
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadObjectsTable( string appCode,
			string parentObjectId, 
			string objectId,
			bool loadAllChildren )
		{
			// Joins each object to its class and adds two correlated counts: all direct children,
			// and only those children whose class has Is_Hidden = 'N'. The id columns are passed
			// through rawtoguid and aliased back to their own names, so callers read them under
			// the usual column names.
			string sql = "SELECT rawtoguid(o.OBJECT_ID) OBJECT_ID" +
				", o.CLASS_CD" +
				", rawtoguid(o.PARENT_ID) PARENT_ID" +
				", o.OBJECT_NAME" +
				", o.OBJECT_SQK" +
				", o.CREATION_DATE" +
				", o.MODIFICATION_DATE" +
				", o.INVALID_STATE" +
				", o.PROPERTY_VALUES" +
				", c.Class_Name" + 
				", (SELECT COUNT(1) FROM Objects o1 WHERE o1.Parent_Id = o.Object_Id)" +
				" AS Children_Count" +
				", (SELECT COUNT(1) FROM Objects o2, Classes c2 WHERE o2.Parent_Id = o.Object_Id" +
					" AND o2.Class_Cd = c2.Class_Cd"  +
					" AND c2.Is_Hidden = 'N')" +
					" AS Visible_Children_Count" +
				" FROM Objects o, Classes c" +
				" WHERE o.Class_Cd = c.Class_Cd" +
				" AND c.Application_Cd = :1" +
				" AND " + GetSqlObjectCondition( appCode, parentObjectId, objectId );

			// Parameters and values come from two helpers that branch on the same inputs, so both
			// arrays have the same length and order; the loop below pairs them by index.
			OracleParameter[] sqlparams = CreateConditionParams( appCode, 
				parentObjectId, 
				objectId );
				
			object[] paramValues = CreateParamValues( appCode,
				parentObjectId, 
				objectId );

			// The loop runs over sqlparams.Length, so paramValues must have at least that many
			// entries; both helpers return one entry without a parent or object id and two with
			// one.
			for( int i = 0; i != sqlparams.Length; i++ )
			{
				sqlparams[i].Value = paramValues[i];
			}
			DataTable result = GetQueryResult( sql, sqlparams, false );

			return result;
		}
		//---------------------------------------------------------------------
		protected override bool InternalGetIsObjectAvailable( string objectId, 
			CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options )
		{
			bool result = false;
			//------------------------------------------------------------------
			lock(( CxAbstractNetConnection )m_Connection )
			{
				OracleConnection cnn = ( OracleConnection )m_Connection.GetConnection();
				using( OracleCommand cmd = new OracleCommand() )
				{
					cmd.Connection = cnn;
					// Enlists the command in the connection's current transaction when one is
					// open, so the check sees that transaction's uncommitted lock rows.
					if( m_Connection.Transaction != null )
					{
						cmd.Transaction = ( OracleTransaction )m_Connection.Transaction;
					}
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "sp_GetIsObjectAvailable";
				
					// Parameters are added and bound by name to the stored procedure's arguments;
					// the return value carries the availability result.
					OracleParameter pReturnValue = cmd.Parameters.Add( 
						"RETURN_VALUE", OracleType.Number );
					pReturnValue.Direction = ParameterDirection.ReturnValue;
					OracleParameter pObjId = cmd.Parameters.Add( 
						"ObjectId", OracleType.Raw );
					OracleParameter pLockTypeMask = cmd.Parameters.Add( 
						"LockTypeMask", OracleType.Number );
					OracleParameter pTestOption = cmd.Parameters.Add( 
						"LockTimeOut", OracleType.Number );
					OracleParameter pLockedByHost = cmd.Parameters.Add( 
						"LockedByHost", OracleType.VarChar, 128 );
					pLockedByHost.Direction = ParameterDirection.Output;
		
					pObjId.Value = GetValidGuidByte( objectId );
					pLockTypeMask.Value = lockInfo.LockTypeMask;
					// The lock timeout is fixed at 60 whatever options are passed in.
					pTestOption.Value = 60;
				
					cmd.ExecuteNonQuery();

					// The output host name is copied only when the caller supplied a holder to
					// receive it.
					if( lockedByInfo != null )
					{
						lockedByInfo.WorkstationName = CxUtils.ToString( pLockedByHost.Value );
					}

					// Any positive return value counts as available, so 0 and negative codes both
					// mean the object is not available.
					result = ( Convert.ToInt32( pReturnValue.Value ) > 0 );
				}
			}
			return result;
		}
		//---------------------------------------------------------------------
		protected override bool InternalLockObject( string objectId, 
			CxLockAbstract lockInfo, CxLockerInfo lockedByInfo, NxLockOptions options )
		{
			bool result = false;
			lock(( CxAbstractNetConnection )m_Connection )
			{
				OracleConnection cnn = ( OracleConnection )m_Connection.GetConnection();
				// Opens the connection lazily if it is not already open before the lock procedure
				// runs.
				if( cnn.State != ConnectionState.Open )
				{
					cnn.Open();
				}
				using( OracleCommand cmd = new OracleCommand() )
				{
					cmd.Connection = cnn;
					if( m_Connection.Transaction != null )
					{
						cmd.Transaction = ( OracleTransaction )m_Connection.Transaction;
					}
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "sp_LockObject";
					
					OracleParameter pObjId = cmd.Parameters.Add( 
						"ObjectId", OracleType.Raw );
					OracleParameter pLockLevel = cmd.Parameters.Add( 
						"LockLevel", OracleType.VarChar, 1 );
					OracleParameter pLockType = cmd.Parameters.Add( 
						"LockTypeId", OracleType.Number );
					OracleParameter pLockTypeName = cmd.Parameters.Add( 
						"LockTypeName", OracleType.VarChar, 20 );
					OracleParameter pIsPermanent = cmd.Parameters.Add( 
						"IsPermanent", OracleType.VarChar, 1 );
					OracleParameter pLockTypeMask = cmd.Parameters.Add( 
					"LockTypeMask", OracleType.Number );
					OracleParameter pTestOption = cmd.Parameters.Add( 
						"LockTimeOut", OracleType.Number );
					OracleParameter pOverrideLock = cmd.Parameters.Add( 
						"OverrideLock", OracleType.VarChar, 1 );
					OracleParameter pLockedByHost = cmd.Parameters.Add( 
						"LockedByHost", OracleType.VarChar, 128 );
					pLockedByHost.Direction = ParameterDirection.Output;
					OracleParameter pIsObjAvailable = cmd.Parameters.Add( 
						"IsObjAvailable", OracleType.Number );
					pIsObjAvailable.Direction = ParameterDirection.Output;
		
					pObjId.Value = GetValidGuidByte( objectId );
					pLockLevel.Value = lockInfo.LockLevelCode;
					pLockType.Value = lockInfo.LockType;
					pLockTypeName.Value = lockInfo.LockTypeName;
					// The procedure expects Y/N flags, so booleans and option bits are mapped to
					// "Y" or "N" text.
					pIsPermanent.Value = ( lockInfo.IsPermanent ? "Y" : "N" );
					pLockTypeMask.Value = lockInfo.LockTypeMask;
					pTestOption.Value = 60;
					// Override is taken from the NxLockOptions bit mask; any other bits in options
					// have no effect on this call.
					pOverrideLock.Value = 
						( options & NxLockOptions.Override ) != 0  ? "Y" : "N";
		
					cmd.ExecuteNonQuery();

					if( lockedByInfo != null )
					{
						lockedByInfo.WorkstationName = CxUtils.ToString( pLockedByHost.Value );
					}
					// Success is read from the IsObjAvailable output parameter, not from a return
					// value as in the availability check.
					result = ( Convert.ToInt32( pIsObjAvailable.Value ) > 0 );
				}
			}
			return result;
		}
		//---------------------------------------------------------------------
		protected override void InternalUnLockObject( string objectId, 
			CxLockAbstract lockInfo, NxLockOptions options )
		{
			// Unlocking sends only the object, lock level and lock type; the same monitor and
			// transaction enlistment as the locking calls apply.
			lock(( CxAbstractNetConnection )m_Connection )
			{
				OracleConnection cnn = ( OracleConnection )m_Connection.GetConnection();
				if( cnn.State != ConnectionState.Open )
				{
					cnn.Open();
				}
				using( OracleCommand cmd = new OracleCommand() )
				{
					cmd.Connection = cnn;
					if( m_Connection.Transaction != null )
					{
						cmd.Transaction = ( OracleTransaction )m_Connection.Transaction;
					}
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "sp_UnLockObject";
					
					OracleParameter pObjId = cmd.Parameters.Add( "ObjectId", 
						OracleType.Raw );
					OracleParameter pLockLevel = cmd.Parameters.Add( "LockLevel", 
						OracleType.VarChar, 1 );
					OracleParameter pLockType = cmd.Parameters.Add( "LockTypeId", 
						OracleType.Number );

					pObjId.Value = GetValidGuidByte( objectId );
					pLockLevel.Value = lockInfo.LockLevelCode;
					pLockType.Value = lockInfo.LockType;

					cmd.ExecuteNonQuery();
				}
			}
		}
		//---------------------------------------------------------------------
		protected override bool GetIsObjectLockSupported()
		{
			// This provider reports that object locking is available, which allows the base class
			// to use the lock overrides above.
			return true;
		}
		//---------------------------------------------------------------------
		protected string GetWhereCondition( string[] fieldArray  )
		{
			// Joins "field = :i" terms with AND, numbering parameters from 0 by array position.
			// For example, {"A", "B"} gives "A = :0 AND B = :1"; an empty array gives an empty
			// string.
			string whereClause = "";
			for( int i = 0; i < fieldArray.Length; i++ )
			{
				whereClause = whereClause + 
					( whereClause.Length > 0 ? " AND " : "" ) + 
					fieldArray[i] + " = :" + i.ToString();
			}

			return whereClause;
		}
		//---------------------------------------------------------------------
		protected ArrayList GetIncludedList( DataRow row, 
			string[] includedFields )
		{
			// Collects column names in the table's column order, not in the order of
			// includedFields; a null includedFields keeps every column.
			ArrayList result = new ArrayList();

			foreach( DataColumn c in row.Table.Columns )
			{
				if( includedFields == null ||
					Array.IndexOf( includedFields, c.ColumnName ) >= 0 )
				{
					result.Add( c.ColumnName );
				}
			}

			return result;
		}
		//---------------------------------------------------------------------
		protected int InsertRecord( string tableName, 
			DataRow row, string[] includedFields,
			OracleType[] sqlTypes, int[] sizes )
		{
			// Column i of the included list is bound to parameter ":i" with sqlTypes[i] and
			// sizes[i], so both arrays must follow the table's column order and have at least as
			// many entries as included columns.
			ArrayList includedList = GetIncludedList( row, includedFields );

			string colList = "";
			string valList = "";
			string colName;
			OracleParameter[] pars = new OracleParameter[includedList.Count];
			for( int i = 0; i < includedList.Count; i++ )
			{
				colName = ( string )includedList[i];
				colList = colList + ( colList.Length > 0 ? ", " : "" ) + colName;
				valList = valList + 
					( valList.Length > 0 ? ", " : "" ) + ":" + i.ToString();
				// Each placeholder takes its value from the row's current value for that column;
				// nulls become DBNull in CreateSqlParameter.
				pars[i] = CreateSqlParameter( ":" + i.ToString(), 
					sqlTypes[i], sizes[i], row[colName] );
			}

			return ExecCommand( "INSERT INTO " + tableName + " (" + colList + 
				") VALUES (" + valList + ")", pars );
		}
		//---------------------------------------------------------------------
		protected int InsertRecord( string tableName, 
			DataRow row,
			OracleType[] sqlTypes, int[] sizes )
		{
			// Passing null inserts every column of the row's table.
			return InsertRecord( tableName, row, null,
				sqlTypes, sizes );
		}

		//---------------------------------------------------------------------
		protected int UpdateRecord( string tableName, 
			DataRow row,
			string[] pkFields, string[] includedFields,
			OracleType[] sqlTypes, int[] sizes )
		{
			// The update relies on the first pkFields.Length included columns being the key
			// columns: the SET list starts after them, and the key parameters reuse sqlTypes and
			// sizes from positions 0 onward.
			ArrayList includedList = GetIncludedList( row, includedFields );

			string updList = "";
			string colName;
			OracleParameter[] pars = new OracleParameter[includedList.Count];
			int index = 0;
			// SET parameters are numbered from :0 in the order of non-key columns. For included
			// [Id, Name, Val] with key [Id], this gives "Name = :0, Val = :1", and the WHERE loop
			// below adds "Id= :2".
			for( int i = pkFields.Length; i < includedList.Count; i++ )
			{
				colName = ( string )includedList[i];
				updList = updList + 
					( updList.Length > 0 ? ", " : "" ) + colName + 
					" = :" + index.ToString();
				pars[index] = CreateSqlParameter( ":" + index.ToString(), 
					sqlTypes[i], sizes[i], row[colName] );
				index++;
			}

			// where
			string whereClause = "";
			// Key parameters continue the numbering after the SET parameters, so the pars array
			// (sized to the included column count) ends up filled exactly when every key column is
			// among the included ones.
			for( int i = 0; i < pkFields.Length; i++ )
			{
				pars[index] = CreateSqlParameter( ":" + index.ToString(), 
					sqlTypes[i], sizes[i], row[pkFields[i]] );
				if( i > 0 )
				{
					whereClause += " AND ";
				}
				whereClause = whereClause + pkFields[i] + "= :" + index.ToString();
				index++;
			}
			return ExecCommand( "UPDATE " + tableName + " SET " + updList + 
				" WHERE " + whereClause, pars );
		}
		//---------------------------------------------------------------------
		protected int UpdateRecord( string tableName, 
			DataRow row,
			string[] pkFields, 
			OracleType[] sqlTypes, int[] sizes )
		{
			// Passing null updates every non-key column of the row's table.
			return UpdateRecord( tableName, row, pkFields, null,
				sqlTypes, sizes );
		}
		//---------------------------------------------------------------------
		protected int DeleteRecord( string tableName, 
			DataRow row,
			string[] pkFields,
			OracleType[] sqlTypes, int[] sizes )
		{
			// Key i is bound to ":i" with sqlTypes[i] and sizes[i], matching the numbering
			// produced by GetWhereCondition.
			OracleParameter[] pars = new OracleParameter[pkFields.Length];
			for( int i = 0; i < pkFields.Length; i++ )
			{
				pars[i] = CreateSqlParameter( ":" + i.ToString(), 
					sqlTypes[i], sizes[i], row[pkFields[i]] );
			}

			return ExecCommand( "DELETE FROM " + tableName + 
				" WHERE " + GetWhereCondition( pkFields ), pars );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadClassesTable()
		{
			// Both Classes and Applications have Application_Cd and Is_Hidden columns, so these
			// are selected under explicit aliases ahead of the wildcard columns, naming which
			// table each value comes from.
			string sql = "SELECT a.Application_Cd AS Application_Cd" +
				", c.Is_Hidden AS Is_Hidden" +
				", c.*, a.*" +
				" FROM Classes c, Applications a" +
				" WHERE c.Application_Cd = a.Application_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadClassInheritanceTable()
		{
			// Ordered by class and ancestor sequence, so each class's ancestors appear together
			// and in sequence order.
			string sql = "SELECT ci.*" + 
				" FROM Class_Inheritance ci" +
				" ORDER BY ci.Class_Cd, ci.Ancestor_Sqk";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadPropertiesTable()
		{
			// Property_Class_Cd is aliased first because both joined tables carry it.
			string sql = "SELECT pc.Property_Class_Cd AS Property_Class_Cd" +
				", p.*, pc.*" +
				" FROM Properties p, Property_Classes pc" +
				" WHERE p.Property_Class_Cd = pc.Property_Class_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadLookupLocationTable()
		{
			string sql = "SELECT l.*" +
				" FROM Lookup_Locations l";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadActionsTable()
		{
			string sql = "SELECT ag.Action_Group_Cd AS Action_Group_Cd" +
				", a.*, ag.*" +
				" FROM Actions a, Action_Groups ag" +
				" WHERE a.Action_Group_Cd = ag.Action_Group_Cd" +
				" ORDER BY a.Action_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadClassActionsTable()
		{
			string sql = "SELECT a.Action_Cd AS Action_Cd" +
				", ag.Action_Group_Cd AS Action_Group_Cd" +
				", a.*, ca.*, ag.*" +
				" FROM Actions a, Class_Actions ca, Action_Groups ag" +
				" WHERE a.Action_Cd = ca.Action_Cd" +
				" AND a.Action_Group_Cd = ag.Action_Group_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadApplicationActionsTable()
		{
			string sql = "SELECT a.Action_Cd AS Action_Cd" +
				", ag.Action_Group_Cd AS Action_Group_Cd" +
				", a.*, aa.*, ag.*" +
				" FROM Actions a, Application_Actions aa, Action_Groups ag" +
				" WHERE a.Action_Cd = aa.Action_Cd" +
				" AND a.Action_Group_Cd = ag.Action_Group_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadApplicationsTable()
		{
			// Hidden applications (Is_Hidden other than 'N') are left out.
			string sql = "SELECT a.*" +
				" FROM Applications a" +
				" WHERE a.Is_Hidden = 'N'" +
				" ORDER BY a.Application_Cd";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadConsoleAttrTable( string consoleCd )
		{
			// The console code is bound as VarChar(50) parameter :0.
			string sql = "SELECT ca.*" +
				" FROM Gui_Console_Attrs ca" +
				" WHERE ca.Gui_Console_Cd = :0" +
				" ORDER BY ca.Gui_Console_Attr_Cd";

			OracleParameter[] sqlParams = new OracleParameter[1];
			sqlParams[0] = CreateSqlParameter( ":0", 
				OracleType.VarChar, 50, consoleCd );

			return GetQueryResult( sql, sqlParams, false );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadConsoleAttrValuesTable( string consoleCd )
		{
			// The value id column is passed through rawtoguid and aliased back to its own name;
			// the other columns are read as stored.
			string sql = "SELECT rawtoguid(av.Gui_Console_Attr_Value_Id) Gui_Console_Attr_Value_Id" +
				",av.Gui_Console_Cd" +
				", av.Attr_Type_Cd" +
				",av.Gui_Console_Attr_Cd" +
				",av.Application_Cd" +
				",av.Class_Cd" +
				",av.Action_Cd" +
				",av.Property_Class_Cd" +
				",av.Property_Cd" +
				",av.Attr_Value" +
				" FROM Gui_Console_Attr_Values av" +
				" WHERE av.Gui_Console_Cd = :0";

			OracleParameter[] sqlParams = new OracleParameter[1];
			sqlParams[0] = CreateSqlParameter( ":0", 
				OracleType.VarChar, 50, consoleCd );

			return GetQueryResult( sql, sqlParams, false );
		}
		//---------------------------------------------------------------------
		protected internal override DataTable ReadDomainsTable()
		{
			string sql = "SELECT d.*" +
				" FROM Domain_Values d" +
				" ORDER BY d.Domain_Cd, d.Domain_Value_Sqk, d.Domain_Value_Name";
			return GetQueryResult( sql );
		}
		//---------------------------------------------------------------------
		protected internal override int InsertReferenceRecord( DataRow row )
		{
			// Inserts only the reference columns named in m_ObjRefAllFields; the four types and
			// sizes (Raw 16, VarChar 50, VarChar 50, Raw 16) are matched to those columns in the
			// table's column order.
			return InsertRecord( "Object_References", row, 
				CxAbstractRepositoryReader.m_ObjRefAllFields,
				new OracleType[] { OracleType.Raw,
									 OracleType.VarChar, 
									 OracleType.VarChar, 
									 OracleType.Raw },
				new int[] { 16, 50, 50, 16 } );
		}
		//---------------------------------------------------------------------
		protected internal override int UpdateReferenceRecord( DataRow row )
		{
			// Keys come from m_ObjRefPkFields and must come first in the table's column order, as
			// UpdateRecord requires; the type array is then read by position for both SET and
			// WHERE parameters.
			return UpdateRecord( "Object_References", row, 
				CxAbstractRepositoryReader.m_ObjRefPkFields,
				CxAbstractRepositoryReader.m_ObjRefAllFields,
				new OracleType[] { OracleType.Raw,
									 OracleType.VarChar, 
									 OracleType.VarChar,
									 OracleType.Raw,
									 OracleType.VarChar,
									 OracleType.VarChar, 
									 OracleType.Raw },
				new int[] { 16, 50, 50, 16, 
								50, 16 } );
		}
		//---------------------------------------------------------------------
		protected internal override int DeleteReferenceRecord( DataRow row )
		{
			// Deletes by the reference key columns, using the first three type and size entries
			// for the three key parameters.
			return DeleteRecord( "Object_References", row, 
				CxAbstractRepositoryReader.m_ObjRefPkFields,
				new OracleType[] { OracleType.Raw,
									 OracleType.VarChar, 
									 OracleType.VarChar },
				new int[] { 16, 50, 50 } );
		}
		//---------------------------------------------------------------------
		protected internal override int InsertObjectRecord( DataRow row )
		{
			// Inserts every column of the row, so the nine types must match the Objects table's
			// column order. sizeof(Int32) is 4 and sizeof(Int64) is 8; the Blob size is
			// int.MaxValue.
			return InsertRecord( "Objects", row, 
				new OracleType[] { OracleType.Raw, 
									 OracleType.VarChar, 
									 OracleType.Raw, 
									 OracleType.VarChar,
									 OracleType.Number,
									 OracleType.DateTime,
									 OracleType.DateTime,
									 OracleType.Char,
									 OracleType.Blob },
				new int[] { 16, 50, 16, 100, sizeof(Int32), 
								sizeof(Int64), sizeof(Int64), 1, int.MaxValue } );
		}
		//---------------------------------------------------------------------
		protected internal override int UpdateObjectRecord( DataRow row )
		{
			// Uses the same column layout as the insert, with the key columns from
			// m_ObjectPkFields coming first.
			return UpdateRecord( "Objects", row, 
				CxAbstractRepositoryReader.m_ObjectPkFields,
				new OracleType[] { OracleType.Raw, 
									 OracleType.VarChar, 
									 OracleType.Raw, 
									 OracleType.VarChar,
									 OracleType.Number,
									 OracleType.DateTime,
									 OracleType.DateTime,
									 OracleType.Char,
									 OracleType.Blob },
				new int[] { 16, 50, 16, 100, sizeof(Int32), 
								sizeof(Int64), sizeof(Int64), 1, int.MaxValue } );
		}
		//---------------------------------------------------------------------
		protected internal override int DeleteObjectRecord( DataRow row )
		{
			// Objects is keyed by a single Raw(16) column.
			return DeleteRecord( "Objects", row, 
				CxAbstractRepositoryReader.m_ObjectPkFields,
				new OracleType[] { OracleType.Raw },
				new int[] { 16 } );
		}
		//---------------------------------------------------------------------
		protected internal override string[] GetObjectPath( string id )
		{
			// Collects ids from the object upward, one parent query per level, until a row has an
			// empty Parent_Id or no row is found.
			ArrayList pathBack = new ArrayList();
			pathBack.Add( id );

			DataTable dt;
			string mid = id;
			OracleParameter pathParam;
			while( true )
			{
				pathParam = new OracleParameter( ":0", 
					OracleType.Raw );
				pathParam.Value = GetValidGuidByte( mid );
				dt = GetQueryResult( "SELECT rawtoguid(Parent_Id) Parent_Id" +
					" FROM Objects" +
					" WHERE Object_Id = :0", 
					new OracleParameter[] { pathParam }, false );
				if( dt.Rows.Count > 0 )
				{
					// The next level's lookup uses the parent id just read. For example, C whose
					// parent is B, whose parent A has no parent, gives pathBack [C, B, A].
					mid = dt.Rows[0]["Parent_Id"].ToString();
					if( CxUtils.IsEmpty( mid ) )
					{
						break;
					}
					pathBack.Add( mid );
				}
				else
				{
					break;
				}
			}

			pathParam = new OracleParameter( ":0", 
				OracleType.Raw );
			pathParam.Value = GetValidGuidByte( id );
			// Looks up the application code of the starting object's class and appends it as the
			// topmost path element.
			dt = GetQueryResult( "SELECT c.Application_Cd" +
				" FROM Classes c, Objects o" +
				" WHERE o.Class_Cd = c.Class_Cd" +
				" AND o.Object_Id = :0",
				new OracleParameter[] { CreateSqlParameter( ":0", 
					OracleType.Raw, id ) }, false );
			try
			{
				if( dt.Rows.Count > 0 )
				{
					pathBack.Add( dt.Rows[0]["Application_Cd"].ToString() );
				}
			}
			finally
			{
				dt.Dispose();
			}
			if( pathBack.Count > 0 )
			{
				string[] path = new string[pathBack.Count];
				// Reverses the collected list so the path reads from the top down. For example,
				// [C, B, A, X] becomes [X, A, B, C], with the application code first and the
				// requested id last.
				for( int i = 0; i < pathBack.Count; i++ )
				{
					path[pathBack.Count-i-1] = pathBack[i].ToString();
				}
				return path;
			}
			else
			{
				return null;
			}
		}
		//---------------------------------------------------------------------
		public override IList GetUsedObjectsNames( string id )
		{
			ArrayList names = new ArrayList();

			OracleParameter objId = new OracleParameter( ":0", 
				OracleType.Raw );
			objId.Value = GetValidGuidByte( id );
			// Returns the names of the direct children only, not deeper descendants.
			DataTable dt = GetQueryResult( "SELECT Object_Name" +
				" FROM Objects" +
				" WHERE Parent_Id = :0", 
				new OracleParameter[] { objId }, false );
			foreach( DataRow row in dt.Rows )
			{
				names.Add( row["Object_Name"].ToString() );
			}
			dt.Dispose();

			return names;
		}
		//---------------------------------------------------------------------
		protected internal override string[] FindReferences( string id )
		{
			string[] result = null;
			// Returns the distinct ids of objects whose references point at id, or null (not an
			// empty array) when there are none.
			DataTable dt = GetQueryResult( "SELECT DISTINCT rawtoguid(Object_Id) Object_Id" + 
				" FROM Object_References" +
				" WHERE Ref_Object_Id = :0", 
				new OracleParameter[] { CreateSqlParameter( ":0", 
				OracleType.Raw, 
				16, id ) }, false );
			try
			{
				if( dt.Rows.Count > 0 )
				{
					result = new string[dt.Rows.Count];
					for( int i = 0; i < dt.Rows.Count; i++ )
					{
						result[i] = dt.Rows[i]["Object_Id"].ToString();
					}
				}
			}
			finally
			{
				dt.Dispose();
			}
			return result;
		}
		//---------------------------------------------------------------------
		protected internal override DataTable FindReferencesAll( IDictionary objects )
		{
			IDataReader dr = null;
			DataTable d = new DataTable();
			d.Columns.Add( "RefObjectId", typeof(string) );
			d.Columns.Add( "ObjectId", typeof(string) );
			try
			{
				// Reads all references at once and filters in memory, keeping rows whose
				// referenced id string is a key of objects.
				dr = GetQueryResultReader( "SELECT DISTINCT rawtoguid(Ref_Object_Id) Ref_Object_Id" +
					",rawtoguid(Object_Id) Object_Id" +
					" FROM Object_References" +
					" ORDER BY Ref_Object_Id ", null, false );

				object[] values = new object[2];
				while( dr.Read() )
				{
					if( objects.Contains( dr[0].ToString() ) )
					{
						// The values buffer is reused on every row; this works because each
						// Rows.Add builds a new row from the array's current contents.
						dr.GetValues( values );
						d.Rows.Add( values );
					}
				}
			}
			finally
			{
				// The reader is closed in finally so it is released even if reading or filtering
				// throws.
				if( dr != null )
				{
					dr.Close();
				}
			}
			return d;
		}
		//---------------------------------------------------------------------
		protected internal override void UpdateObjectModificationDate( string id, DateTime date )
		{
			// The date and id are bound as :0 and :1; the Raw id string is converted to bytes
			// inside CreateSqlParameter.
			ExecCommand( "UPDATE Objects" +
				" SET Modification_Date = :0" +
				" WHERE Object_Id = :1",
				new OracleParameter[] 
				{ 
					CreateSqlParameter( ":0", 
						OracleType.DateTime , sizeof(Int64), date ),
					CreateSqlParameter( ":1", 
						OracleType.Raw, 16, id )
				} );
		}
		//---------------------------------------------------------------------
		private OracleParameter CreateSqlParameter( string paramName, 
			OracleType sqlType, 
			object paramValue )
		{
			// Size -1 leaves the parameter size unset, because only positive sizes are applied.
			return CreateSqlParameter( paramName, sqlType, -1, paramValue );
		}
		//---------------------------------------------------------------------
		private OracleParameter CreateSqlParameter( string paramName, 
			OracleType sqlType, int size,
			object paramValue )
		{
			OracleParameter result = new OracleParameter( paramName, sqlType );
			if( size > 0 )
			{
				result.Size = size;
			}
			// Null and DBNull both become DBNull, so missing row values are written as SQL NULL.
			if( paramValue == null || paramValue == DBNull.Value )
			{
				result.Value = DBNull.Value;
			}
			else if( sqlType == OracleType.Raw && ( ! ( paramValue is Guid ) ) )
			{
				// A Raw parameter given anything other than a Guid is treated as a GUID string and
				// converted with GetValidGuidByte; a Guid value is passed through unchanged.
				result.Value = GetValidGuidByte( paramValue.ToString() );
			}
			else
			{
				result.Value = paramValue;
			}
			return result;
		}
		//---------------------------------------------------------------------
		private byte[] GetValidGuidByte( string id )
		{
			// A null id fails at ToLower and a malformed one in the Guid constructor; the
			// conversion does not check its input first.
			Guid g = new Guid( id.ToLower() );
			// Guid.ToByteArray stores its first three fields little-endian. The swaps put the
			// bytes in the order of the hex text: "00112233-4455-6677-…" gives 33 22 11 00 55 44
			// 77 66 …, and after swapping it becomes 00 11 22 33 44 55 66 77 ….
			byte[] bb = g.ToByteArray();
			// 0 with 3 and 1 with 2
			// 4 with 5 and 6 with 7
			ChangeByteLoc( bb, 0, 3 );
			ChangeByteLoc( bb, 1, 2 );
			ChangeByteLoc( bb, 4, 5 );
			ChangeByteLoc( bb, 6, 7 );
		
			return bb;
		}
		//---------------------------------------------------------------------
		private void ChangeByteLoc( byte[] bb, int firstpos, int secondpos )
		{
			// Swaps two bytes in place; both positions must be inside the array.
			byte saveb = bb[firstpos];
			bb[firstpos] = bb[secondpos];
			bb[secondpos] = saveb;
		}
		//---------------------------------------------------------------------
		protected internal override void DeleteObjectLocks( string objectId )
		{
			// Removes every lock row for the object, whatever its level or type.
			string sql = "DELETE FROM Object_Locks" +
				" WHERE Object_Id = :0";

			OracleParameter param = CreateSqlParameter( ":0", 
				OracleType.Raw, 
				16, objectId );
			
			ExecCommand( sql, new OracleParameter[] { param } );
		}
	}
}
