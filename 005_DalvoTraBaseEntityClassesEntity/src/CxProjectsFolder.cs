/*
 * When a project is created under this folder from XML, it is opened and its predefined children
 * are created. Other child types get no extra step.
 */
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxProjectsFolder : CxFolder
	{
		public CxProjectsFolder(CxRepositoryObjectDesc objDesc) : base(objDesc) {}

		protected override void DoAfterChildCreatedXml(CxRepositoryObject obj)
		{
			CxProject project = obj as CxProject;
			if (project != null)
			{
				project.IsClosed = false; // predefined project is opened by default
				project.CreatePredefinedChildren();
			}
		}
	}
}
