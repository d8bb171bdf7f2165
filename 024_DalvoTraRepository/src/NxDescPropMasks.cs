namespace DalvoTra.Repository {
  /// <summary>
  /// Lock type masks: the lock types held by others that a lock of this kind conflicts with. A
  /// write lock conflicts with read (1) and write (2) locks.
  /// </summary>
  public sealed class NxDescPropMasks {
    public const int LOCK_TYPE_MASK_WRITE = 3;
  }
}
