// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// What a column allows. NonEditable makes its cells read-only.
	/// </summary>
	[Flags]
	public enum ColumnOptions
	{
		CanFocused = 1,
		CanGrouped = 2,
		CanMoved = 4,
		CanResized = 8,
		CanSorted = 16,
		CanFiltered = 32,
		CanShrunk = 64,
		ShowCaption = 128,
		ShowInCustomizationForm = 256,
		Editable = 512,
		NonEditable = 1024,
		Filter = 2048,
		ShowDropDown = 4096
	}
}
