// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Edge a bar or dock window is docked to; None floats. The values are those of
	/// <see cref="DockStyle"/>.
	/// </summary>
	public enum BarDockStyle
	{
		None = DockStyle.None,
		Top = DockStyle.Top,
		Bottom = DockStyle.Bottom,
		Left = DockStyle.Left,
		Right = DockStyle.Right
	}
}
