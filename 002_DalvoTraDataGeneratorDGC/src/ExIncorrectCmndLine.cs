/*
 * Exception raised for invalid command-line input, carrying only message text.
 */
using System;

namespace DalvoTra.DataGenerator.DGC
{
	public class ExIncorrectCmndLine : Exception
	{
		public ExIncorrectCmndLine(string message) : 
			base(message) 
		{ }
	}
}
