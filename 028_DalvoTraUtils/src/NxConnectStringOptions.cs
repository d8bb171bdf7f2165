using System;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Options of the connection strings CxSqlUtils and CxOleDbUtils build.
	/// </summary>
	[Flags]
	public enum NxConnectStringOptions
	{
		None = 0, Group_None = None,
		// No "Provider=" key: the string is for a .NET provider rather than OLE DB.
		NoProvider = 1,
		// "Initial Catalog=" is written even when the database is empty.
		WithCatalog = 2
	}
}
