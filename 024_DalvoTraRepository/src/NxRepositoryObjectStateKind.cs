/*
 * Names the kind of state change an object reports through CxRepositoryObjectStateChangeEventArgs.
 */
namespace DalvoTra.Repository {
  public enum NxRepositoryObjectStateKind {
    None,
    ReadOnly,
    Valid,
    Warning,
    Other
  }
}
