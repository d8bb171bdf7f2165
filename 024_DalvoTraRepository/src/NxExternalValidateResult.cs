/*
 * Combinable validation flags. Valid is 0, so it means that no flag is set.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxExternalValidateResult {
    Valid = 0,
    Invalid = 1,
    Warning = 2,
    ChildrenValidated = 4,
  }
}
