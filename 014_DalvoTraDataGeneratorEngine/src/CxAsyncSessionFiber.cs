/*
 * Runs a session step on its own background thread, named after the step. Run blocks until the new
 * thread signals that its start actions have finished, then calls RunSuccessCheck.
 */
using System.Threading;

namespace DalvoTra.DataGenerator.Engine
{
	public class CxAsyncSessionFiber : CxAbstractSessionFiber
	{
		AutoResetEvent m_WaitStartEvent;

		public CxAsyncSessionFiber(ThreadStart threadFunc, CxContext context) : base(threadFunc, context)
		{
		}

		public CxAsyncSessionFiber(ThreadStart threadFunc, CxContext context, IxCreateStep createStep) : base(threadFunc, context, createStep)
		{
		}

		public override bool IsThreadOwner { get { return true; } }

		public override void Run(string name)
		{
			m_Thread = new Thread(new ThreadStart(ExceptionSafeFunc));
			m_Thread.Name = name;
			m_Thread.IsBackground = true;
			m_WaitStartEvent = new AutoResetEvent(false);
			m_Thread.Start();

			m_WaitStartEvent.WaitOne();
			RunSuccessCheck();
		}

		protected override void StartFiberActions()
		{
			try
			{
				base.StartFiberActions ();
			}
			finally
			{		// to avoid dead lock on EXCEPTION ...
				// Setting the event in finally lets Run's WaitOne return even when the base start
				// actions throw.
				m_WaitStartEvent.Set();
			}		// try..finally
		}
	}
}
