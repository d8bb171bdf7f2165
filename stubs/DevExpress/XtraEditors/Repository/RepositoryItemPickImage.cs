// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// An image standing for the value of a grid cell; the grid draws the image of
	/// Properties.Items that holds the value.
	/// </summary>
	public class RepositoryItemPickImage : RepositoryItem
	{
		private PersistentPickImage m_Properties = new PersistentPickImage();

		public PersistentPickImage Properties
		{
			get { return m_Properties; }
		}
	}
}
