/*
 * Folder node that adds no behavior to its repository base.
 */
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxFolder : CxRepositoryObject
	{
		public CxFolder(CxRepositoryObjectDesc objDesc) : base(objDesc) {}
	}
}
