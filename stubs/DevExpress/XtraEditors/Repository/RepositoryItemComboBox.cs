// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of the combo boxes a grid opens in its cells.
	/// </summary>
	public class RepositoryItemComboBox : RepositoryItemButtonEdit
	{
		public RepositoryItemComboBox() : base( new PersistentComboBox() )
		{
		}

		public new PersistentComboBox Properties
		{
			get { return (PersistentComboBox)base.Properties; }
		}

		internal override BaseEdit CreateEditor()
		{
			return new ComboBox( Properties );
		}
	}
}
