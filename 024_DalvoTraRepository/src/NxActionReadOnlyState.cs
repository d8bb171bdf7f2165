/*
 * Lists how an action appears when read-only: unaffected, disabled or hidden.
 */
namespace DalvoTra.Repository {
  public enum NxActionReadOnlyState {
    None,
    Disabled,
    Hidden
  }
}
