namespace DalvoTra.Repository {
  /// <summary>
  /// A state an action can be put into.
  /// </summary>
  public enum NxRepositoryActionState {
    Hidden,
    Disabled
  }
}
