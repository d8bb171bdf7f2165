/*
 * Connects to MSSQL through System.Data.SqlClient and hands out inserters and updaters for it. The
 * constructor that takes a connection string reads the catalog, data source and credentials from
 * it. It then strips the Provider, Technology and Service keys, and the rest becomes the
 * SqlConnection string. The isBulk flag chosen at construction decides whether OpenInserter
 * returns the MSSqlDirect bulk inserter or the statement-based one. Clone carries that flag along
 * with the current connection string.
 */
using System;
using System.Collections;
using System.Data;
using DalvoTra.Data.Servers;
using System.Data.Common;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.DbSchemaDescription;
using System.Data.SqlClient;

namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSQLConnection.
	/// </summary>
	public class CxMSQLConnection : CxAbstractNetConnection
	{
		private bool m_IsBulk = false;
		
		public bool IsBulk
		{
			get
			{
				return m_IsBulk;
			}
		}

		public CxMSQLConnection(IxMessager messager, string serverType, bool isBulk) : 
				base(messager, serverType)
		{
			m_IsBulk = isBulk;
		}

		public CxMSQLConnection(IxMessager messager, string serverType, string oleDbConnectionString, bool isBulk) :
			base(messager, serverType,oleDbConnectionString)
		{  
				m_IsBulk = isBulk;

				//Create a database connection description.
				CxDbConnectionDescription dbdesc = new CxDbConnectionDescription(oleDbConnectionString);

				m_Provider = null;
				m_InitialCatalog = dbdesc.Catalog;
				m_DataSource = dbdesc.DataSource;
				m_User = dbdesc.User;
				m_Password = dbdesc.Password;

				//Create the database connection string
				m_ConnectionString = CxDbConnectionDescription.RemoveConStrParameter(oleDbConnectionString, "Provider");
				m_ConnectionString = CxDbConnectionDescription.RemoveConStrParameter(m_ConnectionString, "Technology");
				m_ConnectionString = CxDbConnectionDescription.RemoveConStrParameter(m_ConnectionString, "Service");
		}
	
		public override IxStorageModifier OpenInserter(string storageName, System.Collections.ICollection columns, object inserterInfo)
		{
			ICollection colCntrl = ConvertIxFieldToCxColumn(columns);
			IxStorageModifier insrt = null;
			// A FileNotFoundException from the bulk inserter's constructor is rethrown as
			// WRITER_043; other exceptions are not caught here.
			if(IsBulk)
			{
				try
				{
					insrt = new CxMSQLBulkStorageInserter(this, storageName, colCntrl);
				}
				catch(System.IO.FileNotFoundException error)
				{
					throw this.Messager.BuildErrorMessage("WRITER_043", "ERROR_TEXT", error.Message);
				}
			}
			else
				insrt = new CxMSQLStorageInserter(this, storageName, colCntrl);

			// Records that the connection was opened for inserting, in both the bulk and the
			// statement case.
			m_OpenType = NxConnectionOpenType.coInsert;
			return insrt;	
		}

		protected override CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns)
		{
			// Always returns the statement-based inserter, whatever IsBulk holds.
			return new CxMSQLStorageInserter(this, storageName, columns);
		}

		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			CxMSQLStorageUpdater upd = new CxMSQLStorageUpdater(this, storageName, modifiedColumns, pkColumns);
			return upd;
		}

		public override CxAbstractConnection  Clone()
		{
			return new CxMSQLConnection(Messager, ServerType, ConnectionString,IsBulk);
		}
		
		#region Implementation of abstract methods
		protected override IDbConnection CreateConnection()
		{
			// Prefixing Pooling='false' to the stored connection string turns connection pooling
			// off.
			return new System.Data.SqlClient.SqlConnection("Pooling='false';" + ConnectionString);
		}

		protected override IDataReader CreateReader(IDbCommand select, bool forUpdate, out IDbTransaction transaction)
		{
			transaction = null;
			
			if(!forUpdate)
				return select.ExecuteReader();

			IDbConnection conn = select.Connection;
			// Reads meant for update run inside a ReadUncommitted transaction, which is returned
			// through the out parameter; plain reads return null for it.
			transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
			select.Transaction = transaction;
			return select.ExecuteReader();
		}

		protected override DalvoTra.Data.IxServer GetServer()
		{
			// Only "MSSQL" and "MSSQL2005" map to a server object; any other server type yields
			// null.
			if(m_ServerType == "MSSQL")
			{
				return new CxMSSQLServer(this);
			}
			else
			{
				if(m_ServerType == "MSSQL2005")
				{
					return new CxMSSQL2005Server(this);
				}
			}	
			
			return null;
		}

		protected override DbParameter CreateParameters(CxParam prm, bool UsePref)
		{			
			SqlParameter p = new SqlParameter();

			if(UsePref)
			{
				// With UsePref, a name without a leading @ gets one, so "id" becomes "@id", while
				// "@id" stays unchanged.
				if(prm.ParamName.IndexOf("@") == 0)
					p.ParameterName = prm.ParamName;
				else
					p.ParameterName = "@" + prm.ParamName;
			}
			else
				p.ParameterName = prm.ParamName;
			// The DbTypes listed here get a SqlDbType; any other type keeps its DbType and value.
			switch(prm.ParamType)
			{
				case DbType.String:
					p.SqlDbType = SqlDbType.VarChar;
					// A null value is left unassigned here; after the switch any null becomes DBNull.
					if(prm.Value != null) p.Value = prm.Value.ToString();
					break;
				case DbType.DateTime:
					p.SqlDbType = SqlDbType.DateTime;
					p.Value = prm.Value;
					break;
				case DbType.Guid:
					p.SqlDbType = SqlDbType.UniqueIdentifier;
					if(prm.Value != null)
					p.Value = new Guid(prm.Value.ToString());
					break;
				case DbType.StringFixedLength:
					p.SqlDbType = SqlDbType.Char;
					if(prm.Value != null) p.Value = prm.Value.ToString();
					break;
				case DbType.Decimal:
					p.SqlDbType = SqlDbType.Decimal;
					p.Value = prm.Value;
					break;
				case DbType.Binary:
					p.SqlDbType = SqlDbType.Image;					
					p.Value = prm.Value;	
					break;
				default:
					p.DbType = prm.ParamType;
					p.Value = prm.Value;
					break;
			}
			// A null value and one left unassigned both end up as DBNull, so SQL NULL is sent.
			if(p.Value == null)
				p.Value = DBNull.Value;
			
			// A size of zero or less leaves the parameter's default size in place.
			if(prm.Size > 0)
				p.Size = prm.Size;

			p.Direction = prm.Direction;

			return p;
		}
		#endregion
		public override DbDataAdapter CreateDataAdapter(System.Data.IDbCommand cmd)
		{
			// The command must be a SqlCommand; the cast throws for any other IDbCommand.
			return new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)cmd);
		}

			
	}
}
