// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Tells which bar item was clicked.
	/// </summary>
	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; }
	}
}
