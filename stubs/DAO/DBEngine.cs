// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
using System.Runtime.InteropServices;

namespace dao
{
	/// <summary>
	/// The Jet database engine, which creates and opens Access (.mdb) files.
	/// </summary>
	[ComImport, Guid("00000021-0000-0010-8000-00AA006D2EA4"), CoClass(typeof(DBEngineClass))]
	public interface DBEngine
	{
		/// <summary>
		/// Creates a new database file with the given locale (and password) and opens it.
		/// </summary>
		Database CreateDatabase(string Name, string Locale, object Option);

		/// <summary>
		/// Opens an existing database file.
		/// </summary>
		Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect);
	}
}
