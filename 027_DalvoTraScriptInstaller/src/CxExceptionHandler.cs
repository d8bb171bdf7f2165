/*
 * Shows an unhandled UI-thread exception to the user. OnThreadException fits a
 * ThreadExceptionEventHandler and forwards to the static HandleException. HandleException opens a
 * modal CxErrorDialog with the message and stack trace of the exception that
 * CxUtils.GetOriginalException returns.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Setup.CustomAction;

namespace DalvoTra.ScriptInstaller
{
	public class CxExceptionHandler 
	{
        public CxExceptionHandler()
		{
		}

		/// <summary>
		/// The thread exception handler.
		/// </summary>
		public void OnThreadException(object sender, ThreadExceptionEventArgs t)
		{
			HandleException(sender, t);
		}		
		
		/// <summary>
		/// Static, so it can be used without an instance.
		/// </summary>
		public static void HandleException(object sender, ThreadExceptionEventArgs t)
		{						
            // Get the original exception.
            System.Exception e = CxUtils.GetOriginalException(t.Exception);

            // The using block disposes the dialog once the modal ShowDialog call returns.
            using (CxErrorDialog dialog = new CxErrorDialog())
            {
                dialog.ShowDialog(e.Message, e.StackTrace);
            }
		}
	}
}
