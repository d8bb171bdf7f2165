// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Options of a bar. The stand-in reads MultiLine; the others are held.
	/// </summary>
	[Flags]
	public enum BarOptionFlags
	{
		MultiLine = 1 << 0,
		Visible = 1 << 1,
		UseWholeRow = 1 << 2,
		NoCustomizeToolbar = 1 << 3,
		NoRotateToolbar = 1 << 4,
		NoMoveToolbar = 1 << 5,
		NoSizeToolbar = 1 << 6,
		NoClipToolbar = 1 << 7,
		Container = 1 << 8,
		Popup = 1 << 9,
		StandAlone = 1 << 10,
		Selectable = 1 << 11,
		RequireFirstClickInactive = 1 << 12,
		LargeIcons = 1 << 13,
		ShowText = 1 << 14,
		ShowToolTip = 1 << 15,
		PaintIcons = 1 << 16,
		ShortcutSelectsItem = 1 << 17,
		OfficeHEditorBehavior = 1 << 18,
		ShowScreenTip = 1 << 19,
		RotateWhenVertical = 1 << 20,
		RotateGlyphWhenVertical = 1 << 21,
		OfficeMultiLine = 1 << 22
	}
}
