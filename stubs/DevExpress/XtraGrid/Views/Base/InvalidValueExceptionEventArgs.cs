// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
	public delegate void InvalidValueExceptionEventHandler( object sender, InvalidValueExceptionEventArgs e );

	/// <summary>
	/// A value typed in a cell that its field does not take; the handler says what to do.
	/// </summary>
	public class InvalidValueExceptionEventArgs : EventArgs
	{
		private Exception m_Exception;
		private bool m_DisplayError = true;
		private bool m_ThrowException;
		private bool m_IgnoreValue;

		public InvalidValueExceptionEventArgs( Exception exception )
		{
			m_Exception = exception;
		}

		public Exception Exception { get { return m_Exception; } }

		/// <summary>
		/// Show the error in a message box.
		/// </summary>
		public bool DisplayError { get { return m_DisplayError; } set { m_DisplayError = value; } }

		/// <summary>
		/// Throw the exception on.
		/// </summary>
		public bool ThrowException { get { return m_ThrowException; } set { m_ThrowException = value; } }

		/// <summary>
		/// Drop the value and close the editor; otherwise the editor stays open.
		/// </summary>
		public bool IgnoreValue { get { return m_IgnoreValue; } set { m_IgnoreValue = value; } }
	}
}
