/*
 * Passes the affected repository object and message to the base exception, giving exclusive-lock
 * failures their own type.
 */
namespace DalvoTra.Repository
{
	public class ExExclusiveLockException : ExBaseRepositoryObjectException
	{
		public ExExclusiveLockException(CxRepositoryObject obj, string errorMessage) : base(obj, errorMessage)
		{
		}
	}//public class ExExclusiveLockException
}
