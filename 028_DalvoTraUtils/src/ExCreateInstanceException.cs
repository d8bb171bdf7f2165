using System;
using System.Runtime.Serialization;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Raised when a class or an assembly to create an instance from is not found.
	/// </summary>
	[Serializable]
	public class ExCreateInstanceException : ExException
	{
		public ExCreateInstanceException(string message) : base(message)
		{
		}

		protected ExCreateInstanceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
