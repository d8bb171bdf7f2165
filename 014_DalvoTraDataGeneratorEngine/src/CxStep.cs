/*
 * Tracks one step of a session. Its state lives in a CxStepData, which receives the parent step's
 * data when there is a parent. The Mark methods change status and times and then report the step
 * through CxSession.StepMessage. MarkOpened sets StartTime and sends an Insert message; the other
 * Mark methods send Update messages through Notify. Failure, stop, kill, suspend and resume pass
 * allowException false, while MarkOpened and MarkDone pass true.
 */
using System;

using DalvoTra.DataGenerator.Engine.Common;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxStep
	{
		private object m_StepObject;
		/// <summary>
		/// Decides whether MarkDone clears Info. It starts true and is overwritten by every Notify
		/// call. The two-argument Notify passes true, so Info survives MarkDone only if the last
		/// Notify was called with cleanable false.
		/// </summary>
		private bool m_NullifyInfo;
		private CxStep m_ParentStep;

		/// <summary>
		/// Protected, and read through the virtual Data property, so all the forwarding properties
		/// below use whatever data a subclass returns.
		/// </summary>
		protected CxStepData m_StepData;

		public virtual CxStepData Data
		{
			get
			{
				return m_StepData;
			}
		}

		public Guid StepId
		{
			get
			{
				return Data.StepId;
			}
		}

		public Guid SessionId
		{
			get
			{
				return Data.SessionId;
			}
		}

		public NxStatus Status
		{
			get
			{
				return Data.Status;
			}
			set
			{
				Data.Status = value;
			}
		}

		public string StatusStr
		{
			get
			{
				return Data.StatusStr;
			}
			set
			{
				Data.StatusStr = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return Data.StartTime;
			}
		}

		public DateTime StopTime
		{
			get
			{
				return Data.StopTime;
			}
			set
			{
				Data.StopTime = value;
			}
		}

		public string StepName
		{
			get
			{
				return Data.StepName;
			}
		}

		public string Info
		{
			get
			{
				return Data.Info;
			}
			set
			{
				Data.Info = value;
			}
		}

		public object StepObject
		{
			get
			{
				return m_StepObject;
			}
			set
			{
				m_StepObject = value;
			}
		}

		internal CxStep ParentStep
		{
			get
			{
				return m_ParentStep;
			}
		}

		public string ParentStepId
		{
			get
			{
				return Data.ParentStepId;
			}
		}

		internal CxStep(string name, CxContext context) : this(name, context, null)
		{
		}

		/// <summary>
		/// The parent's data, not the parent step itself, is handed to CxStepData. The parent step
		/// is kept separately in m_ParentStep.
		/// </summary>
		internal CxStep(string name, CxContext context, CxStep parent)
		{
			m_NullifyInfo = true;
			if (parent != null)
			{
				m_ParentStep = parent;
				m_StepData = new CxStepData(name, context, parent.Data);
			}
			else
			{
				m_ParentStep = null;
				m_StepData = new CxStepData(name, context, null);
			}
		}

		internal void MarkFailed(CxContext context)
		{
			Status = NxStatus.Failed;
			StopTime = DateTime.Now;

			Notify(context, false);
		}

		internal void MarkStopped(CxContext context)
		{
			Status = NxStatus.Stopped;
			StopTime = DateTime.Now;

			Notify(context, false);
		}

		internal void MarkKilled(CxContext context)
		{
			Status = NxStatus.Killed;
			StopTime = DateTime.Now;

			Notify(context, false);
		}

		/// <summary>
		/// Suspend and resume change only Status. StopTime is left as it was.
		/// </summary>
		internal void MarkSuspended(CxContext context)
		{
			Status = NxStatus.Paused;

			Notify(context, false);
		}

		internal void MarkResumed(CxContext context)
		{
			Status = NxStatus.Active;

			Notify(context, false);
		}

		internal void MarkOpened(CxContext context)
		{
			Data.Status = NxStatus.Active;
			Data.StartTime = DateTime.Now;
			ExStepMessage message = new ExStepMessage(Data, NxMessageType.Insert);
			CxSession.StepMessage(context, message, true);
		}

		internal void MarkDone(CxContext context)
		{
			// StopTime and Status are set before Info is cleared and before the update is sent, so
			// the message carries the final state.
			Data.StopTime = DateTime.Now;
			Data.Status = NxStatus.Done;
			if (m_NullifyInfo)
				Info = "";

			Notify(context, true);
		}

		internal void Notify(CxContext context, bool allowException)
		{
			Notify(context, allowException, true);
		}

		/// <summary>
		/// The flag is stored before the message is sent, so it is in place even if StepMessage
		/// throws.
		/// </summary>
		internal void Notify(CxContext context, bool allowException, bool cleanable)
		{
			m_NullifyInfo = cleanable;
			ExStepMessage message = new ExStepMessage(Data, NxMessageType.Update);
			CxSession.StepMessage(context, message, allowException);
		}
	}
}
