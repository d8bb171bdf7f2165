namespace DalvoTra.Utils
{
	/// <summary>
	/// Boolean with a third state: not set, so that a default applies.
	/// </summary>
	public enum NxBoolEx
	{
		Unknown = 0, Default = Unknown, Undefined = Unknown,
		True = 1,
		False = 2
	}
}
