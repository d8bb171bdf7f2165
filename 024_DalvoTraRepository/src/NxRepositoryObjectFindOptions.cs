/*
 * Search filter flags with no zero member; for example, Visible | Active gives 5.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxRepositoryObjectFindOptions {
    Visible = 1,
    Invisible = 2,
    Active = 4,
    Inactive = 8
  }
}
