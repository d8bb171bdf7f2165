/*
 * Exception that keeps the parent, the clashing child and the rejected name for callers to inspect
 * after a duplicate-name check fails.
 */
namespace DalvoTra.Repository
{
	/// <summary>
	/// Thrown when a child would get a name that another child of the same parent already has.
	/// </summary>
	public class ExRepositoryObjectUnNameException : ExBaseRepositoryObjectException
	{
		protected CxRepositoryObject m_Parent;
		protected CxRepositoryObject m_DuplicateObject;
		protected string m_ProposedName;

		/// <summary>
		/// The exception's object is the child being named, but the class caption in the message
		/// comes from the existing duplicate; a null parent drops the " in ..." part of the
		/// message.
		/// </summary>
		public ExRepositoryObjectUnNameException(CxRepositoryObject parentObj, CxRepositoryObject childObj,
			CxRepositoryObject duplicateObj, string proposedName)
			: base(childObj, GetObjectClassCaption(duplicateObj) + " with name \"" + proposedName + "\" already exists" +
				(parentObj != null ? " in " + GetObjectDisplayCaption(parentObj) : "") + ".")
		{
			m_Parent = parentObj;
			m_DuplicateObject = duplicateObj;
			m_ProposedName = proposedName;
		}

		public CxRepositoryObject Parent
		{
			get { return m_Parent; }
		}

		public CxRepositoryObject DuplicateObject
		{
			get { return m_DuplicateObject; }
		}

		public string ProposedName
		{
			get { return m_ProposedName; }
		}
	}
}
