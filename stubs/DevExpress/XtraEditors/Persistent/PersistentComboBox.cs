// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a combo box: its list.
	/// </summary>
	public class PersistentComboBox : PersistentButtonEdit
	{
		private ComboBoxItemCollection m_Items = new ComboBoxItemCollection();

		public ComboBoxItemCollection Items
		{
			get { return m_Items; }
		}

		/// <summary>
		/// The list is read each time it drops down, so changes need no locking.
		/// </summary>
		public void BeginUpdate()
		{
		}

		public void EndUpdate()
		{
		}
	}
}
