using System;

namespace DalvoTra.BaseEntityClasses.Gui
{
	/// <summary>
	/// How the unsaved changes of a project are checked: SaveIsRequired leaves only Save or
	/// Cancel; ConfirmProjectDelete asks again before a never saved project is dropped.
	/// </summary>
	[Flags]
	public enum NxCheckChangesOptions
	{
		None = 0
		,ConfirmProjectDelete = 1
		,SaveIsRequired = 2
	}
}
