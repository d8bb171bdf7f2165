/*
 * Adapts the generic .NET connection layer to the CoreLab Oracle driver. The constructor parses
 * the incoming connection description and rebuilds a driver connection string from it,
 * CreateConnection opens that string, and GetServer picks the Oracle 8 or 9 helper from the server
 * type. OpenInserter and OpenUpdater return modifiers whose statements are prepared on this
 * connection. In row mode those modifiers call SetParameterValues for each row; in bulk mode they
 * buffer rows instead, as chosen by the flag fixed at construction.
 */
using System;
using System.Data;
using System.Collections;
using CoreLab.Oracle;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.Servers;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Utils;


namespace DalvoTra.Data.CoreLabOracle
{
	public class CxCoreLabOracleConnection : CxAbstractNetConnection
	{
		/// <summary>
		/// Set only by the constructor; the storage modifiers read it through IsBulk on every call
		/// to choose row-by-row binding or buffered array execution.
		/// </summary>
		protected bool m_IsBulk;

		#region Methods
		public CxCoreLabOracleConnection(IxMessager messager, string server):base(messager, server)
		{
		}

		public CxCoreLabOracleConnection(IxMessager messager, string server, string oleDbConnectionString):this(messager, server, oleDbConnectionString, false)
		{
		}

		public CxCoreLabOracleConnection(IxMessager messager, string server, string oleDbConnectionString, bool isBulk)
			:base(messager, server, oleDbConnectionString)
		{
			m_IsBulk = isBulk;
			// The incoming string is only parsed for its parts; the driver string is rebuilt from
			// scratch and keeps only the data source (or direct host, port and SID), the user and
			// the password.
			CxDbConnectionDescription connectionDescription = new CxDbConnectionDescription( oleDbConnectionString );
			m_Provider = null;
			m_InitialCatalog = connectionDescription.Catalog;
			m_DataSource = connectionDescription.DataSource;
			m_User = connectionDescription.User;
			m_Password = connectionDescription.Password;
			m_ConnectionString = "";
			// With no Direct property the data source is unquoted and emitted alone; with one, a
			// direct-mode string is built from Data Source, Port and SID, even if some are empty.
			if(CxUtils.IsEmpty(connectionDescription.GetPropety("Direct")))
			{
				if(!CxUtils.IsEmpty(m_DataSource))
				{
					m_DataSource = RemoveMultiQuote(m_DataSource);
					m_ConnectionString += string.Format("Data Source={0};",m_DataSource);
				}
			}
			else
			{
				m_ConnectionString += string.Format("Direct=true;Data Source={0};Port={1};SID={2};",m_DataSource, connectionDescription.GetPropety("Port"), connectionDescription.GetPropety("SID"));
			}
			// User and password are appended only when non-empty, after unquoting, so a full
			// result looks like Data Source=db;User ID=u;Password=p;.
			if(!CxUtils.IsEmpty(m_User))
			{
				m_User = RemoveMultiQuote(m_User);
				m_ConnectionString += string.Format("User ID={0};",m_User);
			}
			if(!CxUtils.IsEmpty(m_Password))
			{
				m_Password = RemoveMultiQuote(m_Password);
				m_ConnectionString += string.Format("Password={0};",m_Password);
			}
		}

		protected override CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns)
		{
			return null;
		}

		public bool IsBulk
		{
			get
			{
				return m_IsBulk;
			}
		}

		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			return null;
		}

		protected CxCoreLabOracleStorageInserter CreateCoreLabInserter(string storageName, ICollection columns)
		{
			CxCoreLabOracleStorageInserter inserter = null;

			if(m_IsBulk)
			{
				inserter = new CxCoreLabOracleStorageInserter(this, storageName, columns);
			}
			else
			{
				inserter = new CxCoreLabOracleStorageInserter(this, storageName, columns);
			}
			
			return inserter;
		}

		protected CxCoreLabOracleStorageUpdater CreateCoreLabUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns)
		{
			CxCoreLabOracleStorageUpdater updater = null;
			
			if(m_IsBulk)
			{
				updater = new CxCoreLabOracleStorageUpdater(this, storageName, modifiedColumns, pkColumns);
			}
			else
			{
				updater = new CxCoreLabOracleStorageUpdater(this, storageName, modifiedColumns, pkColumns);
			}
			
			return updater;
		}

		public override IxStorageModifier OpenInserter(string storageName, System.Collections.ICollection columns, object inserterInfo)
		{
			// The modifiers expect CxColumn items, so the caller's fields are converted first;
			// m_OpenType then records that this connection serves an inserter.
			ICollection modifiedColumns = ConvertIxFieldToCxColumn(columns);
			CxCoreLabOracleStorageInserter inserter = CreateCoreLabInserter(storageName, modifiedColumns);
			m_OpenType = NxConnectionOpenType.itmStorageInserter;
			return inserter;
		}

		public override IxStorageModifier OpenUpdater(string storageName, System.Collections.ICollection modifiedColumns, System.Collections.ICollection pkColumns, object inserterInfo)
		{
			// Both lists keep their order, because the updater numbers the SET placeholders first
			// and the WHERE placeholders after them.
			ICollection _modif_columns = ConvertIxFieldToCxColumn( modifiedColumns );
			ICollection _pk_columns = ConvertIxFieldToCxColumn( pkColumns );
			CxCoreLabOracleStorageUpdater updater = CreateCoreLabUpdater(storageName, _modif_columns, _pk_columns );
			m_OpenType = NxConnectionOpenType.itmStorageUpdater;
			return updater;
		}

		public override CxAbstractConnection Clone()
		{
			return new CxCoreLabOracleConnection(Messager, ServerType, ConnectionString);
		}

		protected override IDbConnection CreateConnection()
		{
			OracleConnection connection = new OracleConnection(ConnectionString);
			return connection;
		}

		/// <summary>
		/// Sets the modified values to the parameters of <paramref name="command"/>.
		/// </summary>
		public void SetParameterValues(IDbCommand command, object[] currentRecord, CxColumn[] affectedColumns)
		{
			// The first call creates one input parameter per record value, named by its index
			// ("0", "1", ...) to match the :0, :1 placeholders. Later calls reuse those parameters
			// by position and only replace their values. affectedColumns needs at least
			// currentRecord.Length entries.
			if(command.Parameters.Count == 0) 
			{
				command.Parameters.Clear();
				for(int m_currentParameter = 0; m_currentParameter < currentRecord.Length; 
					m_currentParameter++)
				{
					CxColumn column = affectedColumns[m_currentParameter];
					IDbDataParameter parameter = command.CreateParameter();
					OracleParameter oraParam = (OracleParameter)parameter;
					// The Oracle-specific type takes priority; the server's generic DbType is used
					// only when SetParameterType matches no rule.
					if(!SetParameterType(oraParam, column))
					{
						oraParam.DbType = Server.ToDbType(column);
					}
					parameter.Direction = ParameterDirection.Input;
					parameter.ParameterName = m_currentParameter.ToString();
					parameter.Value		= Server.ToCSharpType(currentRecord[m_currentParameter], column);
					// INTERVAL YEAR values are divided by 100, so 1203 becomes 12.03; DBNull is
					// left as is.
					if(column.BaseNativeDataType.ToUpper() == "INTERVAL YEAR" && !(parameter.Value is System.DBNull))
					{
						parameter.Value = decimal.Parse(parameter.Value.ToString()) / 100;
					}

					// Null values get size 1 and all others get size 0. The reuse branch below
					// repeats this rule, so both branches must change together.
					if(parameter.Value is System.DBNull)
					{
						parameter.Size = 1;
					}
					else
					{
						parameter.Size = 0;
					}
					command.Parameters.Add(parameter);
				}
			}
			else
			{
				int index = 0;
				foreach(IDbDataParameter parameter in command.Parameters)
				{
					parameter.Value	= Server.ToCSharpType(currentRecord[index], affectedColumns[index]);
					if(affectedColumns[index].BaseNativeDataType.ToUpper() == "INTERVAL YEAR" && !(parameter.Value is System.DBNull))
					{
						parameter.Value = decimal.Parse(parameter.Value.ToString()) / 100;
					}

					if(parameter.Value is System.DBNull)
					{
						parameter.Size = 1;
					}
					else
					{
						parameter.Size = 0;
					}
					index ++;
				}
			}
		}

		/// <summary>
		/// Maps a field to an OracleDbType by its native type name, compared case-insensitively. It
		/// returns false when no rule matches, so the caller falls back to a generic DbType. The
		/// rules are tried in order: BFILE binary, LONG to Clob, the two INTERVAL types, character
		/// types, ROWID/UROWID binary, RAW binary, then any date-time field to TimeStamp.
		/// </summary>
		public static bool SetParameterType(OracleParameter oraParam, IxField field)
		{
			if(field.LogicalDataType == NxLogicalDataType.ldtBinary && field.BaseNativeDataType.ToUpper() == "BFILE")
			{
				oraParam.OracleDbType = OracleDbType.BFile;
			}
			else if(field.BaseNativeDataType.ToUpper() == "LONG")
			{
				oraParam.OracleDbType = OracleDbType.Clob;
			}
			else if(field.BaseNativeDataType.ToUpper() == "INTERVAL YEAR" )
			{
				oraParam.OracleDbType = OracleDbType.IntervalYM;
			}
			else if(field.BaseNativeDataType.ToUpper() == "INTERVAL DAY")
			{
				oraParam.OracleDbType = OracleDbType.IntervalDS;
			}
			else if(field.LogicalDataType == NxLogicalDataType.ldtChar)
			{
				if((field.BaseNativeDataType.ToUpper() == "CHAR")
					|| (field.BaseNativeDataType.ToUpper() == "VARCHAR")
					|| (field.BaseNativeDataType.ToUpper() == "VARCHAR2")
					|| (field.BaseNativeDataType.ToUpper() == "CLOB"))
				{
					oraParam.OracleDbType = OracleDbType.NChar;
				}
				else
				{
					oraParam.OracleDbType = OracleDbType.Char;
				}
			}
			else if(field.LogicalDataType == NxLogicalDataType.ldtBinary
				&& ((field.BaseNativeDataType.ToUpper() == "ROWID")
					|| (field.BaseNativeDataType.ToUpper() == "UROWID")))
			{
				oraParam.OracleDbType = OracleDbType.RowId; 
			}
			else
			{
				if(field.LogicalDataType == NxLogicalDataType.ldtBinary 
					&& field.BaseNativeDataType.ToUpper() == "RAW")
				{
					oraParam.OracleDbType = OracleDbType.Raw;
				}
				else 
				{
					if(field.LogicalDataType == NxLogicalDataType.ldtDateTime)
					{
						oraParam.OracleDbType = OracleDbType.TimeStamp; 
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Strips every enclosing pair of double quotes, then wraps the result in exactly one pair
		/// if any pair was stripped. For example, ""abc"" becomes "abc", while abc is returned
		/// unchanged.
		/// </summary>
		protected string RemoveMultiQuote(string str)
		{
			int counter = 0;
			while((str.Length > 1) && (str[0] == '"') && (str[str.Length - 1] == '"'))
			{
				str = str.Substring(1, str.Length - 2);
				counter++;
			}
			if(counter > 0)
			{
				return "\""+str+"\"";
			}
			return str;
		}

		/// <summary>
		/// ORACLE8 and ORACLE9 are the only server types handled; any other type gives null.
		/// </summary>
		protected override IxServer GetServer()
		{
			if(m_ServerType == "ORACLE8") 
			{
				return new CxOracleServer( this );
			}
			if(m_ServerType == "ORACLE9") 
			{
				return new CxOracle9Server( this );
			}
			return null;
		}
		#endregion Methods

		#region Properties
		#endregion Properties

	}
}
