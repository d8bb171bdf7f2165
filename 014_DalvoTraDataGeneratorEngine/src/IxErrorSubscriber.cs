using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Interface for Error subscriber
	/// </summary> 
	public interface IxErrorSubscriber
	{
		//--------------------------------------------------------
		/// <summary>
		/// Function Error Event - called when error sent 
		/// </summary>
		/// <param name="context">Dynamic context of Session/Step </param>
		/// <param name="mes">Error Message</param>
		void ErrorEvent(CxContextData context, ExResourceMsg mes);
		//--------------------------------------------------------
	}
}
