/*
 * Records one executed step of a session and, once per type, registers how the step's properties
 * map onto columns of the "__STEP" table in CxDbSupport.DbClassInfoMap. The constructor fixes the
 * step's identity: a new Guid, the owning session's id, the start time and the parent step's id.
 * Callers later fill in status, stop time and info through the setters. The subclass adds row
 * counters and a flow object id, and registers its own, larger column map for the same table.
 */
using System;
using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.LookUpLibrary;
using DalvoTra.NativeUtils;

namespace DalvoTra.DataGenerator.Engine {
	[Serializable]
	public class CxStepData {
		/// <summary>
		/// Each instance gets a fresh Guid at construction, and FillDbClassInfo makes StepId the
		/// primary key column.
		/// </summary>
		private System.Guid   m_StepId = System.Guid.NewGuid();
		private System.Guid   m_SessionId;
		/// <summary>
		/// Holds the parent's StepId as text, or null for a top-level step.
		/// </summary>
		private String        m_ParentStepId;
		private System.DateTime m_StartTime;
		private System.DateTime m_StopTime;
		/// <summary>
		/// Single backing field behind both Status and StatusStr, so the NxStatus view and the
		/// string column always agree.
		/// </summary>
		private String        m_Status;
		private string m_Name;
		private string m_Info;

		/// <summary>
		/// The map is keyed by the type name, so the early return lets this be called repeatedly
		/// without adding the same key a second time.
		/// </summary>
		internal static void FillDbClassInfo() {
			if (CxDbSupport.DbClassInfoMap.Contains(typeof(CxStepData).ToString()))
				return;
			CxClassDbInfo classDbInfo = new CxClassDbInfo("__STEP");
			// Keys are property names and values are column names; note that StatusStr is stored
			// in the Status column.
			classDbInfo.PropertyColMap.Add("StepId", "StepId");
			classDbInfo.PropertyColMap.Add("SessionId", "SessionId");
			classDbInfo.PropertyColMap.Add("StepName", "StepName");
			classDbInfo.PropertyColMap.Add("StatusStr", "Status");
			classDbInfo.PropertyColMap.Add("StartTime", "StartTime");
			classDbInfo.PropertyColMap.Add("StopTime", "StopTime");
			classDbInfo.PropertyColMap.Add("Info", "Info");
			classDbInfo.PropertyColMap.Add("ParentStepId", "ParentStepId");
			classDbInfo.PkPropertyColMap.Add("StepId", "StepId");
			CxDbSupport.DbClassInfoMap.Add(typeof(CxStepData).ToString(), classDbInfo);
		}

		public System.Guid StepId 
		{ 
			get{ return m_StepId; }
		}

		public System.Guid SessionId
		{
			get{ return m_SessionId; }
		}

		public NxStatus Status 
		{ 
			get{ return CxSessionUtils.StrToExStatus(m_Status); }
			set{ m_Status = CxSessionUtils.ExStatusToStr(value); }
		}

		public string StatusStr 
		{ 
			get{ return m_Status; }
			set{ m_Status = value; }
		}

		public  System.DateTime StartTime 
		{
			get{ return m_StartTime; }
			set{ m_StartTime = value; }
		}

		public  System.DateTime StopTime 
		{
			get{ return m_StopTime; }
			set{ m_StopTime = value; }
		}

		public string StepName 
		{
			get{ return m_Name; }
		}

		public String Info 
		{
			get{ return m_Info; }
			set{ m_Info = value; }
		}

		public String ParentStepId 
		{
			get{ return m_ParentStepId; }
		}

		public CxStepData(string name, CxContext context, CxStepData parent) 
		{
			// Names longer than 100 characters are truncated; for example, a 130-character name
			// keeps characters 0 to 99.
			if( name.Length <= 100)
				m_Name = name;
			else
				m_Name = name.Substring(0, 100); 
			
			// Requires context and context.Session to be non-null; the session id is copied once
			// and has no setter afterward.
			m_SessionId = context.Session.SessionId;

			// Local time, not UTC; StopTime is left at its default until a caller sets it.
			m_StartTime  = System.DateTime.Now;
			if( parent != null)
				m_ParentStepId = parent.StepId.ToString();
			else
				m_ParentStepId = null;
		}		
	} // class CxStepData

	[Serializable]
	public class CxFlowObjectStepData : CxStepData {
		private const string TABLE_NAME = "Step";
		private int m_AffectedRows;
		private int m_TotalRows;
		private string m_FlowObjectId;

		/// <summary>
		/// Because this hides the base method rather than overriding it, each type must be
		/// registered by its own call; this map repeats every base column and adds the two row
		/// counts.
		/// </summary>
		internal static new void FillDbClassInfo() {
			if (CxDbSupport.DbClassInfoMap.Contains(typeof(CxFlowObjectStepData).ToString()))
				return;
			CxClassDbInfo classDbInfo = new CxClassDbInfo("__STEP");
			classDbInfo.PropertyColMap.Add("StepId", "StepId");
			classDbInfo.PropertyColMap.Add("SessionId", "SessionId");
			classDbInfo.PropertyColMap.Add("StepName", "StepName");
			classDbInfo.PropertyColMap.Add("StatusStr", "Status");
			classDbInfo.PropertyColMap.Add("StartTime", "StartTime");
			classDbInfo.PropertyColMap.Add("StopTime", "StopTime");
			classDbInfo.PropertyColMap.Add("Info", "Info");
			classDbInfo.PropertyColMap.Add("ParentStepId", "ParentStepId");
			classDbInfo.PropertyColMap.Add("AffectedRows", "AffectedRows");
			classDbInfo.PropertyColMap.Add("m_TotalRows", "TotalRows");
			classDbInfo.PkPropertyColMap.Add("StepId", "StepId");
			CxDbSupport.DbClassInfoMap.Add(typeof(CxFlowObjectStepData).ToString(), classDbInfo);
		}

		public int AffectedRows 
		{ 
			get{ return m_AffectedRows; }
			set{ m_AffectedRows = value; }
		}
    
		public int TotalRows 
		{ 
			get{ return m_TotalRows; }
			set{ m_TotalRows = value; }
		}
    
		public string FlowObjectId
		{ 
			get{ return m_FlowObjectId; }
			set{ m_FlowObjectId = value; }
		}

		public CxFlowObjectStepData(string name, CxContext context, CxStepData parent, string flowObjId) : base(name, context, parent)
		{
			m_FlowObjectId = flowObjId;
			// AffectedRows starts at zero, and TotalRows keeps the default zero until it is set.
			m_AffectedRows = 0;
		}
	} // class CxFlowObjectStepData
} // DalvoTra.DataGenerator.Engine
