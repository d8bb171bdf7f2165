// Stand-in for Microsoft.JScript: translates the engine's JScript.NET to C#; this is the error object a script's catch receives.
using System;

namespace Microsoft.JScript
{
	/// <summary>
	/// What a translated catch(e) hands its body: the message of the exception caught, and the
	/// exception itself in the non-public field named exception that the engine reads by reflection.
	/// </summary>
	public class ErrorObject
	{
		private Exception exception;
		public object message;

		public ErrorObject(Exception e)
		{
			exception = e;
			message = e.Message;
		}
	}
}
