/*
 * Tests of the setup engine reached through CxSetup, which holds one loaded setup at a time in
 * static members. Every test first loads a setup XML and then sets its Variables. Page visibility,
 * command parameters and the run page all read those variables. Because the state is shared, each
 * test reloads its setup rather than relying on what another test left. The last two tests start
 * the real installer through CxProgressFrame against the fixture's server. They pump the message
 * loop until the installer ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DalvoTra.ScriptInstaller;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The script installer (027): its setup XML files, the setup's variables and the run page that
	/// runs the repository installer against the SQL Server stand-in.
	/// </summary>
	public class ScriptInstallerTests : IClassFixture<SqlServerFixture>
	{
		/// <summary>
		/// Used only to give the run page the server name.
		/// </summary>
		readonly SqlServerFixture m_Server;

		public ScriptInstallerTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		static void LoadSetup(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			// Setup files are looked up under the directory that Path.GetDirectoryName returns for
			// the bin folder, not inside the bin folder.
			doc.Load(Path.Combine(Path.GetDirectoryName(InstallerTests.GetBinFolder()), fileName));
			// Replaces whatever setup an earlier test loaded.
			CxSetup.LoadFrom(doc);
		}

		[Fact]
		public void SetupPagesLoadWithTheirFrames()
		{
			LoadSetup("027_DalvoTraScriptInstaller/Setup.xml");
			// The 027 setup has exactly these pages in this order.
			Assert.Equal(new[] { "License", "SqlConnection", "Progress" },
				new[] { CxSetup.GetPage(0).Name, CxSetup.GetPage(1).Name, CxSetup.GetPage(2).Name });
			for (int i = 0; i < CxSetup.PageCount; i++)
			{
				CxPage page = CxSetup.GetPage(i);
				Assert.True(page.IsVisible, page.Name);
				// Each page's frame must live in the same assembly file as CxSetup.
				Assert.Equal(page.FrameAssembly, Path.GetFileName(typeof(CxSetup).Assembly.Location));
				// GetType with throwOnError true fails the test on a misspelt class name instead
				// of returning null. The created frame is disposed at the end of each pass.
				using (Control frame = (Control)Activator.CreateInstance(typeof(CxSetup).Assembly.GetType(page.FrameClass, true)))
					Assert.IsAssignableFrom<PrileRexSetupFrame>(frame);
			}
		}

		/// <summary>
		/// The console's wizard shows the page of the target database chosen, under the name
		/// CxSetupEvents writes it with, and runs the installer only when creating a repository.
		/// </summary>
		[Fact]
		public void RepositoryWizardPagesFollowTheChosenActionAndDatabase()
		{
			LoadSetup("029_DalvoTraWinGuiConsole/src/RepositorySetup/Setup.xml");
			// Variables hold enum values as their names.
			CxSetup.Variables["TargetDbType"] = NxConnectionType.SqlServer.ToString();
			CxSetup.Variables["SetupAction"] = "Connect";
			Assert.True(CxSetup.GetPage("SqlConnection").IsVisible);
			Assert.False(CxSetup.GetPage("AccessConnection").IsVisible);
			// With Connect chosen, no installer runs, so the progress page stays hidden.
			Assert.False(CxSetup.GetPage("Progress").IsVisible);
			CxSetup.Variables["SetupAction"] = "Create";
			Assert.True(CxSetup.GetPage("Progress").IsVisible);
			CxSetup.Variables["TargetDbType"] = NxConnectionType.Access.ToString();
			Assert.True(CxSetup.GetPage("AccessConnection").IsVisible);
			Assert.False(CxSetup.GetPage("SqlConnection").IsVisible);
			// Progress is hidden again although the action is still Create. Its visibility depends
			// on the database type as well as on the action.
			Assert.False(CxSetup.GetPage("Progress").IsVisible);
		}

		[Fact]
		public void CommandParametersTakeTheVariablesQuotedOrNot()
		{
			LoadSetup("027_DalvoTraScriptInstaller/Setup.xml");
			CxSetup.Variables["ServerName"] = "srv";
			// The embedded quote shows the two forms: quoted output doubles it and wraps the value
			// ("Re""po"), while unquoted output leaves it raw.
			CxSetup.Variables["DatabaseName"] = "Re\"po";
			CxSetup.Variables["Password"] = "";
			CxSetup.Variables["LogFileName"] = "log";
			// User, Auth and Version are not set here; their values come from the setup file.
			Assert.True(CxSetup.IsParamQuotationUsed);
			Assert.Equal("Action=Install Server=\"srv\" Database=\"Re\"\"po\" User=\"sa\" Password=\"\" Auth=\"Sql\" Version=\"MS SQL Server 2005\" LogFile=\"log\"",
				CxSetup.ReplaceParamsWithValues(CxSetup.CommandParameters, true));
			Assert.Equal("Action=Install Server=srv Database=Re\"po User=sa Password= Auth=Sql Version=MS SQL Server 2005 LogFile=log",
				CxSetup.ReplaceParamsWithValues(CxSetup.CommandParameters));
			// An unknown name in brackets is left as written, while a known one with an empty
			// value disappears.
			Assert.Equal("[Unknown] ", CxSetup.ReplaceParamsWithValues("[Unknown] [Password]"));
		}

		[Fact]
		public void StorableVariablesAreKeptAndReadBack()
		{
			// A fresh name per run, so the registry key it saves under starts empty.
			string application = "ScriptInstallerTests " + Guid.NewGuid().ToString("N");
			string xml = "<Setup Application='" + application + "'>"
				+ "<Variables ServerName='a' Password='p' /><StorableVariables ServerName='' Password2='' /><Pages /></Setup>";
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			CxSetup.LoadFrom(doc);
			CxSetup.Variables["ServerName"] = "b";
			CxSetup.Variables["Password"] = "q";
			CxSetup.SaveStorableVariables();
			// Reloading takes values from the XML and then applies the stored ones. ServerName
			// returns as "b", while Password falls back to "p".
			CxSetup.LoadFrom(doc);
			Assert.Equal("b", CxSetup.Variables["ServerName"]);
			Assert.Equal("p", CxSetup.Variables["Password"]);
			// Removes the key SaveStorableVariables wrote under the registry path.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(CxConst.REGISTRY_PATH + "\\" + application);
		}

		/// <summary>
		/// Runs the 027 setup's command on the run page until it ends.
		/// </summary>
		CxProgressFrame Run(string database, string service)
		{
			LoadSetup("027_DalvoTraScriptInstaller/Setup.xml");
			// Points the command at the installer executable in the bin folder.
			CxSetup.Command["FileName"] = Path.Combine(InstallerTests.GetBinFolder(), CxSetup.CommandFileName);
			CxSetup.Variables["ServerName"] = m_Server.Server;
			CxSetup.Variables["DatabaseName"] = database;
			CxSetup.Variables["Password"] = "x";
			CxSetup.Variables["Service"] = service;
			CxSetup.LogFileName = Path.GetTempFileName();
			CxProgressFrame frame = new CxProgressFrame();
			// RunCommand returns while the installer is still working. The loop pumps Windows
			// messages for up to 120 seconds so the frame can take its output and its end, then
			// fails the test if the run has not finished.
			frame.RunCommand();
			Stopwatch watch = Stopwatch.StartNew();
			while (frame.IsRunning && watch.Elapsed.TotalSeconds < 120)
				Application.DoEvents();
			Assert.False(frame.IsRunning);
			return frame;
		}

		[Fact]
		public void RunPageRunsTheInstaller()
		{
			// "Gui" plus the first eight hex digits of a new Guid (for example Gui3f2a9c1b) gives
			// every run a database of its own.
			using (CxProgressFrame frame = Run("Gui" + Guid.NewGuid().ToString("N").Substring(0, 8), "MS SQL Server 2005"))
			{
				// The installer output is shown if the exit code is not zero.
				Assert.True(frame.ExitCode == 0, frame.Output);
				Assert.Contains("DataGenerator Install completed.", frame.Output);
				Assert.Contains("DataGenerator Install completed.", File.ReadAllText(CxSetup.LogFileName));
				// After success, only Next is enabled.
				Assert.True(frame.GetIsNextButtonEnabled());
				Assert.False(frame.GetIsPrevButtonEnabled());
			}
		}

		[Fact]
		public void RunPageShowsTheInstallersError()
		{
			// The stand-in needs the 2005 version (it reports version 9); the installer fails with the 2000 one.
			using (CxProgressFrame frame = Run("Gui" + Guid.NewGuid().ToString("N").Substring(0, 8), "MS SQL Server"))
			{
				Assert.Equal(1, frame.ExitCode);
				Assert.Contains("INSTALLER ERROR:", frame.Output);
				// After failure the buttons swap, so only Prev is enabled.
				Assert.False(frame.GetIsNextButtonEnabled());
				Assert.True(frame.GetIsPrevButtonEnabled());
			}
		}
	}
}
