// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.Utils
{
	/// <summary>
	/// Vertical alignment of a style's text.
	/// </summary>
	public enum VertAlignment
	{
		Default,
		Near,
		Center
	}
}
