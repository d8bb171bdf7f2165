/*
 * Tests that drive a repository opened from the shared server fixture. Each test builds folders
 * and projects under the DataGenerator application and saves them. Most tests then dispose that
 * repository and open a fresh one, so the assertions read what reached the database rather than
 * objects still held in memory. LoadApplication, AddFolder and FindFolder carry this pattern. The
 * application is always loaded before children are added to it or looked up by name.
 */
using System;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Repository;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The repository on the SQL Server stand-in, through the MSSQL provider plug-in and the SQL
	/// repository reader. Each test works in folders of its own.
	/// </summary>
	public class RepositoryTests : IClassFixture<SqlServerFixture>
	{
		/// <summary>
		/// Metadata class names for a folder and a project, and a project text property that the
		/// tests write and read back.
		/// </summary>
		const string FolderClass = "DGProjectsFolder";
		const string ProjectClass = "DGProject";
		const string TextProperty = "PrecedingScript";
		/// <summary>
		/// xUnit creates one fixture per test class and hands the same instance to every test, so
		/// all tests here open repositories on the same server.
		/// </summary>
		readonly SqlServerFixture m_Server;

		public RepositoryTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		static CxRepositoryApplication LoadApplication(CxRepository repository)
		{
			// Every lookup and insert goes through here, so a freshly opened repository has its
			// application loaded before its children are searched or added.
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			return app;
		}

		/// <summary>
		/// Adds a folder with one project (and its text property) per name, and saves.
		/// </summary>
		CxRepositoryObject AddFolder(CxRepository repository, string name, params string[] projects)
		{
			CxRepositoryObject folder = LoadApplication(repository).AddChild(FolderClass);
			folder.Name = name;
			foreach (string projectName in projects)
			{
				CxRepositoryObject project = folder.AddChild(ProjectClass);
				project.Name = projectName;
				// The indexer sets a property by name, so project "First" gets the text "First
				// text".
				project[TextProperty] = projectName + " text";
			}
			// One Save writes the folder and all its projects together. The returned folder stays
			// attached to this repository, so callers can still delete, lock or export through it.
			repository.Save();
			return folder;
		}

		static CxRepositoryObject FindFolder(CxRepository repository, string name)
		{
			// Looks the name up on the loaded application, as AddFolder placed the folders
			// directly under it.
			return LoadApplication(repository).FindObjectByName(name);
		}

		[Fact]
		public void SavedObjectsAreFoundWithTheirValuesInAnotherRepository()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				AddFolder(repository, "Saved", "First", "Second");
				// A successful Save leaves nothing pending.
				Assert.False(repository.IsModified);
			}
			finally
			{
				repository.Dispose();
			}
			// A new repository, so the checks below see only what was stored.
			repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject folder = FindFolder(repository, "Saved");
				// Children come back in the order they were added, and ActiveObjects is mapped to
				// names for comparison.
				Assert.Equal(new[] { "First", "Second" }, Array.ConvertAll(folder.ActiveObjects, o => o.Name));
				Assert.Equal("Second text", folder.Objects["Second"][TextProperty]);
				// An object just read from the database reports no pending change.
				Assert.Equal(NxRepositoryObjectUpdateState.Unchanged, folder.Objects["First"].UpdateState);
			}
			finally
			{
				repository.Dispose();
			}
		}

		[Fact]
		public void DeletedObjectIsGoneAfterReopening()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject folder = AddFolder(repository, "Deleting", "Kept", "Doomed");
				// Deleting marks the repository modified but writes nothing; the Save below is
				// what removes the row.
				folder.Objects["Doomed"].Delete();
				Assert.True(repository.IsModified);
				repository.Save();
			}
			finally
			{
				repository.Dispose();
			}
			repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject folder = FindFolder(repository, "Deleting");
				// The deleted project no longer appears among the active children after reopening.
				Assert.Equal(new[] { "Kept" }, Array.ConvertAll(folder.ActiveObjects, o => o.Name));
			}
			finally
			{
				repository.Dispose();
			}
		}

		/// <summary>
		/// A project of over 1000 objects is checked for references in bulk: a reference from
		/// outside, even one not saved yet, refuses the delete; one from inside does not.
		/// </summary>
		[Fact]
		public void BigProjectIsDeletedOnlyWithoutReferencesFromOutside()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
				app.Load();
				CxRepositoryObject folder = app.AddChild("DGProjectsFolder");
				folder.Name = "Big projects";
				CxRepositoryObject project = folder.AddChild("DGProject");
				project.Name = "Big";
				CxRepositoryObject connection = project.AddChild("DGDbConnectionsFolder").AddChild("DGDbConnection");
				connection.Name = "C";
				CxRepositoryObject table = connection.AddChild("DGTable");
				table.Name = "T1";
				CxRepositoryObject referring = connection.AddChild("DGTable");
				referring.Name = "T2";
				// A foreign key from T2 to T1 is a reference that stays inside the project.
				referring.AddChild("DGConstraintsFolder").AddChild("DGForeignKeyConstraint").FindProperty("ReferencedTable").Value = table;
				CxRepositoryObject fields = project.AddChild("DGBatchesFolder").AddChild("DGBatch").AddChild("DGRun").AddChild("DGRunFieldsFolder");
				// The 1001 fields plus the eleven objects from the project down to the fields
				// folder make 1012 objects, so the subtree passes 1000.
				for (int i = 0; i < 1001; i++) fields.AddChild("DGRunField").Name = "F" + i;
				repository.Save();
				// A second, unsaved project whose run points at the connection is a reference from
				// outside the big project.
				CxRepositoryObject run = app.AddChild("DGProjectsFolder").AddChild("DGProject").AddChild("DGBatchesFolder").AddChild("DGBatch").AddChild("DGRun");
				run.FindProperty("TargetConnection").Value = connection;
				Assert.Throws<ExDeleteObjectReferenceFoundException>(() => project.Delete());
				// Clearing the outside reference leaves only the inside foreign key, which does
				// not block the delete.
				run.FindProperty("TargetConnection").Value = null;
				project.Delete();
				Assert.False(project.IsActive);
			}
			finally
			{
				repository.Dispose();
			}
		}

		[Fact]
		public void ExclusiveLockIsRefusedToAnotherWorkstationUntilReleased()
		{
			CxRepository mine = m_Server.OpenRepository();
			CxRepository theirs = null;
			try
			{
				// AddFolder has already saved, so the lock is taken on a stored folder.
				AddFolder(mine, "Locked", "Inside").LockExclusive();
				// A second repository under another workstation name competes for the same folder.
				theirs = m_Server.OpenRepository("OtherWorkstation");
				CxRepositoryObject folder = FindFolder(theirs, "Locked");
				Assert.Throws<ExExclusiveLockException>(() => folder.LockExclusive());
				// The lock held elsewhere also makes the folder's children read-only here.
				Assert.True(folder.Objects["Inside"].IsReadOnly);
				// Disposing the first repository releases its lock, so the same folder object in
				// the other repository can take it without being looked up again.
				mine.Dispose();
				folder.LockExclusive();
				Assert.False(folder.IsReadOnly);
			}
			finally
			{
				mine.Dispose();
				if (theirs != null) theirs.Dispose();
			}
		}

		[Fact]
		public void ExportedProjectIsImportedUnderAnotherFolder()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject source = AddFolder(repository, "Export source", "Exported");
				CxRepositoryObject target = AddFolder(repository, "Import target");
				// The project's XML is turned into export text, and the next line checks that it
				// is not plain XML.
				string text = repository.GetExportDataText(source.Objects["Exported"].GetXml());
				Assert.False(text.StartsWith("<"));
				// Reading the text back and putting it under the target folder; the test expects 1
				// for this one-project export.
				Assert.Equal(1, target.PutXml(repository.LoadExportDataFromText(text)));
				repository.Save();
			}
			finally
			{
				repository.Dispose();
			}
			repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject imported = FindFolder(repository, "Import target").Objects["Exported"];
				Assert.Equal("Exported text", imported[TextProperty]);
				// The import creates a new object rather than moving or sharing the source one, so
				// the two Ids differ.
				Assert.NotEqual(FindFolder(repository, "Export source").Objects["Exported"].Id, imported.Id);
			}
			finally
			{
				repository.Dispose();
			}
		}

		[Fact]
		public void ApplicationWithoutKeyIsNotRegistered()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				PrileRexAppRegistration registration = new PrileRexAppRegistration(LoadApplication(repository));
				Assert.False(registration.IsRegistered);
				// A made-up key pair must not validate as OK.
				Assert.NotEqual(NxRegistrationStatus.OK, registration.Validate(NxProductType.Enterprise, NxProductSubType.None, "ABCD-EFGH", "IJKL-MNOP"));
			}
			finally
			{
				repository.Dispose();
			}
		}

		[Fact]
		public void MandatoryPropertiesCannotBeLeftEmpty()
		{
			CxRepository repository = m_Server.OpenRepository();
			try
			{
				CxRepositoryObject project = AddFolder(repository, "Mandatory", "Named").Objects["Named"];
				// A name made only of a space counts as empty and is refused.
				Assert.Throws<ExRepositoryPropertyMandatoryException>(() => project.Name = " ");
				Assert.Throws<ExRepositoryPropertyMandatoryException>(() => project["PseudoRandom"] = null);
				// Refused assignments leave the earlier values in place. "REAL" is the value a new
				// project has, since AddFolder never sets PseudoRandom.
				Assert.Equal("Named", project.Name);
				Assert.Equal("REAL", project["PseudoRandom"]);
			}
			finally
			{
				repository.Dispose();
			}
		}
	}
}
