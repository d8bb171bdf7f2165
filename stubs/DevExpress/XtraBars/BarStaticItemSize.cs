// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// Sizing of a static item; left at 0, the item is as wide as its caption (or its Width).
	/// Spring takes the room the other items leave.
	/// </summary>
	public enum BarStaticItemSize
	{
		Spring = 1
	}
}
