namespace DalvoTra.DataGenerator.Engine.RAL
{
	/// <summary>
	/// Vector of intermidiate states.
	/// </summary>
	public enum NxIntermediateState
	{
		/// <summary>
		/// Transit state - nothing
		/// </summary>
		Nothing,
		/// <summary>
		/// Transit state - pausing
		/// </summary>
		InPausing,
		/// <summary>
		/// Transit state - resumming
		/// </summary>
		InResuming,
		/// <summary>
		/// Transit state - failing
		/// </summary>
		InFailing,
		/// <summary>
		/// Transit state - stopping
		/// </summary>
		InStopping,
		/// <summary>
		/// Tracit state - killing
		/// </summary>
		InKilling
	}
}
