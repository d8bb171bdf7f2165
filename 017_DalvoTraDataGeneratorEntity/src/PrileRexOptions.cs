using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// The options object of an application: one object of the options class, whose property
	/// values are the options the application reads through GetOptionsPropertyValue and the
	/// console keeps among its settings.
	/// </summary>
	public class PrileRexOptions : CxRepositoryObject
	{
		public PrileRexOptions(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}
	}
}
