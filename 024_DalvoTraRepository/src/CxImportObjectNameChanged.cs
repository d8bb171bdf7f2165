namespace DalvoTra.Repository
{
	/// <summary>
	/// A rename made by an import: the class path and name path of the object under its old name,
	/// and the new name. References are redirected from these.
	/// </summary>
	public class CxImportObjectNameChanged
	{
		public string ClassPath;
		public string Path;
		public string OldName;
		public string NewName;

		public CxImportObjectNameChanged(string classPath, string path, string oldName, string newName)
		{
			ClassPath = classPath;
			Path = path;
			OldName = oldName;
			NewName = newName;
		}
	}
}
