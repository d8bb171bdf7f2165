namespace DalvoTra.Repository
{
	/// <summary>
	/// Fits objects in the given update state.
	/// </summary>
	public class CxCriteriaUpdateState : CxAbstractCriteria
	{
		protected NxRepositoryObjectUpdateState m_State;

		public CxCriteriaUpdateState(CxAbstractCriteria inner, NxRepositoryObjectUpdateState state) : base(inner)
		{
			m_State = state;
		}

		protected override bool GetIsFittable(CxRepositoryObject obj)
		{
			return obj.UpdateState == m_State;
		}
	}
}
