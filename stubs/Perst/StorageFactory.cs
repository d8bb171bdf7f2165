// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// Creates storages.
	/// </summary>
	public class StorageFactory
	{
		static readonly StorageFactory m_Instance = new StorageFactory();

		public static StorageFactory Instance
		{
			get
			{
				return m_Instance;
			}
		}

		public Storage createStorage()
		{
			return new Storage();
		}
	}
}
