using System;
using System.Collections.Generic;
using System.IO;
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
		/// shows ends the run).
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
			bool started = false;
			EventHandler onIdle = delegate
			{
				CxConsoleMainForm form = CxConsoleMainForm.Instance;
				if (started || form == null || form.InvokeRequired || !form.Visible) return;
				started = true;
				try { script(form); }
				catch (Exception e) { error = e; }
				Application.ExitThread();
			};
			ThreadExceptionEventHandler onError = delegate(object sender, ThreadExceptionEventArgs e)
			{
				error = error ?? e.Exception;
				if (!started) Application.ExitThread();
			};
			Thread ui = new Thread(delegate()
			{
				Application.ThreadException += onError;
				Application.Idle += onIdle;
				CxAbstractMainForm.Run(typeof(CxConsoleMainForm), new string[0]);
				Application.Idle -= onIdle;
				Application.ThreadException -= onError;
				ClearRun();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			try
			{
				ui.Start();
				Assert.True(ui.Join(TimeSpan.FromMinutes(2)), "The console did not end.");
			}
			finally
			{
				File.Delete(iniFile);
			}
			return error;
		}

		/// <summary>
		/// Takes off what an ended run leaves to the rest of the process (its program would end
		/// there): the error handler Run attached, so that later tests report their errors to their
		/// own handlers, and its main window, still the top form.
		/// </summary>
		static void ClearRun()
		{
			DalvoTra.WinUtils.CxWinUtils.MainForm = null;
			((System.Collections.Stack)typeof(DalvoTra.WinUtils.CxAbstractForm).GetField("m_FormStack", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			System.Reflection.FieldInfo field = typeof(Application).GetField("ThreadException", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			if (field != null && field.GetValue(null) != null)
				foreach (Delegate handler in ((Delegate)field.GetValue(null)).GetInvocationList())
					if (handler.Target is CxExceptionHandler)
						field.SetValue(null, Delegate.Remove((Delegate)field.GetValue(null), handler));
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
