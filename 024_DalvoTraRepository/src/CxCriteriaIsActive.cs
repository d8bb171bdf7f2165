/*
 * A criteria that fits an object only when its IsActive is true, with the inner criteria handed to
 * the base.
 */
namespace DalvoTra.Repository
{
	/// <summary>
	/// Fits active objects.
	/// </summary>
	public class CxCriteriaIsActive : CxAbstractCriteria
	{
		public CxCriteriaIsActive(CxAbstractCriteria inner) : base(inner)
		{
		}

		protected override bool GetIsFittable(CxRepositoryObject obj)
		{
			return obj.IsActive;
		}
	}
}
