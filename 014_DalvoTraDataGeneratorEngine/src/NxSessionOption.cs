using System;

namespace DalvoTra.DataGenerator.Engine
{
	//------------------------------------------------------
	/// <summary>
	/// Options that defines behaviuor of session  
	/// Outdated Enum , use CxSessionWorkflow instead 
	/// </summary>
	public enum NxSessionOption
	{
		/// <summary>
		/// MultiThread - Session must be run in Session Mode 
		/// Single thread mode - only for debugging
		/// </summary>
		MultiThread = 1,
		/// <summary>
		/// NoLoging - Session log would be not written into file 
		/// </summary>
		NoLoging = 2,
		/// <summary>
		/// Async - mode depracated  
		/// </summary>
		Async = 4
	}
}
