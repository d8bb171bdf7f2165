// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// The one edge a bar is held to; left at 0, a bar is held to none. A bar held to the top
	/// edge and docked there is the form's main menu, one held to the bottom the status bar.
	/// </summary>
	public enum BarCanDockStyle
	{
		Top = 1,
		Bottom = 2
	}
}
