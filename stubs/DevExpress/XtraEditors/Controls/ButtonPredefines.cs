// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// What an editor button shows and does.
	/// </summary>
	public enum ButtonPredefines
	{
		Ellipsis,
		Combo,
		Glyph
	}
}
