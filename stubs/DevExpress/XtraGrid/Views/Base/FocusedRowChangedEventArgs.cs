// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
	public delegate void FocusedRowChangedEventHandler( object sender, FocusedRowChangedEventArgs e );

	/// <summary>
	/// Tells that another row got the focus.
	/// </summary>
	public class FocusedRowChangedEventArgs : EventArgs
	{
	}
}
