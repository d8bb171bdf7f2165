namespace DalvoTra.Repository
{
	/// <summary>
	/// Fits objects changed since they were loaded (update state Modified).
	/// </summary>
	public class CxCriteriaModifiedState : CxAbstractCriteria
	{
		public CxCriteriaModifiedState(CxAbstractCriteria inner) : base(inner)
		{
		}

		protected override bool GetIsFittable(CxRepositoryObject obj)
		{
			return obj.UpdateState == NxRepositoryObjectUpdateState.Modified;
		}
	}
}
