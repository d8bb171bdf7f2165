/*
 * Predefined folder that changes the state of the NewChild, Paste, Import and Copy actions,
 * depending on whether the repository allows editing predefined items.
 */
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxFolderPredefined : CxFolder
	{
		public CxFolderPredefined(CxRepositoryObjectDesc objDesc) : base(objDesc) {}
		
		public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState)
		{
			bool result = base.GetActionState(action, state, currentState);
			// Overrides only a false base result for one of the four codes. The state then becomes
			// the inverse of EditPredefinedItems, and without a repository the base result stands.
			if (GetIsHiddenAction(action.Code) && !result && m_Repository != null)
				return !m_Repository.EditPredefinedItems;
			else
				return result;
		}

		public static bool GetIsHiddenAction(string actionCode)
		{
			return (actionCode == "NewChild") ||
				(actionCode == "Paste") ||
				(actionCode == "Import") ||
				(actionCode == "Copy");
		}
	}
}
