/*
 * Setup hooks and static accessors over CxSetup.Variables. SetupAction and TargetDbType parse
 * stored names back into enums, and their setters write the enum name back. ConnectionString
 * assembles a connection string from the stored server, user, password, database and file
 * variables, based on the target database type. GetIsRepositoryInstalled opens a connection and
 * checks whether the Applications table has any rows; any failure counts as not installed.
 */
using DalvoTra.Utils;
using DalvoTra.ScriptInstaller;


namespace DalvoTra.WinGuiConsole.RepositorySetup
{
	//=========================================================================
	/// <summary>
	/// Summary description for CxSetupEvents.
	/// </summary>
	public class CxSetupEvents
	{
		//=====================================================================
		public CxSetupEvents()
		{
		}

		//=====================================================================
		public void DoAfterActionSelected()
		{
			CxPage pgSqlParams = CxSetup.GetPage("SqlConnection");

		}

		//=====================================================================
		public void DoBeforeInstall()
		{
		}

		//=====================================================================
		static public NxSetupAction SetupAction
		{
			get
			{
				// Connect is passed as the fallback value for parsing.
				return (NxSetupAction)CxUtils.ParseEnum(CxSetup.Variables["SetupAction"],
							typeof(NxSetupAction), NxSetupAction.Connect);
			}
			set
			{
				// The value is stored as the enum name so that the getter can parse it back.
				CxSetup.Variables["SetupAction"] = value.ToString();
			}
		}

		//=====================================================================
		static public NxConnectionType TargetDbType
		{
			get
			{
				return (NxConnectionType)CxUtils.ParseEnum(
					CxSetup.Variables["TargetDbType"], typeof(NxConnectionType),
					NxConnectionType.SqlServer);
			}
			set
			{
				CxSetup.Variables["TargetDbType"] = value.ToString();
			}
		}

		//=====================================================================
		static public string ConnectionString
		{
			get
			{
				NxConnectionType dbType = TargetDbType;

				// The SqlServer and OleDb strings are prefixed with Service and Technology; the
				// Access string is not.
				switch(dbType)
				{
					case NxConnectionType.SqlServer:
						return "Service=" + CxSetup.Variables["Service"] +
							";Technology=" + CxSetup.Variables["Technology"] + ";" +
							CxSqlUtils.GetConnectionString(CxSetup.Variables["ServerName"],
							CxSetup.Variables["UserName"], CxSetup.Variables["Password"],
							CxSetup.Variables["DatabaseName"],
							CxUtils.ParseBool(CxSetup.Variables["DoWinAuth"]) ? 
							NxSqlAuthMode.Integrated : NxSqlAuthMode.UserPassword);

					// An empty second argument is passed alongside the file name.
					case NxConnectionType.Access:
						return CxOleDbUtils.GetAccessConnectionString(CxSetup.Variables["AccessFileName"], "");

					case NxConnectionType.OleDb:
						return "Service=" + CxSetup.Variables["Service"] +
							";Technology=" + CxSetup.Variables["Technology"] + ";" +
							CxOleDbUtils.GetConnectionString(CxSetup.Variables["DatabaseName"],
							CxSetup.Variables["UserName"],
							CxSetup.Variables["Password"]);
				}
				// Any other database type yields an empty string.
				return "";
			}
		}

		//=====================================================================
		static public bool GetIsRepositoryInstalled(string connectionString)
		{
			// Any exception, whether from opening the connection, a missing table or reading, is
			// swallowed, and the result is false.
			try
			{
				// Opened through the provider plug-ins (Mono has no OLE DB), for the server version
				// chosen in the setup.
				DalvoTra.Data.CxAbstractConnection cn = DalvoTra.Data.CxConnectionImplDesc.CreateByConnectionString(
					"Service=" + CxSetup.Variables["Service"] + ";Technology=" + CxSetup.Variables["Technology"] + ";" + connectionString);
				try
				{
					string sql = "SELECT COUNT(*) FROM Applications";
					using(System.Data.IDataReader reader = cn.OpenReader(sql))
					{
						// The result is true only when a row is read and its count parses above
						// zero; text that cannot be parsed becomes 0, which gives false.
						return reader.Read() && CxUtils.ParseInt(reader[0].ToString(), 0) > 0;
					}
				}
				finally
				{
					// The connection is closed on both the return path and the exception path.
					cn.Close();
				}
			}
			catch{}
			return false;
		}
	}
}
