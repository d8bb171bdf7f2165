// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// Base class of stored objects. An object gets its storage when it is made the storage's root.
	/// </summary>
	public class Persistent: IPersistent
	{
		internal Storage m_Storage;

		public Persistent()
		{
		}

		public virtual Storage Storage
		{
			get
			{
				return m_Storage;
			}
		}
	}
}
