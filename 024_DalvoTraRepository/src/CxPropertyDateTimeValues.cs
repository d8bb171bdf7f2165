/*
 * Holds three DateTime fields, Value, OldValue and SavedValue, in one value-type struct.
 */
using System;

namespace DalvoTra.Repository {
  internal struct CxPropertyDateTimeValues {
    public DateTime Value;
    public DateTime OldValue;
    public DateTime SavedValue;
  }
}
