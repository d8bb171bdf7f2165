/*
 * Wraps a semicolon-separated name=value connection string. The string is parsed once, in the
 * constructor, and the property getters then look names up in that dictionary. Keys are stored
 * upper-cased, and lookups upper-case the requested name, so names match regardless of case;
 * values are trimmed but keep their case. ConnectionType is the exception: it is worked out from
 * the raw string on each call. The static helpers parse a string, look a name up, or remove one
 * parameter, and need no instance.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription 
{
	public class CxDbConnectionDescription{

		/// <summary>
		/// Attribute names as written in a connection string; the lookup upper-cases them before
		/// matching.
		/// </summary>
		public const string PROVIDER_ATTR_NAME				= "Provider";
		public const string DATA_SOURCE_ATTR_NAME			=  "Data Source";
		public const string CATALOG_ATTR_NAME				="Initial Catalog";
		public const string USER_ATTR_NAME					= "User ID";
		public const string PASSWORD_ATTR_NAME				= "Password";
		public const string PERSIST_SECR_INFO_ATTR_NAME		= "Persist Security Info";
		public const string INTEGRATED_SECR_ATTR_NAME		= "Integrated Security";
		public const string TECHNOLOGY_ATTR_NAME			= "Technology";
		public const string SERVICE_ATTR_NAME				= "Service";



		public CxDbConnectionDescription(string connectionString)
		{
			m_ConnectionString		=	connectionString;
			m_ParsedConnectionString=	ParseConnectionString(connectionString);
		}

		#region Access to Information
		public string ConnectionString
		{
			get
			{
				return m_ConnectionString;
			}
		}
	
		public NxConnectionType ConnectionType
		{
			get
			{
				return CxUtils.GetConnectionType(ConnectionString);
			}
		}
	
		public string Provider
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,PROVIDER_ATTR_NAME);
			}
		}

		public string DataSource
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,DATA_SOURCE_ATTR_NAME);
			}
		}
		
		public string Catalog
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,CATALOG_ATTR_NAME);
			}
		}
		
		public string User
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,USER_ATTR_NAME);
			}
		}

		public string Password
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,PASSWORD_ATTR_NAME);
			}
		}
		
		public string PersistSecurityInfo
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,PERSIST_SECR_INFO_ATTR_NAME);
			}
		}
		
		public string IntegratedSecurity
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,INTEGRATED_SECR_ATTR_NAME);
			}
		}

		public string Technology
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,TECHNOLOGY_ATTR_NAME);
			}
		}
		
		public string Service
		{
			get
			{
				return GetConnectionStringProperty(m_ParsedConnectionString,SERVICE_ATTR_NAME);
			}
		}

		public string GetPropety(string name)
		{
			return GetConnectionStringProperty(m_ParsedConnectionString,name);
		}
	
		#endregion
		
		#region staticOperations
		/// <summary>
		/// Returns null when the dictionary or name is null, or when the key is absent. Example:
		/// "Provider" is looked up as "PROVIDER".
		/// </summary>
		public static string GetConnectionStringProperty(IDictionary parsedConnectionString,string propertyName)
		{
			string result=null;

			if(parsedConnectionString!=null && propertyName!=null)
			{
				result =(string)parsedConnectionString[propertyName.ToUpper()];
			}

			return result;
		}
		
		/// <summary>
		/// Each part is split at its first "=", so a value may itself contain "=". Parts without
		/// "=" are skipped, and a null string gives an empty list. A repeated name makes
		/// SortedList.Add throw. Example: "Provider=X; User ID = u1" gives PROVIDER→"X" and "USER
		/// ID"→"u1".
		/// </summary>
		public static IDictionary ParseConnectionString(string connectionString)
		{
			SortedList parsedConnectionString	=	new SortedList();
			
			if(connectionString!=null)
			{
				IList parts = CxUtils.DecomposeWithSeparator(connectionString,";");
				
				foreach(string part in parts)
				{
					int ind =part.IndexOf("=");
					
					if(ind>=0)
					{
						parsedConnectionString.Add(part.Substring(0,ind).Trim().ToUpper(),part.Substring(ind+1).Trim());
					}
				}
			}

			return parsedConnectionString;
		}
		
		/// <summary>
		/// Rebuilds the string from the parts that have no "=" or whose name differs from the
		/// parameter, ignoring case and surrounding spaces. Each kept part is written untrimmed and
		/// followed by ";". Example: "A=1;B=2" with "b" gives "A=1;".
		/// </summary>
		public static string RemoveConStrParameter(string connectionString,string parameter)
		{
			if(connectionString==null)
				return connectionString;

			IList parts = CxUtils.DecomposeWithSeparator(connectionString,";");

			string result="";
			
			foreach(string part in parts)
			{
				int ind =part.IndexOf("=");
					
				if(ind<0 || part.Substring(0,ind).Trim().ToUpper() != parameter.Trim().ToUpper())
				{
					result+=part+";";
				}
			}

			return result;
		}
		#endregion
		
		protected string	m_ConnectionString;
		/// <summary>
		/// Filled once in the constructor and never refreshed, so it always matches
		/// m_ConnectionString.
		/// </summary>
		protected IDictionary m_ParsedConnectionString;
	}

}
