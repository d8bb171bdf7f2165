/*
 * Holds one repository connection: a name, two Yes/No style flags, and a connection string kept as
 * a key/value dictionary sorted by key. The typed properties read and write single keys of that
 * dictionary, matching key names without regard to case. ConnectionString and FullConnectionString
 * rebuild the text; ConnectionString leaves out the user name and the password. The properties are
 * marked with AxDefinitionPropertyAttribute, some of them as ReadOnly or NonSerializable. During
 * ini storage the password is encrypted only while WriteIni runs and is decrypted after ReadIni,
 * so in memory it is plain text.
 */
using System;
using DalvoTra.Utils;
using System.Collections;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Summary description for CxRepositoryConnectionDefinition.
	/// </summary>
	public class CxRepositoryConnectionDefinition : CxAbstractDefinition
	{
		/// <summary>
		/// Key names as written in connection strings; lookups ignore case.
		/// </summary>
		private const string PROVIDER_ATTR_NAME = "Provider";
		private const string DATA_SOURCE_ATTR_NAME = "Data Source";
		private const string DATABASE_ATTR_NAME = "Initial Catalog";
		private const string USER_NAME_ATTR_NAME = "User ID";
		private const string PASSWORD_ATTR_NAME = "Password";
		private const string PERSIST_SECR_INFO_ATTR_NAME = "Persist Security Info";
		private const string INTEGRATED_SECR_ATTR_NAME = "Integrated Security";

		private const string ENCRYPT_KEY = "ENCRYPT_KEY_PLACEHOLDER";

		private string m_ConnectionName;
		private IDictionary m_Properties;
		/// <summary>
		/// The flags are held as strings, with defaults "No" and "Yes".
		/// </summary>
		private string m_IsDefault = "No";
		private string m_IsPasswordRequestRequired = "Yes";
		public CxRepositoryConnectionDefinition()
		{
			m_ConnectionName = "";
			setConnectionString("");
		}
		public CxRepositoryConnectionDefinition(
			string connectionName,
			string connectionString
			)
		{
			m_ConnectionName = connectionName;
			setConnectionString(connectionString);
		}
		public CxRepositoryConnectionDefinition(
			string connectionName,
			string connectionString,
			string isDefault
			)
		{
			m_ConnectionName = connectionName;
			m_IsDefault = isDefault;
			setConnectionString(connectionString);
		}
		public CxRepositoryConnectionDefinition(
			string sectionName
			)
		{
			// All state is loaded through the base ReadIni for the given section.
			ReadIni(sectionName);
		}
		private static IDictionary ParseConnectionString(string connectionString)
		{
			// The SortedList makes the rebuilt string follow key order, not input order. For a
			// repeated key the later value wins. A pair without "=" gets an empty value, and only
			// the first two pieces of a pair are used.
			SortedList result = new SortedList();
			foreach (string attrDef in CxUtils.DecomposeWithSeparator(connectionString, ";"))
			{
				IList attrDefArr = CxUtils.DecomposeWithSeparator(attrDef, "=");
				if (attrDefArr.Count > 0)
				{
					object attrName = attrDefArr[0];
					object attrValue = "";
					if (attrDefArr.Count > 1)
					{
						attrValue = attrDefArr[1];
					}
					result[attrName] = attrValue;
				}
			}
			return result;		
		}
		private string getPropertyValue(string propertyName)
		{
			if (m_Properties != null)
			{
				foreach (DictionaryEntry de in m_Properties)
				{
					// A linear search that ignores case and returns the first match. It returns
					// null when the key is absent, when no dictionary exists, or when the value is
					// not a string.
					if (de.Key.ToString().ToUpper() == propertyName.ToUpper())
					{
						return de.Value as string;
					}
				}
			}
			return null;
		}
		private string getConnectionName()
		{
			return m_ConnectionName;
		}
		private void setConnectionName(string connectionName)
		{
			m_ConnectionName = connectionName;
		}
		private void setIsDefault(string isDefault)
		{
			m_IsDefault = isDefault;
		}
		private string getIsDefault()
		{
			return m_IsDefault;
		}
		private void setIsPasswordRequestRequired(string isPasswordRequestRequired)
		{
			m_IsPasswordRequestRequired = isPasswordRequestRequired;
		}
		private string getIsPasswordRequestRequired()
		{
			return m_IsPasswordRequestRequired;
		}
		private void setPropertyValue(string propertyName, string propertyValue)
		{
			if (m_Properties != null)
			{
				bool isChanged = false;
				// The loop breaks right after the write because changing the list during foreach
				// would make the enumerator throw on its next step. A matched key keeps its stored
				// casing, and a new key is added as given.
				foreach (DictionaryEntry de in m_Properties)
				{
					if (de.Key.ToString().ToUpper() == propertyName.ToUpper())
					{
						m_Properties[de.Key] = propertyValue;
						isChanged = true;
						break;
					}
				}
				if (!isChanged)
				{
					m_Properties.Add(propertyName, propertyValue);
				}
			}
		}
		private string getProvider()
		{
			return getPropertyValue(PROVIDER_ATTR_NAME);
		}
		private void setProvider(string providerName)
		{
			setPropertyValue(PROVIDER_ATTR_NAME, providerName);
		}
		private string getDataSource()
		{
			return getPropertyValue(DATA_SOURCE_ATTR_NAME);
		}
		private void setDataSource(string dataSource)
		{
			setPropertyValue(DATA_SOURCE_ATTR_NAME, dataSource);
		}
		private string getDatabase()
		{
			return getPropertyValue(DATABASE_ATTR_NAME);
		}
		private void setDatabase(string database)
		{
			setPropertyValue(DATABASE_ATTR_NAME, database);
		}
		private string getPersistSecurityInfo()
		{
			string v = getPropertyValue(PERSIST_SECR_INFO_ATTR_NAME);
			// The value is normalised: an absent value or anything other than "true" in any case
			// gives "False".
			return v != null && v.ToUpper() == "TRUE"? "True": "False";
		}
		private void setPersistSecurityInfo(string persistSecurityInfo)
		{
			setPropertyValue(PERSIST_SECR_INFO_ATTR_NAME, persistSecurityInfo);
		}
		private string getIntegratedSecurity()
		{
			return getPropertyValue(INTEGRATED_SECR_ATTR_NAME);
		}
		private void setIntegratedSecurity(string integratedSecurity)
		{
			setPropertyValue(INTEGRATED_SECR_ATTR_NAME, integratedSecurity);
		}
		private string getUserName()
		{
			return getPropertyValue(USER_NAME_ATTR_NAME);
		}
		private void setUserName(string userName)
		{
			setPropertyValue(USER_NAME_ATTR_NAME, userName);
		}
		private string getPassword()
		{
			return getPropertyValue(PASSWORD_ATTR_NAME);
		}
		private void setPassword(string password)
		{
			setPropertyValue(PASSWORD_ATTR_NAME, password);
		}
		private string getConnectionString(bool isFull)
		{
			string result = "";
			foreach (DictionaryEntry de in m_Properties)
			{
				// Empty or whitespace-only values are dropped, so setting a property to "" removes
				// it from the text.
				if (de.Value != null && de.Value.ToString().Trim() != "")
				{
					// Example: Data Source=srv, Password=p and User ID=u give "Data Source=srv;"
					// when not full, and "Data Source=srv;Password=p;User ID=u;" when full.
					if (isFull || (de.Key.ToString().ToUpper() != USER_NAME_ATTR_NAME.ToUpper() && de.Key.ToString().ToUpper() != PASSWORD_ATTR_NAME.ToUpper()))
					{
						result
							=	result 
							+	de.Key
							+	"="
							+	de.Value
							+	";"
							;
					}
				}
			}
			return result;
		}
		private void setConnectionString(string connectionString)
		{
			if (m_Properties != null)
			{
				m_Properties = null;
			}
			// Replaces every parsed key, including User ID and Password, so credentials must be
			// set after the connection string.
			m_Properties = ParseConnectionString(connectionString);
		}
		private void EncryptPassword()
		{
			string password = getPassword();
			if (password != null)
			{
				// Encrypts in place; an absent password stays absent.
				setPassword(CxUtils.EncryptString(password));
			}
		}
		private void DecryptPassword()
		{
			string password = getPassword();
			if (password != null)
			{
				try
				{
					// If decryption fails, the password is set to empty instead of raising an
					// exception.
					setPassword(CxUtils.DecryptString(password));
				}catch
				{
					setPassword("");
				}
			}
		}
		private string getConnectionType()
		{
			// The type is derived from the string without credentials.
			string connectionString = getConnectionString(false);
			return CxUtils.GetConnectionType(connectionString).ToString();
		}
		/// <summary>
		/// Populates attribute properties from ini file.
		/// </summary>
		/// <param name="iniFileName">ini file name.</param>
		/// <param name="sectionName">section name.</param>
		public override void ReadIni(string iniFileName, string sectionName) 
		{
			base.ReadIni(iniFileName, sectionName);
			DecryptPassword();
		} // ReadIni()
		/// <summary>
		/// Writes attribute properties into ini file.
		/// </summary>
		/// <param name="iniFileName">ini file name.</param>
		/// <param name="sectionName">section name.</param>
		public override void WriteIni(string iniFileName, string sectionName)
		{
			// Encrypt, write, then decrypt, so the object holds the plain password again
			// afterwards.
			EncryptPassword();
			base.WriteIni (iniFileName, sectionName);
			DecryptPassword();
		} // WriteIni()
		[AxDefinitionPropertyAttribute()]
		public string ConnectionName
		{
			get
			{
				return getConnectionName();
			}
			set
			{
				setConnectionName(value);
			}
		}
		[AxDefinitionPropertyAttribute()]
		public string ConnectionString
		{
			get
			{
				return getConnectionString(false);
			}
			set
			{
				setConnectionString(value);
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.NonSerializable)]
		public string FullConnectionString
		{
			get
			{
				return getConnectionString(true);
			}
			set
			{
				setConnectionString(value);
			}
		}
		[AxDefinitionPropertyAttribute(
		 NxDefinitionPropertyOptions.ReadOnly)]	
		public string ConnectionType
		{
			get
			{
				return getConnectionType();
			}
			// The assigned value is ignored; the type is always recomputed from the current keys.
			set
			{
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.NonSerializable)]
		public string Provider
		{
			get
			{
				return getProvider();
			}
			set
			{
				setProvider(value);
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.NonSerializable)]
		public string DataSource
		{
			get
			{
				return getDataSource();
			}
			set
			{
				setDataSource(value);
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.NonSerializable)]
		public string Database
		{
			get
			{
				return getDatabase();
			}
			set
			{
				setDatabase(value);
			}
		}
		[AxDefinitionPropertyAttribute()]
		public string Username
		{
			get
			{
				return getUserName();
			}
			set
			{
				setUserName(value);
			}
		}
		[AxDefinitionPropertyAttribute()]
		public string Password
		{
			get
			{
				return getPassword();
			}
			set
			{
				setPassword(value);
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.ReadOnly)]
		public string PersistSecurityInfo
		{
			get
			{
				return getPersistSecurityInfo();
			}
			// The assigned value is ignored; the value comes only from the Persist Security Info
			// key.
			set
			{
			}
		}
		[AxDefinitionPropertyAttribute(NxDefinitionPropertyOptions.NonSerializable)]
		public string IntegratedSecurity
		{
			get
			{
				return getIntegratedSecurity();
			}
			set
			{
				setIntegratedSecurity(value);
			}
		}
		[AxDefinitionPropertyAttribute()]
		public string Default
		{
			get
			{
				return getIsDefault();
			}
			set
			{
				setIsDefault(value);
			}
		}
		[AxDefinitionPropertyAttribute()]
		public string IsPasswordRequestRequired
		{
			get
			{
				return getIsPasswordRequestRequired();
			}
			set
			{
				setIsPasswordRequestRequired(value);
			}
		}
	} // CxRepositoryConnectionDefinition
} // namespace DalvoTra.WinGuiConsole
