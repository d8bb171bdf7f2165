/*
 * Runs a command-line installer that installs, uninstalls, reinstalls or repairs a repository
 * database by carrying out steps read from Installer.xml in the application folder. The
 * constructor turns the arguments into a name/value parameter collection and picks a
 * database-specific helper, and every database operation goes through that helper. Run shows the
 * intro or help, opens the optional log, checks parameters, loads the XML and hands the action to
 * the XML section with the same name. Each child element of a section is filtered by its optional
 * Condition, has %Name% placeholders filled from the parameters, and becomes a database, script,
 * method, XML import/export or file-delete step. Output goes to the console and the log through
 * Write and WriteLine, and HandleException reports errors, setting the exit code only for
 * non-warnings.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.RepositoryInstaller
{
	public class CxInstaller : IDisposable
	{
		// installer parameters
		public const string ACTION_PARAM				= "Action";
		public const string LOG_FILE_PARAM				= "LogFile";
		public const string SERVER_VER_PARAM			= "Version";
		public const string SERVER_PARAM				= "Server";
		public const string DATABASE_PARAM				= "Database";
		public const string USER_PARAM					= "User";
		public const string PASSWORD_PARAM				= "Password";
		public const string AUTH_PARAM					= "Auth";
		/// <summary>
		/// Any value other than ORACLE, compared after upper-casing, selects the MSSQL helper.
		/// </summary>
		public const string DB_SERVER_TYPE              = "DBServerType";

		// XML file parameters
		public const string INSTALLER_FILE_NAME 		= "Installer.xml";

		/// <summary>
		/// The root element must be Installer; the action names plus BackupUserData and
		/// RestoreUserData name top-level sections, and the remaining names are step elements
		/// dispatched by DoSectionElement.
		/// </summary>
		public const string ROOT_ELEMENT				= "Installer";
		public const string BACKUP_ELEMENT				= "BackupUserData";
		public const string RESTORE_ELEMENT				= "RestoreUserData";
		public const string CREATE_DB_ELEMENT			= "CreateDb";
		public const string DROP_DB_ELEMENT				= "DropDb";
		public const string DROP_DB_IF_EMPTY_ELEMENT	= "DropDbIfEmpty";
		public const string SCRIPT_ELEMENT				= "SqlScript";
		public const string QUERY_ELEMENT				= "SqlCommand";
		public const string IMPORT_ELEMENT				= "XmlImport";
		public const string EXPORT_ELEMENT				= "XmlExport";
		public const string METHOD_ELEMENT				= "Method";
		public const string DEL_FILE_ELEMENT			= "DeleteFiles";
		public const string SECTION_ELEMENT				= "Section";

		/// <summary>
		/// Options and Condition are child elements of a step, not steps themselves; a Section
		/// step's own Condition child reaches DoSectionElement when that section runs and matches
		/// no case there.
		/// </summary>
		public const string OPTIONS_ELEMENT				= "Options";
		public const string CONDITION_ELEMENT			= "Condition";

		public const string APPLICATION_ATTR			= "ApplicationCode";
		public const string PATH_ATTR					= "Path";
		public const string DB_NAME_ATTR				= "Database";
		public const string METHOD_NAME_ATTR			= "Name";
		public const string XML_FILE_ATTR				= "File";
		public const string SOURCE_PATH_ATTR			= "Source";
		public const string TARGET_PATH_ATTR			= "Target";
		public const string IGNORE_ERROR_ATTR			= "IgnoreError";
		public const string FILE_ATTR					= "File";

		/// <summary>
		/// A Condition attribute with this name checks that the database named by its value exists,
		/// instead of comparing a parameter.
		/// </summary>
		public const string DATABASE_EXISTS_COND		= "DatabaseExists";

		// log parameters
		public const string FAILED_TEXT					= "FAILED.";
		public const string SUCCESS_TEXT				= "completed.";
		public const string ERROR_HDR_TEXT				= "INSTALLER ERROR:";
		public const string WARNING_HDR_TEXT			= "INSTALLER WARNING:";
		public const string STACK_HDR_TEXT				= "STACK:";

		//********************************************
		// Constructors
		//********************************************
		public CxInstaller()
		{
			// Set once per instance so that BackupDb, RestoreDb and DropBackupDevice during one
			// Repair all refer to the same backup.
			m_UniqueBackupName = GenerateUniqueBackupName();
		}

		public CxInstaller(string[] args) : this()
		{
			m_Args = args;
			// Each parsed Name=value pair lands in m_Params, where the properties, conditions and
			// placeholders read it by name.
			m_Params.Add(CxUtils.ParseCmdLineArgs(args));
			 
			if (CxUtils.IsEmpty(DBServerType))
			{
				// Storing the default in the collection also makes it visible to conditions and to
				// %DBServerType% placeholders.
				m_Params[DB_SERVER_TYPE] = "MSSQL";
			}

			// Because of ToUpper, "oracle" or "Oracle" selects the Oracle helper, while MSSQL or
			// any misspelling selects the MSSQL helper; the helper receives the property values as
			// they are at this point.
			if (DBServerType.ToUpper()!="ORACLE")
			{
			DBInstaller = new CxMSSQLInstaller(Server, User, Password, Database, AuthMode, Version);
			}

			else
			{
			DBInstaller = new CxOracleInstaller(Server, User, Password, Database, AuthMode, Version);
			}
		}

		//********************************************
		// Auxilary functions
		//********************************************
		protected string GenerateUniqueBackupName()
		{
			// Hyphens become underscores, giving Installer_Backup_ followed by 32 hex digits in
			// five underscore-separated groups.
			return ("Installer_Backup_" + Guid.NewGuid().ToString().Replace("-","_"));
		}

		#region IDisposable Members

		/// <summary>
		/// The log is closed last, after the repository and the helper are released.
		/// </summary>
		public void Dispose()
		{
			DisposeRepository();
			DBInstaller.Dispose();
			CloseLogWriter();
		}

		#endregion

		/// <summary>
		/// Nulling the field makes the next Repository access build a new instance; this runs
		/// before every step that creates, drops, backs up or restores the database.
		/// </summary>
		protected void DisposeRepository()
		{
			if (m_Repository != null)
			{
				m_Repository.Dispose();
				m_Repository = null;
			}
		}

		//********************************************
		// Public methods
		//********************************************
		protected virtual void CheckParams()
		{
			// Action keeps re-parsing while it is None, so a missing or unrecognised Action value
			// ends up here; HandleException also prints help for ExParamException.
			if (Action == NxInstallAction.None)
			{
				throw new ExParamException("Installer action is not specified.");
			}

			if (CxUtils.IsEmpty(Database))
			{
				throw new ExParamException("Target database name is not specified.");
			}
		}

		public void Run()
		{
			DisplayIntro();

			// The help check comes before InitLogWriter, so a help request creates no log file.
			if (GetIsHelpAsked()) 
			{
				DisplayHelp();
				return;
			}

			InitLogWriter();

			CheckParams();

			// LoadXmlData sets ApplicationCode, so it must run before the first message that
			// includes it.
			LoadXmlData();

			WriteLine("\r\n"+ApplicationCode+" "+Action+" started.");

			// CheckParams has already rejected None, so one of these four cases runs.
			switch (Action)
			{
				case NxInstallAction.Install:
					Install();
					break;

				case NxInstallAction.Uninstall:
					Uninstall();
					break;

				case NxInstallAction.Reinstall:
					Reinstall();
					break;

				case NxInstallAction.Repair:
					Repair();
					break;
			}

			WriteLine("\r\n"+ApplicationCode+" "+Action+" completed.");
		}


		protected bool GetIsHelpAsked()
		{
			// No arguments means help; a single argument is lowercased and looked up, so "/HELP"
			// matches "/help", while a lone "Action=Install" does not and CheckParams later
			// rejects the missing Database.
			if ((m_Args == null) || (m_Args.Length == 0))
			{
				return true;
			}
			
			if (m_Args.Length == 1)
			{
				string[] opts = new string[]{"?", "-?", "/?", "help", "-help", "/help"};

				return (Array.IndexOf(opts, CxUtils.Nvl(m_Args[0]).ToLower())>= 0);
			}

			return false;
		}

		/// <summary>
		/// Writes a header, the message of the exception returned by GetOriginalException, and the
		/// message of an ExException's inner exception when it differs; warnings leave the exit
		/// code alone, anything else sets it to 1.
		/// </summary>
		public virtual void HandleException(Exception e)
		{
			Exception orig = CxUtils.GetOriginalException(e);

			if (orig != null)
			{
				// For a failed restore, the original failure is reported first by recursion, then
				// this exception's own message, and the restore failure last.
				if (orig is ExRestoreException)
				{
					HandleException(((ExRestoreException)orig).Error);
				}

				if ((!(orig is ExWarningException)) && (!(orig is ExWarningMessageException)))
				{
					WriteLine("\r\n" + ERROR_HDR_TEXT);
				}
				else
				{
					WriteLine("\r\n" + WARNING_HDR_TEXT);
				}

				WriteLine(orig.Message);
				Exception o = orig;

				// Only one level of inner exception is followed, and only for ExException.
				if ((o is ExException) && (((ExException)o).InnerException != null))
				{
					o = CxUtils.GetOriginalException(((ExException)o).InnerException);
				}

				if (o != orig)
				{
					WriteLine(o.Message);
				}

				// Message-type exceptions carry text meant for the user, so the stack is omitted
				// when either exception is one.
				if ((!(orig is ExMessageException)) &&
					(!(orig is ExWarningMessageException)) &&
					(!(o is ExMessageException)) &&
					(!(o is ExWarningMessageException)))
				{
					WriteLine("\r\nSTACK:");
					WriteLine(o.StackTrace + "\r\n");
				}


				if (orig is ExParamException)
				{
					DisplayHelp();
				}

				if (orig is ExRestoreException)
				{
					HandleException(((ExRestoreException)orig).RestoreError);
				}

				if ((!(orig is ExWarningException)) && (!(orig is ExWarningMessageException)))
				{
					Environment.ExitCode = 1;
				}
			}
			else
			{
				// A null exception still counts as a failure and sets exit code 1.
				WriteLine("\r\nUNKNOWN ERROR. Exception object is NULL.");
				Environment.ExitCode = 1;
			}
		}

		public virtual void Install()
		{
				DoSection(NxInstallAction.Install.ToString());
		}

		public virtual void Uninstall()
		{
			// The uninstall section runs only when the target database exists, so Reinstall on an
			// empty server goes straight to installing.
			if (IsTargetDatabaseExist)
			{
				DoSection(NxInstallAction.Uninstall.ToString());
			}
		}

		public virtual void Repair()
		{
			bool bdbBackup = false;
			bool bdataBackup = false;

			// Read once, so the later checks still refer to the state before Reinstall dropped
			// anything.
			bool dbExists = IsTargetDatabaseExist;

			if (dbExists)
			{
				// Called outside the try: if the backup fails nothing has changed yet, and the
				// error propagates without any restore attempt.
				BackupDb();
				bdbBackup = true;
			}

			try
			{
				if (dbExists)
				{
					try
					{
						BackupUserData();
						bdataBackup = true;
					}
					catch (Exception e)
					{
						// A failed user-data backup is only a warning: bdataBackup stays false, so
						// RestoreUserData is skipped, but the reinstall still proceeds.
						HandleException(new ExWarningException(e.Message, e));
					}
				}

				Reinstall();

				if (bdataBackup)
				{
					RestoreUserData();
				}

				// The backup device is dropped only after the install and the user-data restore
				// have both succeeded; a failed drop is only a warning.
				if (bdbBackup)
				{
					DropBackupDevice();
				}
			}
			catch (Exception e)
			{
				try
				{
					// When no database backup was taken because the database did not exist,
					// nothing is undone and only the original error is rethrown.
					if (bdbBackup)
					{
						RestoreDb();
						DropBackupDevice();
					}
				}
				catch (Exception e1)
				{
					// Carries both the original failure and the restore failure so that
					// HandleException can report the two in order.
					throw new ExRestoreException("Database was not restored to previous state.", e, e1);
				}

				// When the restore succeeded, the original failure still goes to the caller.
				throw e;
			}
		}

		public virtual void Reinstall()
		{
			Uninstall();

			//Release resources. Cannot drop database if there are connections to it
			DisposeRepository();

			DBInstaller.DisposeTargetConnection();

			Install();
		}

		//********************************************
		// Virtual methods
		//********************************************
		protected virtual void BackupDb()
		{
			Write("Backup target database " + Database + " to " + m_UniqueBackupName + ": ");

			try
			{
				// Sessions are ended first, and a failure to end them is only a warning, so the
				// backup is still attempted.
				KillTargetDbSessions();

				DBInstaller.BackupDB(m_UniqueBackupName);
				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				// Wrapped as a message exception, so HandleException prints no stack trace for it.
				throw new ExMessageException("Could not backup target database.", e);
			}
		}

		protected virtual void RestoreDb()
		{
			Write("Restore target database " + Database + " from " + m_UniqueBackupName + ": ");

			try
			{
				KillTargetDbSessions();
				// Besides the repository and target connection released by KillTargetDbSessions,
				// the server connection is closed here before the restore.
				DBInstaller.DisposeServerConnection();

				DBInstaller.RestoreDB(m_UniqueBackupName);
				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				throw new ExMessageException("Could not restore target database.", e);
			}
		}

		protected void DropBackupDevice()
		{
			Write("Drop backup device " + m_UniqueBackupName + ": ");

			try
			{
				// Cleanup failures are downgraded to warnings, so Repair's result does not depend
				// on this step.
				DBInstaller.DropBackupDevice(m_UniqueBackupName);
				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				HandleException(new ExWarningMessageException("Could not drop backup device.", e));
			}
		}

		protected virtual void BackupUserData()
		{
			WriteLine("Backup user data started.");
			// GetXmlSection throws when the section is missing, and Repair turns that error into a
			// warning.
			DoSection(BACKUP_ELEMENT);
			WriteLine("Backup user data completed.");
		}

		protected virtual void RestoreUserData()
		{
			WriteLine("Restore user data started.");
			// An error here, including a missing section, happens inside Repair's try and
			// therefore triggers the database restore.
			DoSection(RESTORE_ELEMENT);
			WriteLine("Restore user data completed.");
		}

		/// <summary>
		/// Called by DisplayHelp between the parameter list and the notes.
		/// </summary>
		protected virtual void DisplayCustomParamsHelp()
		{
			//Virtual. Should be overriden by descendatns
		}

		public virtual void DisplayHelp()
		{
			WriteLine("\r\nUsage:"); 
			WriteLine("  Installer.exe Action=<Action> [<parameter name>=<value> ...]");

			WriteLine("\r\nActions:");
			WriteLine("  Install   - Install repository database");
			WriteLine("  Uninstall - Remove repository database");
			WriteLine("  Reinstall - Remove and then install repository database");
			WriteLine("  Repair    - Reinstall with user data save");

			WriteLine("\r\nParameters:");
			WriteLine("  Server    - SQL server network name");
			WriteLine("  Version   - SQL server version (MSSQL|MSSQL2005)");
			WriteLine("  Database  - Target repository database");
			WriteLine("  User      - SQL server user name");
			WriteLine("  Password  - SQL Server user password");
			WriteLine("  Auth      - SQL Server authentication mode: Sql or Win");
			WriteLine("  LogFile   - File name to record installer log");

			DisplayCustomParamsHelp();

			WriteLine("\r\nNotes:");
			WriteLine("  Parameter values can be included into double quotes (\"), if contain spaces, etc.");
			WriteLine("  Parameter names, values of action and authentication parameters are case-sensitive.");
		}

		public virtual void DisplayIntro()
		{
			WriteLine("\r\nNorthwind Repository Installer.");
			WriteLine("Copyright (c) Northwind Labs, 2004.");
		}

		//********************************************
		// Utility methods
		//********************************************
		protected virtual void Write(string text, params object[] parameters)
		{
			// The text is used as a composite format string with the parameters, for both console
			// and log; flushing after each write keeps the log file complete up to the last
			// message.
			Console.Write(text, parameters);

			if (m_LogWriter != null)
			{
				m_LogWriter.Write(text, parameters);
				m_LogWriter.Flush();
			}
		}

		protected virtual void WriteLine(string text, params object[] parameters)
		{
			Console.WriteLine(text, parameters);

			if (m_LogWriter != null)
			{
				m_LogWriter.WriteLine(text, parameters);
				m_LogWriter.Flush();
			}
		}

		protected virtual void InitLogWriter()
		{
			// Nothing is opened when LogFile is empty.
			if (CxUtils.NotEmpty(LogFile))
			{
				try
				{
					m_LogWriter = new StreamWriter(LogFile);
					m_LogWriter.WriteLine("Log started at " + DateTime.Now.ToString());
				}
				catch (Exception e)
				{
					// On failure, the run continues with console output only, and the failure is
					// reported as a warning, so the exit code is unchanged.
					m_LogWriter = null;
					HandleException(new ExWarningMessageException("Log file '" + LogFile + "' write error.\r\n" + e.Message));
				}
			}
		}

		protected virtual void CloseLogWriter()
		{
			if (m_LogWriter != null)
			{
				// Nulling the field sends later output to the console only and makes a second
				// close do nothing.
				m_LogWriter.WriteLine("\r\nLog closed at " + DateTime.Now.ToString());
				m_LogWriter.Close();
				m_LogWriter = null;
			}
		}

		protected void LoadXmlData()
		{
			// The sequence file is always taken from the application folder, not from the current
			// directory.
			string path = Path.Combine(CxUtils.GetAppFolder(), INSTALLER_FILE_NAME);

			try
			{
				m_XmlData = new XmlDocument();
				// With no resolver, DTDs and external entities referenced by the file are not
				// fetched.
				m_XmlData.XmlResolver = null;
				m_XmlData.Load(path);

				if ((m_XmlData.DocumentElement == null) || (m_XmlData.DocumentElement.Name != ROOT_ELEMENT))
				{
					throw new ExMessageException("Invalid installer sequence file format.");
				}

				m_ApplicationCode = CxXmlUtils.GetAttr(m_XmlData.DocumentElement, APPLICATION_ATTR);

				if (CxUtils.IsEmpty(m_ApplicationCode))
				{
					throw new ExMessageException("Application code is not specified.");
				}
			}
			catch (Exception e)
			{
				// Every failure, including the two format checks above, is rethrown with the path
				// and the inner message in its text, but without the original exception attached.
				throw new ExMessageException("Could not load installer sequence file '" + path + "'.\r\n" + e.Message);
			}
		}

		protected XmlElement GetXmlSection(string sectionName)
		{
			// The XmlElement indexer returns the first direct child with this name; later
			// duplicates and deeper elements are not found.
			XmlElement section = m_XmlData.DocumentElement[sectionName];

			if (section == null)
			{
				throw new ExMessageException("Installer sequence section '" + sectionName + "' could not be found");
			}

			return section;
		}

		protected virtual void DoSection(string sectionName)
		{
			DoSection(GetXmlSection(sectionName));
		}

		protected virtual void DoSection(XmlElement section)
		{
			// Children are processed in document order; comments and text nodes are skipped.
			foreach (XmlNode node in section.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement element = (XmlElement)node;

					if (IsConditionMatch(element))
					{
						// Without IgnoreError, a failure propagates and stops this section and any
						// enclosing ones; with it, the failure is reported as a warning and the
						// next element runs.
						if (!IsErrorIgnored(element))
						{
							DoSectionElement(element);
						}
						else
						{
							try
							{
								DoSectionElement(element);
							}
							catch (Exception e)
							{
								HandleException(new ExWarningException(e.Message, e));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Every attribute of the element's first Condition child must match; an element with no
		/// Condition always runs.
		/// </summary>
		protected virtual bool IsConditionMatch(XmlElement element)
		{
			if (element != null)
			{
				XmlElement conditions = element[CONDITION_ELEMENT];

				if (conditions != null)
				{
					foreach (XmlAttribute attr in conditions.Attributes)
					{
						string name = attr.Name;

						if (name == DATABASE_EXISTS_COND)
						{
							// The value, after placeholders are filled, names the database whose
							// existence is checked.
							if (!DBInstaller.GetIsDatabaseExist(ReplacePlaceholders(attr.Value)))
							{
								return false;
							}
						}
						else
						{
							// Any other attribute names a parameter, and its value lists
							// '|'-separated alternatives compared case-insensitively:
							// Action="Install|Repair" matches Action=repair but not
							// Action=Uninstall.
							string 	val = CxUtils.Nvl(Params[name]);
									string[] values = CxUtils.Nvl(attr.Value).Split('|');

									bool match = false;

									foreach (string s in values)
									{
										if (val.ToLower() == CxUtils.Nvl(ReplacePlaceholders(s)).ToLower())
										{
											match = true;
											break; 
										}
									} 
							 
									if (!match)
									{
										return false; 
									}
						}
					}
				}
			}

		            return true; 
    
		}

		protected virtual bool IsErrorIgnored(XmlElement element)
		{
			return CxUtils.ParseBool(CxXmlUtils.GetAttr(element, IGNORE_ERROR_ATTR));
		}

		/// <summary>
		/// For each parameter, %name% is replaced with its value, and the name must match case
		/// exactly: with Database=Repo, "%Database%_Log" becomes "Repo_Log", while "%database%" and
		/// unknown placeholders stay as written.
		/// </summary>
		protected string ReplacePlaceholders(string s)
		{
			if (CxUtils.NotEmpty(s))
			{
				foreach (string param in m_Params)
				{
					s = s.Replace("%" + param + "%", CxUtils.Nvl(m_Params[param]));
				}
			}

			return s;
		}

		protected string GetAttr(XmlElement e, string attrName)
		{
			return ReplacePlaceholders(CxXmlUtils.GetAttr(e, attrName));
		}

		protected string GetText(XmlElement e)
		{
			if (e == null)
			{
				return "";
			}

			// InnerText joins the text of all descendants, so text inside any child element also
			// becomes part of the result.
			return ReplacePlaceholders(e.InnerText);
		}

		protected virtual void DoSectionElement(XmlElement element)
		{
			// Names are matched exactly; an unknown element name is skipped without any message,
			// and Section recurses into that element's own children.
			switch (element.Name)
			{
				case CREATE_DB_ELEMENT:
					// The Database attribute is passed to Nvl with the Database parameter as the
					// fallback.
					CreateDb(CxUtils.Nvl(GetAttr(element, DB_NAME_ATTR), Database));
					break;

				case DROP_DB_ELEMENT:
					DropDb(CxUtils.Nvl(GetAttr(element, DB_NAME_ATTR), Database));
					break;

				case DROP_DB_IF_EMPTY_ELEMENT:
				DropDbIfEmpty(CxUtils.Nvl(GetAttr(element, DB_NAME_ATTR), Database));
					break;

				case SCRIPT_ELEMENT:
					// An empty Database attribute runs the scripts on the target connection;
					// otherwise each script opens its own connection to the named database.
					ExecuteScripts(GetFileList(element), GetAttr(element, DB_NAME_ATTR));
					break;

				case METHOD_ELEMENT:
					DoMethod(GetAttr(element, METHOD_NAME_ATTR));
					break;

				case QUERY_ELEMENT:
					ExecuteCommand(GetText(element), GetAttr(element, DB_NAME_ATTR));
					break;

				case IMPORT_ELEMENT:
					XmlImport(GetXmlFileName(element), GetAttr(element, TARGET_PATH_ATTR), GetImportOptions(element));
					break;

				case EXPORT_ELEMENT:
					XmlExport(GetXmlFileName(element), GetAttr(element, SOURCE_PATH_ATTR), GetExportOptions(element));
					break;

				case DEL_FILE_ELEMENT:
					DeleteFiles(GetFileList(element));
					break;

				case SECTION_ELEMENT:
					DoSection(element);
					break;
			}
			
		}

		protected string GetXmlFileName(XmlElement element)
		{
			// The XML file is the application folder, then the Path attribute, then the File
			// attribute.
			return GetFileName(GetAttr(element, PATH_ATTR), GetAttr(element, XML_FILE_ATTR));
		}

		/// <summary>
		/// The element text lists one file per line, trimmed, with blank lines skipped: Path="Sql"
		/// with lines "a.sql" and " b.sql" gives &lt;app folder&gt;\Sql\a.sql and &lt;app
		/// folder&gt;\Sql\b.sql.
		/// </summary>
		protected IList GetFileList(XmlElement element)
		{
			ArrayList files = new ArrayList();

			if (element != null)
			{
				string path = GetAttr(element, PATH_ATTR);
				StringReader sr = new StringReader(GetText(element));
				string fileName = sr.ReadLine();

				while (fileName != null)
				{
					string file = fileName.Trim();

					if (CxUtils.NotEmpty(file))
					{
						files.Add(GetFileName(path, file));
					}

					fileName = sr.ReadLine();
				}

				sr.Close();
			}

			return files;
		}

		protected virtual void CreateDb(string dbName)
		{
			if (CxUtils.IsEmpty(dbName))
			{
				throw new ExException("Could not create database. Empty database name specified.");
			}

			string sql = DBInstaller.CreateDbStr(dbName);

			// An empty statement from the helper means the step is skipped and nothing is printed.
			if (!CxUtils.IsEmpty(sql))
			{
				Write("Create database '" + dbName + "' ");

				try
				{
					DisposeRepository();
					DBInstaller.DisposeTargetConnection();

					// Runs on the server connection, not the target one, and outside a
					// transaction, after the installer's own target connections have been
					// released.
					ExecuteCommand(DBInstaller.ServerSqlConnection, sql,
									   	NxCommandOptions.Silent |
										NxCommandOptions.NoTransaction);
				}
				catch (Exception e)
				{
					WriteLine(FAILED_TEXT);
					throw new ExException(e.Message, e);
				}
				WriteLine(SUCCESS_TEXT);
			}
		}

		protected virtual void DropDb(string dbName)
		{
			if (CxUtils.IsEmpty(dbName))
			{
				throw new ExException("Could not drop database. Empty database name specified.");
			}

			string sql = DBInstaller.DropDbStr(dbName);

			if (!CxUtils.IsEmpty(sql))
			{
				Write("Drop database '" + dbName + "' ");

				try
				{
					DisposeRepository();
					DBInstaller.DisposeTargetConnection();

					// A failure to end sessions is only a warning, so the drop is still attempted.
					KillSessions(dbName);

					ExecuteCommand(DBInstaller.ServerSqlConnection, sql,
						NxCommandOptions.Silent |
						NxCommandOptions.NoTransaction);
				}
				catch (Exception e)
				{
					WriteLine(FAILED_TEXT);
					throw new ExException(e.Message, e);
				}
				WriteLine(SUCCESS_TEXT);
			}
		}

		protected virtual void DropDbIfEmpty(string dbName)
		{
			// Any error while counting tables is reported as a warning, and the database is then
			// kept.
			int count = 0;

			try
			{
				using (DbCommand cmd = DBInstaller.ServerSqlConnection.CreateCommand())
				{
					cmd.CommandText = DBInstaller.GetTableCountStr(dbName);
					count = Convert.ToInt32(cmd.ExecuteScalar());
				}
			}
			catch (Exception e)
			{
				HandleException(new ExWarningException("Could not count tables of database '" + dbName + "'.", e));
				count = -1;
			}

			if (count == 0)
			{
				DropDb(dbName);
			}
		}

		protected virtual void KillSessions(string dbName)
		{
			try
			{
				DBInstaller.KillSessions(dbName);
			}
			catch (Exception e)
			{
				HandleException(new ExWarningException("Could not kill active database sessions.", e));
			}
		}

		protected virtual void KillTargetDbSessions()
		{
			// Releasing these first means the installer holds no connection to the target database
			// of its own while sessions are ended.
			DisposeRepository();
			DBInstaller.DisposeTargetConnection();

			KillSessions(Database);
		}

		protected virtual void ExecuteScripts(IList fileNames, string dbName)
		{
			foreach (string fileName in fileNames)
			{
				ExecuteScript(fileName, dbName);
			}
		}

		protected virtual string GetGoReplaceString(Match match)
		{
			if ((match != null) && (CxUtils.NotEmpty(match.Value)))
			{
				// The match is whitespace plus "go", so lowercasing only affects the keyword:
				// "\r\nGO\r\n" becomes "\r\n" + the helper's replacement text + "\r\n".
				return match.Value.ToLower().Replace("go", DBInstaller.GetGoReplaceText());
			}
			else
			{
				return "";
			}
		}

		protected virtual string PreProcessScript(string sql)
		{
			if (CxUtils.NotEmpty(sql))
			{
				// A trailing "go" gets a CRLF appended so the pattern, which needs whitespace
				// after it, can match; a "go" at the very start of the script has no whitespace
				// before it and is not matched.
				if (sql.ToLower().EndsWith("go")) sql += "\r\n";

				// Whitespace is required on both sides, so "going" or "ago" are untouched, but a
				// standalone go anywhere, even inside a comment, is replaced; in "x go go y" the
				// first match uses up the space, so the second go is not replaced.
				sql = System.Text.RegularExpressions.Regex.Replace(
					sql, @"\s+go\s+", 
					new  System.Text.RegularExpressions.MatchEvaluator(
					this.GetGoReplaceString), 
					RegexOptions.IgnoreCase | RegexOptions.Multiline);

				//Replace "_go_" with " go "
				sql = System.Text.RegularExpressions.Regex.Replace(sql, @" _go_ ", " go ", RegexOptions.IgnoreCase | RegexOptions.Multiline);

				return sql;
			}
			else
			{
				return sql;
			}
		}

		protected string GetRowCountText(int rowCount)
		{
			// A negative count prints nothing; 5 gives " 5 row(s) affected.".
			if (rowCount < 0)
			{
				return "";
			}
			else
			{
				return " " + rowCount.ToString() + " row(s) affected.";
			}
		}

		protected virtual void ExecuteScript(string fileName, string dbName)
		{
			Write("Script file '" + fileName + "': ");

			try
			{
				StreamReader sr = new StreamReader(fileName);
				string sql = sr.ReadToEnd();
				sr.Close();

				// The whole file becomes one command text, run with Silent so only the script's
				// own line is printed.
				sql = PreProcessScript(sql);

				int rowCount = ExecuteCommand(sql, dbName, NxCommandOptions.Silent);

				WriteLine(SUCCESS_TEXT + GetRowCountText(rowCount));
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				throw new ExException(e.Message, e);
			}
		}

		protected virtual int ExecuteCommand(DbConnection connection, string commandText, NxCommandOptions options)
		{
			// Silent (1) hides the header and result lines, and NoTransaction (2) turns off the
			// helper's transaction: options 3 prints nothing and passes false, options 0 prints
			// both and passes true.
			if ((options & NxCommandOptions.Silent) == 0)
			{
				Write("SQL command: ");
			}

			int rowCount = 0;

			try
			{
				rowCount = DBInstaller.ExecuteCommand(connection, commandText, (options & NxCommandOptions.NoTransaction) == 0);
				if ((options & NxCommandOptions.Silent) == 0)
				{
					WriteLine(SUCCESS_TEXT + GetRowCountText(rowCount));
				}
			}
			catch (Exception e)
			{
				if ((options & NxCommandOptions.Silent) == 0)
				{
					WriteLine(FAILED_TEXT);
				}
				throw new ExException(e.Message, e);
			}
			return rowCount;
		}

		protected int ExecuteCommand(string commandText, NxCommandOptions options)
		{
			return ExecuteCommand(DBInstaller.TargetSqlConnection, commandText, options);
		}

		protected int ExecuteCommand(string commandText)
		{
			return ExecuteCommand(commandText, NxCommandOptions.None);
		}

		protected int ExecuteCommand(string commandText, string databaseName, NxCommandOptions options)
		{
			// A non-empty name gets a dedicated connection that is disposed even when the command
			// fails; an empty name uses the target connection.
			if (CxUtils.NotEmpty(databaseName))
			{
				DbConnection connection = DBInstaller.CreateSqlConnection(databaseName);

				try
				{
					return ExecuteCommand(connection, commandText, options);
				}
				finally
				{
					connection.Dispose();
				}
			}
			else
			{
				return ExecuteCommand(commandText, options);
			}
		}

		protected int ExecuteCommand(string commandText, string databaseName)
		{
			return ExecuteCommand(commandText, databaseName, NxCommandOptions.None);
		}

		protected string GetTargetOleDbConnectionString()
		{
			return DBInstaller.GetTargetOleDbConnectionString();
		}

		protected CxRepositoryObject GetObjectByPath(string path)
		{
			if (CxUtils.IsEmpty(path))
			{
				throw new ExException("Could not find object - path is empty.");
			}

			CxRepositoryApplication app = Application;
			// For "Forms\Customer", "Forms" is found with FindObjectByName on the application and
			// "Customer" by exact name among that object's ActiveObjects; any segment that is not
			// found throws an error naming the full path.
			string[] names = path.Split('\\');
			CxRepositoryObject obj = null;

			for (int i = 0; i < names.Length; i++)
			{
				if (i == 0)
				{
					obj = app.FindObjectByName(names[i]);
				}
				else
				{
					CxRepositoryObject parent = obj;
					obj = null;

					foreach (CxRepositoryObject o in parent.ActiveObjects)
					{
						if (o.Name == names[i])
						{
							obj = o;
							break;
						}
					}
				}

				if (obj == null)
				{
					throw new ExException("Could not find repository object by path '" + path + "'");
				}
			}

			return obj;
		}

		protected virtual NxImportOptions GetDefaultImportOptions()
		{
			return NxImportOptions.RemoveExtraChildren | NxImportOptions.RemoveExtraProperties;
		}

		protected virtual NxExportOptions GetDefaultExportOptions()
		{
			return NxExportOptions.None;
		}

		protected virtual NxImportOptions GetImportOptions(XmlElement element)
		{
			NxImportOptions res = GetDefaultImportOptions();

			if (element != null)
			{
				XmlElement options = element[OPTIONS_ELEMENT];

				if (options != null)
				{
					foreach (XmlAttribute attr in options.Attributes)
					{
						// Options attributes are named after flags: "true" sets a flag and "false"
						// clears it, so RemoveExtraChildren="false" leaves only
						// RemoveExtraProperties; names that parse to None are ignored.
						NxImportOptions opt = (NxImportOptions)CxUtils.ParseEnum(attr.Name, typeof(NxImportOptions), NxImportOptions.None);

						if (opt != NxImportOptions.None)
						{
							if (CxUtils.ParseBool(attr.Value))
							{
								res |= opt;
							}
							else
							{
								res &= ~opt;
							}
						}
					}
				}
			}

			return res;
		}

		protected virtual NxExportOptions GetExportOptions(XmlElement element)
		{
			NxExportOptions res = GetDefaultExportOptions();

			if (element != null)
			{
				XmlElement options = element[OPTIONS_ELEMENT];

				if (options != null)
				{
					foreach (XmlAttribute attr in options.Attributes)
					{
						NxExportOptions opt = (NxExportOptions)CxUtils.ParseEnum(attr.Name, typeof(NxExportOptions), NxExportOptions.None);

						if (opt != NxExportOptions.None)
						{
							if (CxUtils.ParseBool(attr.Value))
							{
								res |= opt;
							}
							else
							{
								res &= ~opt;
							}
						}
					}
				}
			}

			return res;
		}

		protected virtual void XmlImport(string sourceFile, string targetPath, NxImportOptions options)
		{
			Write("Import file '" + sourceFile + "' into '" + targetPath + "': ");

			try
			{
				CxRepositoryObject obj = GetObjectByPath(targetPath);
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(sourceFile);

				obj.PutXml(doc, options);
				// The repository is saved after each import, not once per section.
				Repository.Save();

				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				throw new ExException(e.Message, e);
			}
		}

		protected virtual void XmlExport(string targetFile, string sourcePath, NxExportOptions options)
		{
			Write("Export '" + sourcePath + "' to file '" + targetFile + "': ");

			try
			{
				CxRepositoryObject obj = GetObjectByPath(sourcePath);
				XmlDocument doc = obj.GetXml(options);

				doc.Save(targetFile);
				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				throw new ExException(e.Message, e);
			}
		}

		protected void DeleteFiles(IList fileNames)
		{
			foreach (string f in fileNames)
			{
				// Each entry is a literal path with no wildcard; File.Delete ignores a missing
				// file, and other errors propagate unless IgnoreError is set.
				File.Delete(f);
			}
		}

		protected virtual string GetFileName(string fileName)
		{
			// Path.Combine keeps an absolute name as it is, so only relative names are placed
			// under the application folder.
			return Path.Combine(CxUtils.GetAppFolder(), fileName);
		}

		protected virtual string GetFileName(string path, string fileName)
		{
			path = Path.Combine(CxUtils.GetAppFolder(), path);
			fileName = Path.Combine(path, fileName);

			return fileName;
		}

		protected virtual void DoMethod(string methodName)
		{
			Write("Class method '" + methodName + "' ");

			try
			{
				// Looks up public or non-public instance methods on the runtime type, so subclass
				// methods can be named; the method is invoked with no arguments, and an overloaded
				// name such as ExecuteCommand fails with an ambiguous-match error.
				MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

				if (m == null)
				{
					throw new ExMessageException("Could not find method '" + methodName + "'.");
				}

				m.Invoke(this, null);
				WriteLine(SUCCESS_TEXT);
			}
			catch (Exception e)
			{
				WriteLine(FAILED_TEXT);
				throw new ExException(e.Message, e);
			}
		}

    
		protected virtual CxRepository GetRepository()
		{
			// Built on first use and cached until DisposeRepository clears it.
			if (m_Repository == null)
			{
				try
				{
					m_Repository = new CxRepository("WinGuiConsole", CxAbstractRepositoryReader.Create(DBInstaller.GetTargetOleDbConnectionString()));
					m_Repository.IgnoreClassNames = true;
					m_Repository.IsNonEncryptedImportExportDataUsed = true; 
					m_Repository.Load();
				}
				catch (Exception e)
				{
					throw new ExException("Repository connection error.\r\n" + e.Message, e);
				}
			}

			return m_Repository;
		}

		public virtual void CreatePredefinedObjects()
		{
			//Virtual

		}

		#region Fields 

		protected string[] m_Args;
		protected NxInstallAction m_Action;
		protected NxSqlAuthMode m_AuthMode;
		protected string m_ApplicationCode;
		protected string m_LogFile = "";

		protected StreamWriter m_LogWriter;
		/// <summary>
		/// Every command-line parameter; the constructor adds the DBServerType default to it.
		/// </summary>
		protected NameValueCollection m_Params = new NameValueCollection();
		protected XmlDocument m_XmlData;
		protected string m_UniqueBackupName = "";
		protected CxRepository m_Repository;

		/// <summary>
		/// Chosen once in the constructor; every database operation goes through it.
		/// </summary>
		private CxAbstractDBInstaller DBInstaller;

		#endregion

		#region Properties

		public NameValueCollection Params
		{
			get
			{
				return m_Params;
			}
		}

		public string ApplicationCode
		{
			get
			{
				return m_ApplicationCode;
			}
		}

		public NxInstallAction Action
		{
			get
			{
				if (m_Action == NxInstallAction.None)
				{
					// A recognised action is cached; an unrecognised one stays None and is parsed
					// again on the next access.
					m_Action = (NxInstallAction)CxUtils.ParseEnum(Params[ACTION_PARAM], typeof(NxInstallAction), NxInstallAction.None);
				}
                
				return m_Action;
			}
		}

		public NxSqlAuthMode AuthMode
		{
			get
			{
				if (m_AuthMode == NxSqlAuthMode.None)
				{
					// A missing or unparseable Auth value defaults to Sql.
					m_AuthMode = (NxSqlAuthMode)CxUtils.ParseEnum(Params[AUTH_PARAM], typeof(NxSqlAuthMode), NxSqlAuthMode.Sql);
				}

				return m_AuthMode;
			}
		}

		public string Version
		{
			get
			{
				// Maps display names to codes: "MS SQL Server 2005" gives "MSSQL2005", and any
				// other value passes through unchanged.
				if (CxUtils.IsEmpty(m_Params[SERVER_VER_PARAM]))
				{
					return "";
				}
				else if(m_Params[SERVER_VER_PARAM]=="MS SQL Server 2005")
				{
					return "MSSQL2005";
				}
				else if(m_Params[SERVER_VER_PARAM]=="MS SQL Server")
				{
					return "MSSQL";
				}
				else
				{
					return m_Params[SERVER_VER_PARAM];
				}
			}
		}

		public string Server
		{
			get
			{
				return CxSqlUtils.NvlServerName(m_Params[SERVER_PARAM]);
			}
		}

		public string Database
		{
			get
			{
				return m_Params[DATABASE_PARAM];
			}
		}

		public string User
		{
			get
			{
				return m_Params[USER_PARAM];
			}
		}

		public string Password
		{
			get
			{
				return m_Params[PASSWORD_PARAM];
			}
		}

		public string DBServerType 
		{
			get
			{
				return m_Params[DB_SERVER_TYPE];
			}
		}

		public string LogFile
		{
			get
			{
				// Resolved against the application folder once and then cached; an empty result
				// means no log.
				if (CxUtils.IsEmpty(m_LogFile) && (CxUtils.NotEmpty(m_Params[LOG_FILE_PARAM])))
				{
					m_LogFile = GetFileName(m_Params[LOG_FILE_PARAM]);
				}

				return m_LogFile;
			}
		}

		public DbConnection TargetSqlConnection
		{
			get
			{
				return DBInstaller.TargetSqlConnection;
			}
		}

		public DbConnection ServerSqlConnection
		{
			get
			{
				return DBInstaller.ServerSqlConnection;
			}
		}

		public CxRepository Repository
		{
			get
			{
				return GetRepository();
			}
		}

		public bool IsTargetDatabaseExist
		{
			get
			{
				return DBInstaller.GetIsTargetDatabaseExist();
			}
		}

		public CxRepositoryApplication Application
		{
			get
			{
				// Every access looks the application up again and calls Load on it, so
				// GetObjectByPath pays for one load per import or export.
				CxRepositoryApplication app = Repository.Applications.Find(ApplicationCode);

				if (app == null)
				{
					throw new ExException("Application '" + ApplicationCode + "' not found in repository.");
				}

				app.Load();
				return app;
			}
		}

		#endregion

		#region Modifiers

		/// <summary>
		/// The flags combine: Silent | NoTransaction is 3.
		/// </summary>
		[Flags]
		public enum NxCommandOptions
		{
			None			= 0,
			Silent			= 1,
			NoTransaction	= 2
		}
        
		#endregion
	}
}
