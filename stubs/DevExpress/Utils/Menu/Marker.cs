// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.Utils.Menu
{
	/// <summary>
	/// Makes the namespace, which the code imports and takes nothing from, exist.
	/// </summary>
	internal class Marker
	{
	}
}
