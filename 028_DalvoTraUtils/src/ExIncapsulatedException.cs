using System;
using System.Runtime.Serialization;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Wraps an exception with a message that says what was being done when it happened.
	/// </summary>
	[Serializable]
	public class ExIncapsulatedException : ExException
	{
		public ExIncapsulatedException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ExIncapsulatedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
