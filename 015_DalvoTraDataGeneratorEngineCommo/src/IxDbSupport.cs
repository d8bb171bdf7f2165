/*
 * Lets an object expose a CxDbSupport instance that can be both read and replaced.
 */
namespace DalvoTra.DataGenerator.Engine.Common
{
	public interface IxDbSupport
	{
		CxDbSupport DbSupport
		{
			get;
			set;
		}
	}
}
