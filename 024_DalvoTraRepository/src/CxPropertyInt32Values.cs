/*
 * Holds three int fields, Value, OldValue and SavedValue, in one value-type struct.
 */
namespace DalvoTra.Repository {
  internal struct CxPropertyInt32Values {
    public int Value;
    public int OldValue;
    public int SavedValue;
  }
}
