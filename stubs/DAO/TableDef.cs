// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
namespace dao
{
	/// <summary>
	/// The definition of one table.
	/// </summary>
	public interface TableDef
	{
		/// <summary>
		/// The table's fields, by name.
		/// </summary>
		Fields Fields
		{
			get;
		}
	}
}
