namespace DalvoTra.Repository {
  /// <summary>
  /// A state an action can be put into.
  /// </summary>
  public enum NxRepositoryActionState {
    Hidden,
    Disabled,
    // Names other callers give the same two states.
    Visible = Hidden,
    Visibility = Hidden,
    Show = Hidden,
    Enabled = Disabled
  }
}
