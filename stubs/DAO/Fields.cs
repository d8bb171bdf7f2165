// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
namespace dao
{
	/// <summary>
	/// The fields of a table definition.
	/// </summary>
	public interface Fields
	{
		Field this[object Item]
		{
			get;
		}
	}
}
