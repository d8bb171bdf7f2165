/*
 * Describes a lock through read-only properties over protected fields that subclasses fill in
 * their constructors. CxLockExclusive sets a permanent, process-level lock named "Exclusive" with
 * type and mask both 4. LockLevelCode turns the level into a one-letter code by its enum index.
 */
namespace DalvoTra.Repository
{
//**********************************************
//  class CxLockAbstract
//**********************************************
public class CxLockAbstract
{
	public CxLockAbstract()
	{
	}
	/// <summary>
	/// Indexed by the integer value of NxLockLevel, so only levels whose value is 0 or 1 have a
	/// code; any other value makes LockLevelCode throw IndexOutOfRangeException.
	/// </summary>
	protected static string[] m_LockLevelCodes = new string[] {"P", "S"};
	protected NxLockLevel m_LockLevel;
	protected int m_LockType;
	protected bool m_IsPermanent;
	protected int m_LockTypeMask;
	protected NxLockOptions m_Options;
	protected string m_LockTypeName = "";

	public NxLockLevel LockLevel
	{
		get
		{
			return m_LockLevel;
		}
	}
	public int LockType
	{
		get
		{
			return m_LockType;
		}
	}
	public string LockTypeName
	{
		get
		{
			return m_LockTypeName;
		}
	}
	public bool IsPermanent
	{
		get
		{
			return m_IsPermanent;
		}
	}
	public int LockTypeMask
	{
		get
		{
			return m_LockTypeMask;
		}
	}
	public string LockLevelCode
	{
		get
		{
			return m_LockLevelCodes[(int)m_LockLevel];
		}
	}
	public NxLockOptions Options
	{
		get
		{
			return m_Options;
		}
	}

} //end of class CxLockAbstract

//**********************************************
//  class CxLockExclusive
//**********************************************
public class CxLockExclusive : CxLockAbstract
{
	public CxLockExclusive()
	{
		m_LockLevel = NxLockLevel.Process;
		m_LockType = 4;
		m_IsPermanent = true;
		m_LockTypeName = "Exclusive";
		m_LockTypeMask = 4;
	}
} //end of class CxLockExclusive

} //end of namespace DalvoTra.Repository
