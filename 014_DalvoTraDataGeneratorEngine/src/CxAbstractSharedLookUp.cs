/*
 * Lets a look-up be held by one run at a time and, while held, draw values from that run's Random.
 * Acquire records the owning run and its Random under a lock on the instance. A repeated Acquire
 * by the same owner does nothing, and an Acquire by any other run throws the ENGINE_025 message
 * naming the look-up and the current owner. Release clears only the owner. The Random override
 * uses the stored generator whenever one has been stored, and otherwise uses the base one.
 */
using System;
using DalvoTra.Utils;

using DalvoTra.DataGenerator.Engine.Common;
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
    /// <summary>
    /// Look-up that can be acquired by one run at a time.
    /// </summary>
    public abstract class CxAbstractSharedLookUp:CxAbstractLookUp
    {
        #region DataMembers

        CxRALRun   m_RunOwner;
        Random      m_Random;

        #endregion

        #region Constructors

        public CxAbstractSharedLookUp(CxRALLookUp lookUp):base(lookUp)
        {
            m_RunOwner = null;
        }

        #endregion

        #region Functions

        public void Acquire(CxRALRun run, Random random)
        {
            lock(this)
            {
                // Checking the current owner first lets one run call Acquire many times without
                // error; in that case the Random passed in is ignored and the first one is kept.
                if (m_RunOwner == run)
                    return;
            
                if(m_RunOwner == null)
                {
                    m_RunOwner = run;
                    m_Random = random;
                }
                else
                    throw ExResourceMsg.CreateMessage("ENGINE_025",
                                                      "LOOKUP_NAME",   this.Name,
                                                      "RUN_NAME" , m_RunOwner.Name);              
            }
        }

        public virtual void Release()
        {
            lock(this)
            {
                // Only the owner is cleared, so the Random property keeps returning the last
                // stored generator until a later Acquire stores another one.
                m_RunOwner = null;
            }       
        }

        protected override Random Random
        {
            get
            {
                if (m_Random == null)
                    return base.Random;
                else
                    return m_Random; 
            }
        }

        #endregion

    }
}
