namespace DalvoTra.DataGenerator.Engine
{
	//------------------------------------------------------------------
	/// <summary>
	///  To determine the main activity that must be performed in Session
	/// </summary>
	public enum NxSessionStep
	{
		/// <summary>
		/// CascadeClean - to clean main Run and all of the Strays 
		/// </summary>
		CascadeClean = 1,
		/// <summary>
		/// Generate - to generate data in all of the Runs of selected Project/Batch/Run
		/// </summary>
		Generate = 2,
		/// <summary>
		/// CascadeCreate - to create physical Storage for selected Project/Batch/Run 
		/// </summary>
		CascadeCreate = 4,
		/// <summary>
		/// DeleteDataOnly - only to delete the data of the selected Runs: CascadeClean
		/// </summary>
		DeleteDataOnly = CascadeClean
	}
}
