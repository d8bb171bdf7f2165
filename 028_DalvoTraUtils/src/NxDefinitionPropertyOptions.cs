using System;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Options of a definition property (see AxDefinitionPropertyAttribute).
	/// </summary>
	[Flags]
	public enum NxDefinitionPropertyOptions
	{
		None = 0,
		Visible = 1,
		Enabled = 2,
		Browsable = 4,
		ReadOnly = 8,
		// Neither written to nor read from XML or INI files.
		NonSerializable = 16
	}
}
