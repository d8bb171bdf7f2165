/*
 * Repository folder whose own visibility, property visibility and action states are further
 * filtered by the data generator's registration object. The filtering applies only when the
 * application is a CxDataGeneratorApplication, and otherwise the base behaviour is unchanged.
 * Validation first runs synchronization, and it skips base validation while CxDGRepositoryObject's
 * shared synchronizing flag is set.
 */
using System.Collections.Generic;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxDGFolder: CxFolder
    {
        public CxDGFolder(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
            
        }

        /// <summary>
        /// Registration can only hide more. A property the base already hides stays hidden, and a
        /// visible one becomes hidden when RegisterProperty returns false.
        /// </summary>
        protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue)
        {
            bool res = base.GetIsPropertyHidden(prop, currentValue);
            if (!res && Registration!=null)
            {
                res = !Registration.RegisterProperty(prop);
            }
            return res;
        }

        /// <summary>
        /// Only a false currentState is re-examined. Hidden asks RegisterAction, Disabled asks
        /// EnableAction, and any other state returns currentState unchanged.
        /// </summary>
        public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
        {
            bool res = currentState;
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
        /// <summary>
        /// Null outside the data generator application, which turns off every registration check in
        /// this class.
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

        /// <summary>
        /// When the folder implements IxSynchronizeable, its Synchronize runs first, and the
        /// &amp;&amp; short-circuit means a failed sync skips base validation. During a
        /// CxDGRepositoryObject.Synchronize pass, base validation is skipped and childrenValidated
        /// stays false.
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
    }
}
