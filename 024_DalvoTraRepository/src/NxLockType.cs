namespace DalvoTra.Repository {
  /// <summary>
  /// Lock type codes as stored with a lock; one bit each, so masks can combine them (Read is 1,
  /// Exclusive 4, see CxLockRead and CxLockExclusive).
  /// </summary>
  public sealed class NxLockType {
    public const int Write = 2;
  }
}
