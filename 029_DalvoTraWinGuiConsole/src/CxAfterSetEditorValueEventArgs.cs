using System;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Event data raised after an editor's value was set (DxAfterSetEditorValueEventHandler).
	/// </summary>
	public class CxAfterSetEditorValueEventArgs : EventArgs
	{
	}
}
