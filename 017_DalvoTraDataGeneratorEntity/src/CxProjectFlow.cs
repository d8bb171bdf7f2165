/*
 * Adapts a project to the flow interface as its top-level flow. It has no parent flow, is always
 * active, lists no forerunners, and takes its pseudo-random and concurrency flags from the
 * project.
 */
using System.Collections;

using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxProjectFlow:CxFlow
	{
		private CxProject m_Project;
		/// <summary>
		/// The setter ignores its value, so this flow always stays active.
		/// </summary>
		public override bool IsActiveInFlow {get{return true;} set{;}}
		public override bool IsPseudoRandom 
		{
			get{return m_Project.IsPseudoRandom;}
			set{m_Project.IsPseudoRandom=value;}
		}
		public override IxFlow Flow {get{return null;}}
		public override ICollection FlowObjects
		{
			get
			{
				// Each active object in the batches folder is cast to CxBatch, so any other type
				// there throws.
				CxRepositoryObject folder=m_Project.BatchesFolder;
				ArrayList result=new ArrayList();
				foreach(CxRepositoryObject obj in folder.ActiveObjects)
				{
					CxBatch batch=(CxBatch)obj;
					result.Add(batch);
				}
				return result;
			}
		}
		public override bool IsConcurrent{get{return m_Project.IsConcurrent;}}
		public CxProjectFlow(CxProject project)
		{
			m_Project=project;
		}
		
		public override ICollection ForerunnersFlowObjects {get{return new IxFlowObject[]{};}}
	}
}
