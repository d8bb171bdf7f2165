/*
 * Adds an abstract field level that only passes its descriptor to CxAbstractField.
 */
namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxAbstractNativeField.
	/// </summary>
	public abstract class CxAbstractNativeField : CxAbstractField
	{
		public CxAbstractNativeField(DalvoTra.Repository.CxRepositoryObjectDesc objDesc) : base (objDesc)
		{
		}
	}
}
