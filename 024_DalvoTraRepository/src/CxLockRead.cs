/*
 * Describes a non-permanent, session-level read lock whose options ask to wait for an existing
 * lock to be released.
 */
using DalvoTra.Utils;

using DalvoTra.Repository;

namespace DalvoTra.Repository {
  public class CxLockRead : CxLockAbstract {
    public CxLockRead() {
      m_LockLevel = NxLockLevel.Session;

      m_LockType = 1;
      m_IsPermanent = false;
      m_LockTypeName = "Read";
      m_LockTypeMask = 2;
      m_Options = NxLockOptions.WaitForUnlock;
    }
  }
}
