// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// Handler asked before a control's popup menu opens.
	/// </summary>
	public delegate void QueryShowPopupMenuEventHandler(object sender, QueryShowPopupMenuEventArgs e);
}
