namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Interface for Step subscriber 
	/// Any Subscriber for Step must to implement this interface 
	/// </summary>
	public interface IxStepSubscriber
	{
		//--------------------------------------------------------
		/// <summary>
		/// Called when Step message sent 
		/// </summary>
		/// <param name="context">Run Context</param>
		/// <param name="mes">Step Message</param>
		void StepEvent(CxContextData context, ExStepMessage mes); 
		//--------------------------------------------------------
	}
}
