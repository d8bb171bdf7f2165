/*
 * Wraps the Sybase ASE ADO.NET client as a connection for the framework's abstract .NET connection
 * layer. The constructor splits the incoming connection string into fields. BuildConnectionString
 * later puts them back together, unquoted, as the keyword string that AseConnection is opened
 * with, with pooling switched off. Inserts and updates go through CxSyBaseASEStorageInserter and
 * CxSyBaseASEStorageUpdater. Those build statements with @0, @1 placeholders and call back into
 * SetParameterValues here to create or refill matching parameters. SetParameterType picks an
 * ASE-specific type from a column's native type name and leaves other names to the server's
 * generic DbType mapping.
 */
using System;
using System.Data;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;
using Sybase.Data.AseClient;
using DalvoTra.Data.Servers;
using DalvoTra.Data.DbSchemaDescription;

namespace DalvoTra.Data.SyBaseASE
{
	public class CxSyBaseASEConnection : CxAbstractNetConnection
	{
		/// <summary>
		/// Bulk flag.
		/// </summary>

		bool m_IsBulk;

		/// <summary>
		/// Filled from the description's DataSource value and written out as Database= in the built
		/// connection string.
		/// </summary>
		private string m_Database;
		private string m_Port;
		private string m_PersistSecurity;
		/// <summary>
		/// Filled from the description's Schema property and written out as Server=.
		/// </summary>
		private string m_ServerName;

		/// <summary>
		/// Set by the constructors and passed on by Clone.
		/// </summary>
		public bool IsBulk
		{
			get 
			{
				return m_IsBulk;
			}
		}

		public CxSyBaseASEConnection(IxMessager messager, string server, bool isBulk):
			base(messager, server)
		{
			m_IsBulk = isBulk;
		}

		/// <summary>
		/// Parses the connection string into the fields that BuildConnectionString reads later; the
		/// base constructor receives the same string unchanged.
		/// </summary>
		public CxSyBaseASEConnection(IxMessager messager, string server, string oleDbConnectionString, bool isBulk):
			base(messager, server, oleDbConnectionString)
		{
			m_IsBulk = isBulk;

			// Break up the Connection string, and place the elements...
			CxDbConnectionDescription connDescriptor = new CxDbConnectionDescription(oleDbConnectionString);
			
			// No provider name is kept, because CreateConnection creates the ASE client class
			// directly.
			m_Provider = null;
			m_InitialCatalog = connDescriptor.Catalog;
			// The keys cross over here: the description's DataSource feeds Database=, and its
			// Location property feeds Data Source=.
			m_Database = connDescriptor.DataSource;
			m_User = connDescriptor.User;
			m_Password = connDescriptor.Password;
			m_DataSource = connDescriptor.GetPropety("Location");
			m_Port = connDescriptor.GetPropety("Port");
			m_PersistSecurity = connDescriptor.PersistSecurityInfo;
			m_ServerName = connDescriptor.GetPropety("Schema");
		}

		protected override CxAbstractNetStorageInserter CreateInserter(string storageName, System.Collections.ICollection columns)
		{
			CxSyBaseASEStorageInserter result = new CxSyBaseASEStorageInserter(this, storageName, columns);
			return result;
		}

		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, System.Collections.ICollection modifiedColumns, System.Collections.ICollection pkColumns)
		{
			CxSyBaseASEStorageUpdater result = new CxSyBaseASEStorageUpdater(this, storageName, modifiedColumns, pkColumns);
			return result;
		}

		/// <summary>
		/// Builds the copy from the stored connection string and ServerType, so the clone parses
		/// all fields again and keeps the same IsBulk flag.
		/// </summary>
		public override CxAbstractConnection Clone()
		{
			return new CxSyBaseASEConnection(this.Messager, ServerType, ConnectionString, IsBulk);
		}

		protected override System.Data.IDbConnection CreateConnection()
		{
            // Pooling is turned off for each AseConnection made here; fields Location=host,
            // Port=5000 and DataSource=db give "Pooling='false';Data
            // Source=host;Port=5000;Database=db;".
            return new AseConnection("Pooling='false';" + BuildConnectionString());
		}

		public void SetParameterValues(System.Data.IDbCommand command, object[] currentRecord, CxColumn[] affectedColumns)
		{
			if (command.Parameters.Count == 0)
			{
				command.Parameters.Clear();
				// Populate the parameter collection:
				for (int i=0; i<currentRecord.Length; i++)
				{
					CxColumn column = affectedColumns[i];

					IDbDataParameter parameter = command.CreateParameter();

                    // The cast requires a command that comes from an AseConnection, as
                    // CreateConnection supplies.
                    AseParameter AseParam = (AseParameter)parameter;
                    // The ASE-specific type wins; only type names that SetParameterType does not
                    // recognise fall back to Server.ToDbType.
                    if (!SetParameterType(AseParam, column))
                        AseParam.DbType = Server.ToDbType(column);

					parameter.Direction = ParameterDirection.Input;
					parameter.ParameterName = "@" + i.ToString();
					parameter.Value = Server.ToCSharpType(currentRecord[i], column);
                    if (parameter.Value is System.DBNull)
                    {
                        parameter.Size = 1;
                    }
                    else
                    {
                        parameter.Size = 0;
                    }
                    // UINT columns keep Size 1 even for non-null values, and this applies only
                    // when the parameters are first created.
                    if (column.BaseNativeDataType.ToUpper() == "UINT")
                        parameter.Size = 1;
					command.Parameters.Add(parameter);
				}
			}
			else
			{
                int n = 0;
                // Parameters are matched by position n, not by name, so the record must follow the
                // column order used when they were created.
                foreach (IDbDataParameter parameter in command.Parameters)
                {
					parameter.Value = Server.ToCSharpType(currentRecord[n], affectedColumns[n]);
                    if (parameter.Value is System.DBNull)
                    {
                        parameter.Size = 1;
                    }
                    else
                    {
                        parameter.Size = 0;
                    }
                    n++;
                }
			}
		}

        /// <summary>
        /// Strips every layer of surrounding double quotes and, if any were removed, puts back
        /// exactly one pair. So """db""" becomes "db", "db" stays "db" and db stays db. A lone
        /// quote is left alone because the loop needs two characters, and two quotes with nothing
        /// inside become an empty quoted pair.
        /// </summary>
        protected string RemoveMultiQuote(string str)
        {
            int i = 0;
            while (str.Length > 1 && str[0] == '\"' && str[str.Length - 1] == '\"')
            {
                str = str.Substring(1, str.Length - 2);
                i = i + 1;
            }
            if (i > 0)
                return '\"' + str + '\"';
            else
                return str;
        }


        /// <summary>
        /// Sets AseDbType and returns true when the native type name matches a listed name,
        /// compared case-insensitively through ToUpper; otherwise it leaves the parameter untouched
        /// and returns false. Some names map to another ASE type: FLOAT to Real, SMALLMONEY to
        /// Money, TIMESTAMP to DateTime, and UINT and USMALLINT to UnsignedBigInt.
        /// </summary>
        public static bool SetParameterType(AseParameter AseParam, IxField field)
        {

            if (field.LogicalDataType == NxLogicalDataType.Binary &&
                field.BaseNativeDataType.ToUpper() == "IMAGE")
                AseParam.AseDbType = AseDbType.Image;
            else if (field.BaseNativeDataType.ToUpper() == "FLOAT")
                AseParam.AseDbType = AseDbType.Real;
            else if (field.BaseNativeDataType.ToUpper() == "DATETIME")
                AseParam.AseDbType = AseDbType.DateTime;
            else if (field.BaseNativeDataType.ToUpper() == "REAL")
                AseParam.AseDbType = AseDbType.Real;
            else if (field.BaseNativeDataType.ToUpper() == "NUMERIC")
            {
                AseParam.AseDbType = AseDbType.Numeric;
                // Precision and scale are cast to byte, so they must lie within 0 to 255.
                AseParam.Precision = (byte)field.Precision;
                AseParam.Scale = (byte)field.Scale;
            }
            else if (field.BaseNativeDataType.ToUpper() == "DECIMAL")
                AseParam.AseDbType = AseDbType.Decimal;
            else if (field.BaseNativeDataType.ToUpper() == "MONEY")
                AseParam.AseDbType = AseDbType.Money;
            else if (field.BaseNativeDataType.ToUpper() == "SMALLMONEY")
                AseParam.AseDbType = AseDbType.Money;
            else if (field.BaseNativeDataType.ToUpper() == "SMALLDATETIME")
                AseParam.AseDbType = AseDbType.SmallDateTime;
            else if (field.BaseNativeDataType.ToUpper() == "BIGINT")
                AseParam.AseDbType = AseDbType.BigInt;
            else if (field.BaseNativeDataType.ToUpper() == "UBIGINT")
                AseParam.AseDbType = AseDbType.UnsignedBigInt;
            else if (field.BaseNativeDataType.ToUpper() == "INT")
                AseParam.AseDbType = AseDbType.Integer;
            else if (field.BaseNativeDataType.ToUpper() == "UINT")
                AseParam.AseDbType = AseDbType.UnsignedBigInt;
            else if (field.BaseNativeDataType.ToUpper() == "SMALLINT")
                AseParam.AseDbType = AseDbType.SmallInt;
            else if (field.BaseNativeDataType.ToUpper() == "USMALLINT")
                AseParam.AseDbType = AseDbType.UnsignedBigInt;
            else if (field.BaseNativeDataType.ToUpper() == "TINYINT")
                AseParam.AseDbType = AseDbType.TinyInt;
            else if (field.BaseNativeDataType.ToUpper() == "BIT")
                AseParam.AseDbType = AseDbType.Bit;
            else if (field.BaseNativeDataType.ToUpper() == "UNIVARCHAR")
                AseParam.AseDbType = AseDbType.UniVarChar;
            else if (field.BaseNativeDataType.ToUpper() == "UNICHAR")
                AseParam.AseDbType = AseDbType.UniChar;
            else if (field.BaseNativeDataType.ToUpper() == "UNITEXT")
                AseParam.AseDbType = AseDbType.UniText;
            else if (field.BaseNativeDataType.ToUpper() == "VARCHAR")
                AseParam.AseDbType = AseDbType.VarChar;
            else if (field.BaseNativeDataType.ToUpper() == "NVARCHAR")
                AseParam.AseDbType = AseDbType.NVarChar;
            else if (field.BaseNativeDataType.ToUpper() == "CHAR")
                AseParam.AseDbType = AseDbType.Char;
            else if (field.BaseNativeDataType.ToUpper() == "NCHAR")
                AseParam.AseDbType = AseDbType.NChar;
            else if (field.BaseNativeDataType.ToUpper() == "TIMESTAMP")
                AseParam.AseDbType = AseDbType.DateTime;
            else if (field.BaseNativeDataType.ToUpper() == "VARBINARY")
                AseParam.AseDbType = AseDbType.VarBinary;
            else if (field.BaseNativeDataType.ToUpper() == "BINARY")
                AseParam.AseDbType = AseDbType.Binary;
            else if (field.BaseNativeDataType.ToUpper() == "TEXT")
                AseParam.AseDbType = AseDbType.Text;
            else if (field.BaseNativeDataType.ToUpper() == "DATE")
                AseParam.AseDbType = AseDbType.Date;
            else if (field.BaseNativeDataType.ToUpper() == "TIME")
                AseParam.AseDbType = AseDbType.Time;
            else
                return false;
            return true;
        }
        /// <summary>
        /// Only the SYBASEASE server type gets a CxSyBaseASEServer; any other value yields null.
        /// </summary>
        protected override IxServer GetServer()
        {
            if (m_ServerType == "SYBASEASE")
                return new CxSyBaseASEServer(this);
            else return null;
        }

        /// <summary>
        /// Emits Data Source, Server, Port, Database, Uid and Pwd in that fixed order, each ending
        /// in a semicolon and skipped when its field is empty. Quoted values go through
        /// RemoveMultiQuote and are written back to their fields. A single quoted pair passes
        /// through unchanged, so repeated calls give the same result.
        /// </summary>
        private String BuildConnectionString()
        {
            string sPort = "";
            string sServerName = "";
            string sDataSource = "";
            string sDatabase = "";
            string sUid = "";
            string sPwd = "";

            if (!CxUtils.IsEmpty(m_DataSource))
            {
                m_DataSource = RemoveMultiQuote(m_DataSource);
                sDataSource = String.Format("Data Source={0};", m_DataSource);
            }
            if (!CxUtils.IsEmpty(m_ServerName))
            {
                sServerName = String.Format("Server={0};", m_ServerName);
            }
            if (!CxUtils.IsEmpty(m_Port))
            {
                sPort = String.Format("Port={0};", m_Port);
            }
            if (!CxUtils.IsEmpty(m_Database))
            {
                m_Database = RemoveMultiQuote(m_Database);
                sDatabase = String.Format("Database={0};", m_Database);
            }
            if (!CxUtils.IsEmpty(m_User))
            {
                m_User = RemoveMultiQuote(m_User);
                sUid = String.Format("Uid={0};", m_User);
            }
            if (!CxUtils.IsEmpty(m_Password))
            {
                m_Password = RemoveMultiQuote(m_Password);
                sPwd = String.Format("Pwd={0};", m_Password);

            }
            if (!CxUtils.IsEmpty(m_PersistSecurity))
            {
                m_ConnectionString += 	String.Format("Persist Security Info={0};", m_PersistSecurity);
            }
 
            return sDataSource + sServerName + sPort + sDatabase + sUid + sPwd;
        }
	}
}
