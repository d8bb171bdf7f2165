// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Whether the text part of an editor can be typed into.
	/// </summary>
	public enum TextEditStyles
	{
		Standard,
		DisableTextEditor
	}
}
