namespace DalvoTra.Repository
{
	/// <summary>
	/// General error of a repository object. The message is preceded by the object's class code
	/// and name.
	/// </summary>
	public class ExRepositoryObjectException : ExBaseRepositoryObjectException
	{
		public ExRepositoryObjectException(CxRepositoryObject obj, string errorMessage)
			: base(obj, ComposeObjectInfo(obj) + ":\r\n" + errorMessage)
		{
		}
	}
}
