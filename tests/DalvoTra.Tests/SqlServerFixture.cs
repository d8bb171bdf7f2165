using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The SQL Server stand-in at SQLSERVER_ADDRESS (as .ci/run starts it), or else one started
	/// here (bin/SqlServer.exe on a free loopback port with a temporary data folder), with a new
	/// repository database created from the scripts the way the installer runs them (one batch
	/// per file, "go" lines removed).
	/// </summary>
	public class SqlServerFixture : IDisposable
	{
		public readonly string Database = "Repo" + Guid.NewGuid().ToString("N").Substring(0, 8);
		public readonly string Server = Environment.GetEnvironmentVariable("SQLSERVER_ADDRESS");
		readonly Process m_Process;
		readonly string m_DataFolder;

		public SqlServerFixture()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "DalvoTra.sln")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			if (string.IsNullOrEmpty(Server))
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				m_DataFolder = Path.Combine(Path.GetTempPath(), "dalvotra-sql-" + Guid.NewGuid().ToString("N"));
				ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "bin", "SqlServer.exe") + "\" " + port + " \"" + m_DataFolder + "\"");
				info.UseShellExecute = false;
				info.RedirectStandardOutput = true;
				m_Process = Process.Start(info);
				if (m_Process.StandardOutput.ReadLine() == null)
					throw new InvalidOperationException("The SQL Server stand-in did not start.");
				Server = "127.0.0.1," + port;
			}

			using (SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(Server, "sa", "sa", "master", NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				new SqlCommand("CREATE DATABASE [" + Database + "]", c).ExecuteNonQuery();
				c.ChangeDatabase(Database);
				// The schema first, then its rows, then the procedures.
				string[] first = { "Schema.sql", "Metadata.sql" };
				foreach (string file in Directory.GetFiles(Path.Combine(root, "003_DalvoTraDataGeneratorRepositoryI", "Scripts", "MSSQL"), "*.sql")
					.OrderBy(f => (uint)Array.IndexOf(first, Path.GetFileName(f))).ThenBy(f => f, StringComparer.Ordinal))
				{
					string sql = Regex.Replace(File.ReadAllText(file) + "\r\n", @"\s+go\s+", m => m.Value.ToLower().Replace("go", ""), RegexOptions.IgnoreCase);
					new SqlCommand(sql, c).ExecuteNonQuery();
				}
			}
			// The provider plug-in and services.xml are copied to bin/Connectivity beside DalvoTra.Data.dll.
			CxConnectionImplDesc.ProvidersDirectory = "Connectivity";
		}

		/// <summary>
		/// The repository connection string, as the console program builds it; a workstation name
		/// makes the connection another user's.
		/// </summary>
		string GetRepositoryConnectionString(string workstation)
		{
			return "Service=MSSQL2005;Technology=Native;" + CxSqlUtils.GetConnectionString(Server, "sa", "sa", Database, NxSqlAuthMode.Sql)
				+ (workstation != null ? "Workstation ID=" + workstation + ";" : "");
		}

		/// <summary>
		/// A loaded repository with base classes only, as the installer opens it.
		/// </summary>
		public CxRepository OpenRepository(string workstation = null)
		{
			CxRepository repository = new CxRepository("WinGuiConsole", CxAbstractRepositoryReader.Create(GetRepositoryConnectionString(workstation)));
			repository.IgnoreClassNames = true;
			repository.Load();
			return repository;
		}

		public void Dispose()
		{
			if (m_Process == null) return;
			if (!m_Process.HasExited)
				m_Process.Kill();
			m_Process.WaitForExit();
			Directory.Delete(m_DataFolder, true);
		}
	}
}
