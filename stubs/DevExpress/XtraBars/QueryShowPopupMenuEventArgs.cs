// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Asked before a control's popup menu opens: Cancel keeps it closed.
	/// </summary>
	public class QueryShowPopupMenuEventArgs : CancelEventArgs
	{
		public QueryShowPopupMenuEventArgs(Point position)
		{
			Position = position;
		}

		/// <summary>
		/// Where the menu would open, in screen coordinates.
		/// </summary>
		public Point Position { get; }
	}
}
