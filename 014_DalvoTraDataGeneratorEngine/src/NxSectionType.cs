namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Script section types.
	/// </summary>
	public enum NxSectionType
	{
		/// <summary>
		/// Globals
		/// </summary>
		Globals,
		/// <summary>
		/// Quit
		/// </summary>
		Quit,
		/// <summary>
		/// Skip
		/// </summary>
		Skip,
		/// <summary>
		/// Rule
		/// </summary>
		Rule,
		/// <summary>
		/// Body
		/// </summary>
		Body,
		/// <summary>
		/// Function declarations of the globals: the globals section
		/// </summary>
		Function = Globals,
		/// <summary>
		/// Assignments of the globals: the globals section
		/// </summary>
		Assignment = Globals
	}
}
