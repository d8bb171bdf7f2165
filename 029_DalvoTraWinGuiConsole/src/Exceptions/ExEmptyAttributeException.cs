using DalvoTra.WinGuiConsole;

namespace DalvoTra.WinGuiConsole.Exceptions
{
	/// <summary>
	/// Attribute may not be empty
	/// </summary>
	public class ExEmptyAttributeException : ExValidationException
	{
		/// <summary>
		/// The argument is the attribute name, wrapped into the full message text.
		/// </summary>
		public ExEmptyAttributeException(string message)
			: base("Attribute '" + message + "' could not be empty") {}
	}
}
