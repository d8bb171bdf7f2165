/*
 * Lists the two scopes a lock can have, process or session.
 */
namespace DalvoTra.Repository {
  public enum NxLockLevel {
    Process,
    Session
  }
}
