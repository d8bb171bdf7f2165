using System;
using System.Runtime.Serialization;

namespace DalvoTra.DataGenerator.Engine
{
	/// <summary>
	/// This class contains data about step message 
	/// </summary>
	[Serializable]
	public class ExStepMessage : Exception
	{
		private CxStepData m_StepData;

		private NxMessageType m_Type;


		/// <summary>
		/// Step name, with ":" and the info appended when info is non-empty, e.g. "Load:10 rows".
		/// </summary>
		public override string Message
		{
			get 
			{
				string res = Step.StepName;
				if((Step.Info != "") && (Step.Info != null) )
						res = res + ":" + Step.Info;
				
				return  res;
			}
		}

		public CxStepData Step
		{
			get {return m_StepData;}
		}

		public NxMessageType Type
		{
			get {return m_Type;}
		}
		

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ExStepMessage(SerializationInfo info, StreamingContext context) : base(info,context)
		{
			m_StepData = (CxStepData)info.GetValue("m_StepData", typeof(CxStepData));
			m_Type = (NxMessageType)info.GetValue("m_Type", typeof(NxMessageType));;
		}


		/// <summary>
		/// Internal constructor. Use object in engine or for establishing error listners
		/// </summary>
		/// <param name="stepData"></param>
		/// <param name="type"></param>
		public ExStepMessage(CxStepData stepData, NxMessageType type)
		{
			m_StepData = stepData;
			m_Type = type;
		}

		/// <summary>
		/// Serialize class
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("m_StepData", m_StepData);
			info.AddValue("m_Type", m_Type);
		}
	}
}
