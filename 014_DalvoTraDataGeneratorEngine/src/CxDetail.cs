/*
 * Builds log messages tied to the current step of a context and registers how their members map to
 * columns of the "__DETAILS" table in a shared class-info map. Registration happens once per type,
 * and instances come only from CreateDetail.
 */
using System;
using System.Data.Common;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxDetail
	{
        public const string CLASS_NAME = "CxDetail";

		#region Member Variables

		Guid m_StepId;
		string m_Message;

		#endregion
		
		#region Static Database Methods
		public static void FillDbClassInfo()
		{
			// Keyed by the type's full name, so later calls return early instead of adding a
			// duplicate key.
			if (CxDbSupport.DbClassInfoMap.Contains(typeof(CxDetail).ToString()))
			{
				return;
			}
			CxClassDbInfo classDbInfo = new CxClassDbInfo("__DETAILS");

			classDbInfo.PropertyColMap.Add("m_StepId","STEPID");
			classDbInfo.PropertyColMap.Add("m_Message","MESSAGE");
			classDbInfo.PropertyColMap.Add("TimeStamp","TIMESTAMP");

			CxDbSupport.DbClassInfoMap.Add(typeof(CxDetail).ToString(),classDbInfo);

		}
		#endregion

		#region Properties
		/// <summary>
		/// Mapped to a column without a backing field; every read yields the current clock time.
		/// </summary>
		private System.DateTime TimeStamp 
		{
			get
			{
				return System.DateTime.Now;
			}
			// Assigned values are discarded, so a read never returns a stored time.
			set
			{
			}
		}
		#endregion

		private CxDetail(Guid stepId, string message)
		{
			m_StepId = stepId;
			m_Message = message;	
		}
        
		/// <summary>
		/// Returns null when the context or its Step is null, so callers must check the result.
		/// </summary>
		public static CxDetail CreateDetail(CxContextData context,string message)
		{
			if (context == null)
			{
				return null;
			}
			if (context.Step == null)
			{
				return null;
			}
			CxDetail detail = new CxDetail(context.Step.StepId,message);
			return detail;
		}
    }
}
