/*
 * Move flags; Default equals None, and IgnoreClosed equals MoveToNonClosed.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxMoveObjectOptions {
    None = 0, Default = None,
    MoveToNonClosed = 1, IgnoreClosed = MoveToNonClosed,
  }
}
