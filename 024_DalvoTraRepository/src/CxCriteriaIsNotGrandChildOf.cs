namespace DalvoTra.Repository
{
	/// <summary>
	/// Fits objects that are not descendants of the given one.
	/// </summary>
	public class CxCriteriaIsNotGrandChildOf : CxAbstractCriteria
	{
		protected CxRepositoryObject m_Object;

		public CxCriteriaIsNotGrandChildOf(CxAbstractCriteria inner, CxRepositoryObject obj) : base(inner)
		{
			m_Object = obj;
		}

		protected override bool GetIsFittable(CxRepositoryObject obj)
		{
			return !obj.IsChildOf(m_Object);
		}
	}
}
