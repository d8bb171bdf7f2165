// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Dock windows of a manager, or those tabbed inside one dock window.
	/// </summary>
	public class BarDockWindows : CollectionBase
	{
		public BarDockWindow this[int index]
		{
			get { return (BarDockWindow)InnerList[index]; }
		}

		/// <summary>
		/// The window with the given name, or null.
		/// </summary>
		public BarDockWindow this[string name]
		{
			get
			{
				foreach (BarDockWindow window in InnerList)
					if (window.Name == name)
						return window;
				return null;
			}
		}

		public int Add(BarDockWindow window)
		{
			return InnerList.Add(window);
		}
	}
}
