/*
 * Builds one data generator project in the repository database through the entity classes, then
 * checks what the engine's reader and the entity classes make of it. The constructor builds it
 * only when the fixture's database differs from the one last built in, under a lock shared by
 * every instance. BuildProject relies on the internal static helpers AddFile, AddRun, SetRule,
 * AddList, AddLookUp and AppFolder, which EngineTests also uses. Each test opens the repository
 * either through WithProject, which closes it afterwards, or through OpenEntities, disposed in a
 * finally block. No test calls Save, so every test sees the same saved project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DalvoTra.Data;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.Repository;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// A data generator project built in a repository on the SQL Server stand-in through the
	/// entity classes, and read back the way the engine reads it: through CxRALRepository.Open()
	/// and CxRALProject. The project is built once per repository database.
	/// </summary>
	public class GeneratorProjectTests : IClassFixture<SqlServerFixture>
	{
		/// <summary>
		/// FindProject needs exactly one project with this name in the repository.
		/// </summary>
		const string ProjectName = "Shop";
		/// <summary>
		/// Holds the CSV files. BuildProject deletes and recreates it, and the same string object
		/// serves as the lock in the constructor.
		/// </summary>
		static readonly string s_Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GeneratorFiles");
		/// <summary>
		/// Static, so the build happens once per fixture database and not once per test instance.
		/// It is set only after BuildProject returns, so a build that throws is tried again by the
		/// next instance.
		/// </summary>
		static string s_BuiltIn;
		readonly SqlServerFixture m_Server;

		public GeneratorProjectTests(SqlServerFixture server)
		{
			m_Server = server;
			// The check and the assignment both sit inside the lock, so two constructors running
			// at once cannot both build.
			lock (s_Folder)
			{
				if (s_BuiltIn != server.Database)
				{
					BuildProject();
					s_BuiltIn = server.Database;
				}
			}
		}

		/// <summary>
		/// Plain SQL Server connection string. It is used for the project's Stock connection and
		/// for the raw SQL in BuildProject.
		/// </summary>
		string DatabaseConnectionString
		{
			get { return CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql); }
		}

		/// <summary>
		/// The same database with the service and technology prefix that the repository reader and
		/// CxRALRepository are created from.
		/// </summary>
		string ConnectionString
		{
			get { return "Service=MSSQL2005;Technology=Native;" + DatabaseConnectionString; }
		}

		/// <summary>
		/// Every text field, list column and look-up source column here is built by this one call,
		/// so all of them share the same type and arguments.
		/// </summary>
		internal static CxColumn Text(string name)
		{
			return new CxColumn(name, NxLogicalDataType.String, 20, 0, 0, true, null, null);
		}

		/// <summary>
		/// A CSV file whose physical name is its name, with comma separators, no quote character,
		/// CRLF records and a header line. EngineTests.ReadCsv depends on these settings when it
		/// splits lines on commas and skips the first one. Fields are added in the order given, and
		/// ProjectIsReadBack expects that same order.
		/// </summary>
		internal static CxFlatFile AddFile(CxTextConnection text, string name, params CxColumn[] columns)
		{
			CxFlatFile file = (CxFlatFile)text.AddChild("DGFlatFile");
			file.CreatePredefinedChildren();
			file.Name = name;
			file.PhysicalName = name;
			file.FileType = NxFileType.CSV;
			file.FieldSeparator = ",";
			file.QuoteCharacter = "";
			file.RecordSeparator = "\r\n";
			file.FieldNamesInFirstLine = true;
			foreach (CxColumn column in columns)
			{
				file.AddField(column);
			}
			return file;
		}

		/// <summary>
		/// Every run gets 10 pseudo-random records committed in groups of 5, and the tests check
		/// for both numbers. Init is called last, once operation and table creation are set. The
		/// target may be null, as for "No target", which validation reports as RAL_017.
		/// </summary>
		internal static CxRun AddRun(CxBatch batch, string name, NxRunOperation operation, NxRunTableCreation creation, CxAbstractRecordSet target)
		{
			CxRun run = (CxRun)batch.AddChild("DGRun");
			run.CreatePredefinedChildren();
			run.Name = name;
			run.Operation = operation;
			run.TableCreation = creation;
			run.IsPseudoRandom = true;
			run.RecordCount = 10;
			run.CommitCount = 5;
			run.Init(target);
			return run;
		}

		/// <summary>
		/// Sets the rule of each field with a matching name. An unknown name changes nothing, and a
		/// field left without a rule is read back with the expression "null".
		/// </summary>
		internal static void SetRule(CxRun run, string fieldName, string expression)
		{
			foreach (CxRunField field in run.Fields)
			{
				if (field.Name == fieldName) field.Expression = expression;
			}
		}

		/// <summary>
		/// Creates a dictionary or custom list with the single column COLOR and one row per value,
		/// in order. UpdatePropertyFromDataSet runs after all rows are in the DataTable. For
		/// example, "ochre", "umber", "sienna" are later read back in that order.
		/// </summary>
		internal static T AddList<T>(CxRepositoryObject folder, string classCd, string name, params string[] colors) where T : CxCustomList
		{
			T list = (T)folder.AddChild(classCd);
			list.Name = name;
			list.Init(new[] { Text("COLOR") });
			foreach (string color in colors)
			{
				list.DataTable.Rows.Add(color);
			}
			list.UpdatePropertyFromDataSet();
			return list;
		}

		/// <summary>
		/// A look-up with sequential return and even distribution. The caller supplies its source
		/// through InitSource: a query for a database connection, otherwise null.
		/// </summary>
		internal static CxLookUp AddLookUp(CxRepositoryObject folder, string classCd, string name)
		{
			CxLookUp lookUp = (CxLookUp)folder.AddChild(classCd);
			lookUp.CreatePredefinedChildren();
			lookUp.Name = name;
			lookUp.ReturnType = NxLookUpReturnType.Sequential;
			lookUp.Distribution = DalvoTra.DataGenerator.Functions.Distribution.EVEN;
			return lookUp;
		}

		/// <summary>
		/// Reuses the application-level folder of this class when it exists, and otherwise creates
		/// it, named after its class.
		/// </summary>
		internal static CxRepositoryObject AppFolder(CxDataGeneratorApplication app, string classCd)
		{
			CxRepositoryObject folder = app.Repository.FindObjectByClass(app.Objects, classCd);
			if (folder == null)
			{
				folder = app.AddChild(classCd);
				folder.Name = classCd;
			}
			return folder;
		}

		/// <summary>
		/// A project with the default text connection pointed at a temporary folder, CSV files,
		/// a connection to the stand-in's database, runs into the files and a look-up of each
		/// kind of source: a dictionary, a custom list, a table, a file and a query.
		/// </summary>
		void BuildProject()
		{
			// Clearing the folder first keeps CSV files from an earlier build out of the new one.
			if (Directory.Exists(s_Folder)) Directory.Delete(s_Folder, true);
			Directory.CreateDirectory(s_Folder);
			// Written by hand rather than generated. The "File colors" look-up expects the rows
			// red and green under the header COLOR.
			File.WriteAllText(Path.Combine(s_Folder, "colors.csv"), "COLOR\r\nred\r\ngreen\r\n");
			using (SqlConnection c = new SqlConnection(CxSqlUtils.GetConnectionString(m_Server.Server, "sa", "sa", m_Server.Database, NxSqlAuthMode.Sql, NxConnectStringOptions.NoProvider)))
			{
				c.Open();
				// The "Table colors" look-up reads both rows, cyan and magenta. The query look-up
				// filters out cyan and leaves only magenta.
				new SqlCommand("CREATE TABLE COLORS (COLOR varchar(20))", c).ExecuteNonQuery();
				new SqlCommand("INSERT INTO COLORS (COLOR) VALUES ('cyan')", c).ExecuteNonQuery();
				new SqlCommand("INSERT INTO COLORS (COLOR) VALUES ('magenta')", c).ExecuteNonQuery();
			}

			CxRepository repository = OpenEntities();
			try
			{
				CxDataGeneratorApplication app = (CxDataGeneratorApplication)repository.Applications.Find("DataGenerator");
				CxRepositoryObject projects = AppFolder(app, "DGProjectsFolder");
				CxProject project = (CxProject)projects.AddChild("DGProject");
				project.Name = ProjectName;
				// The predefined children supply the text connection found next and the batch
				// taken at ActiveObjects[0] below.
				project.CreatePredefinedChildren();

				CxTextConnection text = (CxTextConnection)repository.FindObjectByClass(project.ConnectionsFolder.Objects, "DGTextConnection");
				text.Directory = s_Folder;
				CxFlatFile people = AddFile(text, "people.csv",
					new CxColumn("ID", NxLogicalDataType.Integer, 4, 10, 0, false, null, null), Text("NAME"), Text("NOTE"), Text("CODE"), Text("COLOR"));
				CxFlatFile colors = AddFile(text, "colors.csv", Text("COLOR"));

				CxDbConnection database = (CxDbConnection)project.ConnectionsFolder.AddChild("DGDbConnection");
				database.Name = "Stock";
				database.Server = "MSSQL2005";
				database.Technology = "Native";
				database.ConnectionString = DatabaseConnectionString;

				CxBatch batch = (CxBatch)project.BatchesFolder.ActiveObjects[0];
				// The four runs cover the operation and table-creation mappings. For example,
				// Replace with CreateIfDoesNotExist becomes Insert with deletion of all data on
				// start and creation of the target, while Update with AlwaysRecreate becomes
				// Update with both create and drop.
				CxRun run = AddRun(batch, "People", NxRunOperation.Replace, NxRunTableCreation.CreateIfDoesNotExist, people);
				SetRule(run, "ID", "AUTO_NUMBER()");
				SetRule(run, "NAME", "STR_RANDOM(5, 10)");
				// A single space counts as a blank rule. ValidationReportsAFieldWithABlankRule
				// expects RAL_022 naming [People].[CODE].
				SetRule(run, "CODE", " ");
				AddRun(batch, "More people", NxRunOperation.Append, NxRunTableCreation.UseExistingTable, people);
				AddRun(batch, "Renamed people", NxRunOperation.Update, NxRunTableCreation.AlwaysRecreate, people);
				// A run with no target record set. Its target is neither created nor dropped, and
				// validation names it in RAL_017.
				AddRun(batch, "No target", NxRunOperation.Append, NxRunTableCreation.UseExistingTable, null);

				CxDictionary dictionary = AddList<CxDictionary>(AppFolder(app, "DGDictionariesFolder"), "DGDictionary", "Basic colors", "black", "white");
				AddLookUp(AppFolder(app, "DGDictionaryLookUpsFolder"), "DGLookUp", "Dictionary colors").InitSource(dictionary, null);
				CxCustomList list = AddList<CxCustomList>(project.CustomListsFolder, "DGCustomList", "Paints", "ochre", "umber", "sienna");
				AddLookUp(project.LookUpsFolder, "DGProjectLookUp", "List colors").InitSource(list, null);
				AddLookUp(project.LookUpsFolder, "DGProjectLookUp", "File colors").InitSource(colors, null);
				AddLookUp(project.LookUpsFolder, "DGProjectLookUp", "Table colors").InitSource(database.GetObject("COLORS"), null);
				// The WHERE clause is what makes this source return only magenta, unlike the table
				// source.
				AddLookUp(project.LookUpsFolder, "DGProjectLookUp", "Query colors").InitSource(database, "SELECT COLOR FROM COLORS WHERE COLOR <> 'cyan'");

				// A rule made of the catalog's reference template, reading the custom list's look-up.
				CxTemplateExpression reference = CxTemplateExpression.Create("Reference", "Reference", "Other", "DB_OBJECT");
				// These arguments make the template read back as LKP('List colors', 'COLOR') for
				// the COLOR field.
				reference["LookUpName"] = "List colors";
				reference["FieldName"] = "COLOR";
				reference["SourceName"] = "Paints";
				((CxRunField)run.GetField("COLOR")).TemplateExpression = reference;

				// Everything is saved in one call at the end, so a failure part-way through leaves
				// nothing saved.
				repository.Save();
			}
			finally
			{
				repository.Dispose();
			}
		}

		/// <summary>
		/// The repository with the data generator's own classes, its application loaded.
		/// </summary>
		CxRepository OpenEntities()
		{
			// The DataGenerator application's classes are available only after both the repository
			// and the application are loaded.
			CxRepository repository = new CxRepository("WinGuiConsole", CxAbstractRepositoryReader.Create(ConnectionString));
			repository.Load();
			repository.Applications.Find("DataGenerator").Load();
			return repository;
		}

		CxRALRepository Open()
		{
			CxRALRepository repository = new CxRALRepository();
			repository.SetParameter("ConnectionString", ConnectionString);
			repository.SetParameter("UseCurrentFolder", "TRUE");
			repository.Open();
			return repository;
		}

		static CxRALProject FindProject(CxRALRepository repository)
		{
			// Single throws if there is no project named ProjectName or if there is more than one.
			return repository.Projects.Cast<CxRALProject>().Single(p => p.Name == ProjectName);
		}

		static CxRALRun FindRun(CxRALProject project, string name)
		{
			// Flattens the runs of every batch, so a run name must be unique across all batches of
			// the project.
			return project.FlowObjects.Cast<CxRALFlow>().SelectMany(b => b.FlowObjects.Cast<CxRALRun>()).Single(r => r.Name == name);
		}

		/// <summary>
		/// Opens the repository the way the engine does, hands its project to the test, and
		/// closes it again.
		/// </summary>
		void WithProject(Action<CxRALRepository, CxRALProject> test)
		{
			CxRALRepository repository = Open();
			try
			{
				// FindProject runs inside the try block, so the repository is closed even when the
				// project is missing or the test fails.
				test(repository, FindProject(repository));
			}
			finally
			{
				repository.Close();
			}
		}

		[Fact]
		public void ProjectIsReadBackWithItsRunsFieldsAndRules()
		{
			WithProject((repository, project) =>
			{
				// The engine's order matches the order in which BuildProject added the runs to the
				// batch.
				Assert.Equal(new[] { "People", "More people", "Renamed people", "No target" },
					project.FlowObjects.Cast<CxRALFlow>().Single().FlowObjects.Cast<CxRALRun>().Select(r => r.Name));
				CxRALRun run = FindRun(project, "People");
				Assert.Equal("people.csv", run.TargetRecordSet.PhysicalName);
				Assert.Equal(new[] { "ID", "NAME", "NOTE", "CODE", "COLOR" }, run.Fields.Cast<CxRALField>().Select(f => f.Name));
				// A field without a rule generates nulls; a template rule is written out with its
				// argument values.
				Assert.Equal(new[] { "AUTO_NUMBER()", "STR_RANDOM(5, 10)", "null", " ", "LKP('List colors', 'COLOR')" },
					run.Fields.Cast<CxRALField>().Select(f => f.Expression));
				Assert.Equal(10, run.RecordCount);
				Assert.Equal(5, run.CommitCount);
			});
		}

		[Theory]
		[InlineData("People", NxRALRunOperation.Insert, NxDeleteDataOnStart.All, true, false)]
		[InlineData("More people", NxRALRunOperation.Insert, NxDeleteDataOnStart.None, true, false)]
		[InlineData("Renamed people", NxRALRunOperation.Update, NxDeleteDataOnStart.None, true, true)]
		[InlineData("No target", NxRALRunOperation.Insert, NxDeleteDataOnStart.None, false, false)]
		public void RunSettingsAreMappedForTheEngine(string runName, NxRALRunOperation operation, NxDeleteDataOnStart deleteOnStart, bool create, bool drop)
		{
			WithProject((repository, project) =>
			{
				CxRALRun run = FindRun(project, runName);
				Assert.Equal(operation, run.Operation);
				Assert.Equal(deleteOnStart, run.TruncateOnStart);
				Assert.Equal(create, run.CreateTargetIfNotExists);
				Assert.Equal(drop, run.DropTargetIfExists);
			});
		}

		[Fact]
		public void ValidationReportsAFieldWithABlankRule()
		{
			WithProject((repository, project) =>
			{
				ExResourceMsg[] errors = project.ValidateAll("").Cast<CxEngineValidationResultRecord>()
					.SelectMany(r => r.Errors.Cast<ExResourceMsg>()).ToArray();
				// Single requires exactly one blank-rule error across all validation records.
				ExResourceMsg blank = errors.Single(e => e.MNE == "RAL_022");
				Assert.Contains("[People].[CODE]", blank.Message);
				Assert.Contains(errors, e => e.MNE == "RAL_017" && e.Message.Contains("[No target]"));
			});
		}

		static List<string> ReadRows(CxRALLookUp lookUp)
		{
			List<string> rows = new List<string>();
			// Reads the first column of each source row as a string, in the order the source
			// returns them.
			using (IDataReader reader = lookUp.Source.Source.OpenReader(0))
			{
				while (reader.Read()) rows.Add(Convert.ToString(reader[0]));
			}
			return rows;
		}

		[Theory]
		[InlineData("Dictionary colors", NxLookUpSourceType.SIMPLE_LIST, "black,white")]
		[InlineData("List colors", NxLookUpSourceType.SIMPLE_LIST, "ochre,umber,sienna")]
		[InlineData("File colors", NxLookUpSourceType.FILE, "red,green")]
		[InlineData("Table colors", NxLookUpSourceType.TABLE, "cyan,magenta")]
		[InlineData("Query colors", NxLookUpSourceType.QUERY, "magenta")]
		public void LookUpSourcesLoadTheirRows(string lookUpName, NxLookUpSourceType sourceType, string rows)
		{
			WithProject((repository, project) =>
			{
				CxRALLookUp lookUp = project.LookUps.Cast<CxRALLookUp>().Single(l => l.Name == lookUpName);
				Assert.Equal(sourceType, lookUp.SourceType);
				Assert.Equal(new[] { "COLOR" }, lookUp.Source.Fields.Cast<CxRALLookUpSourceField>().Select(f => f.Name));
				// Compared in order, so the expected string lists the rows in source order.
				Assert.Equal(rows.Split(','), ReadRows(lookUp));
			});
		}

		[Fact]
		public void WithoutAKeyTheRepositoryIsNotRegisteredAndShowsNothing()
		{
			WithProject((repository, project) =>
			{
				Assert.False(repository.IsRegistered);
				Assert.False(repository.IsPerformancePlugin);
			});
			CxRepository entities = OpenEntities();
			try
			{
				CxRepositoryApplication app = entities.Applications.Find("DataGenerator");
				CxProject project = (CxProject)entities.FindObjectByClass(app.Objects, "DGProjectsFolder").Objects[ProjectName];
				// The run named People in the project's first active batch.
				CxRepositoryObject run = project.BatchesFolder.ActiveObjects[0].Objects["People"];
				// The registration schema has nothing for an unregistered product.
				Assert.True(run.IsHidden);
				Assert.True(run.FindProperty("RecordCount").IsHidden);
				Assert.True(project.FindProperty("PseudoRandom").IsHidden);
				Assert.False(project.FindProperty("Name").IsHidden);
			}
			finally
			{
				entities.Dispose();
			}
		}

		[Fact]
		public void RunFieldFollowsItsStoredTemplateAndHasNoTypeWithoutATarget()
		{
			CxRepository entities = OpenEntities();
			try
			{
				CxProject project = (CxProject)entities.FindObjectByClass(entities.Applications.Find("DataGenerator").Objects, "DGProjectsFolder").Objects[ProjectName];
				CxRepositoryObject batch = project.BatchesFolder.ActiveObjects[0];
				CxRunField color = (CxRunField)((CxRun)batch.Objects["People"]).GetField("COLOR");
				Assert.Equal("LKP('List colors', 'COLOR')", color.Expression);
				// The stored template changes as undo or the property grid change it.
				color["TemplateExpression"] = "";
				Assert.Null(color.TemplateExpression);
				// A field added to a run without a target gets no data type.
				Assert.Null(((CxRunField)((CxRun)batch.Objects["No target"]).AddField("EXTRA")).DataType);
			}
			finally
			{
				entities.Dispose();
			}
		}
	}
}
