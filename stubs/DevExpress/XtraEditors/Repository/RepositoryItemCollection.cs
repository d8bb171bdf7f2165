// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// The items of a repository.
	/// </summary>
	public class RepositoryItemCollection : CollectionBase
	{
		public RepositoryItem this[int index]
		{
			get { return (RepositoryItem)List[index]; }
		}

		public void AddRange( RepositoryItem[] items )
		{
			foreach ( RepositoryItem item in items )
				List.Add( item );
		}
	}
}
