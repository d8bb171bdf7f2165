/*
 * A serializable session message for data-generator progress that exposes its session as
 * CxDGSessionData and passes construction and serialization straight to ExSessionMessage.
 */
using System;
using System.Runtime.Serialization;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine
{
	#region DG Processor Message Items

	#region Session Progress Message -
	///
	/// ExDGSessionProgressMessage 
	/// 

	[Serializable]
	public class ExDGSessionProgressMessage : ExSessionMessage	
	{
		#region Session Data Item
		public CxDGSessionData DGSession
		{
			// The cast yields null when Session is null and throws InvalidCastException if it
			// holds another type.
			get { return (CxDGSessionData) Session; }
		}

		#endregion

		/// <summary>
		/// Used by the formatter during deserialization.
		/// </summary>
		protected ExDGSessionProgressMessage(SerializationInfo info, StreamingContext context) 
			: base (info, context)
		{
		}
		public ExDGSessionProgressMessage(CxDGSessionData session, NxMessageType type)
			: base (session, type)
		{
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

	}
	#endregion

	#endregion
}
