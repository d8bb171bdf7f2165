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
		Async = 4,
		/// <summary>
		/// NoLogging - the same as NoLoging
		/// </summary>
		NoLogging = NoLoging,
		/// <summary>
		/// EmulateMode - set by the console program for every session
		/// </summary>
		EmulateMode = 8,
		/// <summary>
		/// Local - the session runs in the calling process
		/// </summary>
		Local = 16,
		/// <summary>
		/// Fiber - the session runs its steps on fibers
		/// </summary>
		Fiber = 32,
		/// <summary>
		/// AutoDone - the session finishes by itself when its steps are done
		/// </summary>
		AutoDone = 64
	}
}
