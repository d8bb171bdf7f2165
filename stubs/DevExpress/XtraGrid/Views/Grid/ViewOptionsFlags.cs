// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// What a grid view shows.
	/// </summary>
	[Flags]
	public enum ViewOptionsFlags
	{
		AllowToFitWidth = 1,
		ShowColumnHeaders = 2,
		ShowHorzLines = 4,
		ShowVertLines = 8,
		ShowIndicator = 16,
		ShowGroupPanel = 32,
		ShowPreview = 64,
		ColumnAutoWidth = 128,
		AutoWidth = 256,
		HideFocusedRow = 512,
		HideNewItemRow = 1024,
		HidesSelection = 2048,
		ShowGroupedColumns = 4096,
		ColumnViewCaptionMode = 8192,
		AutoCalcPreviewLineCount = 16384,
		IndicatorRowAutoHeight = 32768,
		ShowAutoFilterRow = 65536
	}
}
