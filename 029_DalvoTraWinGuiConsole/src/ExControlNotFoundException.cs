using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
  /// <summary>
  /// Signals that a form holds no control for the named definition property.
  /// </summary>
  public class ExControlNotFoundException : ExException
  {
    public ExControlNotFoundException( string controlName ) : base( "Control \"" + controlName + "\" not found." )
      {
      }
  }
}
