// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A docked tool window and the layout the form saves and restores for it: where it docks,
	/// its sizes, whether it shows, and the windows tabbed inside it.
	/// </summary>
	public class BarDockWindow : Panel
	{
		private bool m_DockWindowVisible = true;

		public BarDockStyle DockStyle { get; set; }

		public int DockRow { get; set; }

		public int DockCol { get; set; }

		public Size DockedSize { get; set; }

		public Point FloatLocation { get; set; }

		public Size FloatSize { get; set; }

		public bool DockWindowVisible
		{
			get { return m_DockWindowVisible; }
			set { m_DockWindowVisible = Visible = value; }
		}

		/// <summary>
		/// The windows tabbed inside this one.
		/// </summary>
		public BarDockWindows InnerWindows { get; } = new BarDockWindows();

		/// <summary>
		/// Index of the inner window on top; -1 for none.
		/// </summary>
		public int SelectedInnerWindowIndex { get; set; } = -1;

		public BarDockWindow SelectedInnerWindow
		{
			get
			{
				int index = SelectedInnerWindowIndex;
				return index >= 0 && index < InnerWindows.Count ? InnerWindows[index] : null;
			}
		}
	}
}
