namespace DalvoTra.Utils
{
	/// <summary>
	/// How a connection authenticates: with the user's Windows account or with a user name and password.
	/// </summary>
	public enum NxSqlAuthMode
	{
		None = 0, NxUnknown = None, Unknown = None,
		Windows = 1, Integrated = Windows, Win = Windows,
		Sql = 2, SqlServer = Sql, UserPassword = Sql, UserMode = Sql
	}
}
