/*
 * Description flags; None is 0 and Loading is the only set bit.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxRepositoryObjectDescOptions {
    None = 0,
    Loading = 1,
  }
}
