/*
 * Defines the install actions and the installer's exception types. ExConnectException builds its
 * message from the inner error's text and the connection string, with password entries removed.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

using DalvoTra.Utils;

namespace DalvoTra.RepositoryInstaller
{
	public enum NxInstallAction
	{
		None,
		Install,
		Uninstall,
		Reinstall,
		Repair
	}

	/// <summary>
	/// Исключение, возникающее из-за неверного параметра.
	/// </summary>
	public class ExParamException : ExMessageException
	{
		public ExParamException(string message) : base(message) { }
	}

	public class ExRestoreException : ExMessageException
	{
		public Exception Error;
		public Exception RestoreError;

		/// <summary>
		/// Keeps both the original failure and the failure of the restore that followed it.
		/// </summary>
		public ExRestoreException(string message, Exception error, Exception restoreError) : base(message)
		{
			Error = error;
			RestoreError = restoreError;
		}
	}

	public class ExConnectException : ExException
	{
		public ExConnectException(Exception e, string connectionString):
      base("Database connection error.\r\n" + 
        (e != null ? e.Message : "Unknown exception.") + 
        "\r\nConnection String: " + HidePassword(CxUtils.Nvl(connectionString)), 
        e) { }

		private static string HidePassword(string connectionString)
		{
			try
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = connectionString;
				// Both the Password and Pwd keys are removed, because either spelling can carry
				// the password.
				builder.Remove("Password");
				builder.Remove("Pwd");
				return builder.ConnectionString;
			}
			catch (ArgumentException)
			{
				// A string the builder cannot parse yields an empty string, so its raw text never
				// reaches the message.
				return string.Empty;
			}
		}
	}
}
