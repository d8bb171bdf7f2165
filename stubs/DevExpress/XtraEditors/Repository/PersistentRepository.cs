// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Holds the repository items the grids and bars of a form name for their editors.
	/// </summary>
	public class PersistentRepository : Component
	{
		private RepositoryItemCollection m_Items = new RepositoryItemCollection();

		public RepositoryItemCollection Items
		{
			get { return m_Items; }
		}
	}
}
