/*
 * Carries a script runtime error together with the object id, object type and section where it
 * occurred. The ErrorObject constructor extracts the underlying exception by reflection. If that
 * exception is already an ExRuntimeError, the constructor attaches the location on first binding
 * and rethrows the existing exception instead of completing. Otherwise it builds a new bound error
 * from the script's message.
 */
namespace DalvoTra.DataGenerator.Engine
{
    using Microsoft.JScript;
    using System;
    using System.Collections;
    using System.Reflection;

    public class ExRuntimeError : Exception
    {
        private string m_ObjectId;
        private string m_ObjectType;
        private string m_Section;
        private Hashtable m_Args = new Hashtable();
        private string m_Message;
        private string m_Stack;
        private bool m_IsBindToObject;

        #region Properties
        public string ObjectId
        {
            get { return m_ObjectId; }
            set { m_ObjectId = value; }
        }

        public string ObjectType
        {
            get { return m_ObjectType; }
            set { m_ObjectType = value; }
        }

        public string Section
        {
            get { return m_Section; }
            set { m_Section = value; }
        }

        public Hashtable Args
        {
            get { return m_Args; }
            set { m_Args = value; }
        }

        /// <summary>
        /// Returns the stored text rather than the base Exception message, which is never given to
        /// the base class.
        /// </summary>
        public override string Message
        {
            get { return m_Message; }
        }

        public string Stack
        {
            get { return m_Stack; }
        }

        public bool IsBindToObject
        {
            get { return m_IsBindToObject; }
        }

        #endregion

        public ExRuntimeError(string message)
        {
            m_Message = message;
            m_IsBindToObject = false;
        }

        /// <summary>
        /// IsBindToObject makes sure only the first wrapper records the location; outer wrappers
        /// rethrow without overwriting it.
        /// </summary>
        public ExRuntimeError(string objectId, string objectType, string section, ErrorObject error)
        {
            Exception e = GetException(error);
            if (e is ExRuntimeError)
            {
                ExRuntimeError ex = (ExRuntimeError) e;
                if (!ex.IsBindToObject)
                {
                    ex.ObjectId = objectId;
                    ex.ObjectType = objectType;
                    ex.Section = section;
                    // The trace is saved before the rethrow below, because throwing the same
                    // exception object again replaces its StackTrace.
                    ex.m_Stack = e.StackTrace;
                    ex.m_IsBindToObject = true;
                }
                throw(e);
            }
            else
            {
                m_ObjectId = objectId;
                m_ObjectType = objectType;
                m_Section = section;
                m_Message = (string) error.message;
                // e is null when the script error wraps no exception, which leaves Stack null.
                m_Stack = (e != null) ? e.StackTrace : null;
                m_IsBindToObject = true;
            }   
        }

        /// <summary>
        /// Reads the field named exception from the ErrorObject by reflection, whether it is public
        /// or not.
        /// </summary>
        public static Exception GetException(ErrorObject error)
        {
        	Type t = typeof(ErrorObject);
        	FieldInfo e = t.GetField("exception", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        	return (Exception) e.GetValue(error);
        	
        }
    }
}
