/*
 * Two repository lock kinds, project and match, stored as 0 and 1.
 */
namespace DalvoTra.SoftMatch.Engine.RAL
{
	public enum NxRepositoryLockType
	{
		Project = 0,
		Match = 1
	}
}
