// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Single-line text editor.
	/// </summary>
	public class TextEdit : TextBox
	{
	}
}
