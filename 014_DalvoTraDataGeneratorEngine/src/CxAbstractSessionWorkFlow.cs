/*
 * Base class for a session's workflow. It keeps the run info passed to its constructor and exposes
 * that info's repository and options. Session is instead read from the context of whichever fiber
 * is current on the calling thread. Subclasses supply a name and MainSessionFunc and run steps
 * through RunStepST or RunStepMT. Both capture the current fiber's context, so the step fiber
 * works in the same session context.
 */
using System.Threading;

using DalvoTra.Utils;
using DalvoTra.Remoting;
using DalvoTra.Data;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Engine.RAL;
using DalvoTra.DataGenerator.Engine.RemotingSupport;

namespace DalvoTra.DataGenerator.Engine
{
    public abstract class CxAbstractSessionWorkFlow
    {
        private PrileRexSessionRunInfo m_RunInfo;

        public CxSession Session
        {
            // Nothing is cached here: each read goes through the current fiber's context, so the
            // value follows whichever fiber is current on the calling thread.
            get { return CxAbstractSessionFiber.ContextFiber.Context.Session; }
        }

        public CxRALRepository Repository
        {
            get { return m_RunInfo.Repository; }
        }

        public NxSessionOption Options
        {
            get { return m_RunInfo.Options; }
        }

        public PrileRexSessionRunInfo RunSessionInfo
        {
            get { return m_RunInfo; }
        }

        public CxAbstractSessionWorkFlow(PrileRexSessionRunInfo runInfo)
        {
            m_RunInfo = runInfo;
        }

        public abstract string SessionName { get; }

        public abstract void MainSessionFunc();

        /// <summary>
        /// Virtual so a derived workflow can supply its own session object; the base version gives
        /// it an empty name.
        /// </summary>
        public virtual CxSession CreateSessionObject()
        {
            CxSession realSession = new CxSession(this);
            realSession.Name = "";
            return realSession;
        }

        public void RunStepST(ThreadStart threadFunc, string name, IxCreateStep createStep)
        {
            CxContext context = CxAbstractSessionFiber.ContextFiber.Context;

            CxAbstractSessionFiber fiber;
            if (createStep == null)
            {
                fiber = new CxSyncSessionFiber(threadFunc, context);
            }
            else
            {
                fiber = new CxSyncSessionFiber(threadFunc, context, createStep);
            }
            fiber.RunStep(name);
        }

        public CxAbstractSessionFiber RunStepMT(ThreadStart threadFunc, string name, IxCreateStep createStep)
        {
            // Without the MultiThread option the step runs synchronously through RunStepST and
            // null is returned, so callers must allow for a null fiber.
            if (!CxSessionUtils.IsOption(Options, NxSessionOption.MultiThread))
            {
                RunStepST(threadFunc, name, createStep);
                return null;
            }

            CxContext context = CxAbstractSessionFiber.ContextFiber.Context;

            CxAbstractSessionFiber fiber;
            if (createStep == null)
            {
                fiber = new CxAsyncSessionFiber(threadFunc, context);
            }
            else
            {
                fiber = new CxAsyncSessionFiber(threadFunc, context, createStep);
            }
            fiber.RunStep(name);
            // Only the multi-threaded path hands back the fiber, whose step is still running on
            // its own thread.
            return fiber;
        }
    }
}
