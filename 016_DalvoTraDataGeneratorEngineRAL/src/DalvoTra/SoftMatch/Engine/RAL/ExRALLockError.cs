using System;

namespace DalvoTra.SoftMatch.Engine.RAL
{
	/// <summary>
	/// Exceptions produced by RAL when it is impossible to lock an object.
	/// </summary>
	public class ExRALLockError : Exception
	{
		private NxRepositoryLockType m_Lock;
		private string m_ObjectName;

		/// <summary>
		/// Get lock type.
		/// </summary>
		/// <value>The type of the lock.</value>
		public NxRepositoryLockType LockType
		{
			get { return(m_Lock); }
		}

		/// <summary>
		/// Gets or sets the name of the object.
		/// </summary>
		/// <value>The name of the object.</value>
		public string ObjectName
		{
			get { return(m_ObjectName); }
			set { m_ObjectName = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExRALLockError"/> class.
		/// </summary>
		/// <param name="lockType">Type of the lock.</param>
		/// <param name="objectName">Name of the object.</param>
		public ExRALLockError(NxRepositoryLockType lockType, string objectName) : 
			base(objectName)
		{
			m_Lock = lockType;
			m_ObjectName = objectName;
		}
	} // end of class ExRALLockError
} // end of namespace
