/*
 * Shows unhandled thread exceptions to the user. HandleException unwraps the exception and shows
 * it through ShowThreadExceptionDialog, falling back to a plain message box when that dialog
 * itself throws; an Abort answer exits the application.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using DevExpress.XtraGrid;

using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
  public class CxExceptionHandler
  {
    public void OnThreadException(object sender, ThreadExceptionEventArgs t)
    {
      HandleException(sender, t);
    }

    public static void HandleException(object sender, ThreadExceptionEventArgs t)
    {
      Exception originalException = CxUtils.GetOriginalException(t.Exception);

      // ShowThreadExceptionDialog returns Ignore on every path that does not throw, so Abort can
      // only come from the fallback message box.
      DialogResult result = DialogResult.Cancel;
      try
      {
        result = ShowThreadExceptionDialog(originalException);
      }
      catch (Exception ex)
      {
        string originalText = originalException.ToString();
        string handlerText = ex.ToString();
        // Each text is cut to its first 1024 characters, and the box is owned by the active form,
        // or by CxWinUtils.MainForm when no form is active.
        result = MessageBox.Show(Form.ActiveForm != null ? (IWin32Window)Form.ActiveForm : (IWin32Window)CxWinUtils.MainForm,
          "Original exception:\n" + originalText.Substring(0, Math.Min(1024, originalText.Length)) + "\n\n" +
          "Exception occurred during exception handling:\n" + handlerText.Substring(0, Math.Min(1024, handlerText.Length)),
          "Error in Error Handler",
          MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
      }
      if (result == DialogResult.Abort)
      {
        Application.Exit();
      }
    }

    public static DialogResult ShowThreadExceptionDialog(Exception e)
    {
      // ExAbortException and HideException end here without any dialog.
      if (e is ExAbortException || e is HideException)
      {
        return DialogResult.Ignore;
      }
      string title = "Application Error";
      string mainMessage = e.Message;
      string details = "";
      Exception source = e;
      NxErrorType type = (e is ExInfoException) ? NxErrorType.INFO : NxErrorType.ERROR;
      if (e is ExIncapsulatedException)
      {
        // The main message stays the outer exception's, while details come from the inner
        // exception.
        source = e.InnerException;
      }
      else if (e is ExInfoException)
      {
        ExInfoException infoException = (ExInfoException)e;
        title = infoException.Title;
        details = ((ExInfoException)e).Details;
      }
      else if (e is ExPlannedException)
      {
        ExPlannedException plannedException = (ExPlannedException)e;
        title = plannedException.Title;
        // DoOnError runs before the dialog is shown.
        plannedException.DoOnError();
      }
      // When no details were supplied, including an ExInfoException with empty Details, they
      // default to the source exception's text plus its stack trace.
      details = CxUtils.IsEmpty(details) ? source.ToString() + "\r\n" + source.StackTrace : details;
      CxErrorDefinition.Show(title, mainMessage, details, type, e);
      return DialogResult.Ignore;
    }
  }
}
