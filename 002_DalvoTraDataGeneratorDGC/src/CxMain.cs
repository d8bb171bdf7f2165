/*
 * Runs the data-generation console. It parses the arguments, prints help if asked, and otherwise
 * builds a repository connection string and a session run description. It then opens either an
 * in-process communicator or a TCP one to a remote server. Before running the session it checks
 * registration, or the remote version, and subscribes loggers. When waiting is enabled, a second
 * thread reads hot keys and controls the running session through the shared static fields, while
 * the main thread blocks until the session ends.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Net.Sockets;
using System.IO;

using DalvoTra.Utils;

using DalvoTra.Remoting;
using DalvoTra.Remoting.TCP;
using DalvoTra.Remoting.CoAllocated;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.DataGenerator.Engine.RemotingSupport;
using DalvoTra.DataGenerator.Engine.RAL;

using DalvoTra.Data;

namespace DalvoTra.DataGenerator.DGC
{
	internal class CxMain
	{
		/// <summary>
		/// Assigned by Main before the key thread starts and read by ProcessKeys.
		/// </summary>
		static CxSessionBOA m_Session;
		/// <summary>
		/// Set after WaitFor returns. Until then a 'q' key cannot end ProcessKeys.
		/// </summary>
		static bool m_IsFinished = false;

		static CxCmndLine m_CmndLine;

		/// <summary>
		/// Called with 'q' as the only accepted key, before exiting when no session was started.
		/// </summary>
		static void WaitCntlQ() 
		{
			CxConsoleUtils.ReadHotKey("q", 1);
		}

		/// <summary>
		/// Each key acts only in a matching state: 'p' and 'k' and 'a' while executing, and 'r'
		/// while paused. Other combinations are ignored. 'q' returns only after the session is
		/// finished and its status is Broken, Completed, Killed or Stopped. Otherwise, once
		/// finished, it prints CONSOLE_006 and keeps reading.
		/// </summary>
		static void ProcessKeys() 
		{
			string keys = "karpq";
			while(true)
			{
				char key = CxConsoleUtils.ReadHotKey(keys, keys.Length);

				// Pause
				if (key == 'p' && m_Session.Status==NxStatus.Executing) {
					m_Session.Pause();
					continue;
				} 

				// Resume
				if (key == 'r' && m_Session.Status == NxStatus.Paused) {
					m_Session.Resume();
					continue;
				} 

				// Stop 
				if (key == 'a' && m_Session.Status == NxStatus.Executing) 
				{
					m_Session.Stop();
				}

				// Kill 
				if (key == 'k' && m_Session.Status == NxStatus.Executing) 
				{
					m_Session.Kill();
				}

				// Quit
				if (key == 'q') 
				{
					if (m_IsFinished) 
					{ 
						if (m_Session.Status == NxStatus.Broken || 
							m_Session.Status == NxStatus.Completed ||
							m_Session.Status == NxStatus.Killed || 
							m_Session.Status == NxStatus.Stopped) 
						{
							return;
						}
						CxConsoleUtils.ConsoleWriteLine(
							ExResourceMsg.CreateMessage("CONSOLE_006").Message
							);
					}
				}
			}
		}

		/// <summary>
		/// Access uses an OLE DB string built from the -s value. SQL Server uses
		/// "Service=&lt;display name&gt;;Technology=Native;" followed by a connection string, with
		/// Windows authentication when the user is empty.
		/// </summary>
		static string GetRepositoryConnectionString(CxCmndLine cmndLine) 
		{
			if (cmndLine.RepositoryType == NxRepositoryType.Access)  
			{
				return CxOleDbUtils.GetAccessConnectionString(cmndLine.Server, "");
			} 

			string sqlConnection = "Technology=Native;" + 
				CxSqlUtils.GetConnectionString(
					cmndLine.Server, 
					cmndLine.User, 
					cmndLine.Password, 
					cmndLine.Catalog,
					CxUtils.IsEmpty(cmndLine.User) ? NxSqlAuthMode.Windows : NxSqlAuthMode.SqlServer);

			if (cmndLine.RepositoryType == NxRepositoryType.MSSql2000)
			{
				return "Service=" + CxConnectionImplDesc.NameToDisplayName("MSSQL") + ";" + sqlConnection;
			}
			return "Service=" + CxConnectionImplDesc.NameToDisplayName("MSSQL2005") + ";" + sqlConnection;
		}


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			CxConsoleUtils.ConsoleWriteLine(
				ExResourceMsg.CreateMessage("CONSOLE_007",
					"MARKET_NAME", "Contoso DataGenerator",
					"MAJOR", version.Major.ToString(),
					"MINOR", version.Minor.ToString(),
					"COPYRIGHT", "Copyright © Contoso 2005").Message
				);
			string repositoryConnectionString;
			CxRALRepository repository;
			CxSessionRunInfo runInfo;
			CxAbstractCommunicator formatter = null;
			string info = null;

			//
			//	read command line 
			//
			try 
			{
				// A parse error prints its message and ends the program with exit code 1.
				m_CmndLine = new CxCmndLine(args);
			}
			catch (ExIncorrectCmndLine ex) 
			{
				CxConsoleUtils.ConsoleWrite(ex.Message);
				Environment.ExitCode = 1;
				return;
			}
			m_CmndLine.ModuleName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);

			//
			//	if help, print it and exit 
			if (m_CmndLine.NeedHelp) 
			{
				CxConsoleUtils.ConsoleWrite(m_CmndLine.Help);
				return;
			}

			//
			//	run tool 
			//
			//	create repository object and connect 
			CxConnectionImplDesc.ProvidersDirectory = CxConnectionImplDesc.ProvidersDirectory.Replace("DataGenerator\\", "");
			repositoryConnectionString = GetRepositoryConnectionString(m_CmndLine);

			repository = new CxRALRepository();
			repository.SetParameter("ConnectionString", repositoryConnectionString);
			repository.SetParameter("UseCurrentFolder", "TRUE");
							
			//	create tool run info and run it 
			runInfo = new CxSessionRunInfo();
			runInfo.Project = m_CmndLine.ProjectName;
			runInfo.Options = m_CmndLine.Options;
			runInfo.RepositoryConnectionString = repositoryConnectionString;
			runInfo.UseCurrentFolder = true;
			runInfo.Repository = repository;
			runInfo.Batches = m_CmndLine.Batches;
			runInfo.Runs = m_CmndLine.Runs;
			// Otherwise Steps keeps its default.
			if (m_CmndLine.Command == NxConsoleCommand.DeleteData)
			{
				runInfo.Steps = NxSessionStep.DeleteDataOnly;
			}

			try 
			{
				//
				// Create formatter and proxy 
				//
				if (m_CmndLine.RemoteServer == null) 
				{
					formatter = new CxCoAllocatedCommunicator(new CxBOACreator());
					info = formatter.Open(null);
				} 
				else 
				{
					// Port 13000 is used unless -e gave a positive port. "-e host" leaves
					// RemotePort at 0, so 13000 is used.
					int port = 13000;
					if (m_CmndLine.RemotePort > 0) port = m_CmndLine.RemotePort;
					TcpClient client = new TcpClient(m_CmndLine.RemoteServer, port);
					formatter = new CxTCPCommunicator(new CxBOACreator());
					info = formatter.Open(client);
				}

				// With a co-allocated communicator the repository is opened here and must be
				// registered and either client-server or a performance plugin. With a remote one,
				// a version query is made through the communicator instead.
				if (formatter.IsCoAllocated) 
				{
					runInfo.Repository.Open();
					if (! runInfo.Repository.IsRegistered) 
					{
						throw new ExRegistrationError(
							ExResourceMsg.CreateMessage("CONSOLE_008").Message);
					}
					if ( ! (runInfo.Repository.IsClientServer || 
								runInfo.Repository.IsPerformancePlugin)) 
					{
						throw new ExRegistrationError(
							ExResourceMsg.CreateMessage("CONSOLE_009").Message);
					}
				} 
				else 
				{
					CxRegistrationBOA.GetVersion(formatter, info);
				}

				//
				// Subscribe logger: optional
				//
				if (m_CmndLine.LogFile != null) 
				{
					CxFileLoger logger = new CxFileLoger(m_CmndLine.LogFile);
					CxSessionBOA.SubsribeOnSession(formatter, info, logger);
					CxSessionBOA.SubsribeOnStep(formatter, info, logger);
					CxSessionBOA.SubsribeOnDetailMessage(formatter, info, logger);
					CxSessionBOA.SubsribeOnErrorMessage(formatter, info, logger);				
				}

				// 
				// Subscribe logger: console
				//
				CxConsoleLoger cLogger = CxConsoleLoger.GetInstance();
				CxSessionBOA.SubsribeOnSession(formatter, info, cLogger);
				CxSessionBOA.SubsribeOnStep(formatter, info, cLogger);
				CxSessionBOA.SubsribeOnDetailMessage(formatter, info, cLogger);
				CxSessionBOA.SubsribeOnErrorMessage(formatter, info, cLogger);

				// Setting Cancel to true keeps Ctrl+C from ending the process.
				Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; };


				if (m_CmndLine.WaitForUserInput) 
				{
					CxConsoleUtils.ConsoleWriteLine(
						ExResourceMsg.CreateMessage(
							"CONSOLE_010").Message);
					CxConsoleUtils.ConsoleWriteLine(
						ExResourceMsg.CreateMessage(
							"CONSOLE_011").Message);
					CxConsoleUtils.ConsoleWriteLine(
						ExResourceMsg.CreateMessage(
							"CONSOLE_012").Message);
					CxConsoleUtils.ConsoleWriteLine(
						ExResourceMsg.CreateMessage(
							"CONSOLE_013").Message);
					CxConsoleUtils.ConsoleWriteLine(
						ExResourceMsg.CreateMessage(
							"CONSOLE_014").Message);
				}

				//
				// Run session
				//
				m_Session = CxSessionBOA.Run(formatter, info, runInfo); 
				// A null session means nothing runs. With -w the user is prompted and the program
				// waits for 'q'.
				if (m_Session == null) 
				{
					if (m_CmndLine.WaitForUserInput) 
					{
						CxConsoleUtils.ConsoleWrite(
							ExResourceMsg.CreateMessage("CONSOLE_015").Message);
						WaitCntlQ();
					}
				}
				else 
				{
					Thread keysThread = null;

					// The key thread exists only with -w. Main blocks in WaitFor, then sets
					// m_IsFinished so 'q' can end the thread, and joins it.
					if (m_CmndLine.WaitForUserInput) 
					{						
						keysThread = new Thread(new ThreadStart(ProcessKeys));
						keysThread.Name = "KeyThread";
						keysThread.Start();
					}
				
					m_Session.WaitFor();
					m_IsFinished = true;

					if (keysThread != null) 
					{
						CxConsoleUtils.ConsoleWrite(
							ExResourceMsg.CreateMessage("CONSOLE_015").Message);
						keysThread.Join();
					}
				}
			} 
			catch (SocketException e) 
			{
				// Socket and registration errors print only their message. Any other exception
				// also prints the stack trace. Each case sets exit code 1.
				CxConsoleUtils.ConsoleWriteLine(e.Message);
				Environment.ExitCode = 1;
			}
			catch (ExRegistrationError e) 
			{
				CxConsoleUtils.ConsoleWriteLine(e.Message);
				Environment.ExitCode = 1;
			}
			catch (Exception e) 
			{
				CxConsoleUtils.ConsoleWriteLine(e.Message);
				CxConsoleUtils.ConsoleWriteLine(e.StackTrace);
				Environment.ExitCode = 1;
				return;
			} 
			finally 
			{
				// The communicator is closed only when Open returned connection info.
				if (formatter != null && info != null) 
				{
					formatter.Close(info);
				}
			}
		}
	}
}
