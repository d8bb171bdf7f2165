// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// Handler of a bar item's click.
	/// </summary>
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
}
