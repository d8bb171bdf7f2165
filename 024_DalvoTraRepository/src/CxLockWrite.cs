/*
 * Sets up a session-level, non-permanent write lock that waits for an existing lock to be
 * released, filling the fields declared by its base lock class.
 */
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	// Write lock class
	public class CxLockWrite : CxLockAbstract
	{
		public CxLockWrite() : base()
		{
			m_LockLevel          = NxLockLevel.Session;
			m_LockType           = NxLockType.Write;
			m_IsPermanent        = false;
			m_LockTypeName       = "Write";
			m_LockTypeMask       = NxDescPropMasks.LOCK_TYPE_MASK_WRITE;
			m_Options            = NxLockOptions.WaitForUnlock;
		}
	}
}
