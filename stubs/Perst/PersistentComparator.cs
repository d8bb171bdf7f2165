// Stand-in for the Perst object database, in memory.
namespace Perst
{
	/// <summary>
	/// Orders the members of a SortedCollection, and places them against a search key.
	/// </summary>
	public abstract class PersistentComparator: Persistent
	{
		/// <summary>
		/// Negative, zero or positive as m1 sorts before, with or after m2.
		/// </summary>
		public abstract int compareMembers(IPersistent m1, IPersistent m2);

		/// <summary>
		/// Negative, zero or positive as the member sorts before, with or after the key.
		/// </summary>
		public abstract int compareMemberWithKey(IPersistent mbr, object key);
	}
}
