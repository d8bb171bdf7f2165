// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// Thrown to stop the handling of a user action without showing an error.
	/// </summary>
	public class HideException : Exception
	{
	}
}
