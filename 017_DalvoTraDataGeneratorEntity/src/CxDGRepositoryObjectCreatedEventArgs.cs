using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Carries the repository object the data generator has just created
	/// (DxDGRepositoryObjectCreatedEventHandler).
	/// </summary>
	public class CxDGRepositoryObjectCreatedEventArgs : CxDGEventArgs
	{
		public CxDGRepositoryObjectCreatedEventArgs(CxRepositoryObject obj)
		{
			m_Object = obj;
		}

		public CxRepositoryObject Object
		{ get { return m_Object; } }

		protected CxRepositoryObject m_Object;
	}
}
