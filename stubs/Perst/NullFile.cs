// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// A file that keeps nothing: a storage opened on it lives only in memory.
	/// </summary>
	public class NullFile: IFile
	{
	}
}
