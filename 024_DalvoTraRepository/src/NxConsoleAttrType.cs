/*
 * Names the three kinds of item a console attribute can belong to.
 */
using System;

namespace DalvoTra.Repository {
  public enum NxConsoleAttrType {
    Class,
    Action,
    Property
  }
}
