using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// The options object of an application: one object of the options class, whose property
	/// values are the options the application reads through GetOptionsPropertyValue and the
	/// console keeps among its settings (the registry), not in the repository.
	/// </summary>
	public class PrileRexOptions : CxRepositoryObject
	{
		public PrileRexOptions(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}

		/// <summary>
		/// Never stored: the application adds its options object at each first load, and an object
		/// that is not storable is neither saved nor counted as a change.
		/// </summary>
		protected override bool GetIsStorable()
		{
			return false;
		}
	}
}
