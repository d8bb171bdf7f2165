/*
 * Declares what an owner of repository actions provides. Per-action name, description, state and
 * initial-check overrides each receive the current value. It also offers lookup of actions by
 * code, a default action, a menu name and global actions.
 */
using System.Collections;

namespace DalvoTra.Repository {
  public interface IxRepositoryActionOwner {
    string GetActionName(CxRepositoryAction action, string name);
    string GetActionDescription(CxRepositoryAction action, string description);
    bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState);

    IList GetActions();
    CxRepositoryAction FindAction(string actionCd);
    CxRepositoryAction DefaultAction { get; }

    string GetObjectMenuName();

    IList GetGlobalActions();

    bool GetIsActionInitiallyChecked(CxRepositoryAction action, bool currentState);
  }
}
