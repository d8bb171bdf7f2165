/*
 * Writes rows through the file connection into CSV and fixed-length storages in a temporary
 * folder, reads them back, and also checks the demo connection, random sampling and a wrapped
 * modifier that works in parallel. Write creates the storage, pushes rows through Insert and
 * returns the file's raw text. Read and Open go back through readers, and Rows drains those
 * readers into item arrays. Open writes hand-made text first, so that readers meet layouts and
 * values the writer would not produce.
 */
using System;
using System.Data;
using System.IO;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.DemoProvider;
using DalvoTra.Data.File;
using DalvoTra.Data.Formating;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	public class DataTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, which
		/// Dispose deletes with all its files.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DataTests" + Guid.NewGuid().ToString("N"));
		private readonly CxFileConnection m_Files;

		public DataTests()
		{
			Directory.CreateDirectory(m_Folder);
			m_Files = new CxFileConnection(new CxSimpleMessager(), m_Folder);
		}

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}

		/// <summary>
		/// ID is 4 wide, NAME 6, and MADE as wide as its mask; with "yyyy-MM-dd" a fixed-length
		/// record is 4+6+10 = 20 characters.
		/// </summary>
		private static CxColumn[] Columns(string dateMask)
		{
			return new CxColumn[] {
				new CxColumn("ID", NxLogicalDataType.Integer, 4, 10, 0, false, null, null),
				new CxColumn("NAME", NxLogicalDataType.String, 6, 0, 0, true, null, null),
				new CxFormattedColumn("MADE", NxLogicalDataType.Datetime, dateMask.Length, 0, 0, true, null, null, dateMask) };
		}

		private static CxCSVFileInfo Csv(string quote, bool header)
		{
			return new CxCSVFileInfo("people.csv") { ColumnSeparator = ",", QuoteCharacter = quote, HasHeader = header };
		}

		/// <summary>
		/// Each row is copied into the inserter's current record before Process takes it.
		/// FinalCommit comes before Close, and the closed inserter is returned so that callers can
		/// check CommitedRows.
		/// </summary>
		private static IxStorageModifier Insert(CxAbstractConnection connection, string storage, CxColumn[] columns, object info, params object[][] rows)
		{
			IxStorageModifier inserter = connection.OpenInserter(storage, columns, info);
			foreach (object[] row in rows)
			{
				row.CopyTo(inserter.CurrentRecord, 0);
				inserter.Process();
			}
			inserter.FinalCommit(null);
			inserter.Close();
			return inserter;
		}

		/// <summary>
		/// The columns are set on the info as well as passed to CreateStorage, because Open and the
		/// readers take the layout from the info.
		/// </summary>
		private string Write(CxAbstractFileInfo info, CxColumn[] columns, params object[][] rows)
		{
			info.Columns = columns;
			m_Files.CreateStorage(info.FileName, columns, null, info);
			Assert.Equal(rows.Length, Insert(m_Files, info.FileName, columns, info, rows).CommitedRows);
			return System.IO.File.ReadAllText(Path.Combine(m_Folder, info.FileName));
		}

		private object[][] Read(CxAbstractFileInfo info, CxColumn[] columns)
		{
			return Rows(m_Files.OpenReader(info.FileName, columns, 0, info));
		}

		/// <summary>
		/// The columns go only into info.Columns; OpenStorageReader is given no column list of its
		/// own, so a null here leaves the reader to work out the layout from the text.
		/// </summary>
		private IDataReader Open(CxAbstractFileInfo info, CxColumn[] columns, string text)
		{
			info.Columns = columns;
			System.IO.File.WriteAllText(Path.Combine(m_Folder, info.FileName), text);
			return m_Files.OpenStorageReader(info.FileName, 0, info);
		}

		/// <summary>
		/// The reader is closed only after GetDataTable has drained it.
		/// </summary>
		private static object[][] Rows(IDataReader reader)
		{
			DataTable table = CxDataUtils.GetDataTable(reader);
			reader.Close();
			return Array.ConvertAll(table.Select(), row => row.ItemArray);
		}

		[Fact]
		public void CsvFileIsWrittenAndReadBack()
		{
			CxCSVFileInfo info = Csv("\"", true);
			CxColumn[] columns = Columns("yyyy-MM-dd HH:mm");
			string text = Write(info, columns, new object[] { 1, "Smith, \"J\"", new DateTime(2020, 1, 2, 3, 4, 0) }, new object[] { 22, null, null });
			// Every value is quoted and inner quotes are doubled; the null NAME and MADE become
			// empty quoted fields.
			Assert.Equal("\"ID\",\"NAME\",\"MADE\"\r\n\"1\",\"Smith, \"\"J\"\"\",\"2020-01-02 03:04\"\r\n\"22\",\"\",\"\"\r\n", text);
			object[][] rows = Read(info, columns);
			// The integer comes back as a long, and the empty fields come back as DBNull.
			Assert.Equal(new object[] { 1L, "Smith, \"J\"", new DateTime(2020, 1, 2, 3, 4, 0) }, rows[0]);
			Assert.Equal(new object[] { 22L, DBNull.Value, DBNull.Value }, rows[1]);
		}

		[Theory]
		[InlineData("\"")]
		[InlineData("\"\"")]
		[InlineData("a\"\"b")]
		[InlineData("\"x,\r\n\"")]
		public void CsvQuotedValueKeepsItsQuotesAndSeparators(string value)
		{
			CxCSVFileInfo info = Csv("\"", true);
			Write(info, Columns("yyyy"), new object[] { 1, value, null });
			Assert.Equal(value, Read(info, Columns("yyyy"))[0][1]);
		}

		[Fact]
		public void CsvWithoutQuoteOrHeaderHoldsTheBareValues()
		{
			CxCSVFileInfo info = Csv("", false);
			info.NullReplace = "NULL";
			// With no quote character the values are written bare, and the null is written as the
			// NullReplace text.
			Assert.Equal("7,x y,NULL\r\n", Write(info, Columns("yyyy"), new object[] { 7, "x y", null }));
			Assert.Equal(new object[] { 7L, "x y", DBNull.Value }, Read(info, Columns("yyyy"))[0]);
			// Without columns, the first line gives the column count and is read as a row too.
			object[][] rows = Rows(Open(Csv("", false), null, ",b\r\nc,d\r\n"));
			Assert.Equal(2, rows.Length);
			Assert.Equal(new object[] { DBNull.Value, "b" }, rows[0]);
			// An empty line between rows or at the end is skipped.
			Assert.Equal(2, Rows(Open(info, Columns("yyyy"), "1,a,2001\r\n\r\n2,b,2002\r\n\r\n")).Length);
		}

		[Fact]
		public void CsvInserterEndsAnOpenLastLineBeforeAppending()
		{
			CxCSVFileInfo info = Csv("", false);
			Open(info, Columns("yyyy"), "1,a,2001").Close();
			Insert(m_Files, info.FileName, Columns("yyyy"), info, new object[] { 2, "b", null });
			// The existing file has no line end after its last row, so the inserter writes CRLF
			// first; without it, the new row would be glued onto "2001".
			Assert.Equal("1,a,2001\r\n2,b,\r\n", System.IO.File.ReadAllText(Path.Combine(m_Folder, info.FileName)));
		}

		[Theory]
		[InlineData(NxFileFieldAlignment.Left, ' ', "ID  NAME  MADE      \r\n1   Smith 2020-01-02\r\n22  Alexan          \r\n", "Alexan")]
		[InlineData(NxFileFieldAlignment.Right, '_', "__ID__NAME______MADE\r\n___1_Smith2020-01-02\r\n__22xander__________\r\n", "xander")]
		public void FixedLengthFileIsWrittenAndReadBack(NxFileFieldAlignment alignment, char padding, string expected, string cut)
		{
			CxFixedLengthFileInfo info = new CxFixedLengthFileInfo("people.txt") { Alingment = alignment, PaddingCharacter = padding, HasHeader = true };
			CxColumn[] columns = Columns("yyyy-MM-dd");
			// Left alignment pads after the value and right alignment pads before it. "Alexander"
			// is cut to NAME's 6 characters, keeping the first six (Alexan) or the last six
			// (xander), which is the cut argument.
			Assert.Equal(expected, Write(info, columns, new object[] { 1, "Smith", new DateTime(2020, 1, 2) }, new object[] { 22, "Alexander", null }));
			object[][] rows = Read(info, columns);
			Assert.Equal(new object[] { 1L, "Smith", new DateTime(2020, 1, 2) }, rows[0]);
			Assert.Equal(new object[] { 22L, cut, DBNull.Value }, rows[1]);
		}

		[Theory]
		[InlineData(false, "2,b,\r\n1,a\r\n", "WRITER_021")]
		[InlineData(false, "2,b,\r\n1,a,,x\r\n", "WRITER_023")]
		[InlineData(true, "1   Smith 2020-01", "WRITER_028")]
		[InlineData(true, "1   Smith 2020-01-02|2   Jones 2020-01-03", "WRITER_029")]
		public void RowOfAnotherLayoutIsRefused(bool fixedLength, string text, string error)
		{
			CxAbstractFileInfo info = fixedLength ? (CxAbstractFileInfo)new CxFixedLengthFileInfo("people.txt") : Csv("", false);
			IDataReader reader = Open(info, Columns("yyyy-MM-dd"), text);
			// Each text holds a row that breaks the layout: a CSV row with too few or too many
			// fields, or a fixed-length record that is too short or runs on. The failure surfaces
			// while reading, and the test matches the exception's MNE.
			Assert.Equal(error, Assert.Throws<ExResourceMsg>(() => { while (reader.Read()) { } }).MNE);
			reader.Close();
		}

		private static string Ids(CxAbstractConnection connection)
		{
			return string.Join(";", Array.ConvertAll(Rows(connection.OpenStorageReader("T", 0, null)), row => row[0]));
		}

		[Fact]
		public void DemoConnectionKeepsInsertedRowsPerConnection()
		{
			DataTable original = new DataTable();
			original.Columns.Add("ID", typeof(int));
			original.Rows.Add(1);
			CxDataTableConnection source = new CxDataTableConnection(new CxSimpleMessager(), original);
			string id = Guid.NewGuid().ToString("N");
			// The first and second connections have different ids. second wraps a clone of the
			// source, and first.Clone() keeps first's id.
			CxDemoConnection first = new CxDemoConnection(id, source), second = new CxDemoConnection(id + "-2", source.Clone());
			CxColumn[] columns = { new CxColumn("ID", NxLogicalDataType.Integer, 0, 10, 0, false, null, null) };
			try
			{
				Insert(first, "T", columns, null, new object[] { 2 });
				Insert(second, "T", columns, null, new object[] { 3 });
				Insert(first.Clone(), "T", columns, null, new object[] { 4 });
				// Each connection id starts from the original rows, which the inserts leave as they were.
				Assert.Equal("1;2;4", Ids(first));
				Assert.Equal("1;3", Ids(second));
				Assert.Equal("1", Ids(source));
			}
			finally
			{
				// The demo connections keep rows in their own directories, which are removed even
				// when an assertion fails.
				first.DeleteConnectionDirectory();
				second.DeleteConnectionDirectory();
			}
		}

		private static CxColumn[] Masked()
		{
			return new CxColumn[] {
				new CxFormattedColumn("AMOUNT", NxLogicalDataType.Decimal, 12, 10, 2, true, null, null, "999.999,9999..."),
				new CxFormattedColumn("MADE", NxLogicalDataType.Datetime, 16, 0, 0, true, null, null, "dd.MM.yyyy HH:mm") };
		}

		[Fact]
		public void DatesAndNumbersAreWrittenInTheirMasks()
		{
			CxCSVFileInfo info = Csv("\"", true);
			// The decimal is written with a comma and no group separators, so -1234.75 becomes
			// "-1234,75". The seconds fall outside the date mask and are dropped.
			string text = Write(info, Masked(), new object[] { -1234.75m, new DateTime(2021, 3, 9, 17, 5, 30) });
			Assert.Equal("\"AMOUNT\",\"MADE\"\r\n\"-1234,75\",\"09.03.2021 17:05\"\r\n", text);
			// Because the mask drops seconds, 17:05:30 reads back as 17:05:00.
			Assert.Equal(new object[] { -1234.75m, new DateTime(2021, 3, 9, 17, 5, 0) }, Read(info, Masked())[0]);
		}

		[Theory]
		[InlineData("\"1\",\"2021-03-09 17:05\"", "WRITER_040")]
		[InlineData("\"1,2,3\",\"09.03.2021 17:05\"", "WRITER_038")]
		public void ReaderTakesGroupSeparatorsButNoValueOutsideTheMask(string line, string error)
		{
			// The first line passes even with dots as group separators and a leading space before
			// the date; the second line breaks a mask in one of its fields.
			IDataReader reader = Open(Csv("\"", false), Masked(), "\"1.234.567,5\",\" 09.03.2021 17:05\"\r\n" + line);
			Assert.True(reader.Read());
			Assert.Equal(new object[] { 1234567.5, new DateTime(2021, 3, 9, 17, 5, 0) }, new object[] { reader[0], reader[1] });
			Assert.Equal(error, Assert.Throws<ExResourceMsg>(() => reader.Read()).MNE);
			reader.Close();
		}

		[Fact]
		public void RandomSampleDoesNotAlwaysKeepTheLastRow()
		{
			DataTable table = new DataTable();
			table.Columns.Add("ID", typeof(int));
			for (int i = 1; i <= 100; i++) table.Rows.Add(i);
			// A fixed seed makes the 20 draws of one row out of 100 repeatable, so the count of
			// runs that pick row 100 is the same on every run.
			Random random = new Random(1);
			int last = 0;
			for (int k = 0; k < 20; k++)
			{
				CxRandomReader reader = new CxRandomReader(table.CreateDataReader(), 1, random);
				reader.Read();
				if ((int)reader[0] == 100) last++;
			}
			Assert.True(last < 20);
		}

		/// <summary>
		/// A modifier that takes a while over each row, as a database does.
		/// </summary>
		private class SlowModifier : IxStorageModifier
		{
			public int Processed, AtCommit = -1;
			public string StorageName { get { return "T"; } }
			public CxColumn[] AffectedColumns { get { return new CxColumn[0]; } }
			public object[] CurrentRecord { get; } = new object[1];
			public int ProcessedRows { get { return Processed; } }
			public int CommitedRows { get { return AtCommit; } }
			public int Timeout { get; set; }
			public CxAbstractConnection Connection { get { return null; } }
			public void Close() { }
			/// <summary>
			/// The 300 ms sleep leaves time for a commit to start before the row is counted.
			/// </summary>
			public void Process() { System.Threading.Thread.Sleep(300); Processed++; }
			public void Commit(CxWriterProgress progress) { AtCommit = Processed; }
			public void FinalCommit(CxWriterProgress progress) { Commit(progress); }
			public void WaitCommit() { }
			public void WaitCommit(int timeOut) { }
			public void RollBack() { }
		}

		[Fact]
		public void ParallelInsertCommitsTheLastRowToo()
		{
			SlowModifier slow = new SlowModifier();
			// The wrapper type is reached through reflection, and the slow modifier is passed to
			// its constructor.
			IxStorageModifier parallel = (IxStorageModifier)Activator.CreateInstance(typeof(CxColumn).Assembly.GetType("DalvoTra.Data.CxThreadModifier"), slow);
			parallel.Process();
			parallel.FinalCommit(null);
			parallel.Close();
			// 1 means FinalCommit waited for the single processed row; a commit that ran before
			// the wrapped Process finished would record 0.
			Assert.Equal(1, slow.AtCommit);
		}
	}
}
