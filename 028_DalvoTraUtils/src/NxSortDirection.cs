/*
 * Asc and Desc share the values of Ascending and Descending.
 */
namespace DalvoTra.Utils
{
	public enum NxSortDirection
	{
		Ascending = 0, Asc = Ascending,
		Descending = 1, Desc = Descending
	}
}
