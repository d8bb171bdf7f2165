/*
 * Update states whose aliases share values, so Renamed cannot be told apart from Modified.
 */
namespace DalvoTra.Repository {
  public enum NxRepositoryObjectUpdateState {
    Unchanged, NoState = Unchanged, Stored = Unchanged,
    Created,
    Inserted, Insert = Inserted, New = Inserted,
    Modified, Renamed = Modified,
    Deleted,
  }
}
