using System;
using System.Data;
using System.IO;
using System.Linq;
using DalvoTra.LookUpLibrary;
using DalvoTra.LookUpLibrary.FileBTreeImpl;
using DalvoTra.LookUpLibrary.PerstImpl;
using Xunit;

namespace DalvoTra.Tests
{
	/// <summary>
	/// Look-up storages as the engine uses them (CxSimpleImplLookUp: a cached look-up gets the
	/// Perst form, the others the file B-tree form; IS_UNIQUE_VALUE gets CxIsUniqueStorage).
	/// </summary>
	public class LookUpLibraryTests: IDisposable
	{
		static readonly string[] Cities = { "Paris", "Oslo", "Rome", "Lima", "Kyiv" };

		readonly string m_TempDirectory = Path.Combine(Path.GetTempPath(), "lookup-" + Guid.NewGuid().ToString("N"));

		public LookUpLibraryTests()
		{
			Directory.CreateDirectory(m_TempDirectory);
		}

		public void Dispose()
		{
			Directory.Delete(m_TempDirectory, true);
		}

		/// <summary>
		/// Rows (ID, NAME, CITY) = (i, "N" + i, Cities[i % 5]).
		/// </summary>
		static IDataReader Rows(int count)
		{
			DataTable table = new DataTable();
			table.Columns.Add("ID", typeof(int));
			table.Columns.Add("NAME", typeof(string));
			table.Columns.Add("CITY", typeof(string));
			for (int i = 0; i < count; i++)
			{
				table.Rows.Add(i, "N" + i, Cities[i % Cities.Length]);
			}
			return table.CreateDataReader();
		}

		/// <summary>
		/// Filter from (column index, value) pairs.
		/// </summary>
		static CxLookUpParameter[] Filter(params object[] pairs)
		{
			return Enumerable.Range(0, pairs.Length / 2)
				.Select(i => new CxLookUpParameter((int) pairs[2 * i], pairs[2 * i + 1])).ToArray();
		}

		static int[] Ids(CxAbstractLookUpRecordAccessor rows)
		{
			return Enumerable.Range(0, rows.Length).Select(i => (int) rows[i][0]).ToArray();
		}

		static int[] IdsWhere(int count, Func<int, bool> predicate)
		{
			return Enumerable.Range(0, count).Where(predicate).ToArray();
		}

		[Fact]
		public void FileBTreeStorageFindsRowsByKey()
		{
			// 3000 rows fill many B-tree pages, and each city's keys run across several leaves.
			CxLookUpStorage storage = new CxLookUpStorage(Rows(3000), 1048576 * 1000, m_TempDirectory);
			try
			{
				Assert.Equal(3000, storage.Length);
				// The first filter on a column scans the rows and builds its tree; later ones search it.
				Assert.Equal(IdsWhere(3000, i => i % 5 == 2), Ids(storage.ApplyFilter(Filter(2, "Rome"))));
				Assert.Equal(IdsWhere(3000, i => i % 5 == 2), Ids(storage.ApplyFilter(Filter(2, "Rome"))));
				Assert.Equal(IdsWhere(3000, i => i % 5 == 4), Ids(storage.ApplyFilter(Filter(2, "Kyiv"))));
				Assert.Equal(0, storage.ApplyFilter(Filter(2, "Bern")).Length);

				// A tree on (ID, CITY) also answers a filter on ID alone, through its leading chunk.
				Assert.Equal(new[] { 7 }, Ids(storage.ApplyFilter(Filter(2, "Rome", 0, 7))));
				Assert.Empty(Ids(storage.ApplyFilter(Filter(0, 7, 2, "Oslo"))));
				CxAbstractLookUpRecordAccessor row = storage.ApplyFilter(Filter(0, 1234));
				Assert.Equal(new object[] { 1234, "N1234", "Kyiv" }, row[0]);
				Assert.Equal(1, row.Length);
			}
			finally
			{
				storage.Close();
			}
		}

		[Fact]
		public void PerstStorageFindsRowsByKey()
		{
			CxLookUpStorageImpl storage = new CxLookUpStorageImpl(Rows(500));
			try
			{
				Assert.Equal(500, storage.Length);
				Assert.Equal(IdsWhere(500, i => i % 5 == 1), Ids(storage.ApplyFilter(Filter(2, "Oslo"))));
				CxAbstractLookUpRecordAccessor row = storage.ApplyFilter(Filter(0, 42));
				Assert.Equal(new object[] { 42, "N42", "Rome" }, row[0]);
				Assert.Equal(1, row.Length);
				Assert.Equal(0, storage.ApplyFilter(Filter(2, "Bern")).Length);
			}
			finally
			{
				storage.Close();
			}
		}

		[Fact]
		public void IsUniqueStorageComparesWholeValuesBeyondTheirKey()
		{
			// A string's key holds its length and first 60 bytes: these two share it.
			string a = new string('x', 40) + "a";
			string b = new string('x', 40) + "b";
			using (CxIsUniqueStorage values = new CxIsUniqueStorage(typeof(string), m_TempDirectory))
			{
				values.Add(a);
				Assert.True(values.Contains(a));
				Assert.False(values.Contains(b));
				values.Add(b);
				values.Add(null);
				Assert.True(values.Contains(b));
				Assert.True(values.Contains(null));
				Assert.False(values.Contains(""));
			}
		}
	}
}
