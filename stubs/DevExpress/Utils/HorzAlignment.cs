// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.Utils
{
	/// <summary>
	/// Horizontal alignment of a style's text.
	/// </summary>
	public enum HorzAlignment
	{
		Default,
		Near,
		Center,
		Far
	}
}
