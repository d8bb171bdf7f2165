/*
 * Base repository object for the data generator. It hides objects, properties and actions that the
 * registration object rejects, and it marks itself modified on every property change. It maps
 * IsValid and IsWarning to a three-valued state and offers static helpers to sort objects by name
 * and to build root-to-object paths. Synchronize(obj) raises a static flag, runs Validate and
 * clears the flag in a finally block. While the flag is raised, DoValidate runs only
 * IxSynchronizeable.Synchronize and skips base validation. The static flags are shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
    public  class CxDGRepositoryObject: CxRepositoryObject
    {
        #region Fields

        /// <summary>
        /// True only between BeginSynchronize and EndSynchronize, and read by DoValidate here and
        /// in CxDGFolder.
        /// </summary>
        protected static bool m_IsSynchronizing = false;
        protected static bool m_IsProgressIndicating = true;
        /// <summary>
        /// Set by every property change. It is cleared only through IsDGObjectModified or
        /// SetModificationState.
        /// </summary>
        protected bool m_IsModified;

        #endregion

        #region Public Methods
        public CxDGRepositoryObject()
            :base()
        {
               
        }
        public CxDGRepositoryObject(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
               
        }
		/// <summary>
		/// Starts from the currentValue passed in rather than from the base implementation.
		/// Registration can only turn a visible property hidden.
		/// </summary>
		protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue)
		{
			bool res = currentValue;
			if (!res && Registration!=null)
			{
				res = !Registration.RegisterProperty(prop);
			}
			return res;
			
		}
		public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			bool res = currentState;
			// Only a false currentState is re-examined. Hidden asks RegisterAction, Disabled asks
			// EnableAction, and other states pass currentState through.
			if (!currentState && Registration!=null)
			{
				switch(state)
				{
					case NxRepositoryActionState.Hidden:
						res = !Registration.RegisterAction(action); 
						break;
					case NxRepositoryActionState.Disabled:
						res = !Registration.EnableAction(action); 
						break;
				}
			}
			return res;
		}
		protected override bool GetIsHidden()
		{
			bool res = base.GetIsHidden();
			if (!res && Registration != null)
			{
				res = !Registration.RegisterObject(this);
			}
			return res;
		}
		protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
		{

			// The base handling runs before the flag is set, so the object is marked modified even
			// for changes the base reacts to.
			base.DoOnPropertyChanged(property, oldValue, newValue);
			m_IsModified = true;
		}

        /// <summary>
        /// Invalid clears IsValid but leaves IsWarning as it was. Any other enum value changes
        /// nothing.
        /// </summary>
        public static void SetRepositoryObjectState(CxRepositoryObject obj, NxRepositoryObjectState objState)
        {
            switch(objState)
            {
                case NxRepositoryObjectState.Valid:
                    obj.IsValid = true;
                    obj.IsWarning = false;
                    break;
                case NxRepositoryObjectState.Warning:
                    obj.IsValid = true;
                    obj.IsWarning = true;
                    break;
                case NxRepositoryObjectState.Invalid:
                    obj.IsValid = false;
                    break;
            }
        }
        /// <summary>
        /// IsWarning is consulted only when IsValid is true, so an invalid object with a warning
        /// still reads as Invalid.
        /// </summary>
        public static NxRepositoryObjectState GetRepositoryObjectState(CxRepositoryObject obj)
        {
            NxRepositoryObjectState objState = NxRepositoryObjectState.Valid;
            if (obj.IsValid)
            {
                if (obj.IsWarning)
                {
                    objState = NxRepositoryObjectState.Warning;
                }
            }
            else
            {
                objState = NxRepositoryObjectState.Invalid;
            }
            return objState;
        }

        /// <summary>
        /// Nulls every property that FindReferenceProperties returns before Delete runs, so those
        /// properties are not left holding the removed object.
        /// </summary>
        public void DeleteWithReferences()
        {
            IList propsRef = FindReferenceProperties();

            foreach (CxAbstractProperty prop in propsRef)
            {
                prop.Value = null;
            }

            Delete();
        }

        /// <summary>
        /// Virtual, so subclasses can redefine what "modified" means. IsDGObjectModified routes
        /// both get and set through this pair.
        /// </summary>
        protected virtual void SetModificationState(bool newState)
        {
            m_IsModified = newState;
        }

        protected virtual bool GetModificationState()
        {
            return m_IsModified;
        }

        public NxRepositoryObjectState State
        {
            get { return GetRepositoryObjectState(this); }
            set { SetRepositoryObjectState(this, value); }
        }

        public bool IsDGObjectModified
        {
            get { return GetModificationState(); }
            set { SetModificationState(value); }
        }

        /// <summary>
        /// In-place bubble sort by Name using String.CompareTo, which repeats passes until one
        /// makes no swap. Only strictly greater neighbours swap, so equal names keep their order.
        /// For example, [C, A, B] becomes [A, C, B] and then [A, B, C] in the first pass, and the
        /// second pass stops. A null list or one with fewer than two items is left alone.
        /// </summary>
        public static void SortRepositoryObjectsByName(IList objectsList)
        {
            if (objectsList != null && objectsList.Count > 1)
            {
                bool isSorting = true;
                while (isSorting)
                {
                    isSorting = false;
                    for (int i = 0; i <= objectsList.Count - 2; ++i)
                    {
                        CxRepositoryObject objLeft = (CxRepositoryObject)objectsList[i];
                        CxRepositoryObject objRight = (CxRepositoryObject)objectsList[i + 1];

                        if (objLeft.Name.CompareTo(objRight.Name) > 0)
                        {
                            objectsList[i] = objRight;
                            objectsList[i + 1] = objLeft;
                            isSorting = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurses to the root before appending, so the list runs from the root down to obj.
        /// </summary>
        protected static void MakeRepositoryObjectPath(CxRepositoryObject obj, IList path)
        {
            if (obj != null && path != null)
            {
                if (obj.Parent != null)
                {
                    MakeRepositoryObjectPath(obj.Parent, path);
                }
                path.Add(obj);
            }
        }

        /// <summary>
        /// A null obj yields null, not an empty list. An object with parent P under root R yields
        /// [R, P, obj].
        /// </summary>
        public static IList GetRepositoryObjectPath(CxRepositoryObject obj)
        {
            IList res = null;
            if (obj != null)
            {
                res = new ArrayList();
                MakeRepositoryObjectPath(obj, res);
            }
            return res;
        }

        public static bool IsProgressIndicating
        {
            set { m_IsProgressIndicating = value; }
            get { return m_IsProgressIndicating; }
        }

        public static void BeginSynchronize()
        {
            m_IsSynchronizing = true;
        }

        public static void EndSynchronize()
        {
            m_IsSynchronizing = false;
        }

        /// <summary>
        /// A null object returns true without touching the flag. The finally block clears the flag
        /// even when Validate throws.
        /// </summary>
        public static bool Synchronize(CxRepositoryObject obj)
        {
            bool res;
            if (obj != null)
            {
                BeginSynchronize();
                try
                {
                    res = (obj.Validate());
                }
                finally
                {
                    EndSynchronize();
                }
            }
            else
            {
                return true;
            }
            return res;
        }
        public bool Synchronize()
        {
            return Synchronize(this);
        }

        /// <summary>
        /// Same order as in CxDGFolder: synchronization runs first, &amp;&amp; skips the rest on
        /// failure, and base validation is skipped while the static flag is set.
        /// </summary>
        protected override bool DoValidate(IList validateResult, out bool childrenValidated)
        {
            bool res = true;
            childrenValidated = false;
            if (this is IxSynchronizeable)
            {
                IxSynchronizeable synch = (IxSynchronizeable)this;
                res = res && synch.Synchronize(validateResult);
            }

            if (!CxDGRepositoryObject.IsSynchronizing)
            {
                res = res && base.DoValidate(validateResult, out childrenValidated);
            }
            
            return res;



        }



        #endregion

        #region Public Properties


        public static bool IsSynchronizing
        {
            get { return m_IsSynchronizing; }
        }
        /// <summary>
        /// Each property accepted by IsNeedProperty contributes an optional "Caption: " and its
        /// value, with null values giving an empty string, followed by the separator. The result
        /// goes through CxUtils.TrimSuffix with the separator to deal with the one after the last
        /// item.
        /// </summary>
        public override String GetPropertyListDescription(String separator, bool addCaptions)
        {
            StringBuilder buf = new StringBuilder();

            for (int i = 0; i < PropertyCount; i++)
            {
                CxAbstractProperty prop = GetProperty(i);
                if (IsNeedProperty(prop))
                {
                    buf.Append((addCaptions ? prop.Caption + ": " : "") + 
                        ((prop.Value != null) ? prop.Value.ToString() : "") + separator);
                }
            }

            String res = buf.ToString();
            return CxUtils.TrimSuffix(res, separator);
        }

        /// <summary>
        /// Virtual filter for the description list. By default it keeps only visible,
        /// non-predefined properties in the "General" group.
        /// </summary>
        public virtual bool IsNeedProperty(CxAbstractProperty property)
        {
            return (property.GroupName == "General") &&
                !property.IsHidden && !property.IsPredefined;

        }
        /// <summary>
        /// Null unless the application is a CxDataGeneratorApplication, and every registration
        /// check above treats null as "no filtering".
        /// </summary>
        public CxRegistration Registration
        {
            get
            {
                if (Application is CxDataGeneratorApplication)
                {
					return ((CxDataGeneratorApplication)Application).Registration;
                }
                return null;
            }
        }
         

        #endregion

       
    }
}
