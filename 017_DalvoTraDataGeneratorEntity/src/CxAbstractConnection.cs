/*
 * Represents a connection as a repository object whose record sets are stored as its children.
 * Lookups scan the children that are active in edit mode for a record set whose EncodedName
 * matches the requested name. A name that is not found is handed to the subclass's RegisterObject,
 * so GetObject resolves by lookup first and registers only on a miss. Subclasses supply the
 * display text, the connection type and the list of unregistered objects. The type is turned into
 * a display name through a static name table, so the table positions must match the enum values.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses;
using DalvoTra.BaseEntityClasses.Entity;


namespace DalvoTra.DataGenerator.Entity
{
    public abstract class CxAbstractConnection:CxDGRepositoryObject
    {
        /// <summary>
        /// The position of each name is the integer value of NxAbstractConnectionType that it
        /// stands for. GetAbstractConnectionTypeByName and GetAbstractConnectionTypeName both rely
        /// on this order, so the array and the enum must be reordered together.
        /// </summary>
        protected static string[] m_AbstractConnectionTypeNames = 
        {
            "Db", "Text File", "Repository"
        };

        #region Public methods
       
        public CxAbstractConnection(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
            
        }

        protected abstract string GetText();

        /// <summary>
        /// Registers the names in order and returns the new record sets in the same order. After
        /// each name, the repository progress indicator is set to the percentage of names done.
        /// With 4 names the values are 25, 50, 75 and 100. An empty list returns an empty result
        /// and leaves the indicator untouched.
        /// </summary>
        protected virtual  IList RegisterObjects(IList fullNames)
        {
            IList res = new ArrayList();
            int progressValue = 0;
            PrileRexProgressIndicator indicator = Repository.ProgressIndicator;
            foreach (string name in fullNames)
            {
                CxAbstractRecordSet tab = RegisterObject(name);
                res.Add(tab);
                progressValue++;
                // The 100d literal forces floating-point division. With 3 names the values are
                // about 33.3, 66.7 and 100 instead of truncated integers.
                indicator.SetProgressValue(100d * progressValue / fullNames.Count);
            }
            return res;
        }

        protected IList GetRegisteredObjects()
        {
            IList res = new ArrayList();

            // Only children active in edit mode that are CxAbstractRecordSet instances are kept,
            // and other child kinds are skipped. A new list is built on every call.
            foreach (CxRepositoryObject obj in this.ActiveInEditModeObjects)
            {
                if (obj is CxAbstractRecordSet)
                {
                    res.Add(obj);
                }
            }

            return res;

        }

        protected abstract IList GetNotRegisteredObjects();

        /// <summary>
        /// Scans the registered record sets and returns the first whose non-empty EncodedName
        /// equals fullName by ordinal string equality. An empty fullName returns null without
        /// scanning, as does a name that matches nothing.
        /// </summary>
        public virtual CxAbstractRecordSet GetRegisteredObject(string fullName)
        {
            CxAbstractRecordSet res = null;
            if (!CxUtils.IsEmpty(fullName))
            {
                IList objects = GetRegisteredObjects();
                foreach (CxAbstractRecordSet obj in objects)
                {
                    if (!CxUtils.IsEmpty(obj.EncodedName) && obj.EncodedName == fullName)
                    {
                        res = obj;
                        break;
                    }
                }
            }
            return res;
        }

        public virtual bool IsObjectRegistered(string fullName)
        {
            return GetRegisteredObject(fullName) != null;
        }

        protected abstract CxAbstractRecordSet RegisterObject(string fullName);

        /// <summary>
        /// Returns the registered record set when there is one, and otherwise asks the subclass to
        /// register it. An empty name gives null and never reaches RegisterObject.
        /// </summary>
        public CxAbstractRecordSet GetObject(string fullName)
        {
            CxAbstractRecordSet res = null;
            if (!CxUtils.IsEmpty(fullName))
            {
                res = GetRegisteredObject(fullName);
                if (res == null)
                {
                    res = RegisterObject(fullName);
                }

            }
            return res;

        }

        /// <summary>
        /// Resolves the target by the given record set's EncodedName, then calls Init to copy the
        /// given record set's state into the resolved one. A null argument, or a name that resolves
        /// to nothing, returns null and skips Init.
        /// </summary>
        public CxAbstractRecordSet GetObject(CxAbstractRecordSet recordSet)
        {

            CxAbstractRecordSet res = null;
            if (recordSet != null)
            {
                res = GetObject(recordSet.EncodedName);
                if (res != null)
                {
                    res.Init(recordSet);
                }

            }
            return res;

        }

        /// <summary>
        /// "Text" and "Type" are computed on each read rather than stored, so they always reflect
        /// the subclass's current answers. Any other property name falls through to the base class.
        /// </summary>
        protected override object GetPropertyCalculatedValue(CxAbstractProperty prop)
        {
            switch (prop.Name)
            {
                case "Text": return GetText();
                case "Type": return GetAbstractConnectionTypeName(AbstractConnectionType);
                default: return base.GetPropertyCalculatedValue(prop);
            }

        }
        public string GetRecordSetUniqueName(string baseRecordSetName, CxRepositoryObject excludedObject)
        {
            
            // Delegates to the base child-name generator, with excludedObject passed through
            // unchanged.
            return base.GetUniqueChildName(baseRecordSetName, excludedObject);
        }
        /// <summary>
        /// A name not in the table falls back to Db instead of throwing. A name in the table maps
        /// to its array index cast to the enum, so "Text File" becomes the enum value 1.
        /// </summary>
        public static NxAbstractConnectionType GetAbstractConnectionTypeByName(string abstractConnectionTypeName)
        {
            NxAbstractConnectionType res = NxAbstractConnectionType.Db;
            if (Array.IndexOf(m_AbstractConnectionTypeNames, abstractConnectionTypeName) >= 0)
            {
                res = (NxAbstractConnectionType)Array.IndexOf(m_AbstractConnectionTypeNames, abstractConnectionTypeName);
            }
            return res;
        }
        /// <summary>
        /// There is no range check, so an enum value outside 0..2 throws IndexOutOfRangeException.
        /// </summary>
        public static string GetAbstractConnectionTypeName(NxAbstractConnectionType abstractConnectionType)
        {
            return m_AbstractConnectionTypeNames[(int)abstractConnectionType];
        }
        protected abstract NxAbstractConnectionType GetAbstractConnectionType();
        #endregion

        #region Public Properties
        /// <summary>
        /// This is evaluated through the subclass on every access and is never cached.
        /// </summary>
        public NxAbstractConnectionType AbstractConnectionType
        {
            get { return GetAbstractConnectionType(); }
        }
        public string Comment
        {
            get { return (string)this["Comment"]; }
            set { this["Comment"] = value; }
        }
        public string Text
        {
            get { return GetText(); }
        }
        /// <summary>
        /// Virtual, so a subclass can treat other connection kinds as text connections.
        /// </summary>
        public virtual bool IsTextConnection
        {
            get { return AbstractConnectionType == NxAbstractConnectionType.Text; }
        }
        /// <summary>
        /// Rebuilt on each read, so adding to or removing from the returned list does not change
        /// the registered children.
        /// </summary>
        public IList RegisteredObjects
        {
            get { return GetRegisteredObjects(); }
        }
        public IList NotRegisteredObjects
        {
            get { return this.GetNotRegisteredObjects(); }
        }

        #endregion
    }
}
