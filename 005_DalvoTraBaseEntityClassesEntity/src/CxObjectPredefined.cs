/*
 * Makes predefined objects read-only and forces the Paste, NewChild and Import action states to
 * true, unless the repository allows editing predefined items.
 */
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxObjectPredefined : CxRepositoryObject
	{
		public const string IS_PREDEFINED = "IsPredefined";

		public CxObjectPredefined(CxRepositoryObjectDesc objDesc) : base(objDesc) {}
		
		protected bool GetIsEditPredefined()
		{
			return m_Repository != null && m_Repository.EditPredefinedItems;
		}

		protected override bool GetIsReadOnly()
		{
			bool result = base.GetIsReadOnly();
			// When editing predefined items is allowed, the base read-only result is used
			// unchanged.
			if (this.IsEditPredefined) return result;
			if (!result && this.IsObjectPredefined(this))
				return true;
			return result;
		}

		public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			// currentState is passed through as given, without calling the base, for all other
			// actions and objects.
			if (!GetIsEditPredefined() && this.IsObjectPredefined(this))
			{
				if (action.Code == "Paste" || action.Code == "NewChild" || action.Code == "Import")
					return true;
			}
			return currentState;
		}
		
		public bool IsEditPredefined { get { return GetIsEditPredefined(); } }
	}
}
