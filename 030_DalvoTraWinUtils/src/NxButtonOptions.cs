/*
 * Options for a dialog button, kept on CxDialogButton.Option.
 */
namespace DalvoTra.WinUtils
{
    public enum NxButtonOptions
    {
        NONE    = 0,
        ACCEPT  = 0x01,
        CANCEL  = 0x02
    }
}
