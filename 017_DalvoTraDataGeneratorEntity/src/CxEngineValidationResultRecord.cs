/*
 * Collects the validation outcome for one repository object: its id, its name and an optional
 * path, plus separate lists of errors, warnings and context entries. The lists are created with
 * the record and never replaced, so callers fill them through the IList properties. IsEmpty looks
 * only at errors and warnings.
 */
using System.Collections;
using System.Collections.Generic;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxEngineValidationResultRecord
    {
        protected string m_ObjectId;
        protected string m_ObjectName;
        protected string m_ObjectPath;
        protected ArrayList m_Errors = new ArrayList();
        protected ArrayList m_Warnings = new ArrayList();
        protected ArrayList m_ValidationContext = new ArrayList();

        public CxEngineValidationResultRecord(CxRepositoryObject obj)
        {
            m_ObjectId = obj.Id;
            m_ObjectName = obj.Name;
        }
        public CxEngineValidationResultRecord(string objectId, string name)
        {
            m_ObjectId = objectId;
            m_ObjectName = name;
        }

        public string ObjectId
        {
            get { return m_ObjectId; }
        }
        public string ObjectName
        {
            get { return m_ObjectName; }
        }
        /// <summary>
        /// Neither constructor sets it, so it stays null until a caller assigns it.
        /// </summary>
        public string ObjectPath
        {
            get { return m_ObjectPath; }
            set { m_ObjectPath = value; }
        }
        /// <summary>
        /// ValidationContext entries are ignored here, so a record that holds only context still
        /// counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Errors.Count == 0 && Warnings.Count == 0; }
        }
        public IList Errors
        {
            get { return m_Errors; }
        }
        public IList Warnings
        {
            get { return m_Warnings; }
        }
        public IList ValidationContext
        {
            get { return m_ValidationContext; }
        }
    }
}
