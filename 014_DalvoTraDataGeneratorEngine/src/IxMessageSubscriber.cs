using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Message Subscriber interface 
	/// Any Subscriber must to implement this interface to subscribe for messages 
	/// </summary> 
	public interface IxMessageSubscriber
	{
		//--------------------------------------------------------
		/// <summary>
		/// Function MessageEvent. 
		/// MessageEvent function will be when message was sent. 
		/// </summary>
		/// <param name="context">Dynamic run context data </param>
		/// <param name="mes">Message that was sent</param>
		void MessageEvent(CxContextData context, ExResourceMsg mes);
		//--------------------------------------------------------
	}
}
