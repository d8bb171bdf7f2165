// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// Whether an item's links are shown.
	/// </summary>
	public enum BarItemVisibility
	{
		Always,
		Never
	}
}
