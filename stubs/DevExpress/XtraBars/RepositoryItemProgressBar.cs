// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of a progress bar editor; a bar edit item with it shows a progress bar.
	/// </summary>
	public class RepositoryItemProgressBar : RepositoryItem
	{
		public PersistentProgressBar Properties { get; } = new PersistentProgressBar();
	}
}
