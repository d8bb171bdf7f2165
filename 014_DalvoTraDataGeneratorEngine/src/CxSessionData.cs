/*
 * Holds the serializable record of one session (id, status text, start and stop times, project,
 * name, info) and registers how its fields map to columns of the __SESSION table in CxDbSupport.
 * CxContextData pairs such a record with a step record so both travel together, for example into
 * ErrorEvent handlers.
 */
using System;
using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine
{
	[Serializable]
	public class CxSessionData
	{
		/// <summary>
		/// Status is kept as a string and converted in the Status property. This field, not the
		/// enum, is what FillDbClassInfo maps to the Status column.
		/// </summary>
		protected string m_Status;

		/// <summary>
		/// The id and start time are fixed when the object is built and have no setters.
		/// </summary>
		private Guid m_SessionId = Guid.NewGuid();
		private string m_Info;
		private DateTime m_StartTime = DateTime.Now;
		private string m_ProjectId;
		private string m_Name;
		private DateTime m_StopTime;
	    /// <summary>
	    /// Because the field is NonSerialized, a deserialized copy has a null RealSession.
	    /// </summary>
	    [NonSerialized]
	    private CxSession m_RealSession;


		/// <summary>
		/// The mapping keys are field names, not property names. m_Info and m_RealSession are not
		/// mapped, and SessionId is also the primary key.
		/// </summary>
		public static void FillDbClassInfo()
		{
			// Registration runs once per type name. Later calls return here.
			if (CxDbSupport.DbClassInfoMap.Contains(typeof(CxSessionData).ToString()))
				return;

			CxClassDbInfo classDbInfo = new CxClassDbInfo("__SESSION");
			classDbInfo.PropertyColMap.Add("m_SessionId", "SessionId");
			classDbInfo.PropertyColMap.Add("m_Status", "Status");
			classDbInfo.PropertyColMap.Add("m_StartTime", "StartTime");
			classDbInfo.PropertyColMap.Add("m_StopTime", "StopTime");
			classDbInfo.PropertyColMap.Add("m_ProjectId", "ProjectId");
			classDbInfo.PropertyColMap.Add("m_Name", "SessionName");
			classDbInfo.PkPropertyColMap.Add("m_SessionId", "SessionId");
            CxDbSupport.DbClassInfoMap.Add(typeof(CxSessionData).ToString(),classDbInfo);
		}

		public Guid SessionId
		{
			get { return m_SessionId; }
		}

		public NxStatus Status
		{
			get 
			{
			    return CxSessionUtils.StrToExStatus(m_Status);
			}
			set
			{
			    m_Status = CxSessionUtils.ExStatusToStr(value);
			}
		}

	    public string Info
		{
			get { return m_Info; }
			set { m_Info = value; }
		}


		public DateTime StartTime
		{
			get { return m_StartTime; }
		}

		public DateTime StopTime
		{
			get { return m_StopTime; }
			set { m_StopTime = value; }
		}

		public string ProjectId
		{
			get { return m_ProjectId; }
			set { m_ProjectId = value; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		
		internal CxSession RealSession
		{
			get { return m_RealSession; }
		}


	    public CxSessionData(CxSession realSession)
		{
		    m_RealSession = realSession;
		}
	}

	[Serializable]
	public class CxContextData
	{
		public CxSessionData Session;
		public CxStepData Step;

		internal CxContextData()
		{
		}

		internal CxContextData(CxContext context)
		{
			// Only the data objects of the live context are copied. A null session or step stays
			// null.
			Session = (context.Session == null) ? null : context.Session.Data;
			Step = (context.Step == null) ? null : context.Step.Data;
		}

		internal CxContextData(CxContextData context)
		{
			// Both fields keep references to the same session and step objects as the source.
			Session = context.Session;
			Step = context.Step;
		}
	}
}
