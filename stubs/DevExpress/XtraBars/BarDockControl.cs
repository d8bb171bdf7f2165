// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// The designer's place for bars on one edge of the form. The manager docks the bars'
	/// tool strips on the form itself, so this control stays hidden and takes no room.
	/// </summary>
	public class BarDockControl : Control
	{
		public BarDockControl()
		{
			Visible = false;
		}
	}
}
