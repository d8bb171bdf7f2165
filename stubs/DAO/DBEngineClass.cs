// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
using System;

namespace dao
{
	/// <summary>
	/// The engine's COM class. The Jet engine is a Windows COM server that can't be had here,
	/// so creating it fails, as it does on a Windows machine where DAO is not registered.
	/// </summary>
	public class DBEngineClass : DBEngine
	{
		public const string NOT_SUPPORTED_TEXT =
			"DAO (the Microsoft Jet database engine) is not available: creating or opening an Access (.mdb) database needs Windows with the Jet engine.";

		public DBEngineClass()
		{
			throw new NotSupportedException(NOT_SUPPORTED_TEXT);
		}

		public Database CreateDatabase(string Name, string Locale, object Option)
		{
			throw new NotSupportedException(NOT_SUPPORTED_TEXT);
		}

		public Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect)
		{
			throw new NotSupportedException(NOT_SUPPORTED_TEXT);
		}
	}
}
