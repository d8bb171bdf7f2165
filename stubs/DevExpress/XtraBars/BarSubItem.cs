// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A sub-menu: its links drop down from it, in a menu or from a toolbar button.
	/// </summary>
	public class BarSubItem : BarItem
	{
		internal override ToolStripItem CreateView(bool inMenu)
		{
			ToolStripDropDownItem view = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
			view.DropDownItems.AddRange(Render(true));
			return view;
		}
	}
}
