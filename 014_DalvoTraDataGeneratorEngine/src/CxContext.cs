namespace DalvoTra.DataGenerator.Engine
{
	//--------------------------------------------------------
	/// <summary>
	/// Run context
	/// </summary>
	public class CxContext
	{
		/// <summary>
		/// Real session 
		/// </summary>
		/// <remarks>
		/// Session property want be used in any Subscriber 
		/// </remarks>
		public CxSession Session;

		/// <summary>
		///  Step behind CxContext Instance
		/// </summary>
		public CxStep Step;
		//--------------------------------------------------------
		/// <summary>
		/// Dynamic context data built from this context
		/// </summary>
		public CxContextData ContextData
		{
			// Every read builds a new CxContextData, so two reads never return the same object and
			// later changes to Session or Step show up in the next read.
			get { return new CxContextData(this); }
		}
		//--------------------------------------------------------
		/// <summary>
		/// Constructor 
		/// </summary>
		internal CxContext()
		{
		}
		//--------------------------------------------------------
		/// <summary>
		/// Copy Constructor 
		/// </summary>
		internal CxContext(CxContext context)
		{
			// Only the references are copied, so the new context shares its session and step with
			// the source.
			Session = context.Session;
			Step = context.Step;
		}
		//--------------------------------------------------------
	}
}
