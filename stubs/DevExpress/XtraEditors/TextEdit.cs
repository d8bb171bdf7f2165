// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Single-line text editor.
	/// </summary>
	public class TextEdit : BaseEdit
	{
		public TextEdit() : this( new PersistentTextEdit() )
		{
		}

		internal TextEdit( PersistentTextEdit properties ) : base( properties )
		{
		}

		public PersistentTextEdit Properties
		{
			get { return (PersistentTextEdit)BaseProperties; }
		}
	}
}
