using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The console (029) started as its Main starts it, over a repository on the SQL Server stand-in
	/// named by a connection definition in the program's INI file.
	/// </summary>
	public class ConsoleTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture m_Server;

		public ConsoleTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		/// <summary>
		/// Starts the console as its Main does over the server's repository, named by a connection
		/// definition in the program's INI file, runs the script on its window once it is idle and
		/// ends the message loop (a close would ask the user to confirm). Returns the script's error,
		/// or the first the code reported through the thread exception handler (one before the window
		/// shows ends the run). A window still open after the script, or once its time is up, is
		/// closed and is the run's error, so that the run always ends and leaves no window behind.
		/// </summary>
		internal static Exception RunConsole(SqlServerFixture server, Action<CxConsoleMainForm> script)
		{
			string iniFile = CxIniFile.GetAppIniFileName();
			File.WriteAllLines(iniFile, new string[] {
				"[ConnectionsCount]", "ConnectionsCount=1", "[Connection0]", "ConnectionName=Test",
				"ConnectionString=Service=MSSQL2005;Technology=Native;Provider=SQLOLEDB;Data Source=" + server.Server + ";Initial Catalog=" + server.Database + ";",
				"Username=sa", "Default=Yes", "IsPasswordRequestRequired=No" });
			// The definitions are read once a process: the next read takes the file just written.
			CxRepositoryConnectionDefinitionList.Cancel();
			Exception error = null;
			bool started = false, ended = false;
			DateTime deadline = DateTime.Now.AddMinutes(2);
			Func<Form[]> otherWindows = () => Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f != CxConsoleMainForm.Instance).ToArray();
			EventHandler onIdle = delegate
			{
				// Ended once nothing is left to come: a message still queued may open a window.
				if (ended && otherWindows().Length == 0)
					Application.ExitThread();
				CxConsoleMainForm form = CxConsoleMainForm.Instance;
				if (started || form == null || form.InvokeRequired || !form.Visible) return;
				started = true;
				try { script(form); }
				catch (Exception e) { error = e; }
				ended = true;
			};
			ThreadExceptionEventHandler onError = delegate(object sender, ThreadExceptionEventArgs e)
			{
				error = error ?? e.Exception;
				if (!started) Application.ExitThread();
			};
			EventHandler onTick = delegate
			{
				if (!ended && DateTime.Now < deadline) return;
				foreach (Form window in otherWindows())
				{
					error = error ?? new Exception((ended ? "A window opened after the script: " : "The script did not end in time: ") + window.Text + ": " + string.Join(" ", ConsoleActionsTests.AllControls(window).Select(c => c.Text)));
					window.Close();
				}
			};
			Thread ui = new Thread(delegate()
			{
				System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer();
				guard.Interval = 500;
				guard.Tick += onTick;
				guard.Start();
				Application.ThreadException += onError;
				Application.Idle += onIdle;
				try
				{
					CxAbstractMainForm.Run(typeof(CxConsoleMainForm), new string[0]);
				}
				finally
				{
					Application.Idle -= onIdle;
					Application.ThreadException -= onError;
					guard.Dispose();
					ClearRun();
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			try
			{
				ui.Start();
				bool done = ui.Join(TimeSpan.FromMinutes(3));
				// A run that can't end is ended, so that it holds up no later test.
				if (!done) ui.Abort();
				Assert.True(done, "The console did not end.");
			}
			finally
			{
				File.Delete(iniFile);
			}
			return error;
		}

		/// <summary>
		/// Takes off what an ended run leaves to the rest of the process (its program would end
		/// there): its windows, the error handler Run attached, so that later tests report their
		/// errors to their own handlers, and its main window, still the top form.
		/// </summary>
		static void ClearRun()
		{
			foreach (Form window in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray())
				window.Dispose();
			DalvoTra.WinUtils.CxWinUtils.MainForm = null;
			((System.Collections.Stack)typeof(DalvoTra.WinUtils.CxAbstractForm).GetField("m_FormStack", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			System.Reflection.FieldInfo field = typeof(Application).GetField("ThreadException", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			if (field != null && field.GetValue(null) != null)
				foreach (Delegate handler in ((Delegate)field.GetValue(null)).GetInvocationList())
					if (handler.Target is CxExceptionHandler)
						field.SetValue(null, Delegate.Remove((Delegate)field.GetValue(null), handler));
		}

		/// <summary>
		/// Opens the editor of the property's value cell in the object inspector, as F2 on the cell
		/// does; the view's active editor stays null where the value can't be changed.
		/// </summary>
		internal static DevExpress.XtraGrid.Views.Grid.GridView ShowInspectorEditor(CxConsoleMainForm form, string propertyName)
		{
			DevExpress.XtraGrid.GridControl grid = (DevExpress.XtraGrid.GridControl)form.Controls.Find("pnObjInsp", true)[0].Controls.Find("gdMain", true)[0];
			DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
			DataGridView cells = (DataGridView)grid.Controls[0];
			int row = Enumerable.Range(0, view.RowCount).First(i => view.GetDataRow(i)["SYS_PropertyName"].ToString() == propertyName);
			// The inspector's rows follow their group rows.
			view.FocusedRowHandle = row;
			cells.CurrentCell = cells.CurrentRow.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.DataPropertyName == "SYS_PropertyValue");
			view.ShowEditorByKey(new KeyEventArgs(Keys.F2));
			return view;
		}

		[Fact]
		public void MainWindowListsTheRepositorysApplicationsInItsTree()
		{
			List<string> nodes = new List<string>();
			Exception error = RunConsole(m_Server, form =>
			{
				foreach (TreeNode node in ((TreeView)form.Controls.Find("tvMain", true)[0]).Nodes)
					nodes.Add(node.Text);
			});
			Assert.Null(error);
			Assert.Equal(new string[] { "DataGenerator" }, nodes);
		}
	}
}
