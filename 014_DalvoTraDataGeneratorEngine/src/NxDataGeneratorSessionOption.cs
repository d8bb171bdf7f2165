namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// Options that is used by DalvoTra.DataGeneratorController application.
	/// </summary>
	public enum NxDataGeneratorSessionOption
	{
		/// <summary>
		/// Strings must be truncated without exception
		/// </summary>
		StringAutoTruncate = 1,
		/// <summary>
		/// Demo mode for Project entities
		/// </summary>
		DemoMode = 2,
		/// <summary>
		/// CreateConstraints - to create constraints in Strorage 
		/// </summary>
		CreateConstraints = 4
	}
}
