/*
 * Builds the engine's view of a database or text connection. The connection comes either from an
 * OLE DB connection string or from a native connection object, and it is broken into a type,
 * provider, data source, catalog and credentials. All fields are set once, in the constructors,
 * and are read only through properties afterwards. ValidateSelf checks those parts for missing
 * values. ValidateAll wraps that single result in a list, or returns null when nothing was
 * reported.
 */
using System.Collections;

using DalvoTra.Utils;
using DalvoTra.Data.DbSchemaDescription;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.Common;

using NxConnectionType = DalvoTra.DataGenerator.Engine.Common.NxConnectionType;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Represents RAL- view of a native connection
	/// </summary>
	public class CxRALConnection : CxRALObject
	{
		#region DATA MEMBERS

		private string m_ConnectionString;
		private NxConnectionType m_ConnectionType;
		private string m_Provider;
		private string m_DataSource;
		private string m_InitialCatalog;
		private string m_User;
		private string m_Password;
		private bool m_IsBulk;

		#endregion // DATA MEMBERS

		#region PUBLIC PROPERTIES

		/// <summary>
		/// Gets the connection string.
		/// </summary>
		/// <value>The connection string.</value>
		public string ConnectionString
		{
			get { return(m_ConnectionString); }
		}

		/// <summary>
		/// Gets the type of the database.
		/// </summary>
		/// <value>The type of the DB.</value>
		public NxConnectionType DBType
		{
			get { return(m_ConnectionType); }
		}

		/// <summary>
		/// Gets the OLE DB provider.
		/// </summary>
		/// <value>The provider.</value>
		public string Provider
		{
			get { return(m_Provider); }
		}

		/// <summary>
		/// Gets the server name or the name of file containing data
		/// </summary>
		/// <value>The data source.</value>
		public string DataSource
		{
			get { return(m_DataSource); }
		}

		/// <summary>
		/// Gets the name of the database.
		/// </summary>
		/// <value>The name of the DB.</value>
		public string InitialCatalog
		{
			get { return(m_InitialCatalog); }
		}

		/// <summary>
		/// Gets the user.
		/// </summary>
		/// <value>The user.</value>
		public string User
		{
			get { return(m_User); }
		}

		/// <summary>
		/// Gets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get { return(m_Password); }
		}

		/// <summary>
		/// Gets a value indicating whether object.
		/// </summary>
		/// <value><c>true</c> then should be "bulked"; otherwise, <c>false</c>.</value>
		public bool IsBulk
		{
			get { return(m_IsBulk); }
		}

		#endregion // PUBLIC PROPERTIES

		#region CONSTRUCTORS

		/// <summary>
		/// Null is passed to the base as the underlying object, so this connection exists only as a
		/// parsed string.
		/// </summary>
		public CxRALConnection(string oleDbConnectionString, CxRALRepository repository, bool isBulk) : 
			base(null, repository)
		{
			m_ConnectionString = oleDbConnectionString;
			m_IsBulk = isBulk;
			// One call fills all six parsed fields through out parameters, including the
			// connection type converted to the engine's enum.
			ParseConnectionString(
					m_ConnectionString, out m_Provider, out m_DataSource, out m_InitialCatalog,
					out m_User, out m_Password, out m_ConnectionType
					);
		}

		public CxRALConnection(CxAbstractNativeConnection connection, CxRALRepository repository)
			: base(connection, repository)
		{
			m_IsBulk = connection.IsBulk;

			m_ConnectionString = connection.Text;

			// Text connections keep their whole text in InitialCatalog and return early. Provider,
			// DataSource, User and Password therefore stay null.
			if (connection is CxTextConnection)
			{
				m_ConnectionType = NxConnectionType.TEXT;
				m_InitialCatalog = m_ConnectionString;
				return;
			}

			// Non-text connections are parsed by CxDbConnectionDescription, and its utility-level
			// type is mapped through StrToDbType.
			CxDbConnectionDescription description = new CxDbConnectionDescription(connection.Text);
			m_ConnectionType = StrToDbType(description.ConnectionType);
			m_Provider = description.Provider;
			m_DataSource = description.DataSource;
			m_InitialCatalog = description.Catalog;
			m_User = description.User;
			m_Password = description.Password;
		}

		#endregion // CONSTRUCTORS

		#region PUBLIC METHODS

		public override CxEngineValidationResultRecord ValidateSelf(string parentFullName)
		{
			CxRALValidationResultRecord validationResult = new CxRALValidationResultRecord(this);
			string fullName = MakeFullName(parentFullName);
			if(CxValidationChecks.IsEmptyString(ConnectionString))
			{
				ExResourceMsg warningMsg = ExResourceMsg.CreateMessage("RAL_006");
				warningMsg.SetParameter("CONNECTION_NAME", fullName);
				// A missing connection string is an error only when the type is UNKNOWN. A
				// recognised type only warns, so a text connection with empty text yields a
				// warning.
				if (DBType == NxConnectionType.UNKNOWN)
				{
					validationResult.Errors.Add(warningMsg);
				}
				else
				{
					validationResult.Warnings.Add(warningMsg);
				}
			}
			// Text connections are exempt because the native constructor never assigns them a
			// provider.
			if(CxValidationChecks.IsEmptyString(Provider) && DBType != NxConnectionType.TEXT)
			{
				ExResourceMsg warningMsg = ExResourceMsg.CreateMessage("RAL_007");
				warningMsg.SetParameter("CONNECTION_NAME", fullName);
				validationResult.Warnings.Add(warningMsg);
			}
			// A SQL Server connection with no user is recorded in Errors, not Warnings, despite
			// the variable name.
			if (CxValidationChecks.IsEmptyString(User) && DBType == NxConnectionType.SQL_SERVER)
			{
				ExResourceMsg warningMsg = ExResourceMsg.CreateMessage("RAL_010");
				warningMsg.SetParameter("CONNECTION_NAME", fullName);
				validationResult.Errors.Add(warningMsg);
			}
			return(validationResult);
		}

		/// <summary>
		/// No child objects are validated. The result is null when ValidateSelf reports nothing,
		/// otherwise a one-element list.
		/// </summary>
		public override IList ValidateAll(string parentFullName)
		{
			CxEngineValidationResultRecord validationResult = ValidateSelf(parentFullName);
			IList retVal = null;
			if(!validationResult.IsEmpty)
			{
				retVal = new ArrayList();
				retVal.Add(validationResult);
			}
			return(retVal);
		}

		#endregion // PUBLIC METHODS

		#region UTILITIES

		protected void ParseConnectionString(
				string connectionString, out string provider, out string datasource, out string database,
				out string user, out string password, out NxConnectionType connectionType
				)
		{
			DalvoTra.Utils.NxConnectionType utlConnType;
			// The utility's out order is provider, database, datasource, so the arguments are
			// swapped relative to this method's own datasource, database order.
			CxUtils.ExtractConnectionParams(connectionString, out provider, out database, out datasource, out utlConnType);
			CxUtils.ExtractConnectionSecurityInfo(connectionString, out user, out password);
			connectionType = CxEngineUtils.UtlConnTypeToEngineConnType(utlConnType);
		}

		/// <summary>
		/// EXCEL and ODBC both become ODBC. Any unmatched utility type becomes UNKNOWN, which turns
		/// an empty connection string into an error in ValidateSelf.
		/// </summary>
		private NxConnectionType StrToDbType(DalvoTra.Utils.NxConnectionType connectionType)
		{
			if (connectionType == DalvoTra.Utils.NxConnectionType.ACCESS_MDB)
			{
				return NxConnectionType.ACCESS_MDB;
			}
			else if (connectionType == DalvoTra.Utils.NxConnectionType.SQL_SERVER)
			{
				return NxConnectionType.SQL_SERVER;
			}
			else if (connectionType == DalvoTra.Utils.NxConnectionType.EXCEL || connectionType == DalvoTra.Utils.NxConnectionType.ODBC)
			{
				return NxConnectionType.ODBC;
			}
			else if(connectionType == DalvoTra.Utils.NxConnectionType.TEXT)
			{
				return(NxConnectionType.TEXT);
			}
			return NxConnectionType.UNKNOWN;
		}
		#endregion // UTILITIES
	} // end of class CxRALConnection
} // end of namespace
