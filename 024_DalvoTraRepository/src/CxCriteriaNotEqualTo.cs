namespace DalvoTra.Repository
{
	/// <summary>
	/// Fits every object but the given one.
	/// </summary>
	public class CxCriteriaNotEqualTo : CxAbstractCriteria
	{
		protected CxRepositoryObject m_Object;

		public CxCriteriaNotEqualTo(CxAbstractCriteria inner, CxRepositoryObject obj) : base(inner)
		{
			m_Object = obj;
		}

		protected override bool GetIsFittable(CxRepositoryObject obj)
		{
			return obj != m_Object;
		}
	}
}
