// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// What a toolbar button shows: its image alone when it has one (Standard, CaptionInMenu), or
	/// its image and caption (CaptionGlyph). Menus always show the caption.
	/// </summary>
	public enum BarItemPaintStyle
	{
		Standard,
		CaptionGlyph,
		CaptionInMenu
	}
}
