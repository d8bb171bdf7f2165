using System;

namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Log Error class 
	/// Used in logging of Engine 
	/// </summary>  
	public class ExLogError : Exception
	{
		//--------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		public ExLogError(string message) : base(message)
		{}
		//--------------------------------------------------------
	}
}
