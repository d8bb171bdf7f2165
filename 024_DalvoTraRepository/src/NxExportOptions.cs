/*
 * Export flags to combine; ForDependencies and ForClipboard share bit 2.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxExportOptions {
    None = 0,
    ExportAllProperties = 1,
    ForClipboard = 2, ForDependencies = ForClipboard,
    IsPredefinedSetToFalseForPredefinedItems = 4,
  }
}
