/*
 * Holds three Int64 fields, Value, OldValue and SavedValue, in one value-type struct.
 */
using System;

namespace DalvoTra.Repository {
  internal struct CxPropertyInt64Values {
    public Int64 Value;
    public Int64 OldValue;
    public Int64 SavedValue;
  }
}
