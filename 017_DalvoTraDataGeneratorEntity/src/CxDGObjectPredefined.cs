/*
 * Adds registration checks on top of the predefined-object visibility and action rules.
 * Registration is filled only when the running application is a CxDataGeneratorApplication.
 * Otherwise it is null and every override returns its incoming or base value unchanged. When it is
 * present it can only turn a false result into true, never the reverse.
 */
using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxDGObjectPredefined : CxObjectPredefined
	{
		public CxDGObjectPredefined(CxRepositoryObjectDesc objDesc) : base(objDesc)
		{
		}
		//--

		public CxRegistration Registration
		{
			get 
			{
				if (this.Application is CxDataGeneratorApplication)
				{
					return ((CxDataGeneratorApplication)this.Application).Registration;
				}
				return null;
			}
		}
		//--

		/* Properties */
		protected override bool GetIsPropertyHidden(CxAbstractProperty prop, bool currentValue)
		{
			bool result = currentValue;
			if (! result && this.Registration != null)
			{
				result = ! this.Registration.RegisterProperty(prop);
			}
			return result;
		}
		//--

		/* Actions */
		public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			// A true currentState is returned unchanged. A false one becomes the negation of
			// RegisterAction for Visible, or of EnableAction for Enabled, and stays false for any
			// other state.
			bool result = currentState;
			if (! currentState && this.Registration != null)
			{
				if (state == NxRepositoryActionState.Visible)
				{
					result = ! this.Registration.RegisterAction(action);
				}
				else if (state == NxRepositoryActionState.Enabled)
				{
					result = ! this.Registration.EnableAction(action);
				}
			}
			return result;
		}
		//--

		protected override bool GetIsHidden()
		{
			bool result = base.GetIsHidden();
			
			if (! result && Registration != null)
			{
				result = ! Registration.RegisterObject(this);
			}

			return result;
		}

	}

}
