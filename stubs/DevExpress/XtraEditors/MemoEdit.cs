// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Multi-line text editor.
	/// </summary>
	public class MemoEdit : TextEdit
	{
		public MemoEdit() : base( new PersistentMemoEdit() )
		{
		}

		public new PersistentMemoEdit Properties
		{
			get { return (PersistentMemoEdit)BaseProperties; }
		}
	}
}
