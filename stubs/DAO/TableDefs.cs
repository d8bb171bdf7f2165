// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
namespace dao
{
	/// <summary>
	/// The table definitions of a database.
	/// </summary>
	public interface TableDefs
	{
		TableDef this[object Item]
		{
			get;
		}
	}
}
