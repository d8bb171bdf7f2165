using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
  /// <summary>
  /// Signals a fault of the program itself, such as a main form type that is not a form.
  /// </summary>
  public class ExInternalException : ExException
  {
    public ExInternalException( string message ) : base( message )
      {
      }
  }
}
