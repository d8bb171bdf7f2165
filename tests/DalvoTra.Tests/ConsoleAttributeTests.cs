/*
 * Reads the console attributes from the repository on the fixture's SQL Server. It loads the
 * DataGenerator application, adds a DGProjectsFolder child to it, and compares the handler, dialog
 * and image-list names of actions, the icon index and the inspector classes with fixed class
 * names. Values an action sets itself are expected to win, and the console's defaults fill in what
 * it leaves unset.
 */
using DalvoTra.Repository;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The console attributes of the repository metadata as the console reads them: the handler
	/// class of an action, the images and inspectors of objects and applications.
	/// </summary>
	public class ConsoleAttributeTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture m_Server;

		public ConsoleAttributeTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		[Fact]
		public void OwnValuesWinAndTheConsoleDefaultsFillTheRest()
		{
			// The repository is disposed in the finally block, so that a failing assertion still
			// releases it.
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
				app.Load();
				CxRepositoryObject folder = app.AddChild("DGProjectsFolder");

				// NewChild is expected to carry its own handler class, while Validate resolves to
				// CxDefaultAction and ilBarManagerMain. This pair shows the defaults filling
				// attributes that are not set.
				Assert.Equal("DalvoTra.BaseEntityClasses.Gui.CxProjectsFolderAction", folder.FindAction("NewChild").GetAttr("ActionClassName"));
				Assert.Equal("DalvoTra.WinGuiConsole.CxNewObjectDialog", folder.FindAction("NewChild").GetAttr("ActionObjectDialogClassName"));
				Assert.Equal("DalvoTra.WinGuiConsole.CxDefaultAction", folder.FindAction("Validate").GetAttr("ActionClassName"));
				Assert.Equal("ilBarManagerMain", folder.FindAction("Validate").GetAttr("ActionImageListName"));
				Assert.Equal("0", folder.GetConsoleAttr("IconIndex"));
				Assert.Equal("DalvoTra.BaseEntityClasses.Gui.PrileRexApplicationAction", app.FindAction("AppRegistration").GetAttr("ActionClassName"));
				Assert.Equal("DalvoTra.WinGuiConsole.CxApplicationObjectInspectorFrame", app.GetConsoleAttr("ObjectInspectorClassName"));
				Assert.Equal("DalvoTra.WinGuiConsole.CxDefaultChildrenInspectorFrame", app.GetConsoleAttr("ChildrenInspectorClassName"));
			}
			finally
			{
				repository.Dispose();
			}
		}
	}
}
