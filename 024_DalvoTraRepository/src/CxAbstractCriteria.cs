namespace DalvoTra.Repository
{
	/// <summary>
	/// One link of a chain of object criteria. An object fits when it fits the inner criteria
	/// given to the constructor (if any) and this one; IsFittable matches DxIsFittableObject.
	/// </summary>
	public abstract class CxAbstractCriteria
	{
		protected CxAbstractCriteria m_Inner;

		protected CxAbstractCriteria(CxAbstractCriteria inner)
		{
			m_Inner = inner;
		}

		protected abstract bool GetIsFittable(CxRepositoryObject obj);

		public bool IsFittable(CxRepositoryObject obj)
		{
			return (m_Inner == null || m_Inner.IsFittable(obj)) && GetIsFittable(obj);
		}
	}
}
