// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A key combination that clicks an item.
	/// </summary>
	public class BarShortcut
	{
		public BarShortcut(Keys key)
		{
			Key = key;
		}

		internal Keys Key { get; }
	}
}
