// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// The file a storage is opened on.
	/// </summary>
	public interface IFile
	{
	}
}
