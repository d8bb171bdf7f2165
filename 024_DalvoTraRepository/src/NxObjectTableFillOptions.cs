/*
 * Flags for filling an object table, with each option on its own bit from 1 to 8.
 */
using System;

namespace DalvoTra.Repository {
  [Flags]
  public enum NxObjectTableFillOptions {
    None = 0,
    UseDisplayText = 1,
    AppendTable = 2,
    ActiveObjectsOnly = 4,
    VisibleObjectsOnly = 8,
  }
}
