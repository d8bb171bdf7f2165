/*
 * A custom list that is read-only whenever the repository does not allow editing predefined items.
 * In that case it also reports true for every action state except Copy. When editing is allowed,
 * both checks defer to CxCustomList.
 */
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxDictionary : CxCustomList
	{
        public CxDictionary(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        protected override bool GetIsReadOnly()
        {
            if (!this.Repository.EditPredefinedItems)
                return true;

            return base.GetIsReadOnly();
        }

        public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
        {
            // read-only predefined global item
            if (!this.Repository.EditPredefinedItems && action.Code != "Copy")
                return true;

            return base.GetActionState(action, state, currentState);
        }
	}
}
