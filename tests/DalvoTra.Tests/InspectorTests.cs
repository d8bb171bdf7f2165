/*
 * Builds inspector frames, a grid editor and a data view over a repository opened through the SQL
 * Server fixture. It checks which frame and editor classes are chosen and how the grid's selection
 * follows added and deleted objects. Tests that open a repository dispose of it last, after the
 * frames and editors built on it.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole;
using DalvoTra.WinGuiConsole.UserControls;
using DevExpress.XtraEditors.Repository;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The console's inspectors over a repository of the stand-in server: created from the class
	/// metadata, the children grid following the children, the grid editor's choice of editors; and
	/// the data view of a table.
	/// </summary>
	public class InspectorTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture m_Server;

		public InspectorTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		/// <summary>
		/// The data generator's custom lists folder with two lists, in a repository with the
		/// application loaded.
		/// </summary>
		CxRepositoryObject OpenListsFolder(out CxRepository repository)
		{
			// The DataGenerator application is loaded before the folder is added. The folder and
			// its two lists are never saved.
			repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			CxRepositoryObject folder = app.AddChild("DGCustomListsFolder");
			folder.Name = "Lists";
			folder.AddChild("DGCustomList").Name = "Red";
			folder.AddChild("DGCustomList").Name = "Blue";
			return folder;
		}

		[Fact]
		public void InspectorsAreCreatedForTheObject()
		{
			CxRepository repository;
			CxRepositoryObject folder = OpenListsFolder(out repository);
			// Create chooses the frame class from the object's class metadata for the requested
			// inspector type. For a custom lists folder, both types resolve to the default frames.
			using (CxAbstractInspectorFrame objectInspector = CxAbstractInspectorFrame.Create(folder, NxInspectorType.Object, null))
			using (CxAbstractInspectorFrame childrenInspector = CxAbstractInspectorFrame.Create(folder, NxInspectorType.Children, null))
			{
				Assert.IsType<CxDefaultObjectInspectorFrame>(objectInspector);
				Assert.Same(folder, objectInspector.Object);
				Assert.IsType<CxDefaultChildrenInspectorFrame>(childrenInspector);
				Assert.Equal("PropertyInspectorClassName", CxAbstractInspectorFrame.GetClassNameAttrName(NxInspectorType.Property));
			}
			repository.Dispose();
		}

		[Fact]
		public void ChildrenGridFollowsTheChildren()
		{
			CxRepository repository;
			CxRepositoryObject folder = OpenListsFolder(out repository);
			CxRepositoryObject blue = (CxRepositoryObject)folder.ActiveObjects[1];
			using (Form form = new Form())
			using (CxDefaultChildrenInspectorFrame frame = new CxDefaultChildrenInspectorFrame(folder))
			{
				// The frame is parented, shown and given a DoEvents pass before the first
				// selection check expects a selected row.
				frame.AddToParent(form);
				form.Show();
				Application.DoEvents();
				Assert.NotNull(frame.GetSelectedObject());
				Assert.True(frame.SelectObject(blue));
				Assert.Same(blue, frame.GetSelectedObject());
				// Actions started in the grid apply to the focused child, paste to the folder.
				Assert.Same(blue, frame.GetActiveObject("NoSuchAction"));
				Assert.Same(folder, frame.GetObjectForClipboardAction(blue, "Paste"));

				// A child added while the frame is shown can be selected at once. Once a child is
				// deleted, selecting it returns false.
				CxRepositoryObject green = folder.AddChild("DGCustomList");
				green.Name = "Green";
				Assert.True(frame.SelectObject(green));
				blue.Delete();
				Assert.False(frame.SelectObject(blue));
				form.Close();
			}
			repository.Dispose();
		}

		[Fact]
		public void GridEditorGivesEachPropertyItsEditor()
		{
			CxRepository repository = m_Server.OpenRepository();
			CxRepositoryObject options = repository.AddNonApplicationObject("GSConsoleOptions");
			using (CxAbstractInspectorFrame owner = new CxAbstractInspectorFrame(options))
			using (PersistentRepository items = new PersistentRepository())
			using (RepositoryItemTextEdit defaultEditor = new RepositoryItemTextEdit())
			{
				// The grid editor takes the owner frame, whose ReadOnly flag it consults, a
				// repository of editor items, and the editor to fall back on.
				CxGridEditor editor = new CxGridEditor(owner, items, defaultEditor);
				RepositoryItem check = editor.GetEditor(options, "AutoSaveOnExit");
				Assert.IsType<RepositoryItemCheckEdit>(check);
				// A second request for the same property returns the same editor instance.
				Assert.Same(check, editor.GetEditor(options, "AutoSaveOnExit"));
				Assert.IsType<RepositoryItemButtonEdit>(editor.GetEditor(options, "Name"));
				// A property the object does not have gets the fallback editor and counts as
				// read-only.
				Assert.Same(defaultEditor, editor.GetEditor(options, "NoSuchProperty"));
				Assert.True(editor.IsReadOnly(options, "NoSuchProperty"));
				Assert.False(editor.IsReadOnly(options, "AutoSaveOnExit"));
				// A read-only inspector edits none of its properties.
				owner.ReadOnly = true;
				Assert.True(editor.IsReadOnly(options, "AutoSaveOnExit"));
				editor.Dispose();
			}
			repository.Dispose();
		}

		/// <summary>
		/// The rows a data view frame shows.
		/// </summary>
		class DataViewProbe : CxDataViewFrame
		{
			/// <summary>
			/// Exposes the row count of the frame's grid view gvMain so the test can count the rows
			/// loaded.
			/// </summary>
			public int RowCount { get { return gvMain.RowCount; } }
		}

		[Fact]
		public void DataViewShowsTheFirstRowsOfATable()
		{
			string connectionString = CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql);
			int count;
			using (SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				// Counts the table directly, for comparison with the frame's TotalRecords.
				count = (int)new SqlCommand("SELECT COUNT(*) FROM Classes", c).ExecuteScalar();
			}
			using (DataViewProbe frame = new DataViewProbe())
			{
				frame.ConnectionString = "Service=MSSQL2005;Technology=Native;" + connectionString;
				frame.TableName = "Classes";
				frame.InitialRecordNumber = 3;
				frame.LoadData();
				// Only InitialRecordNumber rows are loaded, while TotalRecords still reports the
				// whole table.
				Assert.Equal(3, frame.RowCount);
				Assert.Equal(count, frame.TotalRecords);
			}
		}
	}
}
