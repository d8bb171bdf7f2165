namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Any unknown stored operation is reported as Insert.
	/// </summary>
	public enum NxRALRunOperation
	{
		Insert,
		Update,
		Scramble,
	}
}
