/*
 * Ranks an object's validity as valid, warning or invalid, numbered 0 to 2.
 */
namespace DalvoTra.Repository {
  public enum NxObjectValidState {
    Valid,
    Warning,
    Invalid
  }
}
