/*
 * Wraps a flow object as an engine step: the object becomes the step's object, and the step's data
 * is a CxFlowObjectStepData keyed by the object's id, where the affected and total row counters
 * are kept.
 */
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxFlowObjectStep:CxStep
	{
		private CxFlowObjectStepData FlowObjectStepData
		{
			get
			{
				return (CxFlowObjectStepData)Data;
			}
		}

		public int AffectedRows
		{
			set
			{
				FlowObjectStepData.AffectedRows = value;
			}
			get
			{
				return FlowObjectStepData.AffectedRows;
			}
		}
		public int TotalRows
		{
			set
			{
				FlowObjectStepData.TotalRows = value;
			}
			get
			{
				return FlowObjectStepData.TotalRows;
			}
		}

		public CxFlowObjectStep( string name, CxContext context, CxRALFlowObject flowObj ):this(name, context, null, flowObj)
		{
		}
		
		public CxFlowObjectStep( string name, CxContext context, CxStep parent, 
			CxRALFlowObject flowObj ):base( name, context, parent )
		{
			StepObject = flowObj;
			
			// The short constructor passes a null parent, so a root step's data gets no parent
			// data.
			if (parent == null)
			{
				m_StepData = new CxFlowObjectStepData(name, context, null, flowObj.ObjectId );
			}
			else
			{
				m_StepData = new CxFlowObjectStepData(name, context, parent.Data, flowObj.ObjectId);
			}
		}
	}
}
