/*
 * Exception with the fixed message "ExAbortException" that carries no other data.
 */
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
  public class ExAbortException : ExException
  {
    public ExAbortException() : base( "ExAbortException" )
      {
      }
  }
}
