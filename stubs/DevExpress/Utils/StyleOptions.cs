// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.Utils
{
	/// <summary>
	/// Which settings of a style are in force.
	/// </summary>
	[Flags]
	public enum StyleOptions
	{
		StyleEnabled = 1,
		UseBackColor = 2,
		UseDrawEndEllipsis = 4,
		UseDrawFocusRect = 8,
		UseFont = 16,
		UseForeColor = 32,
		UseHorzAlignment = 64,
		UseImage = 128,
		UseVertAlignment = 256,
		UseWordWrap = 512,
		StyleValid = 1024,
		UseTextOptions = UseDrawEndEllipsis | UseHorzAlignment | UseVertAlignment | UseWordWrap
	}
}
