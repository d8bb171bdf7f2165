// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// An object that a storage can hold.
	/// </summary>
	public interface IPersistent
	{
		/// <summary>
		/// The storage the object belongs to, or null while it belongs to none.
		/// </summary>
		Storage Storage
		{
			get;
		}
	}
}
