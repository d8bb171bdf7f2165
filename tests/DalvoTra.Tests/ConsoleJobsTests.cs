using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// Jobs done in the running console (029) over a repository on the SQL Server stand-in: the
	/// tree, the object inspector with a save, the options kept in the registry.
	/// </summary>
	public class ConsoleJobsTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture m_Server;

		public ConsoleJobsTests(SqlServerFixture server)
		{
			m_Server = server;
			CxRepository repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			if (app.FindObjectByName("Projects") == null)
			{
				app.AddChild("DGProjectsFolder").Name = "Projects";
				app.AddChild("DGDefaultConnectionsFolder").Name = "Default Connections";
				app.FindObjectByName("Projects").AddChild("DGProject").Name = "Alpha";
				repository.Save();
			}
			repository.Dispose();
		}

		/// <summary>
		/// Runs the job on the console's window (ConsoleTests.RunConsole).
		/// </summary>
		void RunConsole(Action<CxConsoleMainForm> job)
		{
			Exception error = ConsoleTests.RunConsole(m_Server, job);
			if (error != null)
				throw new Exception("The job failed in the console.", error);
		}

		/// <summary>
		/// The project Alpha, in a repository with its application loaded.
		/// </summary>
		CxRepositoryObject OpenAlpha(out CxRepository repository)
		{
			repository = m_Server.OpenRepository();
			CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
			app.Load();
			foreach (CxRepositoryObject project in app.FindObjectByName("Projects").Objects)
				if (project.Name == "Alpha")
					return project;
			return null;
		}

		static TreeNode FindNode(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
				if (node.Text == text)
					return node;
			throw new Exception("No node " + text);
		}

		[Fact]
		public void TreeShowsTheApplicationsFolders()
		{
			List<string> folders = new List<string>();
			RunConsole(delegate(CxConsoleMainForm form)
			{
				TreeNode app = ((TreeView)form.Controls.Find("tvMain", true)[0]).Nodes[0];
				app.Expand();
				foreach (TreeNode node in app.Nodes)
					folders.Add(node.Text);
			});
			Assert.Equal(new string[] { "Projects", "Default Connections" }, folders);
		}

		[Fact]
		public void ObjectEditedInTheInspectorAndSavedIsThereAfterAReload()
		{
			CxRepository repository;
			OpenAlpha(out repository).Parent.AddChild("DGProject").Name = "Edited";
			repository.Save();
			repository.Dispose();
			RunConsole(delegate(CxConsoleMainForm form)
			{
				TreeView tree = (TreeView)form.Controls.Find("tvMain", true)[0];
				tree.Nodes[0].Expand();
				TreeNode projects = FindNode(tree.Nodes[0].Nodes, "Projects");
				projects.Expand();
				TreeNode edited = FindNode(projects.Nodes, "Edited");
				tree.SelectedNode = edited;
				// A project is edited once opened, as by its popup menu's Open Project.
				CxDefaultAction.DoAction(((CxRepositoryObject)CxTreeNodeTag.GetTag(edited).Displayable).FindAction("ProjectOpen"));
				Application.DoEvents();
				// The name's value cell of the object inspector (the registration check hides the
				// project's other properties), edited as a user does.
				GridView view = ConsoleTests.ShowInspectorEditor(form, "Name");
				view.ActiveEditor.EditValue = "Renamed";
				view.CloseEditor();
				form.SaveRepository();
			});
			Assert.True(OpenAlpha(out repository).Parent.Objects.Contains("Renamed"));
			repository.Dispose();
		}

		[Fact]
		public void OptionsWrittenAreReadBack()
		{
			RunConsole(delegate(CxConsoleMainForm form)
			{
				CxRepositoryObject options = CxConsoleOptions.OptionsObject;
				bool kept = CxConsoleOptions.GetInstanceBoolOption("AutoSaveOnExit", false);
				options["AutoSaveOnExit"] = !kept;
				form.WriteOptions();
				options["AutoSaveOnExit"] = kept;
				form.ReadOptions();
				bool read = CxConsoleOptions.GetInstanceBoolOption("AutoSaveOnExit", kept);
				options["AutoSaveOnExit"] = kept;
				form.WriteOptions();
				Assert.Equal(!kept, read);
			});
		}

		[Fact]
		public void EmptyMandatoryPropertyIsRefusedInThePropertiesTable()
		{
			CxRepository repository;
			CxRepositoryObject project = OpenAlpha(out repository);
			DataView properties = project.GetPropertiesDataTableView(null);
			// Name and the class's own General properties are one group.
			Assert.Single(properties.ToTable(true, "SYS_PropertyGroupName", "SYS_PropertyGroupOrder").Select("SYS_PropertyGroupName = 'General'"));
			properties.RowFilter = "SYS_PropertyName = 'Name'";
			Exception refused = Assert.Throws<ExRepositoryPropertyMandatoryException>(delegate { properties[0]["SYS_PropertyValue"] = ""; });
			Assert.Equal("Property \"Name\" could not be empty.", refused.Message);
			Assert.Equal("Alpha", project.Name);
			repository.Dispose();
		}
	}
}
