// Stand-in for the DAO COM library (Microsoft Jet/Access engine).
namespace dao
{
	/// <summary>
	/// One field of a table definition.
	/// </summary>
	public interface Field
	{
		/// <summary>
		/// The expression that gives a new row's value.
		/// </summary>
		object DefaultValue
		{
			get;
			set;
		}

		/// <summary>
		/// The expression a value must satisfy.
		/// </summary>
		string ValidationRule
		{
			get;
			set;
		}
	}
}
