/*
 * Lock flags; CxLockRead sets WaitForUnlock (2) without Override.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxLockOptions {
    None = 0,
    Override = 1,
    WaitForUnlock = 2,
  }
}
