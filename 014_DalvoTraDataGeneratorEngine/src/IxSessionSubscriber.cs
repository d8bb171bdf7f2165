namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Interface for objects that ere subscribers for Session. 
	/// Used by Details listener to subscribe for Session messages. 
	/// </summary>
	public interface IxSessionSubscriber
	{
		//--------------------------------------------------------
		/// <summary>
		/// Function for handling of Session messages. 
		/// </summary>
		/// <param name="mes">Session message</param>
		void SessionEvent(ExSessionMessage mes);
		//--------------------------------------------------------
	}
}
