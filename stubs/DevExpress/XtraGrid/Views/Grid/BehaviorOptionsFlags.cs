// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// How a grid view behaves.
	/// </summary>
	[Flags]
	public enum BehaviorOptionsFlags
	{
		AllowAddRows = 1,
		AllowDeleteRows = 2,
		AllowColumnMoving = 4,
		AllowColumnSorting = 8,
		ResizeColumns = 16,
		ImmediateEditor = 32,
		AutoSelectAllInEditor = 64,
		ShowEditorOnMouseUp = 128,
		AllowIncrementalSearch = 256,
		UseCaseSensitivePrefixIncrementalSearch = 512,
		ShowIncrementalColumnSearch = 1024,
		UquoteSearchText = 2048,
		AllowMultipleEditorsInShowEditorProcessing = 4096,
		UsePersistentColumnsSettings = 8192,
		UsePersistentLayouts = 16384,
		CopyToClipboardWithColumnHeaders = 32768,
		CopyWithHeaders = 65536,
		DontMoveFocusedRowWhenSelecting = 131072,
		StandardEditorKeyUsage = 262144,
		AutoScrollEditorOnValidation = 524288,
		AutoAllocateGroupValueEditor = 1048576,
		UseRowValidator = 2097152,
		GroupedColumnsCanOnlyMove = 4194304,
		EnableGrouping = 8388608,
		AllowGroupMoving = 16777216,
		AllowDrag = 33554432,
		AllowFilterOnMenu = 67108864,
		Default = AllowColumnMoving | AllowColumnSorting | ResizeColumns | EnableGrouping
	}
}
