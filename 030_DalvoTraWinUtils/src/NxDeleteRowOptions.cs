/*
 * Flag options for deleting a row; Confirm is the single flag.
 */
using System;

namespace DalvoTra.WinUtils
{
    [Flags]
    public enum NxDeleteRowOptions
    {
        None = 0,
        Confirm = 0x01
    }
}
