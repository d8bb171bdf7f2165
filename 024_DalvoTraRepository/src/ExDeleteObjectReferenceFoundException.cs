/*
 * Signals that a repository object cannot be deleted because other objects, given in the array,
 * still refer to it.
 */
using System;

namespace DalvoTra.Repository
{
	public class ExDeleteObjectReferenceFoundException : ExBaseRepositoryObjectException
	{
		public ExDeleteObjectReferenceFoundException(CxRepositoryObject obj, CxRepositoryObject[] objArray): base(obj, objArray, 
			"Object \"" + GetObjectName(obj) + "\" cannot be deleted, because it is referenced by another object(s)."
			)
		{
		}
	}
}
