// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Where the check box sits in its cell.
	/// </summary>
	public enum CheckAlignStyles
	{
		Default,
		Center
	}
}
