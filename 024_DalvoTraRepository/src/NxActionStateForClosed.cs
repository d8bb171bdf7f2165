/*
 * Lists action states for a closed item, with Default equal to Hidden at 0.
 */
namespace DalvoTra.Repository {
  public enum NxActionStateForClosed {
    Hidden, Default = Hidden,
    Disabled,
    Valid
  }
}
