/*
 * Names the supported repository types; Access is numbered 0.
 */
namespace DalvoTra.DataGenerator.DGC
{
	public enum NxRepositoryType
	{
		Access = 0,
		MSSql2000,
		MSSql2005
	}

}
