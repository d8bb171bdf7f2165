/*
 * Static helpers for a data-oriented Windows Forms application. Connection strings are parsed into
 * an NxConnectionType, and that type then drives identifier quoting and SQL or repository
 * validation. Assemblies are loaded and objects created by reflection, relative to the application
 * folder, and the class also offers string, quoting, path, file, DataTable and crypto helpers.
 * Most helpers build on Nvl, IsEmpty and IsNull, which treat null, DBNull and empty values as
 * missing. Column display metadata lives in DataColumn extended properties, written by
 * CalculateMaxColumnWidth and the setters and read back by CalcDataColumnDisplayWidth. Shared
 * mutable state is limited to MaxDefaultColumnWidth, the lazily built escape table and the lock
 * registry behind LockObject and UnLockObject.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ServiceProcess;

namespace DalvoTra.Utils
{
	/// <summary>
	/// All members are static, so the class is used without instances; the protected helpers, such
	/// as the token-reading ExtractQuotedString, are reachable from subclasses.
	/// </summary>
	public class CxUtils
	{
		/// <summary>
		/// Maps character codes, stored as boxed ints, to script escape sequences; it is created on
		/// first use by LoadNonPrintableCharacters and then shared by IsNonPrintableCharacter and
		/// GetEscapeSymbol.
		/// </summary>
		private static Hashtable m_NonPrintableCharacters = null;

		/// <summary>
		/// Upper bound that CalcDataColumnDisplayWidth applies when a column has no explicit
		/// display width; because it is a public mutable static, changing it affects every later
		/// width calculation in the process.
		/// </summary>
		public static int MaxDefaultColumnWidth = 20;
		/// <summary>
		/// Keys for column metadata in DataColumn.ExtendedProperties; the hidden flag counts by its
		/// mere presence, while the two width keys hold integers that are read back through
		/// ParseInt.
		/// </summary>
		protected const string EXT_PROP_HIDDEN = "IsHidden";
		protected const string EXT_PROP_WIDTH = "DisplayWidth";
		protected const string EXT_PROP_MAX_WIDTH = "MaxWidth";

		public const string REG_SOFTWARE = "Software";
		public const string COMPANY_NAME = "DalvoTra";
		public const string COMPANY_PREFIX = "GS";
		public const string COPYRIGHT_STRING = "Copyright © Northwind Labs 2005";
		public const string COMPANY_SITE = "www.vendor.example";
		public const string COMPANY_PHONE = "(800) 555-0100";

		/// <summary>
		/// A null connection yields the generic OleDB type; otherwise the connection's Provider
		/// property is classified, and its connection string settles the Text versus Access
		/// distinction.
		/// </summary>
		public static NxConnectionType GetConnectionType(OleDbConnection c)
		{
			if (c == null) return NxConnectionType.OleDB;
			return GetConnectionType(c.Provider, c.ConnectionString);
		}

		/// <summary>
		/// Classifies a provider by substring tests on its upper-cased form, and the first match
		/// wins, so the order of the checks below decides ambiguous names. An empty provider is
		/// recovered from a PROVIDER= entry in the space-stripped connection string, and any
		/// provider not recognised falls back to OleDB.
		/// </summary>
		private static NxConnectionType GetConnectionType(string cProvider, string cConnectionString)
		{
			string provider = cProvider.ToUpper();
			string connectionString = cConnectionString.Replace(" ", "").ToUpper();
			if ( provider == "" && connectionString.IndexOf("PROVIDER=") >= 0 )
			{
				provider = connectionString.Substring(connectionString.IndexOf("PROVIDER=")+10);
				if ( provider.IndexOf(";") >= 0 )
					provider = provider.Substring(0, provider.IndexOf(";")-1);
			}
			// Jet and ACE providers serve both database files and text files; any occurrence of
			// TEXT anywhere in the connection string, in any case and including inside a path,
			// selects Text over Access or Access2007.
			if (provider.IndexOf("MICROSOFT.JET") >= 0)
			{
				if ( cConnectionString.ToUpper().IndexOf("TEXT") >= 0 ) 
					return NxConnectionType.Text;
				else
					return NxConnectionType.Access;
			}
			if ((provider.IndexOf("MICROSOFT.ACE.OLEDB") >= 0))
			{
				if ( cConnectionString.ToUpper().IndexOf("TEXT") >= 0 ) 
					return NxConnectionType.Text;
				else
					return NxConnectionType.Access2007;
			}
			if (provider.IndexOf("MSDAORA") >= 0)
				return NxConnectionType.Oracle;
			if (provider.IndexOf("ORAOLEDB") >= 0)
				return NxConnectionType.Oracle;
			if (provider.IndexOf("SQLOLEDB") >= 0)
				return NxConnectionType.MSSQL;
			if (provider.IndexOf("DB2") >= 0)
				return NxConnectionType.DB2;
			if (provider.IndexOf("IFXOLEDB") >= 0)
				return NxConnectionType.Informix;
			if (provider.IndexOf("ASAPROV") >= 0)
				return NxConnectionType.Sybase;
			if (provider.IndexOf("SYBASE") >= 0)
				return NxConnectionType.Sybase;
			if (provider.IndexOf("VFPOLEDB") >= 0)
				return NxConnectionType.FoxPro;
			return NxConnectionType.OleDB;
		}

		/// <summary>
		/// The value of the Provider key drives the classification; a null, empty or provider-less
		/// string gives the generic OleDB type.
		/// </summary>
		public static NxConnectionType GetConnectionType(string connectionString)
		{
			connectionString = Nvl(connectionString, "");
			return GetConnectionType(GetKeyValue(connectionString, "Provider"), connectionString);
		}

		/// <summary>
		/// A name counts as valid when it has any non-whitespace character; null, empty and blank
		/// names fail, and no character or length rules are applied.
		/// </summary>
		public static bool IsValidTableName(string tableName)
		{
			return NotEmpty(Nvl(tableName).Trim());
		}

		/// <summary>
		/// Scans a semicolon-separated key=value list by repeatedly cutting off the first segment.
		/// Keys are trimmed and compared case-insensitively, values are trimmed, and the first
		/// matching key wins. Example: 'Provider=SQLOLEDB; Data Source = srv' with key 'data
		/// source' returns 'srv'. Segments without '=' are skipped, quoted values containing ';'
		/// are not supported, and a missing key, null or empty input returns an empty string.
		/// </summary>
		public static string GetKeyValue(string keysValues, string key)
		{
			string s;
			if (NotEmpty(keysValues))
			{
				// The extra ';' guarantees that IndexOf(';') finds a terminator for the last
				// segment, so the loop ends when the remaining text becomes empty.
				keysValues += ";";
				while (keysValues != "")
				{
					s = keysValues.Substring(0, keysValues.IndexOf(';'));
					keysValues = keysValues.Substring(keysValues.IndexOf(';') + 1);
					if ((s.Length > 0) && (s.IndexOf('=') >= 0))
					{
						string k = s.Substring(0, s.IndexOf('=')).Trim();
						string v = s.Substring(s.IndexOf('=') + 1).Trim();
						if (k.ToUpper() == key.ToUpper()) return v;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Retrieve User ID and Password from the connection string.
		/// </summary>
		/// <param name="connectionString">Conneciton string to parse.</param>
		/// <param name="userID">Output value.</param>
		/// <param name="password">Output value.</param>
		public static void ExtractConnectionSecurityInfo(string connectionString, out string userID, out string password)
		{
			// Missing keys yield empty strings rather than null, so callers can test the outputs
			// with IsEmpty.
			connectionString = Nvl(connectionString, "");
			userID = GetKeyValue(connectionString, "User ID");
			password = GetKeyValue(connectionString, "Password");
		}

		/// <summary>
		/// Retrieve User ID and Password from the connection string.
		/// </summary>
		/// <param name="connection">Conneciton to parse.</param>
		/// <param name="userID">Output value.</param>
		/// <param name="password">Output value.</param>
		public static void ExtractConnectionSecurityInfo(OleDbConnection connection, out string userID, out string password)
		{
			// Only the connection's ConnectionString text is parsed, so the connection does not
			// need to be open.
			ExtractConnectionSecurityInfo(connection.ConnectionString, out userID, out password);
		}

		/// <summary>
		/// Extracts main connection parameters
		/// </summary>
		/// <param name="connection">Connection string</param>
		/// <param name="provider"></param>
		/// <param name="database"></param>
		/// <param name="datasource"></param>
		/// <param name="connectionType"></param>
		public static void ExtractConnectionParams(OleDbConnection connection, out string provider, out string database, out string datasource, out NxConnectionType connectionType)
		{
			// Provider, database and data source come from the OleDbConnection properties rather
			// than from parsing; the type goes through the same provider classification as the
			// string overload.
			provider = connection.Provider;
			database = connection.Database;
			datasource = connection.DataSource;
			connectionType = GetConnectionType(connection);
		}

		/// <summary>
		/// Extracts main connection parameters
		/// </summary>
		/// <param name="connectionString">Connection string</param>
		/// <param name="provider"></param>
		/// <param name="database"></param>
		/// <param name="datasource"></param>
		/// <param name="connectionType"></param>
		public static void ExtractConnectionParams(string connectionString, out string provider, out string database, out string datasource, out NxConnectionType connectionType)
		{
			// The database is read from the Initial Catalog key and the data source from the Data
			// Source key; keys absent from the string come back as empty strings.
			connectionString = Nvl(connectionString, "");
			provider = GetKeyValue(connectionString, "Provider");
			database = GetKeyValue(connectionString, "Initial Catalog");
			datasource = GetKeyValue(connectionString, "Data Source");
			connectionType = GetConnectionType(connectionString);
		}


		/// <summary>
		/// This method checks that we specify a password explicite in the connection string,
		/// or we set Persist Security Info = true
		/// </summary>
		/// <param name="aConnectionString"></param>
		/// <returns>True if our connection string contains a password or aConnectionString contains 
		/// "Persist Security Info = true".
		/// </returns>
		public static bool CheckConnectionPassword(string aConnectionString)
		{
			// Spaces are removed and case is ignored before matching, so 'Persist Security Info =
			// True' is recognised. Both patterns require the key to follow a semicolon, so a key
			// at the very start of the string does not count.
			if (aConnectionString == null)
				return false;
			string cstr = aConnectionString.ToUpper().Replace(" ", "");
			return (cstr.IndexOf(";PASSWORD=") >= 0) || (cstr.IndexOf(";PERSISTSECURITYINFO=TRUE") >= 0);
		}

		/// <summary>
		/// Searches for a namespace-qualified type name in the calling assembly, then the entry
		/// assembly, then this assembly, and finally every assembly loaded in the AppDomain. It
		/// returns the first hit, or null when nothing matches.
		/// </summary>
		public static System.Type GetTypeByClassName(string className)
		{
			//Try to find a type in the current assembly.
			System.Type type = Assembly.GetCallingAssembly().GetType(className);
			//Try to find a type in the entry assembly.
			if (type == null) type = Assembly.GetEntryAssembly().GetType(className);
			//Try to find a type in the executing assembly.
			if (type == null) type = Assembly.GetExecutingAssembly().GetType(className);
			//Try to find a type in all loaded assemblies.
			if (type == null)
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = asm.GetType(className);
					if (type != null) break;
				}
			return type;
		}

		//Type collections for fast type checking
		private static Type[] m_NumericTypes = { typeof(Byte), typeof(SByte), typeof(Int16), typeof(Int32), typeof(Int64),
												 typeof(UInt16), typeof(UInt32), typeof(UInt64), 
												 typeof(Single), typeof(Double), typeof(Decimal) };
		/// <summary>
		/// These are exact-type lists searched with Array.IndexOf, so derived or nullable types
		/// such as Nullable&lt;int&gt; are not recognised; the numeric list above adds Single,
		/// Double and Decimal to these integer types.
		/// </summary>
		private static Type[] m_IntegerTypes = { typeof(Byte), typeof(SByte), typeof(Int16), typeof(Int32), typeof(Int64),
												typeof(UInt16), typeof(UInt32), typeof(UInt64) };
		/// <summary>
		/// Char counts as a string type, so GetColumnDbTypeDesc describes a Char column as
		/// Character.
		/// </summary>
		private static Type[] m_StringTypes = { typeof(String), typeof(Char) };

		/// <summary>
		/// Tests membership in the arrays above; a null type is simply not found and gives false.
		/// </summary>
		public static bool IsNumber(Type aType)
		{
			return Array.IndexOf(m_NumericTypes, aType) >= 0;
		}
		public static bool IsInteger(Type aType)
		{
			return Array.IndexOf(m_IntegerTypes, aType) >= 0;
		}
		public static bool IsString(Type aType)
		{
			return Array.IndexOf(m_StringTypes, aType) >= 0;
		}
		public static bool IsDateTime(Type aType)
		{
			return (aType == typeof(DateTime));
		}
		public static bool IsBoolean(Type aType)
		{
			return (aType == typeof(bool));
		}
		public static bool IsGuid(Type aType)
		{
			return (aType == typeof(Guid));
		}
		public static bool IsBinary(Type aType)
		{
			return (aType == typeof(byte[]));
		}

		/// <summary>
		/// Loads the assembly from a folder relative to the application folder through GetAssembly,
		/// which raises on failure, and returns null if the class is not in that assembly.
		/// </summary>
		public static Type GetType(string assemblyFolder, string assemblyName, string className)
		{
			Assembly asm = GetAssembly(assemblyFolder, assemblyName);
			return asm.GetType(className);
		}
		/// <summary>
		/// Resolves the class through GetTypeByClassName, then picks the public constructor
		/// matching the given parameter types; a missing class or constructor throws
		/// ExCreateInstanceException.
		/// </summary>
		public static object CreateInstance(string className, Type[] types, object[] parameters)
		{
			Type type = GetTypeByClassName(className);
			if (type == null)
				throw new ExCreateInstanceException("Class \"" + className + "\" not found.");
			return CreateInstance(type, types, parameters);
		}
		/// <summary>
		/// With raiseException false, a missing class or a missing constructor returns null instead
		/// of throwing. The assembly is loaded from assemblyFolder under the application folder.
		/// </summary>
		public static object CreateInstance(string assemblyFolder, string assemblyName, string className, Type[] types, object[] parameters, bool raiseException)
		{
			Assembly asm = GetAssembly(assemblyFolder, assemblyName, raiseException);
			if (asm != null)
			{
				Type type = asm.GetType(className);
				if (type == null)
					if (raiseException)
						throw new ExCreateInstanceException("Class \"" + className + "\" not found.");
					else
						return null;
				return CreateInstance(type, types, parameters, raiseException);
			}
			return null;
		}
		public static object CreateInstance(string assemblyFolder, string assemblyName, string className, Type[] types, object[] parameters)
		{
			return CreateInstance(assemblyFolder, assemblyName, className, types, parameters, true);
		}
		/// <summary>
		/// Loads the assembly from the application folder itself, because GetAssembly receives a
		/// null folder, which Nvl turns into an empty path segment.
		/// </summary>
		public static object CreateInstance(string assemblyName, string className, Type[] types, object[] parameters)
		{
			Assembly asm = GetAssembly(assemblyName);
			Type type = asm.GetType(className);
			if (type == null)
				throw new ExCreateInstanceException("Class \"" + className + "\" not found.");
			return CreateInstance(type, types, parameters);
		}
		/// <summary>
		/// Core constructor lookup shared by every CreateInstance overload that takes parameter
		/// types. On a miss it builds a readable signature for the error message: types {String,
		/// Int32} on class Foo give 'Constructor "Foo(String, Int32)" not found.'
		/// </summary>
		public static object CreateInstance(Type type, Type[] types, object[] parameters, bool raiseException)
		{
			ConstructorInfo consInfo = type.GetConstructor(types);
			if (consInfo == null)
			{
				if (raiseException)
				{
					string message = "Constructor \"" + type.Name + "(";
					for (int i = 0; i < types.Length; i++)
						message += types[i].Name + (i == types.Length - 1 ? "" : ", ");
					message += ")\" not found.";
					throw new ExCreateInstanceException(message);
				}
				else
					return null;
			}
			else
			{
				// An exception thrown by the constructor itself arrives wrapped in
				// TargetInvocationException, which GetOriginalException can unwrap.
				object o = consInfo.Invoke(parameters);
				return o;
			}
		}
		public static object CreateInstance(Type type, Type[] types, object[] parameters)
		{
			return CreateInstance(type, types, parameters, true);
		}
		public static object CreateInstance(string className, params object[] parameters)
		{
			// Constructor parameter types are taken from the runtime types of the arguments, so
			// every argument must be non-null, and the lookup uses an argument's concrete type
			// even when the constructor declares a base type.
			Type[] types = new Type[parameters.Length];
			for (int i = 0; i < types.Length; i++)
				types[i] = parameters[i].GetType();
			return CreateInstance(className, types, parameters);
		}
		public static object CreateInstance(string className)
		{
			// Parameterless creation: the type is found as in GetTypeByClassName and then created
			// through its own assembly.
			Type type = GetTypeByClassName(className);
			if (type == null)
				throw new ExCreateInstanceException("Class \"" + className + "\" not found.");
			return CreateInstance(type);
		}
		public static object CreateInstance(string assemblyFolder, string assemblyName, string className)
		{
			Assembly asm = GetAssembly(assemblyFolder, assemblyName);
			Type type = asm.GetType(className);
			if (type == null)
				throw new ExCreateInstanceException("Class \"" + className + "\" not found.");
			return CreateInstance(type);
		}
		/// <summary>
		/// Creates the object with Assembly.CreateInstance and the type's full name, which needs a
		/// public parameterless constructor; a null type is rejected up front.
		/// </summary>
		public static object CreateInstance(Type type)
		{
			if(type == null)
				throw new ExCreateInstanceException("CxUtils.CreateInstance: Type parameter is NULL.");
			return type.Assembly.CreateInstance(type.FullName);
		}
		/// <summary>
		/// Loads from the application folder through the overload that raises on failure.
		/// </summary>
		public static Assembly GetAssembly(string assemblyName)
		{
			return GetAssembly(null, assemblyName);
		}
		/// <summary>
		/// Resolves assemblies relative to the folder of the entry assembly, falling back to the
		/// calling or executing assembly when there is no entry assembly, so paths are anchored to
		/// the application rather than to the current directory. Example: folder 'Plugins' and name
		/// 'Ext.dll' load &lt;appFolder&gt;\Plugins\Ext.dll. A null or empty folder or name becomes
		/// an empty path segment.
		/// </summary>
		public static Assembly GetAssembly(string folderName, string assemblyName, bool raiseException)
		{
			Assembly a = Assembly.GetEntryAssembly();
			if (a == null)
			{
				a = Assembly.GetCallingAssembly();
				if (a == null)
					a = Assembly.GetExecutingAssembly();
			}
			if (a == null)
				throw new ExException("CxUtils.GetAssembly: Entry assembly not found");
			string appFolder = System.IO.Path.GetDirectoryName(a.Location);
			string path = System.IO.Path.Combine(appFolder, Nvl(folderName));
			string fileName = System.IO.Path.Combine(path, Nvl(assemblyName));
			Assembly result = System.Reflection.Assembly.LoadFrom(fileName);
			if (result == null)
			{
				if (raiseException)
					throw new ExCreateInstanceException("Assembly \"" + fileName + "\" not found.");
			}
			return result;
		}
		public static Assembly GetAssembly(string folderName, string assemblyName)
		{
			return GetAssembly(folderName, assemblyName, true);
		}

		/// <summary>
		/// Comparison of two objects,
		/// that are not support standard comparison operator "==", e.g.
		/// fields of DataRow are of object type.
		/// </summary>
		/// <param name="x">First object to compare.</param>
		/// <param name="y">Second object to compare.</param>
		/// <returns>true if values of objects are equal.</returns>
		public static bool CompareObjects(object x, object y)
		{
			// Null and DBNull are two distinct empties: two nulls or two DBNulls are equal, while
			// null against DBNull, or a value against either, is not. Two values are compared by
			// converting x to y's runtime type and calling Equals, so int 5 and string "5" compare
			// equal because 5 converts to "5". Any conversion failure counts as not equal.
			if (x == null && y == null) 
				return true;
			else if (x != null && y != null)
			{
				if (Convert.IsDBNull(x) && Convert.IsDBNull(y))
					return true;
				else if (!Convert.IsDBNull(x) && !Convert.IsDBNull(y))
				{
					bool flg;
					try
					{
						flg = Convert.ChangeType(x, y.GetType()).Equals(y);
					}
					catch
					{
						flg = false;
					}
					return flg;
				}
				else
					return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Tells if the specified string is empty.
		/// </summary>
		/// <param name="s">Source string</param>
		/// <returns>true only if string s is NULL or "".</returns>
		public static bool IsEmpty(string s)
		{
			// Whitespace does not count as empty here, so " " gives false.
			return (s == null) || (s == String.Empty);
		}
		/// <summary>
		/// An object is empty when it is null, DBNull, or has an empty ToString(); an empty
		/// StringBuilder counts as empty, while the number 0 does not.
		/// </summary>
		public static bool IsEmpty(object o)
		{
			return IsNull(o) || IsEmpty(o.ToString());
		}

		/// <summary>
		/// Tells if the specified string is not empty.
		/// </summary>
		/// <param name="s">Source string</param>
		/// <returns>true is string s is not empty</returns>
		public static bool NotEmpty(string s)
		{
			return !IsEmpty(s);
		}
		public static bool NotEmpty(object o)
		{
			return !IsEmpty(o);
		}

		/// <summary>
		/// Reverses the specified string.
		/// </summary>
		/// <param name="srcStr">Source string.</param>
		/// <returns>Reversed source string</returns>
		public static string ReverseString(string srcStr)
		{
			string reverseString = "";
			for (int i = srcStr.Length - 1; i >= 0; i--)
				reverseString+=srcStr.Substring(i, 1);
			return reverseString;
		}
		/// <summary>
		/// Many helpers here call Nvl(s) to turn null into "" before using string methods on the
		/// value.
		/// </summary>
		public static string Nvl(string s)
		{
			return Nvl(s, "");
		}
		/// <summary>
		/// Empty strings are replaced by the default as well as null, so Nvl("", "x") gives "x".
		/// </summary>
		public static string Nvl(string s, string defaultValue)
		{
			if (NotEmpty(s)) return s; else return defaultValue; 
		}
		/// <summary>
		/// The object overload treats DBNull like null, so Nvl(DBNull.Value, 0) returns 0.
		/// </summary>
		public static object Nvl(object obj, object defaultValue)
		{
			if (!IsNull(obj)) return obj; else return defaultValue;
		}

		/// <summary>
		/// Converts string to integer value.
		/// </summary>
		/// <param name="s">String to convert.</param>
		/// <param name="defValue">Default value.</param>
		/// <returns>If <code>s</code> is empty returns <code>defValue</code>,
		/// else return converted integer value.
		/// </returns>
		public static int ParseInt(string s, int defValue)
		{
			// Surrounding whitespace is trimmed, and any parse failure, including overflow,
			// returns defValue: ' 42 ' gives 42 and '4.2' gives defValue. Parsing follows the
			// current culture.
			if (IsEmpty(s))
				return defValue;
			else
				try
				{
					return int.Parse(s.Trim());
				}
				catch (Exception)
				{
					return defValue;
				}
		}
		/// <summary>
		/// Null and DBNull become "" and so return defValue; other objects are parsed from their
		/// ToString(), so a boxed 7 gives 7.
		/// </summary>
		public static int ParseInt(object o, int defValue)
		{
			return ParseInt(Nvl(o, "").ToString(), defValue);
		}

		/// <summary>
		/// Same contract as ParseInt, using the current culture's decimal separator.
		/// </summary>
		public static decimal ParseDecimal(string s, decimal defValue)
		{
			if (IsEmpty(s))
				return defValue;
			else
				try
				{
					return Decimal.Parse(s.Trim());
				}
				catch (Exception)
				{
					return defValue;
				}
		}

		/// <summary>
		/// Searches for specified string <code>Item</code> in the collection <code>list</code>.
		/// This method uses standard comparison of <code>string</code> type.
		/// </summary>
		/// <param name="list">Collection to search.</param>
		/// <param name="name">Element to search.</param>
		/// <returns>Returns first element in the <code>list</code> that is equal to <code>name</code>.</returns>
		public static object FindListByString(IList list, string name)
		{
			// Returns the first item whose ToString() equals name exactly and case-sensitively, or
			// null when there is none; list items must not be null.
			foreach (object Item in list)
				if (Item.ToString() == name)
					return Item;
			return null;
		}

		/// <summary>
		/// Searches for specified string <code>Item</code> in the collection <code>list</code>.
		/// This method uses ignore case comparison.
		/// </summary>
		/// <param name="list">Collection to search.</param>
		/// <param name="name">Element to search.</param>
		/// <returns>Returns first element in the <code>list</code> that is equal to <code>name</code>.</returns>
		public static object FindListByStringIgnoreCase(IList list, string name)
		{
			// Case-insensitive variant that compares upper-cased forms; name must not be null.
			string sName = name.ToUpper();
			foreach (object Item in list)
				if (Item.ToString().ToUpper() == sName)
					return Item;
			return null;
		}


		/// <summary>
		/// Reads specified file to the string.
		/// </summary>
		/// <param name="fileName">File for to read.</param>
		/// <returns>Return contents of the file <code>fileName</code> as wide-string with standard
		/// end-of-line symbols \r\n for each line.</returns>
		public static string GetFileAsString(string fileName)
		{
			// Rebuilds the text line by line, so every line, including the last, ends with "\r\n"
			// whatever the file used: a file holding 'a\nb' comes back as 'a\r\nb\r\n'. The reader
			// is closed in finally even when reading fails.
			StringBuilder sb = new StringBuilder(10240);
			StreamReader sr = new StreamReader(fileName);
			try
			{
				while (sr.Peek() > -1)
				{
					string s = sr.ReadLine();
					sb.Append(s);
					sb.Append("\r\n");
				}
			}
			finally
			{
				sr.Close();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes specified string to file.
		/// </summary>
		public static void WriteStringToFile(string fileName, string s)
		{
			// Overwrites any existing file, and the writer is disposed even if writing fails.
			using (StreamWriter sw = new StreamWriter(fileName))
			{
				sw.Write(s);
			}
		}

		/// <summary>
		/// Reverts specified IList.
		/// </summary>
		/// <param name="list">Source list to revert.</param>
		/// <returns>Reverted list.</returns>
		public static IList Revert(IList list)
		{
			// Returns a new, reversed ArrayList and leaves the source list untouched.
			ArrayList el = new ArrayList(list.Count);
			for (int i = list.Count - 1; i >= 0; i--)
				el.Add(list[i]);
			return el;
		}

		/// <summary>
		/// Checks that a new file can be made at fileName by creating and then deleting it, and
		/// reports any failure as ExException with the underlying message. The name must survive
		/// being rebuilt as GetDirectoryName + separator + GetFileName unchanged, so a bare name
		/// without a directory, or a path using '/', is rejected. An existing file passes without
		/// being touched.
		/// </summary>
		public static void CanCreateFile(string fileName)
		{
			try
			{
				//Construct properly file name with back slash.
				string built = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar + Path.GetFileName(fileName);
				if (built != fileName)
					throw new Exception("Incorrect file name: '" + fileName + "'");
				//File not exists so new file can be created
				if (!File.Exists(fileName))
				{
					using (File.Create(fileName));
					File.Delete(fileName);
				}
			}
			catch (Exception e)
			{
				throw new ExException("File " + fileName + " could not be created.\r\n" + e.Message);
			}
		}

		/// <summary>
		/// Checks if file can be written.
		/// </summary>
		/// <param name="fileName">File for checking.</param>
		public static void CheckFileForWriting(string fileName)
		{
			// Confirms write access by opening an existing file for writing without changing its
			// content, or by creating and immediately deleting a new one; failures are rethrown as
			// ExException carrying the cause's message.
			try
			{
				if (File.Exists(fileName))
				{
					//Open file for Write.
					using (File.OpenWrite(fileName));
				}
				else
				{
					//Create file.
					using (File.Create(fileName));
					//Delete created file.
					File.Delete(fileName);
				}
			}
			catch (Exception e)
			{
				throw new ExException("Error writing to file " + fileName + "\r\n" + e.Message);
			}
		}

		/// <summary>
		/// Replaces chars in the string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="charsToReplace">String of characters to replace.</param>
		/// <param name="replacementChars">Replacement characters.</param>
		/// <returns>Method scans string char-by-char and replaces each occurence of particular character
		/// from the string <code>charsToReplace</code> with corresponding character from the string <code>replacementChars</code>.
		/// </returns>
		public static string ReplaceChars(string s, string charsToReplace, string replacementChars)
		{
			// Applies the mapping one character at a time with string.Replace, so later steps can
			// change the results of earlier ones: ReplaceChars("ab", "ab", "ba") first turns a
			// into b, giving "bb", and then b into a, giving "aa". Characters with no counterpart
			// in replacementChars are deleted, so ('a-b.c', '-.', '_') gives 'a_bc'.
			string replacedString = s;
			for (int i = 0; i < charsToReplace.Length; i++)
			{
				string replaceWhat = new string(charsToReplace[i], 1);
				string replaceWith = i < replacementChars.Length ? new string(replacementChars[i], 1) : "";
				replacedString = replacedString.Replace(replaceWhat, replaceWith);
			}
			return replacedString;
		}

		/// <summary>
		/// Adds prefix <code>prefix</code> before source string <code>s</code>.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to add to the source string <code>s</code>.</param>
		/// <returns>If source string is not empty, than result of concatenation
		/// <code>prefix</code> and <code>s</code>, else empty string.                    
		/// </returns>
		public static string AddPrefix(string s, string prefix)
		{
			// A null or empty s is returned as it is, so no dangling prefix appears: AddPrefix("",
			// ", ") gives "".
			return IsEmpty(s) ? s : prefix + s;
		}

		/// <summary>
		/// Adds suffix <code>prefix</code> after source string <code>s</code>.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="suffix">Suffix to add to the source string <code>s</code>.</param>
		/// <returns>If source string is not empty, than result of concatenation
		/// <code>s</code> and <code>suffix</code>, else empty string.                    
		/// </returns>
		public static string AddSuffix(string s, string suffix)
		{
			return IsEmpty(s) ? s : s + suffix;
		}

		/// <summary>
		/// Encloses string by prefix and suffix.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to add to the source string <code>s</code>.</param>
		/// <param name="suffix">Suffix to add to the source string <code>s</code>.</param>
		/// <returns>If source string is not empty, than result of concatenation
		/// <code>prefix</code>, <code>s</code> and <code>suffix</code>, else empty string.                    
		/// </returns>
		public static string EncloseString(string s, string prefix, string suffix)
		{
			// Encloses only non-empty strings: ('x', '(', ')') gives '(x)', and '' stays ''.
			return AddSuffix(AddPrefix(s, prefix), suffix);
		}

		/// <summary>
		/// Extracts source string after prefinx.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to extract.</param>
		/// <returns>If source string is not empty and prefix is not null, than substring in
		/// source string beginning with prefix enclosed by prefix and suffix, else empty string.
		/// </returns>
		public static string ExtractStringAfterPrefix(string s, string prefix)
		{
			// Returns the text after the first occurrence of prefix, so ('key=val', '=') gives
			// 'val'; a missing prefix gives an empty string, not s.
			string result = "";
			if (NotEmpty(s) && NotEmpty(prefix))
			{
				int prefixPos = s.IndexOf(prefix);
				if (prefixPos >= 0)
					result = s.Substring(prefixPos + prefix.Length);
			}
			return result;
		}

		/// <summary>
		/// Extracts source string before suffix.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="suffix">Suffix to extract.</param>
		/// <returns>If source string is not empty and suffix is not null, than substring in
		/// source string before suffix, else empty string.
		/// </returns>
		public static string ExtractStringBeforeSuffix(string s, string suffix)
		{
			// Returns the text before the first occurrence of suffix, or an empty string when
			// suffix is absent.
			string result = "";
			if (NotEmpty(s) && NotEmpty(suffix))
			{
				int suffixPos = s.IndexOf(suffix);
				if (suffixPos >= 0)
					result = s.Substring(0, suffixPos);
			}
			return result;
		}

		/// <summary>
		/// This method extracts substring enclosed by prefix and suffix from source string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to search.</param>
		/// <param name="suffix">Suffix to search.</param>
		/// <returns>If source string is not empty, than substring in
		/// source string enclosed by prefix and suffix, else empty string.
		/// </returns>
		public static string ExtractString(string s, string prefix, string suffix)
		{
			// Chains the two extractors: ('x[y]z', '[', ']') first gives 'y]z' and then 'y'. If
			// either delimiter is missing, the result is empty.
			return ExtractStringBeforeSuffix(ExtractStringAfterPrefix(s, prefix), suffix);
		}

		/// <summary>
		/// Trim prefix from source string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to trim.</param>
		/// <returns>Source string without complete prefix.</returns>
		public static string TrimPrefix(string s, string prefix)
		{
			// Removes the prefix once, and only when s starts with it; otherwise s is returned
			// unchanged.
			string result = s;
			if (NotEmpty(s) && NotEmpty(prefix) && s.StartsWith(prefix))
				result = s.Substring(prefix.Length);
			return result;
		}

		/// <summary>
		/// Trim suffix from source string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="suffix">Suffix to trim.</param>
		/// <returns>Source string without complete suffix.</returns>
		public static string TrimSuffix(string s, string suffix)
		{
			// Removes the suffix once, and only when s ends with it.
			string result = s;
			if (NotEmpty(s) && NotEmpty(suffix) && s.EndsWith(suffix))
				result = s.Substring(0, s.Length - suffix.Length);
			return result;
		}

		/// <summary>
		/// Trim suffix and prefix from source string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="prefix">Prefix to trim.</param>
		/// <param name="suffix">Suffix to trim.</param>
		/// <returns>Source string without complete suffix and prefix.</returns>
		public static string TrimPrefixAndSuffix(string s, string prefix, string suffix)
		{
			// Nothing is trimmed unless s both starts with the non-empty prefix and ends with the
			// non-empty suffix.
			string result = s;
			if (NotEmpty(s) && NotEmpty(prefix) && NotEmpty(suffix) && s.StartsWith(prefix) && s.EndsWith(suffix))
				result = s.Substring(prefix.Length, s.Length - prefix.Length - suffix.Length);
			return result;
		}

		/// <summary>
		/// Standard function for using pattern match 
		/// to determine if a string conforms exactly to a specified 
		/// regular expression pattern.
		/// Ignore case option by default
		///	<param>aValue is a sting to be validated</param>
		///	<param>aPattern is a regular expression pattern compatible with the
		///	requirements specified by Regex.Match. This pattern
		///	may make use of good match in RegEx Class</param>
		///	</summary>
		public static bool RegexValidate(string aValue, string aPattern)
		{
			// The whole string must be covered by the first match that Regex.Match finds: with
			// '\d+', the value '123' passes while '12a' fails because the match '12' stops short.
			// Only the first match is checked, so with an alternation such as 'a|ab' the value
			// 'ab' fails, since the first match is 'a'. No RegexOptions are applied in this
			// overload.
			Match m = Regex.Match(aValue, aPattern);
			return (m.Success && m.Index == 0 && m.Length == aValue.Length);
		}
		/// <summary>
		/// Standard function for using pattern match 
		/// to determine if a string conforms exactly to a specified 
		/// regular expression pattern.
		///	<param>aValue is a sting to be validated</param>
		///	<param>aPattern is a regular expression pattern compatible with the
		///	requirements specified by Regex.Match. This pattern
		///	may make use of good match in RegEx Class</param>
		///	</summary>
		public static bool RegexValidate(string aValue, string aPattern, RegexOptions aOptions)
		{
			// Same whole-string rule, with caller-supplied options such as IgnoreCase.
			Match m = Regex.Match(aValue, aPattern, aOptions);
			return (m.Success && m.Index == 0 && m.Length == aValue.Length);
		}

		/// <summary>
		/// Check argument for NULL or DBNULL.
		/// </summary>
		/// <param name="obj">Object to test.</param>
		/// <returns>true if specified object is NULL or DBNull, otherwise false.</returns>
		public static bool IsNull(object obj)
		{
			// Used throughout instead of a plain null check, so that DBNull from data rows is
			// handled the same way as null.
			return (obj == null) || (Convert.IsDBNull(obj));
		}

		/// <summary>
		/// Converts specified path from absolute to relative.
		/// </summary>
		/// <param name="path">Path to convert, containing path in formatted format.</param>
		/// <param name="currPath">Path to where convert conducts.</param>
		/// <returns>Relative path.</returns>
		public static string ConvertIntoRelativePath(string path, string currPath)
		{
			// Makes path relative to the directory of currPath, which is treated as a file path
			// whose directory is taken. Matching is case-insensitive, and the directory may occur
			// anywhere in path. When it occurs, everything up to it and the following separator is
			// cut off, keeping the original case: 'C:\App\Data\f.xml' against 'C:\App\main.cfg'
			// gives 'Data\f.xml'. Otherwise the method climbs parent directories and prefixes
			// '..\' per level, giving a lower-cased result: 'c:\app\data\f.xml' against
			// 'c:\app\bin\x.cfg' gives '..\data\f.xml'.
			string separator, subDir, path1, curr, s;
			int pos, start, back;
			char ch = Path.DirectorySeparatorChar;
			separator = ch.ToString();
			subDir = ".." + separator;
			path1 = path.ToLower();
			curr = Path.GetDirectoryName(currPath).ToLower();
			pos = path1.IndexOf(curr);
			start = 0; back = 0;
			if (pos == -1)
			{
				s = curr.Replace("/", separator);
				if (s.Substring(s.Length - 1, 1) == separator)
					s = s.Substring(0, s.Length - 2);
				do
				{
					pos = s.LastIndexOf(separator);
					if (pos != -1)
					{
						s = s.Substring(0, pos);
						start = path1.IndexOf(s);
						if (start == -1)
							back++;
						else
						{
							path1 = path1.Substring(start + s.Length + 1);
							s = "";
							for (int i = 0; i <= back; i++)
								s += subDir;
							path1 = s + path1;
							s = "";
						}
					}
					else
						s = "";
				} while (s.Length > 0);
			}
			else
			{
				if (NotEmpty(curr))
					path1 = path.Substring(pos + curr.Length + 1);
			}
			return path1;
		}

		/// <summary>
		/// Converts specified path from relative to absolute.
		/// </summary>
		/// <param name="path">Path to convert, containing path in formatted format.</param>
		/// <param name="pathToCompare">Path to where convert conducts.</param>
		/// <returns>Absolute path.</returns>
		public static string ConvertIntoAbsolutePath(string path, string pathToCompare)
		{
			// Resolves path against pathToCompare by temporarily making pathToCompare the process
			// current directory and calling Path.GetFullPath; the previous directory is restored
			// in finally. An empty path returns pathToCompare followed by '\.'.
			if (IsEmpty(path)) return pathToCompare + "\\.";
			string currDir = Directory.GetCurrentDirectory();
			try
			{
				if (NotEmpty(pathToCompare))
					Directory.SetCurrentDirectory(pathToCompare);
				return Path.GetFullPath(path);
			}
			finally
			{
				Directory.SetCurrentDirectory(currDir);
			}
		}

		/// <summary>
		/// Cuts off space characters (space, tab, CR, LF) from the beginning and
		/// the end of the source string s.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <returns>Trimmed string.</returns>
		public static string TrimSpace(string s)
		{
			// Trims only space, tab, CR and LF, unlike string.Trim(), which removes all Unicode
			// whitespace; null and empty values pass through.
			if (NotEmpty(s))
				return s.Trim(new char[] { ' ', '\n', '\r', '\t' });
			else
				return s;
		}

		/// <summary>
		/// Normalizes CrLf in the string, i.e. if string contains LF and there is
		/// no CR before LF, than inserts CR before every LF in the string. 
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <returns>String with unix-type CrLf.</returns>
		public static string NormalizeCrLf(string s)
		{
			// Inserts a CR before every LF that does not already follow a CR and copies all other
			// characters, so 'a\nb\r\nc' becomes 'a\r\nb\r\nc'.
			int len = s.Length;
			StringBuilder sb = new StringBuilder(len);
			for (int i = 0; i < len; i++)
			{
				char c = s[i];
				// A character right after '\r' is copied unchanged, which stops an existing CRLF
				// from becoming CRCRLF.
				if (i != 0 && s[i - 1] == '\r')
				{
					sb.Append(c);
					continue;
				}
				if (c == '\n') sb.Append("\r\n");
				else sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Retrieves Original exception from System.Reflection.TargetInvocationException
		/// </summary>
		/// <param name="e">Get Exception</param>
		/// <returns>Inner original exception.</returns>
		public static Exception GetOriginalException(Exception e)
		{
			// Unwraps nested TargetInvocationExceptions, such as those produced by reflection
			// calls in CreateInstance or CallMethod, and returns the first exception that is not
			// one.
			if (e is System.Reflection.TargetInvocationException)
				return GetOriginalException(e.InnerException);
			else
				return e;
		}

		/// <summary>
		/// If string is empty than returns null value.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <returns>Object that contains NULL if string is empty.</returns>
		public static object GetValueForField(string s)
		{
			// Empty strings are stored as database NULL: null and "" both map to DBNull.Value, so
			// the two cannot be told apart once saved.
			if (IsEmpty(s))
			    return DBNull.Value;
			else
                return s;
		}

		/// <summary>
		/// If object is NULL than returns value that can be used in queries.
		/// </summary>
		/// <param name="o">Source object.</param>
		/// <returns>If specified object is NULL (<code>CxUtils.IsNull()</code>)than returns
		/// <code>DBNull.Value</code>, else source object.
		/// </returns>
		public static object GetValueForField(object o)
		{
			// Null maps to DBNull.Value; DBNull and every other value pass through unchanged.
			if (IsNull(o))
				return DBNull.Value;
			else
				return o;
		}

		/// <summary>
		/// Returns <code>true</code> if specified column is hidden.
		/// </summary>
		/// <param name="col">Source colmn.</param>
		/// <returns><code>true</code> if specified column is hidden, otherwise <code>false</code>.</returns>
		public static bool GetIsDataColumnHidden(DataColumn col)
		{
			// A column counts as hidden when the extended property is present at all, whatever its
			// value.
			return col != null && col.ExtendedProperties[EXT_PROP_HIDDEN] != null;
		}
		/// <summary>
		/// Hiding stores true, while un-hiding removes the key through the null branch of
		/// SetDataColumnExtPropValue, because a stored false would still count as hidden.
		/// </summary>
		public static void SetDataColumnHidden(DataColumn col, bool hidden)
		{
			if (hidden)
				SetDataColumnExtPropValue(col, EXT_PROP_HIDDEN, hidden);
			else
				SetDataColumnExtPropValue(col, EXT_PROP_HIDDEN, null);
		}

		/// <summary>
		/// Reads an integer extended property, giving 0 when the column is null, the key is absent,
		/// or the value is not an integer string.
		/// </summary>
		protected static int GetDataColumnExtPropIntValue(DataColumn col, string name)
		{
			int result = 0;
			if (col != null && col.ExtendedProperties[name] != null)
				result = ParseInt(col.ExtendedProperties[name].ToString(), 0);
			return result;
		}
		/// <summary>
		/// A null or DBNull value removes the key instead of storing it, and a null column is
		/// ignored.
		/// </summary>
		public static void SetDataColumnExtPropValue(DataColumn col, string name, object value)
		{
			if (col != null)
			{
				if (IsNull(value))
					col.ExtendedProperties.Remove(name);
				else
					col.ExtendedProperties[name] = value;
			}
		}

		public static int GetDataColumnDisplayWidth(DataColumn col)
		{
			return GetDataColumnExtPropIntValue(col, EXT_PROP_WIDTH);
		}
		/// <summary>
		/// Stored as a boxed int; CalcDataColumnDisplayWidth prefers this value over the computed
		/// MaxWidth.
		/// </summary>
		public static void SetDataColumnDisplayWidth(DataColumn col, int value)
		{
			SetDataColumnExtPropValue(col, EXT_PROP_WIDTH, value);
		}

		public static int GetDataColumnMaxWidth(DataColumn col)
		{
			return GetDataColumnExtPropIntValue(col, EXT_PROP_MAX_WIDTH);
		}
		public static void SetDataColumnMaxWidth(DataColumn col, int value)
		{
			SetDataColumnExtPropValue(col, EXT_PROP_MAX_WIDTH, value);
		}

		// Methods of checking column types
		public static bool IsInteger(DataColumn column)
		{
			return IsInteger(column.DataType);
		}
		public static bool IsNumber(DataColumn column)
		{
			return IsNumber(column.DataType);
		}
		public static bool IsDateTime(DataColumn column)
		{
			return IsDateTime(column.DataType);
		}
		public static bool IsBoolean(DataColumn column)
		{
			return IsBoolean(column.DataType);
		}
		public static bool IsGuid(DataColumn column)
		{
			return IsGuid(column.DataType);
		}
		public static bool IsBinary(DataColumn column)
		{
			return IsBinary(column.DataType);
		}
		/// <summary>
		/// String and Char columns count as short strings unless MaxLength is Int32.MaxValue, which
		/// IsLong treats as an unbounded text column; the default MaxLength of -1 counts as short.
		/// </summary>
		public static bool IsString(DataColumn column)
		{
			return IsString(column.DataType) && column.MaxLength < Int32.MaxValue;
		}
		public static bool IsLong(DataColumn column)
		{
			return IsString(column.DataType) && column.MaxLength == Int32.MaxValue;
		}

		/// <summary>
		/// Describes a column for display. String kinds are tested first and integer before number,
		/// because the type tests overlap (every integer type is also a number). A string column
		/// with MaxLength 50 gives 'Character(50)', unlimited length gives 'Text', Int32 gives
		/// 'Integer' and Double gives 'Number'. Unlisted types stay 'Unknown', and a null column
		/// gives an empty string.
		/// </summary>
		public static string GetColumnDbTypeDesc(DataColumn column)
		{
			if (column == null) return "";
			string colStr = "Unknown";
			if (IsString(column))
			{
				colStr = "Character";
				// A non-positive MaxLength, such as the default -1, leaves out the length suffix.
				if (column.MaxLength > 0)
					colStr += "(" + column.MaxLength.ToString() + ")";
			}
			else if (IsLong(column))
				colStr = "Text";
			else if (IsInteger(column))
				colStr = "Integer";
			else if (IsNumber(column))
				colStr = "Number";
			else if (IsDateTime(column))
				colStr = "DateTime";
			else if (IsBoolean(column))
				colStr = "Boolean";
			else if (IsGuid(column))
				colStr = "GUID";
			else if (IsBinary(column))
				colStr = "Binary";
			return colStr;
		}

		/// <summary>
		/// Removes all rows inside BeginLoadData/EndLoadData, which suspends notifications, index
		/// maintenance and constraints during the clear; calling EndLoadData in finally restores
		/// them even when clearing fails.
		/// </summary>
		public static void ClearDataTable(DataTable dt)
		{
			if (dt != null)
			{
				dt.BeginLoadData();
				try
				{
					dt.Rows.Clear();
				}
				finally
				{
					dt.EndLoadData();
				}
			}
		}

		/// <summary>
		/// Replaces list of string in one string to another list of string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <param name="replaceWhat">List of string to replace.</param>
		/// <param name="replaceWith">List of coresponding string on which replace.</param>
		/// <returns>String with replaced strings.</returns>
		public static string Replace(string s, string[] replaceWhat, string[] replaceWith)
		{
			// Applies the replacement pairs in order, each on the previous result, up to the
			// shorter array: ('a-b', {'-', 'b'}, {'b', 'c'}) gives 'acc', because the b inserted
			// first is replaced too. A null string or array leaves s unchanged.
			string str = s;
			if (str != null && replaceWhat != null && replaceWith != null)
			{
				for (int i = 0; i < replaceWhat.Length && i < replaceWith.Length; i++)
					str = str.Replace(replaceWhat[i], replaceWith[i]);
			}
			return str;
		}

		/// <summary>
		/// Maps the three-state NxBoolEx to bool: True and False convert directly, and Unknown
		/// yields initialValue (false in the one-argument overload).
		/// </summary>
		public static bool GetBool(NxBoolEx value, bool initialValue)
		{
			if (value != NxBoolEx.Unknown)
				return value == NxBoolEx.True;
			else
				return initialValue;
		}
		public static bool GetBool(NxBoolEx value)
		{
			return GetBool(value, false);
		}
		public static NxBoolEx GetBoolEx(bool value)
		{
			return value ? NxBoolEx.True : NxBoolEx.False;
		}

		/// <summary>
		/// Invokes parameterless Dispose method of specified object.
		/// </summary>
		/// <param name="obj">Object that implements Dispose method.</param>
		public static void DisposeObject(object obj)
		{
			// Invokes a parameterless instance method named Dispose, public or non-public, found
			// by reflection on the object's type; null objects and types without such a method are
			// ignored. Exceptions from Dispose arrive wrapped in TargetInvocationException.
			if (obj != null)
			{
				MethodInfo mi = obj.GetType().GetMethod("Dispose", 
					BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, 
					null, new Type[0], null);
				if (mi != null)
					mi.Invoke(obj, null);
			}
		}
		/// <summary>
		/// Disposes the object and then clears the caller's variable, so the disposed object cannot
		/// be reached through it.
		/// </summary>
		public static void DisposeObject(ref object obj)
		{
			DisposeObject(obj);
			obj = null;
		}

		/// <summary>
		/// This method appends the given string with characters
		/// so the length of the resulting string will be equal to given length.
		/// </summary>
		/// <param name="s">Source string to extend.</param>
		/// <param name="padChar">Character to append to the left of the string.</param>
		/// <param name="len">Output string length</param>
		/// <returns>Output string with the specified length.</returns>
		public static string FixedPadLeft(string s, char padChar, int len)
		{
			// Forces the result to exactly len characters: longer strings keep their rightmost len
			// characters and shorter ones are padded on the left. ('7', '0', 3) gives '007', and
			// ('12345', '0', 3) gives '345'.
			if (s.Length > len)
				return s.Substring(s.Length - len);
			else
				return s.PadLeft(len, padChar);
		}

		/// <summary>
		/// This method appends the given string with characters
		/// so the length of the resulting string will be equal to given length.
		/// </summary>
		/// <param name="s">Source string to extend.</param>
		/// <param name="padChar">Character to append to the right of the string.</param>
		/// <param name="len">Output string length</param>
		/// <returns>Output string with the specified length.</returns>
		public static string FixedPadRight(string s, char padChar, int len)
		{
			// Right-hand counterpart: longer strings keep their leftmost len characters, so
			// ('abcdef', ' ', 3) gives 'abc'.
			if (s.Length > len)
				return s.Substring(0, len);
			else
				return s.PadRight(len, padChar);
		}

		/// <summary>
		/// Returns value for specified column in the row.
		/// This method is a shortcat for call <code>row[fieldName]</code>.
		/// </summary>
		/// <param name="row">Source row.</param>
		/// <param name="fieldName">Name of the column.</param>
		/// <param name="defValue">Default value if column does not exist.</param>
		/// <returns>Value for specified column in the row.</returns>
		public static object GetFieldValue(DataRow row, string fieldName, object defValue)
		{
			// Returns defValue only when the row, its table or the column is missing; a DBNull
			// cell comes back as DBNull, not as defValue.
			object result = defValue;
			if (row != null && row.Table != null)
			{
				int columnIndex = row.Table.Columns.IndexOf(fieldName);
				if (columnIndex >= 0)
					result = row[columnIndex];
			}
			return result;
		}

		/// <summary>
		/// Returns value for specified column in the row.
		/// This method is a shortcat for call <code>row[fieldName]</code>.
		/// </summary>
		/// <param name="row">Source row.</param>
		/// <param name="fieldName">Name of the column.</param>
		/// <param name="defValue">Default value if column does not exist.</param>
		/// <returns>Value for specified column in the row.</returns>
		public static string GetFieldValue(DataRow row, string fieldName, string defValue)
		{
			// Converts the cell with ToString(), so a DBNull cell comes back as an empty string
			// rather than as defValue.
			string result = defValue;
			if (row != null && row.Table != null)
			{
				int columnIndex = row.Table.Columns.IndexOf(fieldName);
				if (columnIndex >= 0)
					result = row[fieldName].ToString();
			}
			return result;
		}

		/// <summary>
		/// Returns value for specified column in the row.
		/// This method is a shortcat for call <code>row[fieldName]</code>.
		/// </summary>
		/// <param name="row">Source row.</param>
		/// <param name="fieldName">Name of the column.</param>
		/// <returns>If the column not found than empty string returns, otherwise value for specified column in the row.</returns>
		public static string GetFieldValue(DataRow row, string fieldName)
		{
			// A missing column and an empty value both yield "" here.
			return GetFieldValue(row, fieldName, "");
		}

		/// <summary>
		/// Parse Boolean from specified string.
		/// </summary>
		/// <param name="s">String to parse.</param>
		/// <param name="defValue">Default value of boolean.</param>
		/// <returns>Parsed value.</returns>
		public static bool ParseBool(string s, NxBoolEx defValue)
		{
			// Recognises Y, YES, TRUE, T, 1 and N, NO, FALSE, F, 0 case-insensitively and without
			// trimming, so 'Yes' gives true while ' yes' with a leading space falls back to
			// defValue. Other text and null also use defValue, and if defValue is Unknown an
			// ExException is thrown.
			NxBoolEx result = defValue;
			if (s != null)
			{
				string sUpper = s.ToUpper();
				if (sUpper == "Y" || sUpper == "YES" || sUpper == "TRUE" || sUpper == "T" || sUpper == "1")
					result = NxBoolEx.True;
				else
					if (sUpper == "N" || sUpper == "NO" || sUpper == "FALSE" || sUpper == "F" || sUpper == "0")
					result = NxBoolEx.False;
			}
			if (result == NxBoolEx.Unknown)
				throw new ExException("Cannot convert \"" + s + "\" to Boolean");
			return GetBool(result);
		}
		/// <summary>
		/// With a bool default the Unknown case cannot arise, so this overload never throws a
		/// conversion error.
		/// </summary>
		public static bool ParseBool(string s, bool defValue)
		{
			return ParseBool(s, GetBoolEx(defValue));
		}
		public static bool ParseBool(string s)
		{
			return ParseBool(s, false);
		}

		/// <summary>
		/// Parse Boolean from specified object. Object can be of string or boolean type.
		/// </summary>
		/// <param name="o">Object to parse.</param>
		/// <param name="defValue">Default value of boolean.</param>
		/// <returns>Parsed value.</returns>
		public static bool ParseBool(object o, NxBoolEx defValue)
		{
			// Accepts a bool directly and parses strings with the string overload; any other type,
			// such as the int 1, is not converted and yields defValue, or an ExException when
			// defValue is Unknown.
			NxBoolEx result = defValue;
			if (o != null)
			{
				if (o is bool)
					result = GetBoolEx((bool)o);
				else if (o is string)
					result = GetBoolEx(ParseBool((string)o, defValue));
			}
			if (result == NxBoolEx.Unknown)
				throw new ExException("Cannot convert \"" + (o == null ? "null" : o.ToString()) + "\" to Boolean");
			return GetBool(result);
		}
		public static bool ParseBool(object o, bool defValue)
		{
			return ParseBool(o, GetBoolEx(defValue));
		}
		public static bool ParseBool(object o)
		{
			return ParseBool(o, false);
		}

		/// <summary>
		/// True when s contains any of the substrings, compared case-sensitively; a null or empty s
		/// gives false.
		/// </summary>
		public static bool Contains(string s, string[] substr)
		{
			if (NotEmpty(s))
			{
				for (int i = 0; i < substr.Length; i++)
					if (s.IndexOf(substr[i]) >= 0) return true;
			}
			return false;
		}

		/// <summary>
		/// This method decomposes specified string <code>str</code> into a substrings using
		/// delimiter <code>separator</code>.
		/// </summary>
		/// <param name="str">String to decompose.</param>
		/// <param name="separator">Separator items (can contains more than one char).</param>
		/// <returns>Returns <code>IList</code> that contains substrings from the <code>str</code>
		/// that are delimited by the <code>separator</code>.                    
		/// </returns>
		public static IList DecomposeWithSeparator(string str, string separator)
		{
			// Splits str at a separator of any length into trimmed items. An item that starts with
			// a double quote is read as a quoted token that may contain the separator and doubled
			// quotes, which ExtractQuotedString collapses. Example: 'a;"b;c";d' with ';' yields a,
			// b;c and d. The input is trimmed first, empty input yields an empty list, and a
			// trailing separator adds no empty item.
			ArrayList list = new ArrayList();
			string srcString = Nvl(str).Trim();
			if (IsEmpty(srcString)) return list;
			int strLen = srcString.Length;
			int separLen = separator.Length;
			
			// i is the index of the separator before the current item; it starts at -separLen so
			// that i + separLen is 0 for the first item.
			for (int i = -separLen; i < strLen - 1; )
			{
				int pos = i + separLen;
				// Leading whitespace is skipped only to see whether the item starts with a quote;
				// unquoted items are taken from just after the separator and trimmed.
				for (; pos < strLen && Char.IsWhiteSpace(srcString[pos]); pos++);
				// pos >= strLen means that we reach the end of the string
				if (pos >= strLen) break;
				// It happens if last item is empty
				if (srcString[pos] == '"') 
				{
					int tokenEnd; // Index of the last char processed in this token
					string s = ExtractQuotedString(srcString.Substring(pos), out tokenEnd);
					list.Add(s);
					// idx is the position just after the closing quote in the full string. If the
					// separator follows at once, the next item starts after it; otherwise i is set
					// so that the next search starts at idx.
					int idx = tokenEnd + 1 + pos;
					if (idx == strLen)
						i = strLen;
					else if (idx < srcString.Length && srcString.IndexOf(separator, idx) == idx)
						i = idx;
					else
						i = idx - separLen;
				}
				else
				{
					int seppos = srcString.IndexOf(separator, pos);
					if (seppos == -1)
					{
						list.Add(srcString.Substring(i + separLen).Trim());
						break;
					}
					else
					{
						list.Add(srcString.Substring(i + separLen, seppos - i - separLen).Trim());
						i = seppos;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Composes one string from the specified IList using delimiter <code>separator</code>.
		/// This method is <b>Dencompose</b> method for <b>DecomposeWithSeparator</b>.
		/// </summary>
		/// <param name="list">List of objects to compose.</param>
		/// <param name="separator">Delimiter.</param>
		/// <returns>Composed string from the IList that delimited by the <code>separator</code>.</returns>
		public static string ComposeWithSeparator(IList list, string separator)
		{
			// Joins string items with the separator. An item containing any separator character or
			// a quote is quoted through GetQuotedString with its quotes doubled, so
			// DecomposeWithSeparator can split it back: {'a', 'b;c'} gives 'a;"b;c"'. Items must
			// be strings, or the cast fails.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				string item = (string)list[i];
				if (item.IndexOfAny((separator + "\"").ToCharArray()) != -1)
					item = GetQuotedString(item, "\"\"");
				sb.Append(item);
				if (i != list.Count - 1) sb.Append(separator);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Wraps s in double quotes, writing quoteReplacer for each embedded quote and a space for
		/// each control character below 32, so tabs and line breaks never appear inside the quoted
		/// value.
		/// </summary>
		public static string GetQuotedString(string s, string quoteReplacer)
		{
			int len = s.Length;
			StringBuilder sb = new StringBuilder(len * 2);
			sb.Append("\"");
			for (int i = 0; i < len; i++)
			{
				char c = s[i];
				if (c < 32)
					sb.Append(' ');
				else if (c == '"')
					sb.Append(quoteReplacer);
				else
					sb.Append(c);
			}
			sb.Append("\"");
			return sb.ToString();
		}

		/// <summary>
		/// Fills the escape table once, on first use. The keys are int codes, so lookups must pass
		/// ints rather than chars to match the boxed keys.
		/// </summary>
		private static void LoadNonPrintableCharacters()
		{
			if (m_NonPrintableCharacters == null)
			{
				m_NonPrintableCharacters = new Hashtable();
				m_NonPrintableCharacters.Add(0, "\\0");
				m_NonPrintableCharacters.Add(7, "\\a");
				m_NonPrintableCharacters.Add(8, "\\b");
				m_NonPrintableCharacters.Add(9, "\\t");
				m_NonPrintableCharacters.Add(10, "\\n");
				m_NonPrintableCharacters.Add(11, "\\v");
				m_NonPrintableCharacters.Add(12, "\\f");
				m_NonPrintableCharacters.Add(13, "\\r");
				m_NonPrintableCharacters.Add(92, "\\\\");
				m_NonPrintableCharacters.Add(34, "\\\"");
				m_NonPrintableCharacters.Add(39, "\\'");
			}
		}

		/// <summary>
		/// Every code below 32 needs escaping, and so do the backslash and both quote characters
		/// listed in the table.
		/// </summary>
		private static bool IsNonPrintableCharacter(int code)
		{
			if (code < 32) return true;
			LoadNonPrintableCharacters();
			return m_NonPrintableCharacters.Contains(code);
		}
		/// <summary>
		/// Codes with a short escape use it, so 10 gives \n; any other code becomes a two-digit hex
		/// escape, so 1 gives \x01.
		/// </summary>
		private static string GetEscapeSymbol(int code)
		{
			string s = "\\x" + code.ToString("X2");
			LoadNonPrintableCharacters();
			if (m_NonPrintableCharacters.Contains(code))
				s = (string)(m_NonPrintableCharacters)[code];
			return s;
		}

		/// <summary>
		/// Builds a script string literal: the text is wrapped in quot, and control characters,
		/// backslashes and both kinds of quote are escaped through the table, so it's becomes
		/// 'it\'s'. Characters from 32 upward that are not in the table are copied as they are.
		/// </summary>
		public static string GetJScriptString(string s, string quot)
		{
			int len = s.Length;
			StringBuilder sb = new StringBuilder(len * 2);
			sb.Append(quot);
			for (int i = 0; i < len; i++)
			{
				char c = s[i];
				// The char is widened to int here, which is what lets the Hashtable lookup match
				// the int keys.
				if (IsNonPrintableCharacter(c))
					sb.Append(GetEscapeSymbol(c));
				else
					sb.Append(c);
			}
			sb.Append(quot);
			return sb.ToString();
		}
		public static string GetJScriptString(string s)
		{
			return GetJScriptString(s, "'");
		}

		/// <summary>
		/// Extracts Quoted string, ignoring pairs of double quotes inside value.
		/// </summary>
		protected static string ExtractQuotedString(string s, out int tokenEnd)
		{
			// Reads a quoted token from the start of s: the text up to the first lone closing
			// quote is returned with each inner pair of quotes collapsed to one, and tokenEnd
			// receives the index of that closing quote. Example: '"a""b",x' gives a"b with
			// tokenEnd 5. Without a closing quote, tokenEnd is the string length; input not
			// starting with a quote is returned as it is, with tokenEnd 0.
			tokenEnd = 0;
			if (IsEmpty(s) || s[0] != '"') return s;
			int slen = s.Length;
			tokenEnd = slen;
			StringBuilder sb = new StringBuilder(slen);
			int idx = 1;
			int tmpidx = s.IndexOf('"', idx);
			while (tmpidx != -1)
			{
				sb.Append(s.Substring(idx, tmpidx - idx));
				idx = tmpidx;
				if (tmpidx + 1 == slen || s[tmpidx + 1] != '"')
				{
					tokenEnd = tmpidx;
					break;
				}
				sb.Append('"');
				idx += 2;
				tmpidx = s.IndexOf('"', idx);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Calculates max length of all cell contents and place it to the extended property's column "Width".
		/// </summary>
		/// <param name="dt">DataTable to process.</param>
		public static void CalculateMaxColumnWidth(DataTable dt)
		{
			// Measures the longest ToString() of each column over all rows and stores it in the
			// MaxWidth extended property, which CalcDataColumnDisplayWidth later caps. DBNull
			// cells measure 0, and a table without rows or columns is left untouched, keeping any
			// earlier values.
			if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
			{
				int[] widths = new int[dt.Columns.Count];
				for (int j = 0; j < widths.Length; j++)
					widths[j] = 0;
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					for (int j = 0; j < dt.Columns.Count; j++)
					{
						int l = dt.Rows[i][j].ToString().Length;
						if (l > widths[j])
							widths[j] = l;
					}
				}
				for (int j = 0; j < dt.Columns.Count; j++)
					SetDataColumnMaxWidth(dt.Columns[j], widths[j]);
			}
		}

		/// <summary>
		/// Calculates max data length for specified data column and place it to the extended property's column "Width".
		/// </summary>
		/// <param name="dt">DataColumn to process.</param>
		public static int CalcDataColumnDisplayWidth(DataColumn col)
		{
			// Width precedence: an explicit DisplayWidth is returned as it is. Otherwise the
			// computed MaxWidth is used, capped at MaxDefaultColumnWidth, and the cap is also used
			// when nothing is known. With the default cap of 20, a MaxWidth of 35 gives 20, 12
			// gives 12, and 0 gives 20.
			int width = GetDataColumnDisplayWidth(col);
			if (width == 0)
			{
				width = GetDataColumnMaxWidth(col);
				if (width == 0 || width > MaxDefaultColumnWidth)
					width = MaxDefaultColumnWidth;
			}
			return width;
		}

		/// <summary>
		/// Function is for validation SQL statements. The function evaluates the SQL statement by executing
		/// and retrieving the schema of the statement. If the schema is invalid, then the statement is invalid.
		/// The advantage is that DBMS evaluation of the input parameter allows for ODBC compliance so it can
		/// work for any DBMS. If false is returned, the exception is guaranteed to be null. 
		/// </summary>
		/// <returns>false if the SQL statement did not execute or schema information was invalid.</returns>
		public static bool ValidateSQLStatement(OleDbConnection conn, string sqlStatement, bool raiseException)
		{
			// Checks that the database behind conn accepts sqlStatement. For Access, Access2007
			// and Text connections the statement is run through a data reader, opening the
			// connection when it is closed and leaving it open, and it must yield a non-empty
			// schema. For other providers the adapter only fetches the result schema and needs at
			// least one column. Failures, including an empty statement, give false, or propagate
			// when raiseException is true.
			bool succeeded = true;
			DataTable schemaTable = null;
			OleDbDataAdapter adapter = null;
			try
			{
				if (IsEmpty(sqlStatement))
					throw new ExException("SQL statement is empty");
				NxConnectionType connType = CxUtils.GetConnectionType(conn);
				if (connType == NxConnectionType.Access || connType == NxConnectionType.Access2007 || connType == NxConnectionType.Text)
				{
					if (conn.State == ConnectionState.Closed)
						conn.Open();
					using (OleDbCommand command = new OleDbCommand(sqlStatement, conn))
					{
						using (OleDbDataReader dr = command.ExecuteReader())
						{
							schemaTable = dr.GetSchemaTable();
							if (schemaTable == null || schemaTable.Rows.Count == 0)
								throw new ExException("Invalid SQL statement.");
						}
						return succeeded;
					}
				}
				else
				{
					schemaTable = new DataTable();
					adapter = new OleDbDataAdapter(sqlStatement, conn);
					// FillSchema asks the provider only for column metadata, so no rows are
					// fetched; a statement without a result set leaves no columns and is reported
					// as invalid.
					adapter.FillSchema(schemaTable, SchemaType.Source);
					if (schemaTable.Columns.Count == 0)
						throw new ExException("Invalid SQL statement.");
				}
			}
			catch (Exception e)
			{
				succeeded = false;
				if (raiseException)
					throw e;
			}
			finally
			{
				if (schemaTable != null) schemaTable.Dispose();
				if (adapter != null) adapter.Dispose();
			}
			return succeeded;
		}
		/// <summary>
		/// Function is for validation SQL statements. The function evaluates the SQL statement by executing
		/// and retrieving the schema of the statement. If the schema is invalid, then the statement is invalid.
		/// The advantage is that DBMS evaluation of the input parameter allows for ODBC compliance so it can
		/// work for any DBMS. If false is returned, the exception is guaranteed to be null. 
		/// </summary>
		/// <returns>false if the SQL statement did not execute or schema information was invalid.</returns>
		public static bool ValidateSQLStatement(string connectionString, string sqlStatement, bool raiseException)
		{
			// The temporary connection is disposed when validation ends, whatever the result.
			using (OleDbConnection conn = new OleDbConnection(connectionString))
			{
				return ValidateSQLStatement(conn, sqlStatement, raiseException);
			}
		}
		/// <summary>
		/// Probes the repository schema with one UNION query that counts the rows of each expected
		/// table, so the command fails when any table is missing or unreadable. That failure gives
		/// false, or, with raiseException, an ExIncapsulatedException carrying the cause. The
		/// connection must already be open.
		/// </summary>
		public static bool ValidateRepositoryDatabase(OleDbConnection conn, bool raiseException)
		{
			bool exists = true;
			string select = "select count(*) from Action_Groups union select count(*) from Actions union select count(*) from Application_Actions union select count(*) from Applications union select count(*) from Class_Actions union select count(*) from Class_Inheritance union select count(*) from Classes union select count(*) from Domain_Values union select count(*) from Domains union select count(*) from Gui_Console_Attr_Values union select count(*) from Gui_Console_Attrs union select count(*) from Gui_Consoles union select count(*) from Lookup_Locations union select count(*) from Objects union select count(*) from Properties union select count(*) from Property_Classes union select count(*) from Object_References";
			OleDbCommand cmd = null;
			try
			{
				cmd = new OleDbCommand(select, conn);
				cmd.ExecuteNonQuery();
				cmd.Dispose();
			}
			catch (Exception e)
			{
				exists = false;
				if (raiseException)
					throw new ExIncapsulatedException("Repository database validation error.", e);
			}
			finally
			{
				if (cmd != null) cmd.Dispose();
			}
			return exists;
		}

		/// <summary>
		/// Check if connection string is valid.
		/// </summary>
		/// <param name="connectionString">Conection string to test.</param>
		/// <param name="checkDatabase">If true then method will additionally check database on Merilog specific tables.</param>
		/// <param name="raiseException">If true then method will rethrow catched exception.</param>
		/// <returns>Returns true if connection was sucessfull.</returns>
		public static bool ValidateConnectionString(string connectionString, bool checkDatabase, bool raiseException)
		{
			// Tests the string by opening a connection with it. When that succeeds and
			// checkDatabase is set, the repository tables are probed on the same open connection
			// before the finally block closes and disposes it. Any failure gives false unless
			// raiseException lets the exception propagate.
			bool succeeded = true;
			OleDbConnection conn = null;
			try
			{
				conn = new OleDbConnection(connectionString);
				conn.Open();
			}
			catch (Exception e)
			{
				succeeded = false;
				if (raiseException)
					throw e;
			}
			finally
			{
				if (conn != null)
				{
					if (succeeded)
					{
						// The repository check runs while the connection is still open, before it
						// is closed below.
						if (checkDatabase)
							succeeded = ValidateRepositoryDatabase(conn, raiseException);
					}
					conn.Close();
					conn.Dispose();
				}
			}
			return succeeded;
		}
		/// <summary>
		/// Check if connection string is valid.
		/// </summary>
		/// <param name="connectionString">Conection string to test.</param>
		/// <returns>Returns true if connection was sucessfull.</returns>
		public static bool ValidateConnectionString(string connectionString)
		{
			// Convenience form that also checks the repository tables and reports problems as
			// false instead of raising them.
			return ValidateConnectionString(connectionString, true, false);
		}

		/// <summary>
		/// Function for domain encryption.
		/// </summary>
		/// <param name="aStr">Source domain.</param>
		/// <param name="aKey">Key.</param>
		/// <returns>Encrypted value.</returns>
		public static string Encrypt(string aStr, string aKey)
		{
			// Symmetric XOR transform: each character's low byte is combined with a key byte (the
			// key repeats cyclically), the position term i % 125 and the constant 85, and the
			// result is stored as a character. XOR with the same values twice restores the input,
			// which is why Decrypt simply calls Encrypt. Characters above 255 lose their high
			// byte, and an empty key with a non-empty string throws DivideByZeroException from the
			// modulus.
			string cpStr = "";
			for (int i = 0; i < aStr.Length; i++)
			{
				byte s = (byte)aStr[i];
				byte k = (byte)aKey[i % aKey.Length];
				cpStr += (char)(s ^ k ^ (i % 125) ^ 85);
			}
			return cpStr;
		}
		/// <param name="aStr">Source string.</param>
		/// <param name="aKey">Key.</param>
		/// <returns>Decrypted value.</returns>
		public static string Decrypt(string aStr, string aKey)
		{
			//Encrypt and Decrypt perform same algorithms.
			return Encrypt(aStr, aKey);
		}

		/// <summary>
		/// This method decomposes the unquoted names of tables from the fully database composed name.
		/// </summary>
		/// <param name="fullName">Full table quoted name.</param>
		/// <param name="catalog">Unquoted catalog name, if fullName is composed with catalog.</param>
		/// <param name="owner">Unquoted owner name, if fullName is composed with owner.</param>
		/// <param name="name">Unquoted table name.</param>
		public static void DecomposeTableName(string fullName, out string catalog, out string owner, out string name)
		{
			// Splits on every '.', including dots inside brackets or quotes. One part gives the
			// name, two give owner and name, and three give catalog, owner and name, each stripped
			// of one pair of [] or "". Example: '[db].[dbo].[Orders]' gives db, dbo and Orders.
			// Four or more parts leave all outputs empty.
			catalog = "";
			owner = "";
			name = "";
			if (NotEmpty(fullName))
			{
				string[] items = fullName.Split(new char[] {'.'});
				switch (items.Length)
				{
					case 1:
						name = GetUnquotedDBObject(items[0]);
						break;
					case 2:
						owner = GetUnquotedDBObject(items[0]);
						name = GetUnquotedDBObject(items[1]);
						break;
					case 3:
						catalog = GetUnquotedDBObject(items[0]);
						owner = GetUnquotedDBObject(items[1]);
						name = GetUnquotedDBObject(items[2]);
						break;
				}
			}
		}

		/// <summary>
		/// This method "quotes" specified string.
		/// </summary>
		/// <param name="name">String to quote.</param>
		/// <param name="t">Connection type.</param>
		/// <returns>"Quoted" string.</returns>
		public static string GetQuotedDBObject(string name, NxConnectionType t)
		{
			// Quotes each dot-separated part for the dialect: Access, MSSQL, Text and Access2007
			// use brackets, all others use double quotes, and empty parts are skipped. Example:
			// 'dbo.Orders' gives [dbo].[Orders] for MSSQL and "dbo"."Orders" for Oracle. In the
			// bracket branch every part is wrapped unconditionally.
			if (CxUtils.Nvl(name) == "") return "";
			string[] items = name.Split(new char[] { '.' });
			string result = "";
			switch (t)
			{
				case NxConnectionType.Access:
				case NxConnectionType.MSSQL:
				case NxConnectionType.Text:
				case NxConnectionType.Access2007:
					foreach (string item in items)
					{
						if (item != "")
						{
							if (result != "") result += ".";
							result += String.Format("[{0}]", item);
						}
					}
					break;
				default:
					foreach (string item in items)
					{
						if (item != "")
						{
							if (result != "") result += ".";
							// A part that already starts with a double quote is taken as quoted
							// and left alone.
							if (item[0] == '\"')
								result += item;
							else
								result += String.Format("\"{0}\"", item);
						}
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// This method "unquotes" specified string.
		/// </summary>
		/// <param name="name">String to unquote.</param>
		/// <returns>"Unquotes" string.</returns>
		public static string GetUnquotedDBObject(string name)
		{
			// Removes one matching pair of enclosing [] or double quotes; a mismatched pair such
			// as '[x"' is returned unchanged, and null or empty input yields an empty string.
			if (NotEmpty(name))
			{
				if ((name[0] == '[' && name[name.Length - 1] == ']') || (name[0] == '\"' && name[name.Length - 1] == '\"'))
					return name.Substring(1, name.Length - 2);
				else
					return name;
			}
			else
				return "";
		}

		/// <summary>
		/// This method composes fully qualified name from
		/// table quoted name, catalog quoted name and owner quoted name.
		/// </summary>
		/// <param name="catalog">Catalog quoted name.</param>
		/// <param name="owner">Owner quoted name.</param>
		/// <param name="name">Table quoted name.</param>
		/// <param name="t">Connection type.</param>
		/// <returns>Composed fully qualified table quoted name.</returns>
		public static string ComposeTableName(string catalog, string owner, string name, NxConnectionType t)
		{
			// Quotes the name, owner and catalog separately and joins them with dots, leaving out
			// an empty owner or catalog; an empty name gives an empty result whatever the other
			// parts are.
			if (IsEmpty(name))
				return "";
			string realName = GetQuotedDBObject(name, t);
			if (NotEmpty(owner))
				realName = GetQuotedDBObject(owner, t) + "." + realName;
			if (NotEmpty(catalog))
				realName = GetQuotedDBObject(catalog, t) + "." + realName;
			return realName;
		}

		/// <summary>
		/// This method composes fully qualified name from
		/// table unquoted name, catalog unquoted name and owner unquoted name.
		/// </summary>
		/// <param name="catalog">Catalog quoted name.</param>
		/// <param name="owner">Owner quoted name.</param>
		/// <param name="name">Table quoted name.</param>
		/// <param name="t">Connection type.</param>
		/// <returns>Composed fully qualified table quoted name.</returns>
		public static string ComposeCreatedTableName(string catalog, string owner, string name, NxConnectionType t)
		{
			// Like ComposeTableName, but for tables about to be created. Oracle names are
			// upper-cased before quoting, since quoted Oracle identifiers are case-sensitive. Text
			// connections get the bare name without quoting, owner or catalog.
			if (IsEmpty(name))
				return "";
			if (t == NxConnectionType.Oracle)
				name = name.ToUpper();
			else if (t == NxConnectionType.Text)
				return name;
			string realName = GetQuotedDBObject(name, t);
			if (NotEmpty(owner))
				realName = GetQuotedDBObject(owner, t) + "." + realName;
			if (NotEmpty(catalog))
				realName = GetQuotedDBObject(catalog, t) + "." + realName;
			return realName;
		}

		/// <summary>
		/// Refreshes value for the column <code>col</code> in the row  <code>row</code>
		/// with value <code>newValue</code> only if resulting value will 
		/// be different from old value.
		/// </summary>
		/// <param name="row">Row to update.</param>
		/// <param name="col">Column for update.</param>
		/// <param name="newValue">New value.</param>
		public static bool RefreshDataRow(DataRow row, DataColumn col, object newValue)
		{
			// Writes newValue only when CompareObjects finds it different from the current value,
			// and reports whether a write happened; skipping equal values avoids the change events
			// and row-state update that an assignment would cause.
			object rowValue = row[col];
			bool areEqual = CompareObjects(rowValue, newValue);
			if (!areEqual)
			{
				row[col] = newValue;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds double quotes only when s contains a space and does not already start with a quote:
		/// 'C:\My Files' becomes "C:\My Files", while 'C:\Data' is returned as it is. Inner quotes
		/// are not escaped.
		/// </summary>
		public static string Quote(string s)
		{
			// If s does not contain spaces or it is already in double quotes, then return s.
			if (s.IndexOf(' ') == -1 || s.StartsWith("\"")) return s;
			// Otherwise wrap s into double quotes
			else return "\"" + s + "\"";
		}

		/// <summary>
		/// Trims the value and maps blank strings to null, so '  ' and '' both become null, and
		/// null stays null.
		/// </summary>
		public static string CleanStr(string val)
		{
			if (val != null)
			{
				val = val.Trim();
				if (val == "") val = null;
			}
			return val;
		}

		/// <summary>
		/// Метод, предназначенный для удалении из строки
		/// запрещенных символов.
		/// </summary>
		/// <param name="str">Строка, которую необходимо
		/// проверить.</param>
		/// <param name="n">Номер повторов.</param>
		/// <returns>Полученная строка.</returns>
		public static string GetCorrectName(string[] fields, string fieldName, int n)
		{
			// Builds a column name that is unique within fields. Restricted punctuation and spaces
			// become '_', leading non-letters are dropped, names are cut to 127 characters, and a
			// counter suffix is added until no exact match remains. Example: '1st name' with
			// fields {'st_name'} cleans to 'st_name', collides, and returns 'st_name1'. A name
			// with no letters becomes 'Col_0', then 'Col_1' and so on.
			string str = fieldName;
			if (str == null) str = "";
			char[] restrictedChatArray = new Char[]  {' ', '`', '~', '!', '@', '#', '$', '%', '^', '&', 
			        '*', '(', ')', '-', '+', '=', '\\', '|', '/', '?', '.', '>', ',', '<', '"' , '\'' , ':' , ';'};
			foreach (char item in restrictedChatArray) str = str.Replace(item, '_');

			str = str.Trim();//Удаление лишних пробелов.
			while (str.Length > 0 && !Char.IsLetter(str, 0)) str = str.Remove(0, 1);
			str = str.Trim();
			int offsetFlag = 0;//Переменная для пропуска дубликатов. 			

			string outStr;
			bool tmp;
			do
			{
				// Each pass tries the next candidate: the bare name first, then the name plus the
				// counter, with the base truncated so that name and digits stay within 127
				// characters.
				outStr = offsetFlag.ToString();
				if (offsetFlag == 0)
				{
					if (str.Length == 0) outStr = "Col_" + outStr;
					else if (str.Length > 127)
						outStr = str.Substring(0, 127);
					else outStr = str;
				}
				else
				{
					if (str.Length == 0) outStr = "Col_" + outStr;
					else if (str.Length + outStr.Length < 127)
						outStr = str + outStr;
					else outStr = str.Substring(0, 127 - outStr.Length) + outStr;
				}
				++offsetFlag;
				// With a null fields array the first candidate is accepted; otherwise IsDuplicated
				// compares the candidate exactly and case-sensitively.
				if (fields == null) tmp = false; else tmp = IsDuplicated(outStr, fields, fields.Length);
			} while (tmp);
			return outStr;
		}
		/// <summary>
		/// Метод, предназначенный для проверки соответствия имени
		/// требованиям Oracle.
		/// </summary>
		/// <param name="array">Сравниваемый массив.</param>
		/// <param name="str">Строка, которую необходимо
		/// проверить.</param>
		/// <param name="n">Количество полей в массиве.</param>
		/// <returns>true - Имя не подходит.
		/// false - Имя нормально.</returns>
		private static bool IsIncorrectName(string[] array, string str, int n)
		{
			// Reports a name as unusable when it is empty, does not start with a letter, already
			// appears among the first n entries of array, or is longer than 128 characters.
			if (str == "" || !Char.IsLetter(str, 0) || IsDuplicated(str, array, n) || str.Length > 128)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Метод, предназначенный для проверки
		/// на наличии такой же колонки в заданном массиве.
		/// </summary>
		/// <param name="str">Строка, которую необходимо проверить.</param>
		/// <param name="array">Массив, где ведется проверка.</param>
		/// <param name="count">Количество полей массива.</param>
		/// <returns>true - имя повторяется.
		/// false - имя не повторяется.</returns>
		private static bool IsDuplicated(string str, string[] array, int count)
		{
			// Scans the first count entries linearly and case-sensitively; count must not exceed
			// array.Length.
			bool dup = false;//Инициализация флаг проверки на совпадение.

			for ( int i = 0; i < count;i++ )
				if ( array[i] == str )
				{ 
					dup = true;
					break;
				}
			return dup;
		}

		/// <summary>
		/// Cuts everything from the last '.' anywhere in the path, so 'C:\a.b\file.txt' gives
		/// 'C:\a.b\file'. The path must contain a dot, because LastIndexOf returns -1 otherwise and
		/// Substring then throws.
		/// </summary>
		public static string GetFileNameWithoutExt(string full_path)
		{
			string target_filename = "";

			target_filename = full_path.Substring(0, full_path.LastIndexOf("."));
			return target_filename;		
		}

		/// <summary>
		/// Returns the system temp folder, creating it first if it no longer exists.
		/// </summary>
		public static string GetTempPath()
		{
			string tempPath = "";

			tempPath = System.IO.Path.GetTempPath();

			if ( !System.IO.Directory.Exists( tempPath ) )
				System.IO.Directory.CreateDirectory( tempPath );

			return tempPath;
		}

		/// <summary>
		/// Turns tab, line feed and carriage return into the two-character sequences \t, \n and \r;
		/// existing backslashes are left as they are.
		/// </summary>
		public static string HandleMetaSymbols(string input_string)
		{
			string output_string = input_string;

			output_string = output_string.Replace("\t", "\\t");
			output_string = output_string.Replace("\n", "\\n");
			output_string = output_string.Replace("\r", "\\r");

			return output_string;
		}

		/// <summary>
		/// Drops every carriage return, which turns CRLF line ends into LF.
		/// </summary>
		public static string RemoveCarriage(string input_string)
		{
			return input_string.Replace("\r", "");
		}

		/// <summary>
		/// Maps each character to its low byte, one byte per char, so characters above 255 lose
		/// their high byte; ToString(byte[]) performs the reverse mapping.
		/// </summary>
		public static byte[] String2Byte(string data)
		{
			byte[] buffer = new byte[data.Length];

			for (int i = 0; i < data.Length; ++i)
				buffer[i] = (byte)data[i];
			return buffer;
		}

		/// <summary>
		/// Writes two upper-case hex digits per byte, so {10, 255} gives '0AFF'; PadLeft supplies
		/// the leading zero that ToString("X") leaves out for values below 16.
		/// </summary>
		public static string Byte2Hex(byte[] data)
		{
			string buffer = "";

			for (int i = 0; i < data.Length; ++i)
				buffer += data[i].ToString("X").PadLeft(2, '0');
			return buffer;
		}

		/// <summary>
		/// Hashes the low bytes of the string's characters with MD5 and returns 32 upper-case hex
		/// digits through Byte2Hex.
		/// </summary>
		public static string MD5Encode(string buffer)
		{
			MD5CryptoServiceProvider MD5CSP = new MD5CryptoServiceProvider();
			return Byte2Hex(MD5CSP.ComputeHash(String2Byte(buffer)));
		}

		/// <summary>
		/// A missing file is reported as not read-only.
		/// </summary>
		public static bool IsFileReadOnly(string fileName)
		{
			return File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0;
		}

		/// <summary>
		/// Clears only the ReadOnly bit and keeps the other attributes; a missing file is ignored.
		/// </summary>
		public static void ClearFileReadOnly(string fileName)
		{
			if (File.Exists(fileName))
				File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);
		}

		/// <summary>
		/// Walks from the runtime type up through its base types, because GetMethod on a derived
		/// type does not return private methods declared on a base class, even with NonPublic. The
		/// first type declaring a matching instance method wins. A missing method throws
		/// ExException, and exceptions from the method arrive wrapped in TargetInvocationException.
		/// </summary>
		public static object CallMethod(object obj, string methodName, Type[] types, object[] parameters)
		{
			MethodInfo methodInfo = null;
			Type t = obj.GetType();
			while (methodInfo == null && t != null)
			{
				methodInfo = t.GetMethod(methodName,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
					null, types, null);
				t = t.BaseType;
			}
			if (methodInfo == null)
				throw new ExException(String.Format("Method <{0}> not found in the type <{1}>", methodName, obj.GetType().Name));
			return methodInfo.Invoke(obj, parameters);
		}
		/// <summary>
		/// Same base-type walk as CallMethod, but for instance fields, so private fields of base
		/// classes can be read; a missing field throws ExException.
		/// </summary>
		public static object GetFieldValue(object obj, string fieldName)
		{
			FieldInfo fieldInfo = null;
			Type t = obj.GetType();
			while (fieldInfo == null && t != null)
			{
				fieldInfo = t.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				t = t.BaseType;
			}
			if (fieldInfo == null)
				throw new ExException(String.Format("Field <{0}> not found in the type <{1}>", fieldName, obj.GetType().Name));
			return fieldInfo.GetValue(obj);
		}

		/// <summary>
		/// Same lookup as CallMethod, but returns the MethodInfo without invoking it, or null when
		/// no type in the hierarchy declares the method.
		/// </summary>
		public static MethodInfo FindObjectMethod(object obj, string methodName, Type[] paramTypes)
		{
			Type objType = obj.GetType();
			MethodInfo method = null;
			while (method == null && objType != null)
			{
				method = objType.GetMethod(
					methodName, 
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, 
					null, paramTypes, null);
				objType = objType.BaseType;
			}
			return method;
		}

		/// <summary>
		/// Scans every row of the column's table and returns true as soon as a DateTime value has a
		/// non-midnight time; non-DateTime columns and DBNull cells are ignored. The column must
		/// belong to a table.
		/// </summary>
		public static bool ContainsTimeInfo(DataColumn column)
		{
			if (column.DataType != typeof(DateTime)) return false;
			DataTable table = column.Table;
			foreach (DataRow row in table.Rows)
				if (row[column] is DateTime)
				{
					DateTime d = (DateTime)row[column];
					if (DateTime.Compare(d, d.Date) != 0) return true;
				}
			return false;
		}

		/// <summary>
		/// Registry of currently locked objects shared by LockObject and UnLockObject; access to it
		/// is serialised by locking the table itself.
		/// </summary>
		private static Hashtable m_LockObjectTable = new Hashtable();

		/// <summary>
		/// Try to Lock specified object.
		/// This method returns true if lock is sucessfull, otherwise false.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static bool LockObject(object o)
		{
			// Non-blocking try-lock: marks o as locked and returns true, or returns false at once
			// if it is already marked. Keys use Equals and GetHashCode, so two equal strings share
			// one lock, and a null object always succeeds. Nothing records which caller holds the
			// mark, so any call to UnLockObject releases it, and an unreleased mark stays for the
			// life of the process.
			lock (m_LockObjectTable)
			{
				if (o != null)
				{
					if (m_LockObjectTable[o] != null)
						return false;
					else
						m_LockObjectTable[o] = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlocks specified object.
		/// </summary>
		/// <param name="o"></param>
		public static void UnLockObject(object o)
		{
			// Removing an object that was never locked has no effect.
			lock (m_LockObjectTable)
			{
				if (o != null)
					m_LockObjectTable.Remove(o);
			}
		}

		/// <summary>
		/// This method converts array of object into list of objects by deleting all null values.
		/// </summary>
		/// <param name="arr">Array of objects to convert.</param>
		/// <returns>List of not null objects.</returns>
		public static ArrayList CompactArrayToList(object[] arr)
		{
			// Keeps the non-null items in their original order.
			ArrayList al = new ArrayList();
			foreach (object o in arr)
			{
				if (o != null)
					al.Add(o);
			}
			return al;
		}

		/// <summary>
		/// This method converts string to upper case.
		/// If string is empty returns empty string.
		/// </summary>
		/// <param name="s">Source string to convert.</param>
		/// <returns>Upper-case string. If s is empty than empty string.</returns>
		public static string ToUpper(string s)
		{
			// Null becomes an empty string before upper-casing, so the result is never null.
			return Nvl(s).ToUpper();
		}

		/// <summary>
		/// Replaces every character found in charsToReplace with replaceChar in a single pass, so,
		/// unlike the string-mapping overload, a replacement cannot be rewritten by a later step;
		/// null inputs return s unchanged.
		/// </summary>
		public static string ReplaceChars(string s, char[] charsToReplace, char replaceChar)
		{
			if (s != null && charsToReplace != null)
			{
				char[] arr = s.ToCharArray();
				for (int i = 0; i < arr.Length; i++)
				{
					if (Array.IndexOf(charsToReplace, arr[i]) >= 0)
						arr[i] = replaceChar;
				}
				return new String(arr);
			}
			else
				return s;
		}

		/// <summary>
		/// Replaces both slash kinds, the path-list separator, the volume separator and the
		/// characters Path.GetInvalidPathChars reports, which flattens a whole path into one file
		/// name: with '_', 'C:\dir\a.txt' becomes 'C__dir_a.txt'.
		/// </summary>
		public static string ReplaceInvalidFileNameChars(string path, char replaceChar)
		{
			char[] invalidChars = (char[])Path.GetInvalidPathChars().Clone();
			// Fill array of invalid chars with system invalid chars and path separators symbols.
			char[] newInvalidChars = new char[invalidChars.Length + 4];
			newInvalidChars[0] = Path.AltDirectorySeparatorChar;
			newInvalidChars[1] = Path.DirectorySeparatorChar;
			newInvalidChars[2] = Path.PathSeparator;
			newInvalidChars[3] = Path.VolumeSeparatorChar;
			// The first four slots hold the separator characters, and the invalid path characters
			// are copied in after them.
			Path.GetInvalidPathChars().CopyTo(newInvalidChars, 4);
			// Replace invalid file name chars with specified symbols.
			return ReplaceChars(path, newInvalidChars, replaceChar);
		}
		public static string ReplaceInvalidFileNameChars(string path)
		{
			return ReplaceInvalidFileNameChars(path, '_');
		}

		/// <summary>
		/// Case-insensitive comparison that treats null and empty as equal.
		/// </summary>
		public static bool Equals(string s1, string s2)
		{
			return CxUtils.Nvl(s1, "").ToUpper().Equals(CxUtils.Nvl(s2, "").ToUpper());
		}

		public static int Run(string exeFileName)
		{
			return Run(exeFileName, "");
		}
		/// <summary>
		/// Starts the program with a minimized window, blocks the calling thread until the program
		/// exits, and returns its exit code; args is passed as a single argument string.
		/// </summary>
		public static int Run(string exeFileName, string args)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new ProcessStartInfo(exeFileName);
			startInfo.Arguments = args;
			startInfo.WindowStyle = ProcessWindowStyle.Minimized;
			System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo);
			p.WaitForExit();
			int exitCode = p.ExitCode;
			p.Close();
			return exitCode;
		}

		/// <summary>
		/// Folder of the entry assembly, the one the process was started with.
		/// </summary>
		public static string GetAppFolder()
		{
			return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
		}
		/// <summary>
		/// Folder of the assembly whose code called this method, which can differ from the
		/// application folder when that assembly was loaded from elsewhere.
		/// </summary>
		public static string GetAssemblyFolder()
		{
			return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
		}

		/// <summary>
		/// This method parses all command line arguments in the format: argName=argValue into NameValueCollection.
		/// </summary>
		/// <param name="args">Array of arguments supplied to Main.</param>
		/// <returns></returns>
		public static NameValueCollection ParseArguments(string[] args)
		{
			// Splits each argument at its first '='. An argument without '=' becomes a name with
			// an empty value, and one starting with '=' is ignored. A repeated name keeps its last
			// value, and values are neither trimmed nor unquoted, unlike ParseCmdLineArgs.
			NameValueCollection nvc = new NameValueCollection();
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					string argName = "";
					string argValue = "";
					if (NotEmpty(args[i]))
					{
						int pos = args[i].IndexOf("=");
						if (pos > 0)
						{
							argName = args[i].Substring(0, pos);
							argValue = args[i].Substring(pos + 1);
						}
						else if (pos < 0)
							argName = args[i];
					}
					if (NotEmpty(argName))
						nvc[argName] = argValue;
				}
			}
			return nvc;
		}

		/// <summary>
		/// Deletes a file and reports failure as false instead of throwing; an empty name returns
		/// false.
		/// </summary>
		public static bool SilentDeleteFile(string fileName)
		{
			if (NotEmpty(fileName))
			{
				try
				{
					File.Delete(fileName);
					return true;
				}
				catch
				{
					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Resets every file below the directory to Normal first, so read-only files do not block
		/// the recursive delete; any failure returns false.
		/// </summary>
		public static bool SilentDeleteDir(string dirName)
		{
			if (NotEmpty(dirName))
			{
				try
				{
					SetFileAttrRecurrent(dirName, "*.*", FileAttributes.Normal);
					Directory.Delete(dirName, true);
					return true;
				}
				catch
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Applies fileAttr to the matching files in path and recurses into subdirectories matching
		/// the same mask; the attributes of the directories themselves are left unchanged.
		/// </summary>
		public static void SetFileAttrRecurrent(string path, string fileMask, FileAttributes fileAttr)
		{
			string[] files = Directory.GetFiles(path, fileMask);
			foreach (string file in files)
				File.SetAttributes(file, fileAttr);

			string[] dirs = Directory.GetDirectories(path, fileMask);
			foreach (string dir in dirs)
				SetFileAttrRecurrent(dir, fileMask, fileAttr);
		}

		/// <summary>
		/// Path.GetTempFileName already creates an empty, uniquely named file and returns its full
		/// path, so combining that path with the temp folder leaves it unchanged.
		/// </summary>
		public static string CreateTempFile()
		{
			return Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
		}
		/// <summary>
		/// Borrows the unique name of a new temp file: the file is deleted and a directory is
		/// created at the same path in its place.
		/// </summary>
		public static string CreateTempDir()
		{
			string tmpFileName = CxUtils.CreateTempFile();
			File.Delete(tmpFileName);
			Directory.CreateDirectory(tmpFileName);
			return tmpFileName;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)] 
			string path,
			[MarshalAs(UnmanagedType.LPTStr)] 
			StringBuilder shortPath,
			int shortPathLength
			);

		/// <summary>
		/// Converts a long path to its short 8.3 form through the Win32 call declared above, using
		/// a 1024-character buffer.
		/// </summary>
		public static string GetShortPathName(string longPath)
		{
			StringBuilder shortPathBuilder = new StringBuilder(1024);
			GetShortPathName(longPath, shortPathBuilder, shortPathBuilder.Capacity);
			return shortPathBuilder.ToString();
		}

		/// <summary>
		/// This method returns text of the specified file.
		/// </summary>
		/// <param name="fileName">Source file.</param>
		/// <returns></returns>
		public static string ReadTextFile(string fileName)
		{
			// Reads the whole file as text and, unlike GetFileAsString, keeps the original line
			// endings.
			StreamReader sr = File.OpenText(fileName);
			string s = sr.ReadToEnd();
			sr.Close();
			return s;
		}

		/// <summary>
		/// This method returns a number of end-of-line symbols in the string.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <returns>Number of end-of-line symbols.</returns>
		public static int GetLineCount(string s)
		{
			// Counts '\n' characters, so 'a\nb' gives 1, and a final line without a newline is not
			// counted.
			int result = 0;
			if (NotEmpty(s))
				for (int i = 0; i < s.Length; i++)
					if (s[i] == '\n') result++;
			return result;
		}

		/// <summary>
		/// This method adds back-slash in the end of the path if it does not have back-slash already.
		/// </summary>
		/// <param name="s">Source path.</param>
		/// <returns>Path with back-slash in the end.</returns>
		public static string AddBackSlash(string s)
		{
			// Leaves a path ending in either kind of slash alone and appends a backslash
			// otherwise; null and empty values are returned unchanged.
			if (NotEmpty(s) && !s.EndsWith(@"\") && !s.EndsWith(@"/"))
				return s + @"\";
			return s;
		}

		/// <summary>
		/// This method removes back-slash in the end of the string if it has back-slash.
		/// </summary>
		/// <param name="s">Source string.</param>
		/// <returns>String without back-slash in the end.</returns>
		public static string RemoveBackSlash(string s)
		{
			// Removes only one trailing slash or backslash, so 'a//' becomes 'a/', and a lone
			// separator becomes empty.
			if (NotEmpty(s) && (s.EndsWith(@"\") || s.EndsWith(@"/")))
			{
				if (s.Length > 1)
					return s.Substring(0, s.Length - 1);
				else
					return "";
			}
			return s;
		}

		/// <summary>
		/// Resolves the name relative to the folder of the Windows Forms executable,
		/// Application.ExecutablePath.
		/// </summary>
		public static string GetAssemblyAbsoluteName(string assemblyRelativeName)
		{
			return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), assemblyRelativeName);
		}

		/// <summary>
		/// Trims srcStr and returns the part before or after the first separator, so ' key=value '
		/// with '=' gives 'key' or 'value'. When the separator is missing, or the trimmed text is
		/// no longer than the separator, the result is empty.
		/// </summary>
		public static string GetStringPart(string srcStr, string separator, bool beforeSeparator)
		{
			string trimmedStr = srcStr.Trim();
			int pos = trimmedStr.IndexOf(separator);
			if (pos >= 0 && trimmedStr.Length > separator.Length)
			{
				if (beforeSeparator)
					trimmedStr = trimmedStr.Substring(0, pos);
				else
					trimmedStr = trimmedStr.Substring(pos + separator.Length);
			}
			else
				trimmedStr = "";
			return trimmedStr;
		}

		/// <summary>
		/// This method moves data table row from specified "old" index to specified "new" index.
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="oldIndex"></param>
		/// <param name="newIndex"></param>
		/// <returns></returns>
		public static bool MoveDataTableRows(DataTable dt, int oldIndex, int newIndex)
		{
			// Moves a row by copying every row's ItemArray, reordering the copies, clearing the
			// table and re-adding all of them, so rows A, B, C moved from 0 to 2 become B, C, A.
			// Every row is then a new DataRow in the Added state, and references to the old rows
			// no longer belong to the table. Out-of-range or equal indexes return false without
			// any change.
			if (dt != null && oldIndex >= 0 && oldIndex < dt.Rows.Count && newIndex >= 0 && newIndex < dt.Rows.Count && oldIndex != newIndex)
			{
				ArrayList al = new ArrayList();
				foreach (DataRow row in dt.Rows)
				{
					object[] arr = new object[row.ItemArray.Length];
					row.ItemArray.CopyTo(arr, 0);
					al.Add(arr);
				}
				object o = al[oldIndex];
				al.RemoveAt(oldIndex);
				al.Insert(newIndex, o);
				dt.Rows.Clear();
				for (int i = 0; i < al.Count; i++)
					dt.Rows.Add((object[])al[i]);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Splits each 'name=value' string at its first '=' and trims both sides; entries without
		/// '=' or with an empty name are skipped, and a later duplicate overwrites an earlier one.
		/// </summary>
		public static NameValueCollection ParseNameValueCollection(IList items)
		{
			NameValueCollection nvc = new NameValueCollection();
			if (items != null)
			{
				// Every item must be a string, because foreach casts each element.
				foreach (string propvalue in items)
				{
					if (NotEmpty(propvalue))
					{
						string s = propvalue.Trim();
						int pos = s.IndexOf("=");
						if (pos > 0)
						{
							string propName = s.Substring(0, pos).Trim();
							if (NotEmpty(propName))
								nvc[propName] = s.Substring(pos + 1).Trim();
						}
					}
				}

			}
			return nvc;
		}

		/// <summary>
		/// Splits on ';' with DecomposeWithSeparator, so an entry wrapped whole in double quotes
		/// may contain ';': '"b=x;y";a=1' yields b = x;y and a = 1. Quotes in the middle of an
		/// entry are not recognised.
		/// </summary>
		public static NameValueCollection ParseNameValueCollection(string data)
		{
			if (NotEmpty(data))
			{
				IList items = CxUtils.DecomposeWithSeparator(data, ";");
				return ParseNameValueCollection(items);
			}
			else
				return new NameValueCollection();
		}

		/// <summary>
		/// A plain Split on ';' without quote handling, so every ';' separates entries.
		/// </summary>
		public static NameValueCollection SplitNameValueCollection(string data)
		{
			if (NotEmpty(data))
			{
				string[] items = data.Split(';');
				return ParseNameValueCollection(items);
			}
			else
				return new NameValueCollection();
		}

		/// <summary>
		/// Null becomes defValue; DBNull is not null here and converts to an empty string.
		/// </summary>
		public static string ToString(object o, string defValue)
		{
			if (o == null)
				return defValue;
			else
				return o.ToString();
		}
		public static string ToString(object o)
		{
			return ToString(o, "");
		}
		/// <summary>
		/// Each byte becomes the character with the same code, 0 to 255, which reverses
		/// String2Byte.
		/// </summary>
		public static string ToString(byte[] arr)
		{
			StringBuilder sb = new StringBuilder(arr.Length);
			for (int i = 0; i < arr.Length; i++)
				sb.Append(Convert.ToChar(arr[i]));
			return sb.ToString();
		}
		/// <summary>
		/// Parses an enum member name with the case-sensitive Enum.Parse; empty input or any parse
		/// failure yields defValue instead of an exception.
		/// </summary>
		public static object ParseEnum(string s, Type enumType, object defValue)
		{
			object result = defValue;
			if (NotEmpty(s))
			{
				try
				{
					result = Enum.Parse(enumType, s);
				}
				catch
				{
					result = defValue;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the row by reference rather than by value, returning -1 when it is absent or
		/// either argument is null.
		/// </summary>
		public static int GetRowIndex(DataTable dt, DataRow row)
		{
			if (dt != null && row != null)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
					if (Object.ReferenceEquals(dt.Rows[i], row))
						return i;
			}
			return -1;
		}

		/// <summary>
		/// This is a workaround for the lack of the opportunity to search for resource with file name in compiled assembly
		/// because like this rapid6.drivers.ElectricimagesMistReader.ElectricimagesMistReader.bmp
		/// </summary>
		/// <param name="assembly"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static Stream LoadStreamFromResource(Assembly assembly, string fileName)
		{
			// Matches manifest resource names by case-insensitive suffix, because embedded names
			// carry a prefix. The first name ending with fileName wins, so 'logo.bmp' would also
			// match a resource ending in 'biglogo.bmp'. Returns null when nothing matches or
			// assembly is null.
			if (assembly != null)
			{
				string[] resNames = assembly.GetManifestResourceNames();
				foreach (string resName in resNames)
				{
					if (resName.ToUpper().EndsWith(fileName.ToUpper()))
					{
						return assembly.GetManifestResourceStream(resName);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A text-file data source counts as valid when its path is an existing directory; an empty
		/// path returns false with an empty message.
		/// </summary>
		public static bool IsValidTextConnection(string path, out string message)
		{
			bool st = false;
			message = "";
			if (IsEmpty(path)) return st;
			st = Directory.Exists(path);
			message = st ? "" : "The directory '" + path + "' does not exist.";
			return st;
		}

		#region Cryptography
		// sourceStream - input stream for encryption or decryption
		// targetStream - output file that will be written. This must be writeable stream!
		// key, iv - encryption parameters
		// encrypt - if true then operation is encryption, otherwise decruption
		protected static void EncryptDecryptStream(Stream sourceStream, Stream targetStream, byte[] key, byte[] iv, bool encrypt)
		{
			// Runs the whole source stream through TripleDES with PKCS7 padding into targetStream,
			// which is truncated first, reading 10240-byte (0x2800) chunks from position 0.
			// FlushFinalBlock writes the padded last block, without which the output would be
			// incomplete. Both streams are rewound to 0 afterwards so callers can read the result
			// directly; the CryptoStream is not closed, and targetStream stays open for the
			// caller.
			TripleDESCryptoServiceProvider encProvider = new TripleDESCryptoServiceProvider();
			encProvider.Padding = PaddingMode.PKCS7;
			ICryptoTransform tf = encrypt ? encProvider.CreateEncryptor(key, iv) : encProvider.CreateDecryptor(key, iv);
			CryptoStream cstream = new CryptoStream(targetStream, tf, CryptoStreamMode.Write);
			targetStream.SetLength(0);
			targetStream.Position = 0;
			sourceStream.Position = 0;
			int count = (int)sourceStream.Length;
			int readCount = 0;
			const int bufSize = 0x2800;
			byte[] buf = new byte[bufSize];
			while (readCount < count)
			{
				int nread = sourceStream.Read(buf, 0, bufSize);
				if (nread <= 0) break;
				cstream.Write(buf, 0, nread);
				readCount += nread;
			}
			cstream.FlushFinalBlock();
			targetStream.Flush();
			sourceStream.Position = 0;
			targetStream.Position = 0;
		}

		public static void EncryptStream(Stream sourceStream, Stream targetStream, byte[] key, byte[] iv)
		{
			EncryptDecryptStream(sourceStream, targetStream, key, iv, true);
		}
		public static void DecryptStream(Stream sourceStream, Stream targetStream, byte[] key, byte[] iv)
		{
			EncryptDecryptStream(sourceStream, targetStream, key, iv, false);
		}

		/// <summary>
		/// Reduces each character to its low byte before encryption and returns the ciphertext as
		/// Base64; DecryptString restores characters byte by byte, so only characters up to code
		/// 255 round-trip. Null or empty input gives an empty string.
		/// </summary>
		public static string EncryptString(string s, byte[] key, byte[] iv)
		{
			if (NotEmpty(s))
			{
				byte[] data = new byte[s.Length];
				for (int i = 0; i < s.Length; i++)
					data[i] = (byte)s[i];
				MemoryStream ms = new MemoryStream(data);
				MemoryStream enc = new MemoryStream();
				EncryptStream(ms, enc, key, iv);
				byte[] edata = enc.ToArray();
				return Convert.ToBase64String(edata);
			}
			else
				return "";
		}

		/// <summary>
		/// Expects Base64 produced by EncryptString with the same key and IV; text that is not
		/// valid Base64 throws FormatException from Convert.FromBase64String.
		/// </summary>
		public static string DecryptString(string s, byte[] key, byte[] iv)
		{
			if (NotEmpty(s))
			{
				byte[] edata = Convert.FromBase64String(s);
				MemoryStream emstream = new MemoryStream(edata);
				MemoryStream deec = new MemoryStream();
				DecryptStream(emstream, deec, key, iv);
				byte[] deedata = deec.ToArray();
				StringBuilder sb = new StringBuilder(deedata.Length);
				for (int i = 0; i < deedata.Length; i++)
					sb.Append((char)deedata[i]);
				return sb.ToString();
			}
			else
				return "";
		}

		/// <summary>
		/// Built-in TripleDES key used by the parameterless EncryptString and DecryptString;
		/// changing it, or the IV array m_Value1, makes strings encrypted before the change
		/// impossible to decrypt.
		/// </summary>
		private static byte[] m_Value0 = {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18,
			19, 20, 21, 22, 23, 24};
		private static byte[] m_Value1 = {1, 2, 3, 4, 5, 6, 7, 8};

		/// <summary>
		/// Pairs with the parameterless DecryptString; both use m_Value0 as the key and m_Value1 as
		/// the IV.
		/// </summary>
		public static string EncryptString(string s)
		{
			if (NotEmpty(s))
				return EncryptString(s, m_Value0, m_Value1);
			else
				return "";
		}
		public static string DecryptString(string s)
		{
			if (NotEmpty(s))
				return DecryptString(s, m_Value0, m_Value1);
			else
				return "";
		}

		// This method computes 8-byte hash on all bytes in the stream using MAC TripleDES computation algorithm (FIPS 113)
		public static byte[] ComputeByteHash(Stream stream, byte[] key)
		{
			// Computes the 8-byte MACTripleDES code over the entire stream from position 0 and
			// rewinds the stream afterwards, so the caller's stream is left at its start.
			System.Security.Cryptography.MACTripleDES mac = new MACTripleDES(key);
			stream.Position = 0;
			byte[] hash = mac.ComputeHash(stream);
			stream.Position = 0;
			return hash;
		}
		/// <summary>
		/// Returns the 8-byte MAC as Base64, which is 12 characters long.
		/// </summary>
		public static string ComputeStringHash(Stream stream, byte[] key)
		{
			return Convert.ToBase64String(ComputeByteHash(stream, key));
		}
		/// <summary>
		/// Writes text through a StreamWriter with its default encoding into memory and hashes
		/// those bytes; the Flush is needed, or buffered characters would not yet be in the memory
		/// stream when it is hashed.
		/// </summary>
		public static string ComputeStringHash(string text, byte[] key)
		{
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms);
			sw.Write(text);
			sw.Flush();
			string result = ComputeStringHash(ms, key);
			sw.Close();
			ms.Close();
			return result;
		}

		#endregion Cryptography

		/// <summary>
		/// Formats with the invariant culture, so 1.5 is always written as '1.5', whatever the
		/// user's decimal separator.
		/// </summary>
		public static string ToString(double number)
		{
			return number.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string ToString(float number)
		{
			return number.ToString(NumberFormatInfo.InvariantInfo);
		}

		#region Metadata.

		/// <summary>
		/// A name is correct when CleanObjectName removes nothing from it, meaning it has only
		/// letters, digits, '_' and spaces; null or empty names are incorrect.
		/// </summary>
		public static bool IsCorrectObjectName(string Name)
		{
			if (IsEmpty(Name))
				return false;

			//Remove all invalid characters.
			string CorrectName = CleanObjectName(Name);

			//Find out if it was with invalid characters.
			if (CorrectName == Name)
				return true;

			return false;
		}

		/// <summary>
		/// Keeps letters, digits, '_' and spaces and drops everything else, so 'Order-Total (net)'
		/// becomes 'OrderTotal net'; Char.IsLetter and Char.IsDigit accept non-Latin letters and
		/// digits too.
		/// </summary>
		public static string CleanObjectName(string val)
		{
			// "Virtual" object names can contain the following chars:
			// - letters (0 - 9, A - Z, a- z, _)
			// - spaces

			char[] chars = new char[val.Length];
			// j counts the kept characters, and the string constructor below cuts the input-sized
			// buffer down to j.
			int j = 0;
			for (int i = 0; i != val.Length; i++)
			{
				char c = val[i];
				if (Char.IsDigit(c) || Char.IsLetter(c) || c == '_' || c == ' ')
				{
					chars[j] = c;
					j++;
				}
			}
			string s = new string(chars, 0, j);

			return s;
		}



		#endregion

		/// <summary>
		/// Makes string enclosed in quotes
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string QuoteString(string s, string quoteStr)
		{
			// Encloses s in quoteStr and doubles any quoteStr inside it, so a"b becomes "a""b". A
			// null or empty s gives two quote strings, and an empty quoteStr returns s unchanged.
			if (IsEmpty(quoteStr)) return s;
			if (NotEmpty(s))
				return quoteStr + s.Replace(quoteStr, quoteStr + quoteStr) + quoteStr;
			else
				return quoteStr + quoteStr;
		}

		/// <summary>
		/// Removes quote chars at the begining and end of the string and replaces all double
		/// quote char pairs inside the string with single quote char
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string ExtractQuotedString(string s, string quoteStr)
		{
			// Reverse of QuoteString: strips one leading and one trailing quoteStr and collapses
			// doubled quotes inside. It acts only when the string is longer than two quote
			// strings, so "" is returned as it is rather than as an empty string.
			if (NotEmpty(quoteStr) && NotEmpty(s) && s.StartsWith(quoteStr) && s.EndsWith(quoteStr) && s.Length > quoteStr.Length * 2)
				return s.Substring(quoteStr.Length, s.Length - quoteStr.Length * 2).Replace(quoteStr + quoteStr, quoteStr);
			else
				return s;
		}

		/// <summary>
		/// Makes string enclosed in quotes
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string QuoteString(string s)
		{
			return QuoteString(s, @"""");
		}

		/// <summary>
		/// Removes quote chars at the begining and end of the string and replaces all double
		/// quote char pairs inside the string with single quote char
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string ExtractQuotedString(string s)
		{
			return ExtractQuotedString(s, @"""");
		}

		/// <summary>
		/// This method parses set of command line arguments in the form argument_name=[argument_value] and
		/// puts arguments and their values into NameValueCollection. If argument value contains spaces it must be enclosed in double quote signs.
		/// Strings in the args array that does not contain = sign are ignored.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public static NameValueCollection ParseCmdLineArgs(string[] args)
		{
			// Accepts only 'name=value' arguments with a non-empty name. The value is unquoted
			// with ExtractQuotedString, so name="my file" yields my file and name= yields an empty
			// value; a later duplicate overwrites an earlier one.
			NameValueCollection nvcResult = new NameValueCollection();
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					string cmdLine = args[i];
					if (NotEmpty(cmdLine))
					{
						int pos = cmdLine.IndexOf("=");
						if (pos > 0)
						{
							string argName = cmdLine.Substring(0, pos);
							string argValue = "";
							if (pos + 1 < cmdLine.Length)
								argValue = CxUtils.ExtractQuotedString(cmdLine.Substring(pos + 1));
							nvcResult[argName] = argValue;
						}
					}
				}
			}
			return nvcResult;
		}

		/// <summary>
		/// True when s contains at least one digit.
		/// </summary>
		public static bool GetHasDigits(string s)
		{
			return NotEmpty(s) && Regex.IsMatch(s, @".*\d+.*");
		}

		/// <summary>
		/// Adds increment to the last run of digits in s, so 'Item9' with 1 gives 'Item10'; text
		/// without digits is returned unchanged. When maxLength is positive and the result is too
		/// long, characters are removed just before the number, ending at the nearest preceding
		/// letter: 'Item9' with maxLength 5 becomes 'Ite10'. With no such letter, the characters
		/// immediately before the number are removed instead, when there are enough of them.
		/// </summary>
		public static string IncrementStringSequence(string s, int increment, int maxLength)
		{
			if (NotEmpty(s))
			{
				// Find the digit at the end of the source string; after processing that results end in
				// end_substr_index...start_substr_index.
				int startIndex = -1;
				int endIndex = -1;
				int i = s.Length - 1;
				// Find end index of the substring;
				for (; i >= 0 && (s[i] < '0' || s[i] > '9'); i--);
				if (i >= 0)
				{
					endIndex = i;
					// Find start index of the substring;
					for (; i >= 0 && (s[i] >= '0' && s[i] <= '9'); i--);
					startIndex = i + 1;
					string sd = s.Substring(startIndex, endIndex - startIndex + 1);
					int val = ParseInt(sd, 0) + increment;
					s = s.Remove(startIndex, endIndex - startIndex + 1);
					s = s.Insert(startIndex, val.ToString());
					if (maxLength > 0 && s.Length > maxLength)
					{
						// Find the first letter before the number - 1 starting from the end.
						int firstLetterBeforeDigitIndex = -1;
						for (i = startIndex - 1; i >= 0; i--)
						{
							if (s[i] >= 'a' && s[i] <= 'z' || s[i] >= 'A' && s[i] <= 'Z' || s[i] >= '0' && s[i] <= '9')
							{
								firstLetterBeforeDigitIndex = i; break;
							}
						}
						int beginPos = firstLetterBeforeDigitIndex - (s.Length - maxLength) + 1;
						if (firstLetterBeforeDigitIndex >= 0 && beginPos >= 0)
							s = s.Remove(beginPos, s.Length - maxLength);
						else
						{
							// We could not find letter before number, so we remove last XXXX chars
							// of digit (we will have #XXXX instead of any value).
							beginPos = startIndex - (s.Length - maxLength);
							if (beginPos >= 0)
								s = s.Remove(beginPos, s.Length - maxLength);
						}
					}
				}
			}
			return s;
		}

		/// <summary>
		/// Finds the run of word or delimiter characters around a caret and returns its first and
		/// last index along with the text. At or past the end, or on a space or control character,
		/// only text to the left is taken. If the characters at and before the caret are of the
		/// same kind, text is gathered both ways; otherwise it runs rightwards. In 'abc def', caret
		/// 2 gives 'abc' at (0, 2) and caret 7 gives 'def' at (4, 6). Null or empty text gives (0,
		/// 0).
		/// </summary>
		public static CxTextPosition GetSelectedText(string s, int curPos, out string selectedText)
		{
			selectedText = "";
			int start = 0;
			int end = 0;

			CxTextPosition pos = null;

			if (s != null && s.Length > 0)
			{
				if (IsLeftDirectionOnly(s, curPos))
				{
					pos = GetBeforeString(s, curPos, out selectedText);
					start = pos.Start;
					end = pos.End;
				}
				else if (IsBothDirections(s, curPos))
				{
					string tmp = "";
					pos = GetBeforeString(s, curPos, out tmp);
					start = pos.Start;

					pos = GetAfterString(s, curPos, out selectedText);
					end = pos.End;
					selectedText = tmp + selectedText;
				}
				else
				{
					pos = GetAfterString(s, curPos, out selectedText);
					start = pos.Start;
					end = pos.End;
				}
			}
			return new CxTextPosition(start, end);
		}

		/// <summary>
		/// The caret needs a character on its left; it counts as sitting after a word when it is at
		/// or past the end, or rests on a space or control character.
		/// </summary>
		private static bool IsLeftDirectionOnly(string s, int curPos)
		{
			if (curPos < 1) return false;
			if (curPos >= s.Length) return true;

			char c = s[curPos];
			return Char.IsControl(c) || c == ' ';
		}

		/// <summary>
		/// Both directions apply when the characters at and before the caret belong to the same
		/// class, delimiter or not, so the caret sits inside a single run.
		/// </summary>
		private static bool IsBothDirections(string s, int curPos)
		{
			if (s.Length > 1 && curPos > 0)
			{
				if ((IsDelimiter(s[curPos]) && IsDelimiter(s[curPos - 1])) || (!IsDelimiter(s[curPos]) && !IsDelimiter(s[curPos - 1])))
					return true;
				else
					return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Starts with the character under the caret and extends rightwards while characters stay
		/// in the same class, stopping at spaces and control characters; returns the caret index
		/// and the last included index.
		/// </summary>
		private static CxTextPosition GetAfterString(string s, int curPos, out string selectedText)
		{
			selectedText = "";
			int end = curPos + 1;
			int start = curPos;
			selectedText += s[curPos];
			int position = 0;

			// for example "(///(|(//(asdfd"
			// if char under cursor is delimiter
			if (IsDelimiter(s[curPos]))
			{
				while (end < s.Length && !IsUniversalDelimiter(s[end]) && IsDelimiter(s[end]))
				{
					selectedText += s[end];
					end++;
				}
				position = end - 1;
				return new CxTextPosition(start, position);
			}

			// if char under cursor is not delimiter
			// for example "((/asfdfds/(|/asdfsadf"
			while (end < s.Length && !IsUniversalDelimiter(s[end]) && !IsDelimiter(s[end]))
			{
				selectedText += s[end];
				end++;
			}
			position = end - 1;
			return new CxTextPosition(start, position);
		}

		/// <summary>
		/// Mirror of GetAfterString for the text left of the caret: it starts at the preceding
		/// character and extends leftwards while the class stays the same; the returned end is
		/// always the index just before the caret.
		/// </summary>
		private static CxTextPosition GetBeforeString(string s, int curPos, out string selectedText)
		{
			selectedText = "";
			int end = curPos - 1;
			int start = curPos - 1;
			int position = curPos - 1;

			if (IsDelimiter(s[end]))
			{
				// for example "adsdfsdf/sadfsdf/(|"
				while (end >= 0 && !IsUniversalDelimiter(s[end]) && IsDelimiter(s[end]))
				{
					selectedText = s[end] + selectedText;
					end--;
				}
				start = end + 1;
				return new CxTextPosition(start, position);
			}

			// for example ")(dfsdfsad/sdfsdfsd|"
			while (end >= 0 && !IsUniversalDelimiter(s[end]) && !IsDelimiter(s[end]))
			{
				selectedText = s[end] + selectedText;
				end--;
			}
			start = end + 1;
			return new CxTextPosition(start, position);
		}

		/// <summary>
		/// Spaces and control characters end a selection in both directions, whatever the class of
		/// the surrounding text.
		/// </summary>
		private static bool IsUniversalDelimiter(char c)
		{
			return Char.IsControl(c) || c == ' ';
		}

		/// <summary>
		/// Unicode symbols and punctuation are delimiters, except the characters IsExceptionLetter
		/// lists, so '_' stays part of identifiers such as my_name.
		/// </summary>
		private static bool IsDelimiter(char c)
		{
			if (IsExceptionLetter(c))
				return false;

			return (Char.IsSymbol(c) || Char.IsPunctuation(c));
		}

		/// <summary>
		/// Only '_' is treated as a letter even though it is punctuation; the list is rebuilt on
		/// every call.
		/// </summary>
		private static bool IsExceptionLetter(char c)
		{
			ArrayList exceptionLetters = new ArrayList(new char[] { '_' });
			return exceptionLetters.Contains(c);
		}

		/// <summary>
		/// Default encoding with single quotes around each part and '.' between parts, so ('a',
		/// "b'c") gives 'a'.'b''c'.
		/// </summary>
		public static string EncodeComposedName(params string[] parts)
		{
			return EncodeComposedName(parts, '\'', '.');
		}

		/// <summary>
		/// Quotes every part and doubles embedded quote characters so that DecodeComposedName can
		/// tell them from closing quotes. A null part is written as an empty quoted part, and
		/// separators inside quotes need no escaping.
		/// </summary>
		public static string EncodeComposedName(string[] parts, char quote, char separator)
		{
			string name = "";
			string doubleQuoteStr = quote.ToString() + quote;
			for (int i = 0; i != parts.Length; i++)
			{
				if (i > 0) name += separator;
				if (parts[i] != null)
				{
					string part = parts[i].Replace(quote.ToString(), doubleQuoteStr);
					name += quote + part + quote;
				}
				else
					name += doubleQuoteStr;
			}
			return name;
		}

		public static string[] DecodeComposedName(string name)
		{
			return DecodeComposedName(name, '\'', '.');
		}
		/// <summary>
		/// Parses EncodeComposedName output by counting quote characters. An odd count opens a part
		/// when the quote is first or follows a separator; an even count followed by a separator,
		/// or the last character, closes it, with doubled quotes collapsed. Example: "'a'.'b''c'"
		/// gives {"a", "b'c"}. Text outside quotes is ignored, so the input must be fully quoted.
		/// </summary>
		public static string[] DecodeComposedName(string name, char quote, char separator)
		{
			int beginPartPos = 1;
			int quotesCount = 0;
			string s = "";
			string dq = quote.ToString() + quote;
			ArrayList parts = new ArrayList();
			for (int i = 0; i != name.Length; i++)
			{
				if (name[i] == quote)
				{
					quotesCount++;
					if ((i < name.Length - 1 && name[i + 1] == separator && quotesCount % 2 == 0) || i == name.Length - 1)
					{
						s = name.Substring(beginPartPos, i - beginPartPos).Replace(dq, quote.ToString());
						parts.Add(s);
					}

					if (quotesCount % 2 != 0)
					{
						if (i == 0 || (i > 0 && name[i - 1] == separator))
							beginPartPos = i + 1;
					}
				}
			}
			return (string[])parts.ToArray(typeof(string));
		}

		/// <summary>
		/// Compares versions component by component up to precision, where 1 compares Major only
		/// and 4 goes down to Revision, returning 1, -1 or 0. For 1.2.3 against 1.2.5, precision 2
		/// gives 0 and precision 3 gives -1. A null version on either side, or a precision below 1,
		/// gives 0.
		/// </summary>
		public static int CompareVersions(Version v1, Version v2, int precision)
		{
			if (v1 != null && v2 != null)
			{
				if (precision >= 1)
				{
					if (v1.Major > v2.Major) return 1;
					if (v1.Major < v2.Major) return -1;
				}
				if (precision >= 2)
				{
					if (v1.Minor > v2.Minor) return 1;
					if (v1.Minor < v2.Minor) return -1;
				}
				if (precision >= 3)
				{
					if (v1.Build > v2.Build) return 1;
					if (v1.Build < v2.Build) return -1;
				}
				if (precision >= 4)
				{
					if (v1.Revision > v2.Revision) return 1;
					if (v1.Revision < v2.Revision) return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Null-tolerant GetType that returns null for a null object instead of throwing.
		/// </summary>
		public static Type GetType(object obj)
		{
			if (obj == null)
				return null;
			return obj.GetType();
		}

		/// <summary>
		/// This method starts service with waiting for status change. if it fails to start the it throw an exception.
		/// </summary>
		/// <param name="serviceName"></param>
		/// <param name="timeOut"></param>
		/// <param name="performDoEvents">This performs Application.DoEvents() while it waits for ststus change from pending.</param>
		public static void StartService(string serviceName, int timeOut, bool performDoEvents)
		{
			// Starts a Windows service and waits until it reports Running. A running service
			// returns at once; a stopped one is started and polled with Refresh; any other status,
			// such as paused or pending, throws ExException. timeOut is in seconds, and zero or
			// negative waits without limit. The wait is a busy loop on the calling thread that can
			// pump Windows messages with Application.DoEvents so a UI keeps responding.
			ServiceController sc = new ServiceController(serviceName);
			if (sc == null)
				throw new ExException("Service '" + serviceName + "' not found.");
			ServiceControllerStatus status = sc.Status;
			switch (status)
			{
				case ServiceControllerStatus.Running:
					return;
				case ServiceControllerStatus.Stopped:
				{
					sc.Start();
					DateTime start = DateTime.Now;
					// ServiceController caches the status, so the Refresh on each pass is what
					// lets the loop see the change to Running.
					while (sc.Status != ServiceControllerStatus.Running)
					{
						if (performDoEvents)
							Application.DoEvents();
						sc.Refresh();
						DateTime end = DateTime.Now;
						TimeSpan t = end - start;
						if (timeOut > 0 && t.TotalSeconds > timeOut)
							throw new ExException("Could not start service '" + serviceName + "'. Timeout was expired.");
					}
					return;
				}
				default:
					throw new ExException("Could not start service '" + serviceName + "'.\r\nStatus of the service is '" + status.ToString() + "'.");
			}
			
		}
	}
}
