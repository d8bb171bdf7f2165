using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// The console's object and project actions, started through their repository actions as its
	/// menus start them, with their dialogs answered as a user answers them.
	/// </summary>
	public class ConsoleActionsTests : IClassFixture<SqlServerFixture>, IDisposable
	{
		readonly SqlServerFixture m_Server;
		/// <summary>
		/// Answers to the dialogs the script opens, each taken by the first open form it accepts
		/// (null: not its form; false: its form, not answered yet).
		/// </summary>
		readonly List<Func<Form, bool?>> m_Answers = new List<Func<Form, bool?>>();
		/// <summary>The windows no answer took, closed.</summary>
		readonly List<string> m_Unexpected = new List<string>();

		/// <summary>The test's own folder for the files its file dialogs answer: nothing else changes there.</summary>
		readonly string m_Folder = Path.Combine(Path.GetTempPath(), "dalvotra-files-" + Guid.NewGuid().ToString("N"));

		public ConsoleActionsTests(SqlServerFixture server)
		{
			m_Server = server;
			Directory.CreateDirectory(m_Folder);
		}

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		/// <summary>
		/// A projects folder with its projects, saved by another repository connection.
		/// </summary>
		void AddProject(string folderName, params string[] projectNames)
		{
			AddFolder("DGProjectsFolder", folderName, "DGProject", projectNames);
		}

		/// <summary>
		/// A folder of the application with its children, saved by another repository connection.
		/// </summary>
		void AddFolder(string folderClass, string folderName, string childClass, params string[] childNames)
		{
			CxRepository repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			CxRepositoryObject folder = app.AddChild(folderClass);
			folder.Name = folderName;
			foreach (string childName in childNames)
				folder.AddChild(childClass).Name = childName;
			repository.Save();
			repository.Dispose();
		}

		/// <summary>The projects of the folder as saved, read by another connection.</summary>
		string[] SavedProjectNames(string folderName)
		{
			CxRepository repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			string[] names = Array.ConvertAll(app.FindObjectByName(folderName).ActiveObjects, o => o.Name);
			repository.Dispose();
			return names;
		}

		/// <summary>
		/// Runs the script on the console's window (ConsoleTests.RunConsole); the dialogs it opens
		/// are answered from a timer.
		/// </summary>
		void RunConsole(Action<CxConsoleMainForm> script)
		{
			Exception error = ConsoleTests.RunConsole(m_Server, form =>
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 100;
				timer.Tick += delegate { AnswerDialogs(form); };
				timer.Start();
				try { script(form); }
				finally { timer.Dispose(); }
			});
			Assert.Empty(m_Unexpected);
			Assert.Null(error);
			Assert.Empty(m_Answers);
		}

		void AnswerDialogs(Form mainForm)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray())
			{
				if (form == mainForm || !form.Visible) continue;
				bool? answered = null;
				Func<Form, bool?> answer = m_Answers.FirstOrDefault(a => (answered = a(form)) != null);
				if (answer != null)
				{
					if (answered == true) m_Answers.Remove(answer);
					continue;
				}
				m_Unexpected.Add(form.Text + ": " + string.Join(" ", AllControls(form).Select(c => c.Text)));
				form.Close();
			}
		}

		internal static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in AllControls(c))
					yield return child;
			}
		}

		static void Click(Form form, string text)
		{
			AllControls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
		}

		/// <summary>The next dialog of the type is answered by the handler.</summary>
		void Answer<T>(Action<T> handler) where T : Form
		{
			m_Answers.Add(f => { if (!(f is T)) return null; handler((T)f); return true; });
		}

		/// <summary>The next message box (the framework's or the console's) is answered with the button.</summary>
		void AnswerMessage(string button, List<string> texts = null)
		{
			m_Answers.Add(f =>
			{
				if (f.GetType().Name != "MessageBoxForm" && !(f is DalvoTra.WinUtils.CxMessageDialog)) return null;
				object message = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f);
				if (texts != null) texts.Add(string.Join("\n", AllControls(f).Select(c => c.Text).Concat(new[] { f.Text, (string)message })));
				Click(f, button);
				return true;
			});
		}

		/// <summary>
		/// The next file dialog, opened in the test's folder, gets the file name and is accepted. It is
		/// answered at the tick after Mono's dialog has listed its folder, once the list is shown, so
		/// that nothing of its listing reaches the dialog once it is closed.
		/// </summary>
		void AnswerFile(string fileName, string button)
		{
			// Mono's file dialog opens in the last folder it was in.
			typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", m_Folder });
			bool listed = false;
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			m_Answers.Add(f =>
			{
				if (f.GetType().Name != "DialogForm") return null;
				Control view = AllControls(f).Single(c => c.GetType().Name == "MWFFileView");
				object files = view.GetType().GetField("vfs", flags).GetValue(view);
				System.Threading.Thread worker = (System.Threading.Thread)files.GetType().GetField("worker", flags).GetValue(files);
				bool listing = worker != null && worker.IsAlive;
				if (listing || !listed)
				{
					listed = !listing;
					return false;
				}
				AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
				Click(f, button);
				return true;
			});
		}

		/// <summary>The cells of the children list's grid.</summary>
		static DataGridView ChildrenCells(CxConsoleMainForm form)
		{
			return (DataGridView)form.Controls.Find("pnChildInsp", true)[0].Controls.Find("gdMain", true)[0].Controls[0];
		}

		static int NameColumn(DataGridView cells)
		{
			return cells.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Name").Index;
		}

		/// <summary>A point of the children list in the Name cell of the row (-1: the header).</summary>
		static Point NameCell(DataGridView cells, int row)
		{
			Rectangle cell = cells.GetCellDisplayRectangle(NameColumn(cells), row, false);
			return new Point(cell.X + 5, cell.Y + 5);
		}

		static void ClickEditDelete(CxConsoleMainForm form)
		{
			ToolStripMenuItem edit = AllControls(form).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == "Edit");
			edit.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text.Replace("&", "") == "Delete").PerformClick();
		}

		static CxRepositoryObject FindObject(CxConsoleMainForm form, string folderName, string projectName = null)
		{
			CxRepositoryApplication app = form.Repository.Applications.Find("DataGenerator");
			form.LoadApplication(app);
			CxRepositoryObject folder = app.FindObjectByName(folderName);
			return projectName == null ? folder : folder.Objects[projectName];
		}

		[Fact]
		public void NewChildThroughItsActionIsSaved()
		{
			AddProject("New", "First");
			RunConsole(form =>
			{
				CxRepositoryObject folder = FindObject(form, "New");
				form.SelectObjectNode(folder);
				Answer<CxNewObjectDialog>(d =>
				{
					d.Controls.Find("edName", true)[0].Text = "Second";
					Click(d, "OK");
				});
				CxDefaultAction.DoAction(folder.FindAction("NewChild"));
				// The new object is selected in the tree.
				TreeView tree = (TreeView)form.Controls.Find("tvMain", true)[0];
				Assert.Equal("Second", tree.SelectedNode.Text);
				form.SaveRepository();
			});
			Assert.Equal(new[] { "First", "Second" }, SavedProjectNames("New"));
		}

		[Fact]
		public void ProjectHeldByAnotherWorkstationOpensReadOnlyAndCannotBeDeleted()
		{
			AddProject("Locked", "Held");
			CxRepository theirs = m_Server.OpenRepository("OtherWorkstation");
			List<string> messages = new List<string>();
			try
			{
				theirs.Applications.Find("DataGenerator").Load();
				theirs.Applications.Find("DataGenerator").FindObjectByName("Locked").Objects["Held"].LockExclusive();
				RunConsole(form =>
				{
					CxRepositoryObject project = FindObject(form, "Locked", "Held");
					AnswerMessage("Open Read-Only", messages);
					CxDefaultAction.DoAction(project.FindAction("ProjectOpen"));
					Assert.False(project.IsClosed);
					Assert.True(project.IsLockedByAnotherUser);
					Assert.True(project.FindAction("Delete").IsDisabled);
					Assert.True(project.FindAction("Rename").IsDisabled);
				});
			}
			finally
			{
				theirs.Dispose();
			}
			Assert.Contains("workstation 'OtherWorkstation'", Assert.Single(messages));
			Assert.Contains("Override Lock", messages[0]);
		}

		[Fact]
		public void ExportedProjectIsImportedBack()
		{
			AddProject("Exchange", "Traded");
			string file = Path.Combine(m_Folder, "traded.xml");
			RunConsole(form =>
			{
				CxRepositoryObject project = FindObject(form, "Exchange", "Traded");
				AnswerFile(file, "Save");
				CxDefaultAction.DoAction(project.FindAction("Export"));
				Assert.True(File.Exists(file));
				AnswerMessage("OK");
				CxDefaultAction.DoAction(project.FindAction("Delete"));
				Assert.Empty(FindObject(form, "Exchange").ActiveObjects);
				AnswerFile(file, "Open");
				CxDefaultAction.DoAction(FindObject(form, "Exchange").FindAction("Import"));
				form.SaveRepository();
			});
			Assert.Equal(new[] { "Traded" }, SavedProjectNames("Exchange"));
		}

		/// <summary>
		/// A project exported as the export action writes it, whose run writes into the shared
		/// Dictionaries folder, imported where that folder is gone: after the warning the map form
		/// lists the run's unresolved reference, and the object picked there is what the run refers to.
		/// </summary>
		[Fact]
		public void ImportMapsAReferenceItCouldNotResolveToTheObjectPicked()
		{
			string file = Path.Combine(m_Folder, "mapped.xml");
			AddProject("Mapped", "Source");
			CxRepository repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			CxRepositoryObject project = app.FindObjectByName("Mapped").Objects["Source"];
			CxRepositoryObject dictionaries = app.AddChild("DGDictionariesFolder");
			dictionaries.Name = "Dictionaries";
			project.AddChild("DGDbConnectionsFolder").AddChild("DGDbConnection").Name = "Shop";
			project.AddChild("DGBatchesFolder").AddChild("DGBatch").AddChild("DGRun").FindProperty("TargetConnection").Value = dictionaries;
			repository.Save();
			repository.SaveExportDataToFile(project.GetXml(), file);
			project.Delete();
			dictionaries.Delete();
			repository.Save();
			repository.Dispose();
			string[] row = null;
			string refersTo = null;
			CxObjectReferenceProperty mapped = null;
			RunConsole(form =>
			{
				AnswerFile(file, "Open");
				// The warning that the folder's location is not there.
				AnswerMessage("OK");
				Answer<CxImportMapObjectsForm>(d =>
				{
					ListViewItem item = AllControls(d).OfType<ListView>().Single().Items.Cast<ListViewItem>().Single();
					row = item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
					mapped = ((CxImportObjectToMap)item.Tag).Property;
					ComboBox objects = AllControls(d).OfType<ComboBox>().Single();
					objects.SelectedItem = objects.Items.Cast<object>().Single(o => o.ToString() == "Shop");
					Click(d, "OK");
				});
				CxDefaultAction.DoAction(FindObject(form, "Mapped").FindAction("Import"));
				// Read before the console ends, which drops what was not saved.
				refersTo = mapped.Object == null ? null : mapped.Object.GetDisplayPath();
			});
			Assert.Equal(new[] { "Target Connection", "Dictionaries", "(no object)" }, row.Skip(1));
			Assert.Equal(@"Mapped\Source\Connections\Shop", refersTo);
		}

		[Fact]
		public void OpenCloseDialogClosesAProject()
		{
			AddProject("Shelf", "Opened");
			RunConsole(form =>
			{
				CxRepositoryObject project = FindObject(form, "Shelf", "Opened");
				CxDefaultAction.DoAction(project.FindAction("ProjectOpen"));
				Assert.False(project.IsClosed);
				Answer<DalvoTra.BaseEntityClasses.Gui.CxProjectOpenCloseDialog>(d =>
				{
					AllControls(d).OfType<CxDualListFrame>().Single().RemoveFromSelected(0);
					Click(d, "OK");
				});
				CxDefaultAction.DoAction(FindObject(form, "Shelf").FindAction("ProjectOpenClose"));
				Assert.True(project.IsClosed);
			});
		}
		[Fact]
		public void EditShowsTheObjectInItsDialog()
		{
			AddProject("Edited", "Shown");
			RunConsole(form =>
			{
				CxRepositoryObject project = FindObject(form, "Edited", "Shown");
				CxDefaultAction.DoAction(project.FindAction("ProjectOpen"));
				CxRepositoryObject shown = null;
				Answer<CxObjectMultiEditDialog>(d =>
				{
					shown = AllControls(d).OfType<CxAbstractInspectorFrame>().First().Object as CxRepositoryObject;
					Click(d, "Close");
				});
				CxDefaultAction.DoAction(project.FindAction("Edit"));
				Assert.Same(project, shown);
			});
		}
		[Fact]
		public void RegistrationDialogOpensUnregisteredAndRefusesAKey()
		{
			string status = null, refusal = null;
			RunConsole(form =>
			{
				CxRepositoryApplication app = form.Repository.Applications.Find("DataGenerator");
				form.LoadApplication(app);
				Answer<DalvoTra.BaseEntityClasses.Gui.PrileRexRegistrationDialog>(d =>
				{
					status = d.Controls.Find("lbStatus", true)[0].Text;
					foreach (Control box in AllControls(d).Where(c => c.Name.StartsWith("edSN_")))
						box.Text = "ABCD";
					try { Click(d, "Register"); }
					catch (ExValidationException e) { refusal = e.Message; }
					Click(d, "Close");
				});
				CxDefaultAction.DoAction(app.FindAction("AppRegistration"));
			});
			Assert.Contains("Unregistered", status);
			Assert.Equal("Registration code is invalid", refusal);
		}
		/// <summary>
		/// New is offered only where the metadata's child class can be created: a class the code
		/// declares abstract can't be the child of a visible NewChild action.
		/// </summary>
		[Fact]
		public void NewChildIsOfferedOnlyForAChildClassThatCanBeCreated()
		{
			List<string> offered = new List<string>();
			using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				System.Data.SqlClient.SqlDataReader reader = new System.Data.SqlClient.SqlCommand(
					"SELECT p.Class_Cd, c.Class_Name, c.Class_Assembly FROM Class_Actions a JOIN Classes p ON p.Class_Cd = a.Class_Cd JOIN Classes c ON c.Class_Cd = p.Child_Class_Cd " +
					"WHERE a.Action_Cd = 'NewChild' AND a.Is_Action_Hidden = 'N'", c).ExecuteReader();
				while (reader.Read())
				{
					Type type = System.Reflection.Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(CxConsoleMainForm).Assembly.Location), reader.GetString(2))).GetType(reader.GetString(1), true);
					Assert.False(type.IsAbstract, reader.GetString(0) + " offers New of the abstract " + type.Name);
					offered.Add(reader.GetString(0));
				}
			}
			Assert.Contains("DGProjectsFolder", offered);
		}

		/// <summary>
		/// A new project under a name already in use is refused with its message and the name
		/// dialog is asked again: the refusal is the error the code reports, and the name given
		/// then is saved. Each step answers the dialog that the step before it opens, from that
		/// dialog's own message loop.
		/// </summary>
		[Fact]
		public void NewProjectUnderANameInUseIsRefusedAndAskedAgain()
		{
			AddProject("Named", "Taken");
			Exception refusal = ConsoleTests.RunConsole(m_Server, form =>
			{
				CxRepositoryObject folder = FindObject(form, "Named");
				form.SelectObjectNode(folder);
				Action<string, MethodInvoker> name = (text, next) => form.BeginInvoke((MethodInvoker)delegate
				{
					CxNewObjectDialog d = Application.OpenForms.OfType<CxNewObjectDialog>().Single();
					d.Controls.Find("edName", true)[0].Text = text;
					if (next != null) form.BeginInvoke(next);
					Click(d, "OK");
				});
				name("Taken", delegate
				{
					Click(Application.OpenForms.OfType<CxErrorDialog>().Single(), "OK");
					name("Other", null);
				});
				CxDefaultAction.DoAction(folder.FindAction("NewChild"));
				form.SaveRepository();
			});
			Assert.Equal("Project with name \"Taken\" already exists in Projects \"Named\".", refusal.Message);
			Assert.Equal(new[] { "Taken", "Other" }, SavedProjectNames("Named"));
		}

		/// <summary>
		/// The selected object deleted, here the last node of the tree, the tree selects another
		/// node and the inspectors show its object.
		/// </summary>
		[Fact]
		public void AfterADeleteTheInspectorShowsAnotherObject()
		{
			AddProject("Pruned", "Dropped");
			RunConsole(form =>
			{
				CxRepositoryObject dropped = FindObject(form, "Pruned", "Dropped");
				form.SelectObjectNode(dropped);
				AnswerMessage("OK");
				CxDefaultAction.DoAction(dropped.FindAction("Delete"));
				Assert.Same(FindObject(form, "Pruned"), form.GetActiveObjectInspector().Object);
			});
		}

		/// <summary>
		/// A click on a row's indicator in the children list focuses that row, so Edit > Delete
		/// asks about its object.
		/// </summary>
		[Fact]
		public void DeleteAfterAClickOnAChildsRowIndicatorAsksAboutThatChild()
		{
			AddProject("Listed", "Alpha", "Beta");
			List<string> texts = new List<string>();
			RunConsole(form =>
			{
				form.SelectObjectNode(FindObject(form, "Listed"));
				DataGridView cells = ChildrenCells(form);
				ControlSuiteTests.Press(cells, new Point(5, cells.GetRowDisplayRectangle(1, false).Y + 5), 0x0201, 0x0202);
				AnswerMessage("Cancel", texts);
				ClickEditDelete(form);
			});
			Assert.Contains("\"Beta\"", Assert.Single(texts));
		}

		/// <summary>
		/// Sorted by a header's clicks, the children list keeps its focused child focused where
		/// that goes, so Edit > Delete asks about it.
		/// </summary>
		[Fact]
		public void SortByHeaderClicksKeepsTheFocusedChildForEditDelete()
		{
			AddProject("Ordered", "Alpha", "Beta");
			List<string> texts = new List<string>();
			RunConsole(form =>
			{
				form.SelectObjectNode(FindObject(form, "Ordered"));
				DataGridView cells = ChildrenCells(form);
				string focused = Convert.ToString(cells[NameColumn(cells), 0].Value);
				Point header = NameCell(cells, -1);
				// Ascending, then descending: the first row goes last.
				ControlSuiteTests.Press(cells, header, 0x0201, 0x0202);
				ControlSuiteTests.Press(cells, header, 0x0201, 0x0202);
				AnswerMessage("Cancel", texts);
				ClickEditDelete(form);
				Assert.Equal(1, cells.CurrentCell.RowIndex);
				Assert.Contains("\"" + focused + "\"", Assert.Single(texts));
			});
		}

		/// <summary>
		/// In the children list, a right click on a row that isn't focused focuses it first, so
		/// the popup menu it opens is that child's: the closed project's, after the open one's.
		/// </summary>
		[Fact]
		public void RightClickOnAnotherChildOpensThePopupMenuOfThatChild()
		{
			AddProject("Popped", "Alpha", "Beta");
			RunConsole(form =>
			{
				CxDefaultAction.DoAction(FindObject(form, "Popped", "Alpha").FindAction("ProjectOpen"));
				form.SelectObjectNode(FindObject(form, "Popped"));
				DataGridView cells = ChildrenCells(form);
				ControlSuiteTests.Press(cells, NameCell(cells, 0), 0x0201, 0x0202);
				ControlSuiteTests.Press(cells, NameCell(cells, 1), 0x0204);
				Control frame = cells;
				while (!(frame is CxDefaultChildrenInspectorFrame))
					frame = frame.Parent;
				ContextMenuStrip popup = XtraGridMenuTests.Strip((DevExpress.XtraBars.PopupMenu)typeof(CxDefaultChildrenInspectorFrame)
					.GetField("pmGrid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(frame));
				Assert.True(popup.Visible);
				Assert.Equal(new[] { "Open Project True", "Save Project False", "Edit False" }, popup.Items.Cast<ToolStripItem>()
					.Where(i => i.Text.EndsWith(" Project") && !i.Text.StartsWith("New") || i.Text == "Edit").Select(i => i.Text + " " + i.Enabled));
				popup.Close();
			});
		}

		/// <summary>
		/// A double click on a child runs its default action, here the session log connection's
		/// Edit, whose connection string dialog takes the button's release; the next single click
		/// runs nothing.
		/// </summary>
		[Fact]
		public void SingleClickAfterADoubleClickThatOpenedADialogRunsNoDefaultAction()
		{
			AddFolder("DGDefaultConnectionsFolder", "Linked", "DGSessionLogConnection", "Log");
			RunConsole(form =>
			{
				form.SelectObjectNode(FindObject(form, "Linked"));
				DataGridView cells = ChildrenCells(form);
				Point at = NameCell(cells, 0);
				Answer<MSDASC.DataLinkForm>(d => Click(d, "Cancel"));
				ControlSuiteTests.Press(cells, at, 0x0201, 0x0202, 0x0203);
				ControlSuiteTests.Press(cells, at, 0x0201, 0x0202);
			});
		}

		/// <summary>
		/// A project opened read-only while another workstation holds its lock: its name cell in
		/// the object inspector opens no editor, and Save All writes nothing for it.
		/// </summary>
		[Fact]
		public void EditOfAReadOnlyProjectIsRefusedAndNotSaved()
		{
			AddProject("Guarded", "Kept");
			CxRepository theirs = m_Server.OpenRepository("OtherWorkstation");
			CxRepositoryApplication their = theirs.Applications.Find("DataGenerator");
			their.Load();
			their.FindObjectByName("Guarded").Objects["Kept"].LockExclusive();
			try
			{
				RunConsole(form =>
				{
					CxRepositoryObject project = FindObject(form, "Guarded", "Kept");
					AnswerMessage("Open Read-Only");
					CxDefaultAction.DoAction(project.FindAction("ProjectOpen"));
					form.SelectObjectNode(project);
					DevExpress.XtraGrid.Views.Grid.GridView view = ConsoleTests.ShowInspectorEditor(form, "Name");
					if (view.ActiveEditor != null)
					{
						view.ActiveEditor.EditValue = "Taken over";
						view.CloseEditor();
					}
					form.SaveRepository();
				});
			}
			finally
			{
				theirs.Dispose();
			}
			Assert.Equal(new[] { "Kept" }, SavedProjectNames("Guarded"));
		}

		/// <summary>
		/// The application's options object, added at each first load, is no change to save and is
		/// never stored, after the Options dialog too; the application's children list shows what the
		/// tree shows.
		/// </summary>
		[Fact]
		public void SessionThatOpensOptionsAndSavesStoresNoOptionsObject()
		{
			RunConsole(form =>
			{
				CxRepositoryApplication app = form.Repository.Applications.Find("DataGenerator");
				form.LoadApplication(app);
				Assert.False(form.Repository.IsModified);
				Answer<CxOptionsForm>(d => Click(d, "OK"));
				CxOptionsForm.Execute();
				form.SaveRepository();
				form.SelectApplicationNode(app);
				TreeNode node = ((TreeView)form.Controls.Find("tvMain", true)[0]).SelectedNode;
				DevExpress.XtraGrid.Views.Grid.GridView children = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)form.Controls.Find("pnChildInsp", true)[0].Controls.Find("gdMain", true)[0]).MainView;
				Assert.Equal(node.Nodes.Cast<TreeNode>().Select(n => n.Text), Enumerable.Range(0, children.RowCount).Select(i => children.GetDataRow(i)["Name"].ToString()));
			});
			using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				Assert.Equal(0, Convert.ToInt32(new System.Data.SqlClient.SqlCommand("SELECT COUNT(*) FROM Objects WHERE Class_Cd = 'DGOptions'", c).ExecuteScalar()));
			}
		}
	}
}
