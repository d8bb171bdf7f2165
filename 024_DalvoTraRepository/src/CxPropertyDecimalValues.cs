/*
 * Holds three decimal fields, Value, OldValue and SavedValue, in one value-type struct.
 */
namespace DalvoTra.Repository {
  internal struct CxPropertyDecimalValues {
    public decimal Value;
    public decimal OldValue;
    public decimal SavedValue;
  }
}
