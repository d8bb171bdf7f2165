/*
 * Runs the repository installer executable under mono from the solution's bin folder and checks
 * the result two ways. It reads the program's exit code and output, and it opens the installed
 * repository through CxRepository. Each test instance gets its own database, named from a random
 * suffix. Install passes the server, database, credential and version arguments ahead of any extra
 * ones, and asserts success. The class also collects engine errors, so that the session the sample
 * test runs can report what went wrong.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.Repository;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The repository installer (003 over 025) run as the program runs, from bin/, against the SQL
	/// Server stand-in. Each test installs a database of its own.
	/// </summary>
	public class InstallerTests : IClassFixture<SqlServerFixture>, IxErrorSubscriber
	{
		readonly SqlServerFixture m_Server;
		/// <summary>
		/// Eight hex characters of a new GUID keep the databases of different tests apart. The same
		/// name prefixes the XML files that the repair test expects to find gone.
		/// </summary>
		readonly string m_Database = "Inst" + Guid.NewGuid().ToString("N").Substring(0, 8);
		readonly List<ExResourceMsg> m_Errors = new List<ExResourceMsg>();

		public InstallerTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		internal static string GetBinFolder()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test output directory, one parent at a time, until it reaches the
			// folder that contains DalvoTra.sln.
			while (!File.Exists(Path.Combine(root, "DalvoTra.sln")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			return Path.Combine(root, "bin");
		}

		/// <summary>
		/// Runs the installer with the given arguments and returns its exit code and output.
		/// </summary>
		static int Run(out string output, params string[] args)
		{
			return RunProgram("DalvoTra.DataGenerator.RepositoryInstaller.exe", out output, args);
		}

		/// <summary>
		/// Runs a program of bin/ with the given arguments and returns its exit code and output.
		/// </summary>
		internal static int RunProgram(string program, out string output, params string[] args)
		{
			// Each argument is wrapped in double quotes, so a value containing spaces reaches the
			// program as a single argument.
			ProcessStartInfo info = new ProcessStartInfo("mono", program + " " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.WorkingDirectory = GetBinFolder();
			// Lets mono resolve file paths regardless of case and directory separators.
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				// Output is read to the end before WaitForExit; waiting first could block once the
				// redirected pipe fills up.
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		/// <summary>
		/// Runs an action on this test's database and checks that it succeeds.
		/// </summary>
		void Install(string action, params string[] args)
		{
			string output;
			int exitCode = Run(out output, new[] { "Action=" + action, "Server=" + m_Server.Server, "Database=" + m_Database,
				"User=sa", "Password=x", "Auth=Sql", "Version=MSSQL2005" }.Concat(args).ToArray());
			// Both a zero exit code and the completion line are required, and the whole output
			// serves as the failure message.
			Assert.True(exitCode == 0, output);
			Assert.Contains("DataGenerator " + action + " completed.", output);
		}

		void IxErrorSubscriber.ErrorEvent(CxContextData context, ExResourceMsg mes)
		{
			// Records every error the engine session reports, so the sample test can print them
			// all if the status is not Completed.
			m_Errors.Add(mes);
		}

		string RepositoryConnectionString
		{
			get { return "Service=MSSQL2005;Technology=Native;" + CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "x", m_Database, NxSqlAuthMode.Sql); }
		}

		SqlConnection OpenDatabase(string database)
		{
			SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "x", database, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider));
			c.Open();
			return c;
		}

		CxRepository OpenRepository()
		{
			CxRepository repository = new CxRepository("WinGuiConsole", CxAbstractRepositoryReader.Create(RepositoryConnectionString));
			repository.IgnoreClassNames = true;
			repository.Load();
			return repository;
		}

		static CxRepositoryObject GetProjects(CxRepository repository)
		{
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			return app.FindObjectByName("Projects");
		}

		[Fact]
		public void InstallCreatesRepositoryWithApplicationAndPredefinedFolders()
		{
			Install("Install");
			CxRepository repository = OpenRepository();
			try
			{
				CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
				app.Load();
				// Only active objects are compared, in the order the application lists them.
				Assert.Equal(new[] { "Projects", "Dictionaries", "Custom Functions", "Default Connections", "Lookups", "Log" },
					app.Objects.Cast<CxRepositoryObject>().Where(o => o.IsActive).Select(o => o.Name));
				Assert.Equal("DGProjectsFolder", app.FindObjectByName("Projects").ClassCd);
				Assert.Empty(app.FindObjectByName("Projects").ActiveObjects);
				CxRepositoryObject log = app.FindObjectByName("Default Connections").Objects["Session Log"];
				// The predefined Session Log connection is pointed at the newly installed
				// database.
				Assert.Contains("Initial Catalog=" + m_Database + ";", (string)log["ConnectionString"]);
			}
			finally
			{
				repository.Dispose();
			}
		}

		[Fact]
		public void InstallWithSamplesImportsTheSampleProjectAndUninstallDropsTheDatabase()
		{
			Install("Install", "Samples=Std", "SampleDb=Shop");
			CxRepository repository = OpenRepository();
			try
			{
				CxRepositoryObject sample = GetProjects(repository).Objects["e-Store"];
				Assert.Equal(true, sample["IsDemoProject"]);
				CxRepositoryObject run = sample.Objects["Batches"].Objects["Batch 1"].Objects["Customers"];
				CxRepositoryObject file = (CxRepositoryObject)run["Target"];
				Assert.Equal("customers.csv", file["PhysicalName"]);
				Assert.Equal("DGTextConnection", ((CxRepositoryObject)run["TargetConnection"]).ClassCd);
				CxRepositoryObject email = run.Objects["Fields"].Objects["EMAIL"];
				// The run field's target and the file's EMAIL field are matched by Id.
				Assert.Equal(file.Objects["Fields"].Objects["EMAIL"].Id, ((CxRepositoryObject)email["TargetField"]).Id);
				Assert.Equal("FIELDS('NAME') + '@example.com'", email["Expression"]);
			}
			finally
			{
				repository.Dispose();
			}

			Install("Uninstall");
			using (SqlConnection master = OpenDatabase("master"))
				Assert.False(CxSqlUtils.IsDatabaseExist(master, m_Database));
		}

		/// <summary>
		/// The sample's database connection points at the database SampleDb names, which the user
		/// has created; its run creates its table there and fills it.
		/// </summary>
		[Fact]
		public void SampleDbConnectionPointsAtTheSampleDatabaseWhereItsRunFillsATable()
		{
			// The test creates the sample database itself before installing, and names it after
			// this test's database so that it is unique as well.
			string shop = m_Database + "Shop";
			using (SqlConnection master = OpenDatabase("master"))
				new SqlCommand("CREATE DATABASE [" + shop + "]", master).ExecuteNonQuery();
			Install("Install", "Samples=Std", "SampleDb=" + shop);
			CxRepository repository = OpenRepository();
			try
			{
				CxRepositoryObject run = GetProjects(repository).Objects["e-Store"].Objects["Batches"].Objects["Batch 1"].Objects["Products"];
				Assert.Contains("Initial Catalog=" + shop + ";", (string)((CxRepositoryObject)run["TargetConnection"])["ConnectionString"]);
			}
			finally
			{
				repository.Dispose();
			}

			// Generates only the Products run of Batch 1, with this instance subscribed to errors.
			NxStatus? status = EngineTests.RunSession(RepositoryConnectionString, "e-Store", "Batch 1", NxSessionStep.Generate,
				NxSessionOption.MultiThread | NxSessionOption.NoLogging, this, "Products");
			Assert.True(status == NxStatus.Completed, string.Join("\n", m_Errors.Select(e => e.Message)));
			using (SqlConnection c = OpenDatabase(shop))
				Assert.Equal(10, Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM PRODUCTS WHERE PRICE BETWEEN 1 AND 100", c).ExecuteScalar()));
		}

		[Fact]
		public void RepairKeepsTheUserProjectsAndRenewsTheSamples()
		{
			Install("Install", "Samples=Std");
			CxRepository repository = OpenRepository();
			try
			{
				CxRepositoryObject project = GetProjects(repository).AddChild("DGProject");
				project.Name = "Mine";
				project["PrecedingScript"] = "kept";
				repository.Save();
			}
			finally
			{
				repository.Dispose();
			}

			Install("Repair", "Samples=Std");
			repository = OpenRepository();
			try
			{
				CxRepositoryObject projects = GetProjects(repository);
				// Sorting by ordinal comparison makes the check independent of the order in which
				// the folder lists its children.
				Assert.Equal(new[] { "Mine", "e-Store" }, projects.ActiveObjects.Select(o => o.Name).OrderBy(n => n, StringComparer.Ordinal));
				Assert.Equal("kept", projects.Objects["Mine"]["PrecedingScript"]);
			}
			finally
			{
				repository.Dispose();
			}
			// After Repair, bin holds no XML file named after this test's database.
			Assert.Empty(Directory.GetFiles(GetBinFolder(), m_Database + ".*.xml"));
		}

		[Theory]
		[InlineData("Action=Install", "Target database name is not specified.")]
		[InlineData("Action=Upgrade Database=Any", "Installer action is not specified.")]
		public void WrongArgumentsEndWithExitCodeOneAndTheErrorNamed(string args, string error)
		{
			string output;
			// The arguments arrive as one space-separated string and are split, so "Action=Upgrade
			// Database=Any" passes two arguments.
			Assert.Equal(1, Run(out output, args.Split(' ')));
			// Line endings are normalised so that the error heading and message match on any
			// platform.
			Assert.Contains("INSTALLER ERROR:\n" + error, output.Replace("\r\n", "\n"));
			Assert.Contains("Usage:", output);
		}

		[Fact]
		public void AccessCopyNeedsTheJetEngine()
		{
			string output;
			// The install fails with exit code 1 once the CopyToAccessDb step has started.
			Assert.Equal(1, Run(out output, "Action=Install", "Server=" + m_Server.Server, "Database=" + m_Database,
				"User=sa", "Password=x", "Version=MSSQL2005", "CreateAccessDb=True"));
			Assert.Contains("Class method 'CopyToAccessDb' started.", output);
			Assert.Contains("needs Windows with the Jet engine", output);
		}

		[Fact]
		public void HelpListsTheActionsAndTheDataGeneratorParameters()
		{
			string output;
			// Help exits with 0 and prints the usage text, which lists the installer actions and
			// the data generator parameters.
			Assert.Equal(0, Run(out output, "help"));
			Assert.Contains("Repair    - Reinstall with user data save", output);
			Assert.Contains("Samples - Sample projects installation: Std, Pro or Scr.", output);
		}
	}
}
