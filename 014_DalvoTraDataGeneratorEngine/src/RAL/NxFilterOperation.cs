using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Vector of filter operators.
	/// </summary>
	public enum NxFilterOperation
	{
		/// <summary>
		/// Equal
		/// </summary>
		Egual = 0,
		/// <summary>
		/// More
		/// </summary>
		More = 1,
		/// <summary>
		/// Less
		/// </summary>
		Less = 2,
		/// <summary>
		/// More or equal
		/// </summary>
		MoreOrEqual = 3,
		/// <summary>
		/// Less or equal
		/// </summary>
		LessOrEqual = 4
	}

}
