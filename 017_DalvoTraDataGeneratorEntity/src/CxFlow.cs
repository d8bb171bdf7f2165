using System.Collections;

using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// Flow object that holds other flow objects: a batch holds its runs, a project flow its
	/// batches. IsConcurrent tells whether those objects may run at the same time.
	/// </summary>
	public abstract class CxFlow : CxFlowObject, IxFlow
	{
		/// <summary>
		/// For flows that are not repository objects of their own, such as the project flow.
		/// </summary>
		public CxFlow()
		{
		}

		public CxFlow(CxRepositoryObjectDesc objDesc)
			: base(objDesc)
		{
		}

		#region IxFlow Members

		public abstract ICollection FlowObjects{get;}

		#endregion
	}
}
