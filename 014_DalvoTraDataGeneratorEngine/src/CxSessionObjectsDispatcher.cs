/*
 * Per-session store for a project's look-ups and runtime variables, locked on the instance around
 * each access. Look-ups are loaded from the project by name on the first request. Each request
 * validates the look-up it finds, forwards any validation messages and wraps it in a new
 * CxSimpleImplLookUp. Variables live in a hashtable created on first use.
 */
using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Engine.RAL;

namespace DalvoTra.DataGenerator.Engine
{
    public class CxSessionObjectsDispatcher
    {
        Hashtable m_LookUps;
        Hashtable m_RuntimeVariables;
        private CxRALProject m_Project;

        public CxRALProject Project { get { return m_Project; } set { m_Project = value; } }

        public CxSessionObjectsDispatcher(CxRALProject project)
        {
            m_LookUps = null;
            m_RuntimeVariables = null;
            m_Project = project;
        }

        public CxAbstractSharedLookUp GetLookUp(string lookUp)
        {
            CxRALLookUp ralLookUp;
            lock (this)
            {
                if (m_LookUps == null)
                    m_LookUps = LoadLookUps();
                ralLookUp = (CxRALLookUp)m_LookUps[lookUp];
                // An unknown name throws ENGINE_026. Validation runs on every request, not only
                // the first.
                if (ralLookUp == null)
                    throw ExResourceMsg.CreateMessage("ENGINE_026", "LOOKUP_NAME", lookUp);
                IList portValidationMessages = ralLookUp.ValidateAll("");
                if (portValidationMessages != null)
                    CxSessionWorkFlow.SendValidationMessage(portValidationMessages);
                return new CxSimpleImplLookUp(ralLookUp);
            }
        }

        public Object GetVariable(string name)
        {
            lock (this)
            {
                if (m_RuntimeVariables == null)
                    m_RuntimeVariables = new Hashtable();
                // A name never set gives null, the same as a name set to null.
                return m_RuntimeVariables[name];
            }
        }

        public void SetVariable(string name, Object val)
        {
            lock (this)
            {
                if (m_RuntimeVariables == null)
                    m_RuntimeVariables = new Hashtable();
                m_RuntimeVariables[name] = val;
            }        
        }

        private Hashtable LoadLookUps()
        {
            Hashtable lookUps = new Hashtable();
            foreach (CxRALLookUp ralLookUp in m_Project.LookUps)
            {
                // When two look-ups share a name, the later one in the project's order wins.
                lookUps[ralLookUp.Name] = ralLookUp;
            }
            return lookUps;
        }
    }
}
