using System;

namespace DalvoTra.Repository {
  /// <summary>
  /// Flags for import; values can be combined.
  /// </summary>
  [Flags]
  public enum NxImportOptions {
    None = 0,
    ChildrenOnly = 1,
    RestoreOrder = 2,
    NoChildClassChecking = 4,
    ImportAllProperties = 8,
    RestoreExportedId = 16,
    // Asked for by the installer; this import adds what the file holds and removes nothing.
    RemoveExtraChildren = 32,
    RemoveExtraProperties = 64,
  }
}
