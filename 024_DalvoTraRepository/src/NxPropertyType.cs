/*
 * Lists the nine value kinds a repository property can have, numbered 0 to 8.
 */
using System;

namespace DalvoTra.Repository {
  public enum NxPropertyType {
    Int32,
    Decimal,
    DateTime,
    Date,
    Bool,
    ObjectRef,
    StringType,
    Domain,
    Memo
  }
}
