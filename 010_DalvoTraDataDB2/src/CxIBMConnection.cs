/*
 * Adapts the shared .NET provider connection to IBM DB2 through the IBM.Data.DB2 client. The
 * constructor that takes a connection string splits it into fields, and BuildConnectionString
 * later reassembles them as DB2 keywords when CreateConnection opens a non-pooled DB2Connection.
 * For the DB2_ZOS server type, the foreign key and constraint metadata readers return null; for
 * other types they defer to the base. The schema list comes from the configured schema unless the
 * server is DB2_UDB with no schema set. Inserter and updater factories hand out the DB2 statement
 * builders, and GetServer picks the dialect object from the server type.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Security.Cryptography;

using IBM.Data.DB2;

using DalvoTra.Data;
using DalvoTra.Utils;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Data.DemoProvider;
using DalvoTra.Data.Servers;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.DB2
{
	public class CxIBMConnection: DalvoTra.Data.NetProvider.CxAbstractNetConnection
	{
        /// <summary>
        /// Set only by the constructors and exposed through IsBulk, which lets Clone carry it into
        /// the copy.
        /// </summary>
        private bool					m_IsBulk;
        /// <summary>
        /// Filled from the Location and Port properties; BuildConnectionString joins them as
        /// Server=host:port.
        /// </summary>
        private string                m_ServerName;
        private string                m_PersistSecurity;
        /// <summary>
        /// Read by OpenUserSchemasInfoReader, which turns a null value into an empty string.
        /// </summary>
        private string                m_Schema;
        private string                m_Port;

		public bool IsBulk
		{
			get { return m_IsBulk; }
		}
	

		public CxIBMConnection(IxMessager messager, string server, bool isBulk): base(messager, server)
		{
			m_IsBulk = isBulk;
		}

		public CxIBMConnection(IxMessager messager, string server, string oleDbConnectionString, bool isBulk): base(messager, server, oleDbConnectionString)
		{
			m_IsBulk = isBulk;

            CxDbConnectionDescription description = new CxDbConnectionDescription(oleDbConnectionString);

            m_Provider = null;

            m_InitialCatalog = description.Catalog;
            m_DataSource = description.DataSource;
            m_User = description.User;
            m_Password = description.Password;

            // Location, Port and Schema are not standard fields of the description, so they are
            // fetched as named properties.
            m_ServerName = description.GetPropety("Location");
            m_Port = description.GetPropety("Port");
            m_PersistSecurity = description.PersistSecurityInfo;
            m_Schema = description.GetPropety("Schema");
            
		}

		/// <summary>
		/// On DB2_ZOS the caller gets null rather than an empty reader and must check for it; the
		/// other constraint readers below follow the same rule.
		/// </summary>
		public override IDataReader OpenBulkForeignKeyConstraintInfoReader(string[] pkTableCatalogs, string[] pkTableSchemas, string[] pkTableNames,
			string[] fkTableCatalogs, string[] fkTableSchemas, string[] fkTableNames)
		{
			// STORED PROCEDURE SYSIBM.SQLFOREIGNKEYS is not implemented for DB2_ZOS

			if(ServerType == "DB2_ZOS")
				return null;

			return base.OpenBulkForeignKeyConstraintInfoReader(pkTableCatalogs, pkTableSchemas, pkTableNames, fkTableCatalogs, fkTableSchemas, fkTableNames);
		}

		public override IDataReader OpenForeignKeyConstraintInfoReader(string pkTableCatalog, string pkTableSchema, string pkTableName,
			string fkTableCatalog, string fkTableSchema, string fkTableName)
		{
			// STORED PROCEDURE SYSIBM.SQLFOREIGNKEYS is not implemented for DB2_ZOS

			if(ServerType == "DB2_ZOS")
				return null;

			return base.OpenForeignKeyConstraintInfoReader(pkTableCatalog, pkTableSchema, pkTableName,
				fkTableCatalog, fkTableSchema, fkTableName);
		}


		public override IDataReader OpenConstraintsInfoReader(string constraintCatalog, string constraintSchema, string tableCatalog, string tableSchema, string tableName, string constraintName, string constraintType)
		{ 
			if(ServerType == "DB2_ZOS")
				return null;

			return base.OpenConstraintsInfoReader(constraintCatalog, constraintSchema, tableCatalog, tableSchema, tableName, constraintName, constraintType);
		}

		public override IDataReader OpenCheckConstraintsInfoReader(string constraintCatalog, string constraintSchema, string constraintName)
		{ 
			if(ServerType == "DB2_ZOS")
				return null;

			return base.OpenCheckConstraintsInfoReader(constraintCatalog, constraintSchema, constraintName);
		}

		public override IDataReader OpenConstraintColumnInfoReader(string tableCatalog, string tableSchema, string tableName, string columnName, string constraintCatalog, string constraintSchema, string constraintName)
		{ 
			if(ServerType == "DB2_ZOS")
				return null;

			return base.OpenConstraintColumnInfoReader(tableCatalog, tableSchema, tableName, columnName,  constraintCatalog, constraintSchema, constraintName);
		}

        /// <summary>
        /// A DB2_UDB connection with no configured schema lists schemas through the base. In every
        /// other case the result is a one-row table built here. For example, schema "sales" on
        /// DB2_ZOS yields one row, SALES. On DB2_ZOS with no schema, that single row holds an empty
        /// name.
        /// </summary>
        public override IDataReader OpenUserSchemasInfoReader(string catalogName)
        {
            // Null is normalised first so that the comparison and the ToUpper call below cannot
            // fail.
            if (m_Schema == null)
                m_Schema = "";


            if (ServerType == "DB2_UDB" && m_Schema == "")
                 return base.OpenUserSchemasInfoReader(catalogName);

            DataTable schemaDataTable = new DataTable();

            schemaDataTable.Columns.Add("SCHEMA_NAME", typeof(string));
            schemaDataTable.Columns.Add("SCHEMA_OWNER", typeof(string));

            DataRow row = schemaDataTable.NewRow();

            // Only SCHEMA_NAME is filled; SCHEMA_OWNER stays DBNull.
            row[0] = m_Schema.ToUpper();

            schemaDataTable.Rows.Add(row);

            return new CxDataTableReader(schemaDataTable);
        }



		// ============================================================================================================
		// Inserter Base methods

        public override IxStorageModifier OpenInserter(string storageName, ICollection columns, object inserterInfo)
        {
            // BuildStatement iterates CxColumn objects, so the incoming field descriptions are
            // converted before the inserter is built.
            ICollection columns2 = ConvertIxFieldToCxColumn(columns);

            IxStorageModifier inserter =  new CxIBMStorageInserter(this, storageName, columns2);

            m_OpenType = NxConnectionOpenType.Manual;

            return inserter;
        }

        protected override CxAbstractNetStorageInserter CreateInserter(string storageName, ICollection columns)
        {
            return new CxIBMStorageInserter(this, storageName, columns);
        }

        protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, ICollection modifiedColumns, ICollection pkColumns)
        {
            CxIBMStorageUpdater updater = new CxIBMStorageUpdater(this, storageName, modifiedColumns, pkColumns);

            return updater;
        }


        // ============================================================================================================
        // Base Abstract methods

        public override CxAbstractConnection Clone()
        {
            // The clone re-parses the stored connection string. ServerType is passed in the
            // service position, so the copy keeps the same server type.
            return new CxIBMConnection(Messager, ServerType, ConnectionString, IsBulk);
        }



        protected override IDbConnection CreateConnection()
        {
            // The pooling keyword is prepended so that each DB2Connection opens its own physical
            // connection instead of taking one from the driver's pool.
            return new DB2Connection("Pooling='false';" + BuildConnectionString());
        }


        public override IDbTransaction CreateTransaction()
        {
            // Reads in these transactions can see uncommitted changes from other sessions.
            return GetConnection().BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Plain reads run with no transaction. A read for update begins a ReadUncommitted
        /// transaction on the command's own connection and attaches it to the command. That
        /// transaction is returned through the out parameter, so the caller owns committing or
        /// rolling it back.
        /// </summary>
        protected override IDataReader CreateReader(IDbCommand select, bool forUpdate, out IDbTransaction transaction)
        {
            transaction = null;

            if (!forUpdate)
                return select.ExecuteReader();

            IDbConnection connection = select.Connection;

            transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
            select.Transaction = transaction;

            return select.ExecuteReader();
        }

        // Auxiliary methods for connection support

        protected string RemoveMultiQuote(string str)
        {
            // Strips any number of matching outer double quotes, then re-wraps the value in
            // exactly one pair. For example, ""abc"" becomes "abc", while unquoted text comes back
            // unchanged. The length check keeps a lone quote character from reaching Substring
            // with a negative length.
            int count = 0;

            while (str.Length > 1 && str[0] == '\"' && str[str.Length - 1] == '\"')
            {
                str = str.Substring(1, str.Length - 2);
                count++;
            }

            if (count > 0)
                return "\"" + str + "\"";

            return str;
        }



        /// <summary>
        /// Emits each non-empty value as a keyword pair ending in ';'. For example, data source
        /// SAMPLE, Location host and Port 1234 give "Database=SAMPLE;Server=host:1234;". The data
        /// source, user and password fields are overwritten with their de-quoted form. Running this
        /// again gives the same result, because de-quoting an already de-quoted value changes
        /// nothing.
        /// </summary>
        private string BuildConnectionString()
        {
            string str = "";

            if (!CxUtils.IsEmpty(m_DataSource))
            {
                m_DataSource = RemoveMultiQuote(m_DataSource);
                str += string.Format("Database={0};", m_DataSource);
            }


            if (!CxUtils.IsEmpty(m_User))
            {
                m_User = RemoveMultiQuote(m_User);
                str += string.Format("User ID={0};", m_User);
            }


            if (!CxUtils.IsEmpty(m_Password))
            {
                m_Password = RemoveMultiQuote(m_Password);
                str += string.Format("Password={0};", m_Password);
            }

            if (!CxUtils.IsEmpty(m_PersistSecurity))
            {
                str += string.Format("Persist Security Info={0};", m_PersistSecurity);
            }

            if (!CxUtils.IsEmpty(m_ServerName))
            {
                str += string.Format("Server={0}", m_ServerName);

                // A port is appended only when a server name is present; a port given alone is
                // dropped.
                if (!CxUtils.IsEmpty(m_Port))
                    str += ":" + m_Port;

                str += ";";
            }

            return str;
        }

        /// <summary>
        /// Any server type other than these two yields null.
        /// </summary>
        protected override IxServer GetServer()
        {
            if (m_ServerType == "DB2_UDB")
                return new CxDb2_UDB(this);

            if (m_ServerType == "DB2_ZOS")
                return new CxDb2_ZOS(this);

            return null;
        }


	}
}
