/*
 * Exception for repository connection errors that passes the caller's message to the ExException
 * base.
 */
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole.Exceptions
{
  public class ExRepositoryConnectionException: ExException
  {
    public ExRepositoryConnectionException( string message ) : base( message )
      {
      }
  }
}
