// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
namespace dao
{
	/// <summary>
	/// An open Access database.
	/// </summary>
	public interface Database
	{
		/// <summary>
		/// The table definitions, by name.
		/// </summary>
		TableDefs TableDefs
		{
			get;
		}

		void Close();
	}
}
