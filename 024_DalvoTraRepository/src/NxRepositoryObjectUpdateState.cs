namespace DalvoTra.Repository {
  /// <summary>
  /// Where an object is in its save cycle.
  /// </summary>
  public enum NxRepositoryObjectUpdateState {
    Unchanged,
    Created,
    Inserted,
    Modified,
    Deleted,
  }
}
