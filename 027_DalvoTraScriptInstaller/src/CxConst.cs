/*
 * Holds fixed string keys, install-mode values and a per-user registry location for the installer,
 * plus an enum for the two kinds of setting storage.
 */
using System;
using Microsoft.Win32;
using System.Xml.Xsl;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Global setup parameters class.
	/// </summary>
	public class CxConst
	{
		public const string APPLICATION_NAME = "GS ScriptInstaller";
		public const string COMPANY_NAME     = "DalvoTra";
		public const string LOG_FILE_NAME    = "LogFileName";
		public const string APP_NAME         = "Application";
		public const string MODE_NAME        = "InstallMode";
		public const string INSTALLED_NAME   = "IsInstalled";
		public const string VERSION_NAME     = "Version";

		//installation modes
		public const string MODE_INSTALL     = "Install";
		public const string MODE_REPAIR      = "Repair";
		public const string MODE_REMOVE      = "Remove";
		public const string MODE_SKIP        = "Skip";

		public const string REG_SOFTWARE     = "Software";
		/// <summary>
		/// Joins three parts with backslashes into one subkey path under the root key below.
		/// </summary>
		public const string REGISTRY_PATH    = REG_SOFTWARE+"\\"+COMPANY_NAME+"\\"+APPLICATION_NAME;
		/// <summary>
		/// Static but not readonly, so this root key, the current user's hive by default, can be
		/// reassigned at run time.
		/// </summary>
		public static RegistryKey REGISTRY_KEY = Registry.CurrentUser;
	}

	// Storage types
	public enum NxStorageType {IniFile, Registry};
}
