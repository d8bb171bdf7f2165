using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Engine;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Engine.RemotingSupport;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Remoting.CoAllocated;
using DalvoTra.Repository;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// Generation sessions of a project in a repository on the SQL Server stand-in, run the way
	/// the console program runs them once its licence check has passed: CxSessionBOA.Run over
	/// the co-allocated communicator. Then the console program and the remote engine server as
	/// processes, which stop at the licence check.
	/// </summary>
	public class EngineTests : IClassFixture<SqlServerFixture>, IxErrorSubscriber
	{
		const string ProjectName = "Engine";
		const string BatchName = "Main";
		static readonly string s_Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EngineFiles");
		static string s_BuiltIn;
		readonly SqlServerFixture m_Server;
		readonly string m_TargetDatabase;
		readonly List<ExResourceMsg> m_Errors = new List<ExResourceMsg>();

		public EngineTests(SqlServerFixture server)
		{
			m_Server = server;
			m_TargetDatabase = server.Database + "Target";
			lock (s_Folder)
			{
				if (s_BuiltIn != server.Database)
				{
					BuildProject();
					s_BuiltIn = server.Database;
				}
			}
		}

		string RepositoryConnectionString
		{
			get { return "Service=MSSQL2005;Technology=Native;" + CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql); }
		}

		SqlConnection OpenTarget()
		{
			SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_TargetDatabase, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider));
			c.Open();
			return c;
		}

		/// <summary>
		/// A project with a sequence, a custom function, a dictionary look-up, the text connection
		/// pointed at a temporary folder and a connection to a database of its own, and runs of
		/// 10 records into CSV files and into a table.
		/// </summary>
		void BuildProject()
		{
			if (Directory.Exists(s_Folder)) Directory.Delete(s_Folder, true);
			Directory.CreateDirectory(s_Folder);
			using (SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", "master", NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				new SqlCommand("CREATE DATABASE [" + m_TargetDatabase + "]", c).ExecuteNonQuery();
			}
			using (SqlConnection c = OpenTarget())
				new SqlCommand("CREATE TABLE PEOPLE (ID int, AGE int, COLOR varchar(20))", c).ExecuteNonQuery();

			CxRepository repository = new CxRepository("WinGuiConsole", CxAbstractRepositoryReader.Create(RepositoryConnectionString));
			try
			{
				repository.Load();
				CxDataGeneratorApplication app = (CxDataGeneratorApplication)repository.Applications.Find("DataGenerator");
				app.Load();
				CxProject project = (CxProject)GeneratorProjectTests.AppFolder(app, "DGProjectsFolder").AddChild("DGProject");
				project.Name = ProjectName;
				project.CreatePredefinedChildren();
				CxBatch batch = (CxBatch)project.BatchesFolder.ActiveObjects[0];
				batch.Name = BatchName;

				CxSequence sequence = (CxSequence)project.AddChild("DGSequencesFolder").AddChild("DGSequence");
				sequence.Name = "Ids";
				sequence.Start = 100;
				sequence.Step = 5;
				CxCustomFunction twice = (CxCustomFunction)project.CustomFunctionsFolder.AddChild("DGCustomFunction");
				twice.Name = "Twice";
				twice.Arguments = "a";
				twice.Expression = "return a * 2;";
				CxDictionary dictionary = GeneratorProjectTests.AddList<CxDictionary>(GeneratorProjectTests.AppFolder(app, "DGDictionariesFolder"), "DGDictionary", "Basic colors", "black", "white");
				GeneratorProjectTests.AddLookUp(GeneratorProjectTests.AppFolder(app, "DGDictionaryLookUpsFolder"), "DGLookUp", "Dictionary colors").InitSource(dictionary, null);

				CxTextConnection text = (CxTextConnection)repository.FindObjectByClass(project.ConnectionsFolder.Objects, "DGTextConnection");
				text.Directory = s_Folder;
				CxColumn id = new CxColumn("ID", NxLogicalDataType.Integer, 4, 10, 0, false, null, null);
				CxColumn age = new CxColumn("AGE", NxLogicalDataType.Integer, 4, 10, 0, false, null, null);
				CxColumn twiceAge = new CxColumn("TWICE", NxLogicalDataType.Integer, 4, 10, 0, false, null, null);
				CxFlatFile people = GeneratorProjectTests.AddFile(text, "people.csv", id, age, GeneratorProjectTests.Text("COLOR"));
				CxFlatFile doubles = GeneratorProjectTests.AddFile(text, "doubles.csv", age, twiceAge);
				CxFlatFile broken = GeneratorProjectTests.AddFile(text, "broken.csv", id);

				CxDbConnection database = (CxDbConnection)project.ConnectionsFolder.AddChild("DGDbConnection");
				database.Name = "Target";
				database.Server = "MSSQL2005";
				database.Technology = "Native";
				database.ConnectionString = CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_TargetDatabase, NxSqlAuthMode.Sql);

				CxRun run = GeneratorProjectTests.AddRun(batch, "People", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, people);
				GeneratorProjectTests.SetRule(run, "ID", "SEQ_NEXT_VALUE('Ids')");
				GeneratorProjectTests.SetRule(run, "AGE", "INT_RANDOM(18, 65)");
				GeneratorProjectTests.SetRule(run, "COLOR", "LKP('Dictionary colors', 'COLOR')");
				run = GeneratorProjectTests.AddRun(batch, "Doubles", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, doubles);
				GeneratorProjectTests.SetRule(run, "AGE", "INT_RANDOM(18, 65)");
				GeneratorProjectTests.SetRule(run, "TWICE", "Twice(FIELDS('AGE'))");
				run = GeneratorProjectTests.AddRun(batch, "Broken", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, broken);
				GeneratorProjectTests.SetRule(run, "ID", "INT_RANDOM(1, ");
				run = GeneratorProjectTests.AddRun(batch, "Table", NxRunOperation.Replace, NxRunTableCreation.UseExistingTable, database.GetObject("PEOPLE"));
				GeneratorProjectTests.SetRule(run, "ID", "AUTO_NUMBER()");
				GeneratorProjectTests.SetRule(run, "AGE", "INT_RANDOM(18, 65)");
				GeneratorProjectTests.SetRule(run, "COLOR", "LKP('Dictionary colors', 'COLOR')");
				run["PreSQLText"] = "DELETE\r\nFROM PEOPLE";

				// A concurrent batch: a run switched off in the flow, whose rule does not compile, a
				// run that waits for it, and a run that waits for nothing.
				CxBatch parallel = (CxBatch)project.BatchesFolder.AddChild("DGBatch");
				parallel.CreatePredefinedChildren();
				parallel.Name = "Parallel";
				parallel["IsConcurrent"] = true;
				CxRun off = GeneratorProjectTests.AddRun(parallel, "Off", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, GeneratorProjectTests.AddFile(text, "off.csv", id));
				GeneratorProjectTests.SetRule(off, "ID", "INT_RANDOM(1, ");
				off.IsActiveInFlow = false;
				run = GeneratorProjectTests.AddRun(parallel, "After", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, GeneratorProjectTests.AddFile(text, "after.csv", id));
				GeneratorProjectTests.SetRule(run, "ID", "AUTO_NUMBER()");
				run.Forerunners = new[] { off };
				run = GeneratorProjectTests.AddRun(parallel, "Free", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, GeneratorProjectTests.AddFile(text, "free.csv", id));
				GeneratorProjectTests.SetRule(run, "ID", "AUTO_NUMBER()");
				repository.Save();
			}
			finally
			{
				repository.Dispose();
			}
		}

		void IxErrorSubscriber.ErrorEvent(CxContextData context, ExResourceMsg mes)
		{
			m_Errors.Add(mes);
		}

		/// <summary>
		/// Runs the given runs of the batch as CxMain runs a session after the licence check,
		/// without the session log unless options say otherwise, on a thread of its own as the
		/// console's main thread: a session that fails reports its errors and then ends the
		/// calling thread (a failing step aborts the thread to unwind the session, and the
		/// session is synchronous). Returns the final status, or null for such an end.
		/// </summary>
		NxStatus? Run(NxSessionStep steps, params string[] runs)
		{
			return Run(steps, NxSessionOption.MultiThread | NxSessionOption.NoLogging, runs);
		}

		NxStatus? Run(NxSessionStep steps, NxSessionOption options, params string[] runs)
		{
			return RunSession(RepositoryConnectionString, ProjectName, BatchName, steps, options, this, runs);
		}

		/// <summary>
		/// Runs the given runs of a batch of a project in the repository, as Run above, reporting
		/// the errors to the subscriber.
		/// </summary>
		internal static NxStatus? RunSession(string repositoryConnectionString, string projectName, string batchName,
			NxSessionStep steps, NxSessionOption options, IxErrorSubscriber errors, params string[] runs)
		{
			CxRALRepository repository = new CxRALRepository();
			repository.SetParameter("ConnectionString", repositoryConnectionString);
			repository.SetParameter("UseCurrentFolder", "TRUE");
			CxSessionRunInfo runInfo = new CxSessionRunInfo();
			runInfo.Project = projectName;
			runInfo.Options = options;
			runInfo.RepositoryConnectionString = repositoryConnectionString;
			runInfo.UseCurrentFolder = true;
			runInfo.Repository = repository;
			// With no runs named, the whole batch runs.
			runInfo.Batches = runs.Length == 0 ? new ArrayList { batchName } : new ArrayList();
			runInfo.Runs = runs.Select(r => "'" + batchName + "'.'" + r + "'").ToList();
			runInfo.Steps = steps;

			NxStatus? status = null;
			Thread thread = new Thread(() =>
			{
				CxCoAllocatedCommunicator communicator = new CxCoAllocatedCommunicator(new CxBOACreator());
				string info = communicator.Open(null);
				CxSession.SubsribeOnErrorMessage(errors);
				try
				{
					CxSessionBOA session = CxSessionBOA.Run(communicator, info, runInfo);
					session.WaitFor();
					status = session.Status;
				}
				finally
				{
					CxSession.UnSubsribeOnErrorMessage(errors);
					communicator.Close(info);
				}
			});
			thread.Start();
			Assert.True(thread.Join(120000), "The session did not end.");
			return status;
		}

		static string[][] ReadCsv(string name)
		{
			return File.ReadAllLines(Path.Combine(s_Folder, name)).Select(l => l.Split(',')).ToArray();
		}

		[Fact]
		public void RunWritesACsvFileWhoseFieldsFollowTheirRules()
		{
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.Generate, "People"));
			string[][] rows = ReadCsv("people.csv");
			Assert.Equal(new[] { "ID", "AGE", "COLOR" }, rows[0]);
			Assert.Equal(10, rows.Length - 1);
			Assert.Equal(Enumerable.Range(0, 10).Select(i => (100 + 5 * i).ToString()), rows.Skip(1).Select(r => r[0]));
			Assert.All(rows.Skip(1), r => Assert.InRange(int.Parse(r[1]), 18, 65));
			Assert.All(rows.Skip(1), r => Assert.Contains(r[2], new[] { "black", "white" }));
		}

		[Fact]
		public void RuleCallsACustomFunction()
		{
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.Generate, "Doubles"));
			string[][] rows = ReadCsv("doubles.csv").Skip(1).ToArray();
			Assert.Equal(10, rows.Length);
			Assert.All(rows, r => Assert.Equal(2 * int.Parse(r[0]), int.Parse(r[1])));
		}

		[Fact]
		public void RunFillsATableAndDeleteDataOnlyEmptiesIt()
		{
			Func<int> count = () =>
			{
				using (SqlConnection c = OpenTarget())
					return Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM PEOPLE WHERE AGE BETWEEN 18 AND 65 AND COLOR IN ('black', 'white')", c).ExecuteScalar());
			};
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.Generate, "Table"));
			Assert.Equal(10, count());
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.DeleteDataOnly, "Table"));
			Assert.Equal(0, count());
		}

		/// <summary>
		/// A run switched off in a concurrent batch is neither compiled nor run, and a run that
		/// waits for it does not keep the batch from ending.
		/// </summary>
		[Fact]
		public void ConcurrentBatchEndsWithoutItsRunSwitchedOff()
		{
			Assert.Equal(NxStatus.Completed, RunSession(RepositoryConnectionString, ProjectName, "Parallel", NxSessionStep.Generate, NxSessionOption.MultiThread | NxSessionOption.NoLogging, this));
			Assert.Equal(11, ReadCsv("free.csv").Length);
			Assert.False(File.Exists(Path.Combine(s_Folder, "off.csv")));
		}

		[Fact]
		public void RuleWithASyntaxErrorFailsTheSessionNamingItsField()
		{
			Assert.Null(Run(NxSessionStep.Generate, "Broken"));
			Assert.Contains(m_Errors, e => e.MNE == "ENGINE_016" && e.Message.Contains("FIELD_NAME=ID;"));
			Assert.False(File.Exists(Path.Combine(s_Folder, "broken.csv")));
		}

		/// <summary>
		/// The session log goes to the repository database, where the log queries read it back;
		/// a session with NOLOGGING adds nothing to it.
		/// </summary>
		[Fact]
		public void SessionLogIsWrittenUnlessNoLogging()
		{
			CxLogServerSupport log = new CxLogServerSupport(RepositoryConnectionString);
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.Generate, NxSessionOption.MultiThread, "Doubles"));
			DataRow session = log.GetSessions(1, CxLogServerSupport.STATUS_DONE, 0).Rows.Cast<DataRow>().Single();
			Assert.Equal(10, Convert.ToInt32(session["GENERATEDROWS"]));
			DataTable steps = log.GetSessionDetail(session["SESSIONID"].ToString());
			Assert.Contains(steps.Rows.Cast<DataRow>(), r => r["STEPNAME"].ToString() == "Initiate" && r["STATUSTEXT"].ToString() == "Success");
			Assert.Equal(NxStatus.Completed, Run(NxSessionStep.Generate, "Doubles"));
			Assert.Equal(1, log.GetSessions(0, null, 0).Rows.Count);
			log.ClearSessionLog(-1);
			Assert.Equal(0, log.GetSessions(0, null, 0).Rows.Count);
		}

		/// <summary>
		/// The console program with the given arguments; returns its exit code and output.
		/// </summary>
		static int RunConsole(out string output, params string[] args)
		{
			return InstallerTests.RunProgram("DalvoTra.DataGenerator.DGC.exe", out output, args);
		}

		string[] ConsoleRun(params string[] more)
		{
			return new[] { "-r", "MSSQL2005", "-s", "'" + m_Server.Server + "'", "-u", "sa", "-p", "sa", "-c", m_Server.Database, "-t", ProjectName, "-o", "NOLOGGING" }.Concat(more).ToArray();
		}

		[Fact]
		public void ConsoleShowsHelpAndRefusesAnUnknownSwitch()
		{
			string output;
			Assert.Equal(0, RunConsole(out output));
			Assert.Contains("-r TYPE", output);
			Assert.Contains("-e HOST[:PORT]", output);
			Assert.Equal(0, RunConsole(out output, "-h"));
			Assert.Contains("-r TYPE", output);
			Assert.Equal(1, RunConsole(out output, "-t", "Engine", "-x", "1"));
			Assert.Contains("CONSOLE_003", output);
		}

		[Fact]
		public void ConsoleWithoutAKeyEndsAtTheLicenceCheck()
		{
			string output;
			Assert.Equal(1, RunConsole(out output, ConsoleRun()));
			Assert.Contains("CONSOLE_008", output);
		}

		[Fact]
		public void RemoteEngineServerWithoutAKeyRefusesTheRun()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			ProcessStartInfo info = new ProcessStartInfo("mono", "DalvoTra.DataGenerator.EngineServer.exe " + port);
			info.WorkingDirectory = InstallerTests.GetBinFolder();
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process server = Process.Start(info))
			{
				try
				{
					Assert.Contains(port.ToString(), server.StandardOutput.ReadLine());
					string output;
					Assert.Equal(1, RunConsole(out output, ConsoleRun("-e", "localhost:" + port)));
					Assert.Contains("not registered", output);
				}
				finally
				{
					server.Kill();
					server.WaitForExit();
				}
			}
		}
	}
}
