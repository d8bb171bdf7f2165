/*
 * Persists engine events as session, step and detail records through CxSession, with one shared
 * object subscribing to all four event kinds. Each handler first checks the workflow options and
 * drops the event when NoLoging is set. Session and step events are inserted for Insert messages
 * and updated for any other type, while message and error events are stored as CxDetail rows.
 */
using System;

using DalvoTra.Utils;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxLoger: IxSessionSubscriber, IxStepSubscriber, IxMessageSubscriber, IxErrorSubscriber
	{
		#region Implementation

		private static CxLoger m_Loger = null;

		/// <summary>
		/// The shared instance is created on the first call, and later calls return that same
		/// object.
		/// </summary>
		public static CxLoger GetInstance()
		{
			if (m_Loger==null)
			{
				m_Loger = new CxLoger();
			}
			return m_Loger;
		}

		#endregion

		#region IxSessionSubscriber Members

		public void SessionEvent(ExSessionMessage mes)
		{
			if(CxSessionUtils.IsOption(mes.Session.RealSession.WorkFlow.Options, NxSessionOption.NoLoging))
			{
				return;
			}
			if(mes.Type == NxMessageType.Insert)
			{
				CxSession.Insert(mes.Session);
			}
			else
			{
				CxSession.Update(mes.Session);
			}
		}

		#endregion

		#region IxStepSubscriber Members

		public void StepEvent(CxContextData context, ExStepMessage mes)
		{
			if(CxSessionUtils.IsOption(context.Session.RealSession.WorkFlow.Options, NxSessionOption.NoLoging))
			{
				return;
			}
			if(mes.Type == NxMessageType.Insert)
			{
				CxSession.Insert(mes.Step, context);
			}
			else
			{
				CxSession.Update(mes.Step, context);
			}
		}

		#endregion

		#region IxMessageSubscriber Members

		public void MessageEvent(CxContextData context, ExResourceMsg mes)
		{
			if(CxSessionUtils.IsOption(context.Session.RealSession.WorkFlow.Options, NxSessionOption.NoLoging))
			{
				return;
			}
			// The detail is built from the message text and the current context, then inserted.
			CxDetail detail = CxDetail.CreateDetail(context, mes.Message);
			CxSession.Insert(detail, context);
		}

		#endregion

		#region IxErrorSubscriber Members

		public void ErrorEvent(CxContextData context, ExResourceMsg mes)
		{
			if(CxSessionUtils.IsOption(context.Session.RealSession.WorkFlow.Options, NxSessionOption.NoLoging))
			{
				return;
			}
			CxDetail detail = CxDetail.CreateDetail(context, mes.Message);
			// A detail is inserted only when CreateDetail returned one.
			if (detail != null)
			{
				CxSession.Insert(detail, context);
			}
		}

		#endregion
	}
}
