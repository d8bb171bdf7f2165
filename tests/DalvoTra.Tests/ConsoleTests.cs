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
		/// Runs the console as its Main does, then takes off what the ended run leaves to the rest of
		/// the process (its program would end there): the error handler Run attached, so that later
		/// tests report their errors to their own handlers, and its main window, still the top form.
		/// </summary>
		internal static void RunConsole()
		{
			CxAbstractMainForm.Run(typeof(CxConsoleMainForm), new string[0]);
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
			string iniFile = CxIniFile.GetAppIniFileName();
			File.WriteAllLines(iniFile, new string[] {
				"[ConnectionsCount]", "ConnectionsCount=1", "[Connection0]", "ConnectionName=Test",
				"ConnectionString=Service=MSSQL2005;Technology=Native;Provider=SQLOLEDB;Data Source=" + m_Server.Server + ";Initial Catalog=" + m_Server.Database + ";",
				"Username=sa", "Default=Yes", "IsPasswordRequestRequired=No" });
			// The definitions are read once a process: the next read takes the file just written.
			CxRepositoryConnectionDefinitionList.Cancel();
			List<string> nodes = new List<string>();
			Exception error = null;
			// Run shows the main window; once it is idle, its tree is read and the message loop ended
			// (a close would ask the user to confirm).
			EventHandler onIdle = delegate
			{
				Form form = CxConsoleMainForm.Instance;
				if (form == null || form.InvokeRequired || !form.Visible || nodes.Count > 0) return;
				foreach (TreeNode node in ((TreeView)form.Controls.Find("tvMain", true)[0]).Nodes)
					nodes.Add(node.Text);
				Application.ExitThread();
			};
			ThreadExceptionEventHandler onError = delegate(object sender, ThreadExceptionEventArgs e) { error = e.Exception; Application.ExitThread(); };
			Thread ui = new Thread(delegate()
			{
				Application.ThreadException += onError;
				Application.Idle += onIdle;
				ConsoleTests.RunConsole();
				Application.Idle -= onIdle;
				Application.ThreadException -= onError;
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			try
			{
				ui.Start();
				Assert.True(ui.Join(TimeSpan.FromMinutes(2)), "The main window did not show.");
			}
			finally
			{
				File.Delete(iniFile);
			}
			Assert.Null(error);
			Assert.Equal(new string[] { "DataGenerator" }, nodes);
		}
	}
}
