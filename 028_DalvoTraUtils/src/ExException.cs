/*
 * Serializable base for the application's own errors; each constructor only passes its arguments
 * to Exception, and the protected one lets serialization rebuild the exception.
 */
using System;
using System.Runtime.Serialization;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Base exception of the application's own errors.
	/// </summary>
	[Serializable]
	public class ExException : Exception
	{
		public ExException() : base()
		{
		}

		public ExException(string message) : base(message)
		{
		}

		public ExException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ExException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
