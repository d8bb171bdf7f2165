/*
 * Lists error handling states: none, fixed or ignored, numbered 0 to 2.
 */
namespace DalvoTra.Repository {
  public enum NxErrorState {
    None,
    Fixed,
    Ignore
  }
}
