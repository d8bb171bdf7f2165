/*
 * Drives the console's connection dialogs as a user would, on a separate STA thread. Run starts a
 * dialog or a connect call on that thread. A WinForms timer on the same thread's message loop then
 * plays a list of steps, each polling for a control by name and clicking it once it is ready.
 * Exceptions that the dialogs report through Application.ThreadException are kept in m_Errors,
 * which both the steps and the final assertions read. Tests that need a stored connection write
 * the application's ini file first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalvoTra.BaseEntityClasses.Gui;
using DalvoTra.Repository;
using DalvoTra.ScriptInstaller;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole;
using DalvoTra.WinGuiConsole.RepositorySetup;
using DalvoTra.WinUtils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The console's repository connections (029): the login dialog, the connection manager with
	/// the setup wizard, the data view and the connection-string editor, driven as a user would.
	/// </summary>
	public class ConsoleConnectionTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture m_Server;
		/// <summary>
		/// xUnit builds a new instance for each test, so this list starts empty in every test. It
		/// is filled on the UI thread and read there by the steps, then read again after Join.
		/// </summary>
		readonly List<Exception> m_Errors = new List<Exception>();

		public ConsoleConnectionTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		/// <summary>
		/// The search is recursive and takes only visible controls of type T. It returns null while
		/// the control is not yet shown, so a step can return false and be retried on the next
		/// tick.
		/// </summary>
		static T Find<T>(string name) where T : Control
		{
			// Forms of this thread only: another test's forms may still be open.
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray())
				foreach (Control c in form.Controls.Find(name, true))
					if (c is T && c.Visible)
						return (T)c;
			return null;
		}

		static T Open<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !f.InvokeRequired);
		}

		/// <summary>
		/// The click is posted rather than run directly. That way the timer's tick returns, and
		/// step++ happens, before the click runs; a modal dialog opened by the click would
		/// otherwise hold the step. A missing or disabled button gives false, so the step is tried
		/// again later.
		/// </summary>
		static bool Click(Button b)
		{
			if (b == null || !b.Enabled) return false;
			b.BeginInvoke((MethodInvoker)b.PerformClick);
			return true;
		}

		static bool Click(string button)
		{
			return Click(Find<Button>(button));
		}

		/// <summary>
		/// Runs start on a UI thread; a timer does each step in turn once it returns true. Errors the
		/// code reports through the thread exception handler are collected.
		/// </summary>
		void Run(Action start, params Func<bool>[] steps)
		{
			// The step counter is captured by the UI thread's closure and read after Join, both
			// for the failure message and for the final count check.
			int step = 0;
			Thread ui = new Thread(delegate()
			{
				// The timer is created on the UI thread, so its ticks run inside whatever message
				// loop start enters, such as a ShowDialog.
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 200;
				DateTime deadline = DateTime.Now.AddSeconds(90);
				timer.Tick += delegate
				{
					// A step that returns false is retried every 200 ms. The step only advances on
					// true, so the steps run strictly in order.
					if (step < steps.Length && steps[step]()) step++;
					// Past its time the run's windows are closed, so that it ends and holds up no later test.
					else if (DateTime.Now > deadline)
						foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray())
							form.Close();
				};
				ThreadExceptionEventHandler onError = delegate(object sender, ThreadExceptionEventArgs e) { m_Errors.Add(e.Exception); };
				Application.ThreadException += onError;
				timer.Start();
				// start runs the dialog or connect call to its end. The finally block unhooks the
				// handler and stops the timer, even when start throws.
				try { start(); }
				finally { timer.Dispose(); Application.ThreadException -= onError; }
			});
			// STA is required for WinForms dialogs and for the COM-based data link form.
			ui.SetApartmentState(ApartmentState.STA);
			// As a background thread, a stuck UI thread does not keep the test process alive.
			ui.IsBackground = true;
			ui.Start();
			// The 100-second join leaves time after the 90-second deadline for the closed forms to
			// let start return. On failure, the message shows the step reached and the errors
			// collected.
			Assert.True(ui.Join(TimeSpan.FromSeconds(100)), "Stuck at step " + step + ": " + string.Join(" | ", m_Errors.Select(e => (e.InnerException ?? e).ToString())));
			Assert.Equal(steps.Length, step);
		}

		/// <summary>
		/// Builds one [Connection0] section of the ini file. When askPassword is "Yes", the login
		/// dialog asks for the password instead of taking a stored one.
		/// </summary>
		string Definition(string name, string database, string user, string askPassword)
		{
			return string.Join("\n", "[Connection0]", "ConnectionName=" + name,
				"ConnectionString=Service=MSSQL2005;Technology=Native;Provider=SQLOLEDB;Data Source=" + m_Server.Server + ";Initial Catalog=" + database + ";",
				"Username=" + user, "Default=Yes", "IsPasswordRequestRequired=" + askPassword);
		}

		void WriteIni(string definition)
		{
			// ConnectionsCount=1 matches the single section. Cancel follows each write, and the
			// test at its end calls Cancel before Get expecting the file to be read again.
			File.WriteAllText(CxIniFile.GetAppIniFileName(), "[ConnectionsCount]\nConnectionsCount=1\n" + definition + "\n");
			CxRepositoryConnectionDefinitionList.Cancel();
		}

		[Fact]
		public void LoginAsksThePasswordRefusesAWrongOneAndReachesTheRepository()
		{
			// A fresh login name on each run avoids a clash with a login left by an earlier run.
			string login = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
			using (SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", "master", NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				new SqlCommand("CREATE LOGIN [" + login + "] WITH PASSWORD = 'right'", c).ExecuteNonQuery();
			}
			WriteIni(Definition("Login", m_Server.Database, login, "Yes"));
			CxOleDbRepositoryConnection connection = new CxOleDbRepositoryConnection();
			bool connected = false;
			try
			{
				// The first step sends a wrong password. The second waits until that failure is in
				// m_Errors and OK is enabled again, then sends the right one. Single later
				// requires exactly one reported error.
				Run(delegate { connected = connection.InitialConnect(); },
					() => { TextBox pw = Find<TextBox>("edPassword"); if (pw == null) return false; pw.Text = "wrong"; return Click("btOk"); },
					() => { if (m_Errors.Count == 0 || !Find<Button>("btOk").Enabled) return false; Find<TextBox>("edPassword").Text = "right"; return Click("btOk"); });
				Assert.True(connected);
				Assert.Contains("Login failed for user '" + login + "'", m_Errors.Single().Message);
				CxAbstractRepositoryReader reader = connection.GetReader();
				try
				{
					using (IDataReader r = reader.GetQueryResultReader("select count(*) from Applications where Application_Cd = 'DataGenerator'", null, false))
						Assert.Equal(1, r.Read() ? Convert.ToInt32(r[0]) : 0);
				}
				finally
				{
					reader.Dispose();
				}
				// The password typed is kept encrypted in the definition.
				Assert.DoesNotContain("right", File.ReadAllText(CxIniFile.GetAppIniFileName()));
				// After Cancel, Get reads the definition from the file again. The stored password
				// must then decrypt back to "right".
				CxRepositoryConnectionDefinitionList.Cancel();
				Assert.Equal("right", CxRepositoryConnectionDefinitionList.Get("Login").Password);
			}
			finally
			{
				File.Delete(CxIniFile.GetAppIniFileName());
				CxRepositoryConnectionDefinitionList.Cancel();
			}
		}

		[Fact]
		public void SetupWizardCreatesARepositoryThatItsDefinitionLogsInTo()
		{
			// A new database name per run, so the wizard always creates a repository instead of
			// finding one.
			string database = "Wiz" + Guid.NewGuid().ToString("N").Substring(0, 8);
			CxRepositorySetupDialog wizard = null;
			bool kept2005 = false;
			Run(delegate
				{
					// As CreateRepository shows it. The test host is no program: its search for a GUI
					// plug-in can't run, and the frames' assemblies are named with their folder.
					XmlDocument doc = CxXmlUtils.LoadXmlFromResource(typeof(CxRepositorySetupDialog).Assembly, "Setup.xml");
					foreach (XmlElement page in doc.SelectNodes("/Setup/Pages/*"))
						page.SetAttribute("FrameAssembly", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, page.GetAttribute("FrameAssembly")));
					CxSetup.LoadFrom(doc);
					using (wizard = new CxRepositorySetupDialog())
					{
						wizard.InitDialog(null, new string[] { "Repo" });
						wizard.ShowDialog();
					}
				},
				() =>
				{
					// The page steps run in this order: choose Create and MS SQL 2005, go to the
					// server page, go back, check the choice was kept, go on again, fill in the
					// server details, then pass the status page and the connection-name page.
					if (Find<RadioButton>("rbCreate") == null) return false;
					Find<RadioButton>("rbCreate").Checked = true;
					Find<RadioButton>("rbMsSql2005").Checked = true;
					return Click("btNext");
				},
				() => Find<TextBox>("edServerName") != null && Click("btPrev"),
				() =>
				{
					// Back on the first page, the version chosen stays chosen.
					if (Find<RadioButton>("rbMsSql2005") == null) return false;
					kept2005 = Find<RadioButton>("rbMsSql2005").Checked;
					return Click("btNext");
				},
				() =>
				{
					if (Find<TextBox>("edServerName") == null) return false;
					Find<TextBox>("edServerName").Text = m_Server.Server;
					Find<TextBox>("edUserName").Text = "sa";
					Find<TextBox>("edPassword").Text = "x";
					Find<TextBox>("edDatabaseName").Text = database;
					// The command file is taken from the test's bin folder, since the wizard runs
					// the installer commands from it.
					CxSetup.Command["FileName"] = Path.Combine(InstallerTests.GetBinFolder(), CxSetup.CommandFileName);
					return Click("btNext");
				},
				() => Find<Label>("lb_Status") != null && Click("btNext"),
				() => Find<TextBox>("edConnectionName") != null && Click("btNext"));
			Assert.True(kept2005);
			Assert.True(wizard.Success);
			CxRepositoryConnectionDefinition added = wizard.TargetConnection;
			// The wizard names the new connection after the server and database, joined by a dot.
			Assert.Equal(m_Server.Server + "." + database, added.ConnectionName);
			Assert.True(CxLoginDialog.ValidateConnection(added), added.FullConnectionString);
			// The wizard refuses to create a repository where one is installed.
			Assert.True(CxSetupEvents.GetIsRepositoryInstalled(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "x", database, NxSqlAuthMode.Sql)));
			Assert.False(CxSetupEvents.GetIsRepositoryInstalled(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "x", "master", NxSqlAuthMode.Sql)));
		}

		string ProviderConnectionString(string database)
		{
			return "Service=MSSQL2005;" + CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "x", database, NxSqlAuthMode.Sql);
		}

		[Fact]
		public void DataViewShowsTheRowsOfATable()
		{
			int rows = -1;
			// TableView is given 5, and the grid is expected to show exactly 5 rows of Classes.
			Run(delegate { CxDataViewDialog.TableView(ProviderConnectionString(m_Server.Database), "Classes", null, 5, false, "Classes"); },
				() =>
				{
					DevExpress.XtraGrid.GridControl grid = Find<DevExpress.XtraGrid.GridControl>("gdMain");
					// The grid appears before its data, so the step waits until DataSource is set
					// before it counts rows.
					if (grid == null || grid.DataSource == null) return false;
					rows = ((DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView).RowCount;
					return Click("btClose");
				});
			Assert.Equal(5, rows);
		}

		[Fact]
		public void ConnectionStringEditorAsksAgainUntilTheConnectionOpens()
		{
			CxWinUtils.MainForm = null;
			CxConnectionStringEditDialog editor = new CxConnectionStringEditDialog();
			bool edited = false;
			// The first OK is pressed on a string naming NoSuchDb. The editor must report that
			// failure and show the form again. The second step then sets Initial Catalog in the
			// property grid and accepts again.
			Run(delegate { edited = editor.Edit(null, null, ProviderConnectionString("NoSuchDb")); },
				() => Open<MSDASC.DataLinkForm>() != null && Click((Button)Open<MSDASC.DataLinkForm>().AcceptButton),
				() =>
				{
					MSDASC.DataLinkForm form = Open<MSDASC.DataLinkForm>();
					if (m_Errors.Count == 0 || form == null) return false;
					foreach (DataGridViewRow row in form.Controls.OfType<DataGridView>().Single().Rows)
						if (string.Equals(Convert.ToString(row.Cells[0].Value), "Initial Catalog", StringComparison.OrdinalIgnoreCase))
							row.Cells[1].Value = m_Server.Database;
					return Click((Button)form.AcceptButton);
				});
			Assert.True(edited);
			Assert.Contains("NoSuchDb", m_Errors.Single().Message);
			// EditValue is the edited connection string, so its Initial Catalog must name the
			// fixture's database.
			Assert.Equal(m_Server.Database, CxUtils.GetKeyValue((string)editor.EditValue, "Initial Catalog"));
		}
	}
}
