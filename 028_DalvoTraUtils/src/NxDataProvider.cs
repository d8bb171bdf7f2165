namespace DalvoTra.Utils
{
	/// <summary>
	/// OLE DB provider of an Oracle connection string: Oracle's own, set up for .NET, or Microsoft's.
	/// </summary>
	public enum NxDataProvider
	{
		DotNet = 0,
		Oracle = 1
	}
}
