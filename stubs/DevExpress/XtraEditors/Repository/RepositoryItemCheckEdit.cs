// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// A check box in a grid cell; the grid draws it and toggles the cell between
	/// Properties.ValueChecked and ValueUnchecked.
	/// </summary>
	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private PersistentCheckEdit m_Properties = new PersistentCheckEdit();

		public PersistentCheckEdit Properties
		{
			get { return m_Properties; }
		}
	}
}
