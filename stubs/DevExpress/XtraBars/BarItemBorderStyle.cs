// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// Border drawn around an item on its bar.
	/// </summary>
	public enum BarItemBorderStyle
	{
		Single
	}
}
