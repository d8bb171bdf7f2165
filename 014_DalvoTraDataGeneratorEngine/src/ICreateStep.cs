/*
 * Defers step creation: a caller supplies the name and context later. CxCreateFlowObjectStep
 * captures a flow object and an optional parent step, and CreateStep builds a CxFlowObjectStep,
 * using the constructor without a parent when the parent is null, as RunFlowObject passes.
 */
using DalvoTra.Remoting;
using DalvoTra.DataGenerator.Functions; 
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------
	public interface IxCreateStep
	{
		CxStep CreateStep(string stepName, CxContext context);
	}
	//--------------------------------------------
	public class CxCreateFlowObjectStep : IxCreateStep
	{
		//----
		private CxStep m_Parent;
		private CxRALFlowObject m_Obj;
		//--------
		public CxCreateFlowObjectStep(CxRALFlowObject obj, CxStep parent)
		{
			m_Obj = obj;
			m_Parent = parent;
		}
		//--------
		public CxStep CreateStep(string stepName, CxContext context)
		{
			CxFlowObjectStep result; 
			//
			if( m_Parent == null )
				result = new CxFlowObjectStep(stepName, context, m_Obj);
			else
				result = new CxFlowObjectStep(stepName, context, m_Parent, m_Obj);
			
			//----------------
			return result;
		}
		//--------
	}
	//--------------------------------------------
}
