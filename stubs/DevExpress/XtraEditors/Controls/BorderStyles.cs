// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Border of an editor or button.
	/// </summary>
	public enum BorderStyles
	{
		Default,
		NoBorder,
		Simple,
		Flat,
		UltraFlat,
		Style3D
	}
}
