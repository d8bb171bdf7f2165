namespace DalvoTra.Repository
{
	/// <summary>
	/// Error of a repository action. The message is preceded by the action code.
	/// </summary>
	public class ExRepositoryActionException : ExRepositoryException
	{
		protected CxRepositoryAction m_Action;

		public ExRepositoryActionException(CxRepositoryAction action, string errorMessage)
			: base((action != null ? "Action \"" + action.Code + "\":\r\n" : "") + errorMessage)
		{
			m_Action = action;
		}

		public CxRepositoryAction Action
		{
			get { return m_Action; }
		}
	}
}
