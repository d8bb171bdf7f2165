// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid
{
	public delegate void SelectionChangedEventHandler( object sender, SelectionChangedEventArgs e );

	/// <summary>
	/// Tells that the selected rows of a view changed.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
	}
}
