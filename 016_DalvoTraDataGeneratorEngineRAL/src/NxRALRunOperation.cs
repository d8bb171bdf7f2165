namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Any unknown stored operation is reported as Insert. Append is the engine's other name of
	/// Insert: an insert run stops on its record count. No stored run maps to the last three.
	/// </summary>
	public enum NxRALRunOperation
	{
		Insert,
		Update,
		Scramble,
		OverwriteSeveral,
		GenerateAndUseNxStorage,
		Unload,
		Append = Insert,
	}
}
