/*
 * Defines the base for result enumerators: besides the IEnumerator members, subclasses must report
 * a skip flag for the current record, a schema table and a record count.
 */
using System.Collections;
using System.Data;

namespace DalvoTra.DataGenerator.Engine
{
	public abstract class CxAbstractResultEnumerator : IEnumerator
	{
		#region abstract properties
		public abstract object Current {get;}
		public abstract bool IsCurrentForSkip {get;}
		#endregion
		#region abstract methods
		public abstract bool MoveNext();
		public abstract void Reset();
		#endregion
		#region abstract properties
		public abstract DataTable Schema {get;}
		public abstract int Count {get;}
		#endregion
	}
}
