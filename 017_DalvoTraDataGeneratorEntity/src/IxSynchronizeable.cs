/*
 * Synchronize contract; one overload takes a list for validation results.
 */
namespace DalvoTra.DataGenerator.Entity
{
	public interface IxSynchronizeable
	{
		bool Synchronize(System.Collections.IList validationResult);
		bool Synchronize();
	}
}
