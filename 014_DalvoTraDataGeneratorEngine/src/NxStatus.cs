namespace DalvoTra.DataGenerator.Engine
{
	//------------------------------------------------------
	/// <summary>
	/// Vector of session states.
	/// </summary>
	public enum NxStatus
	{
		/// <summary>
		/// Session is performing data generation.
		/// </summary>
		Active,
		/// <summary>
		/// Session has been finished successfully.
		/// </summary>
		Done,
		/// <summary>
		/// Session has been finished with errors.
		/// </summary>
		Failed,
		/// <summary>
		/// Session has been paused by user.
		/// </summary>
		Paused,
		/// <summary>
		/// Session has been stopped by user.
		/// </summary>
		Stopped,
		/// <summary>
		/// Session has been killed by user.
		/// </summary>
		Killed,
		/// <summary>
		/// Session is performing data generation: Active.
		/// </summary>
		Executing = Active,
		/// <summary>
		/// Session has been finished successfully: Done.
		/// </summary>
		Completed = Done,
		/// <summary>
		/// Session has been finished with errors: Failed.
		/// </summary>
		Broken = Failed
	}
}
