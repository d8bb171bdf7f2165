// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// How a button behaves when clicked: an ordinary button, or one that toggles its Down state.
	/// </summary>
	public enum BarButtonStyle
	{
		Default,
		Check
	}
}
