using System;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Exception generated when a mandatory field is blank.
	/// </summary>
	public class ExMandatoryViolationException : ExValidationException
	{
		/// <summary>
		/// The message is the control's caption followed by fixed text, and the control is kept for
		/// focusing.
		/// </summary>
		public ExMandatoryViolationException(System.Windows.Forms.Control control) : base(PrileRexForm.FindControlCaption(control) + " could not be empty.", control)
		{
		}
	}
}
