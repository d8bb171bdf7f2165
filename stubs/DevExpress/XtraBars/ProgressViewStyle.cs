// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// How a progress bar is drawn: Solid is a continuous bar.
	/// </summary>
	public enum ProgressViewStyle
	{
		Solid
	}
}
