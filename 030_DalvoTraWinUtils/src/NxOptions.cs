/*
 * Grid style and dialog icon choices.
 */
namespace DalvoTra.WinUtils
{
    public enum NxStdGridStyle
    {
        None,
        WinGuiConsole,
        /// <summary>
        /// Alias of WinGuiConsole with the same value, so the two cannot be told apart.
        /// </summary>
        SingleRow = WinGuiConsole
    }

    public enum NxDialogIcons
    {
        WARNING,
        INFORMATION,
        ERROR,
        QUESTION
    }
}
