/*
 * Carries one object's id, named property values and update state as a single record.
 */
using System.Collections.Specialized;

namespace DalvoTra.Repository
{
	public class CxChangeDesc
	{
		public string ObjectId;

		public NameValueCollection PropList;

		public NxRepositoryObjectUpdateState UpdateState;

		/// <summary>
		/// Keeps the passed collection reference itself, not a copy.
		/// </summary>
		public CxChangeDesc(string id, NameValueCollection propList, NxRepositoryObjectUpdateState state)
		{
			ObjectId = id;
			PropList = propList;
			UpdateState = state;
		}
	}
}
