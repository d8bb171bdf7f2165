namespace DalvoTra.Repository
{
	/// <summary>
	/// Thrown on import when the class of an exported element cannot be placed under the target
	/// object.
	/// </summary>
	public class ExImportInvalidChildClassException : ExImportNewObjectException
	{
		public ExImportInvalidChildClassException(CxRepositoryObject parent, string newObjectName)
			: base(parent, newObjectName, "Objects of this class cannot be children of " + GetObjectDisplayCaption(parent) + ".")
		{
		}
	}
}
