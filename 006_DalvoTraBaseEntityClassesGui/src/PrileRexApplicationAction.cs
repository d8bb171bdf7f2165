/*
 * Application-level actions that are passed on to the projects folder, plus registration handling.
 * Requests to create a child or to open or close projects are not handled here.
 * FindProjectFolderAction loads the application and takes the first active top-level object that
 * owns an action with the same code, and DoProjectFolderAction selects that object's node and runs
 * the action there. After a registration change, DoOnAppRegistrationChanged offers to save a
 * modified repository and refreshes every visible object and the inspectors.
 */
using System;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.BaseEntityClasses.Gui
{
    /// <summary>
    /// Summary description for PrileRexApplicationAction.
    /// </summary>
    public class PrileRexApplicationAction : WinGuiConsole.CxDefaultAction
    {
        public PrileRexApplicationAction()
        {
        }

        public override CxRepositoryObject DoNewChild(CxRepositoryAction action)
        {
            DoProjectFolderAction(action);
            // Always null here, because any object is created by the forwarded folder action, not
            // by this method.
            return null;
        }

        public virtual void DoProjectOpenClose(CxRepositoryAction action)
        {
            DoProjectFolderAction(action);
        }

        /// <summary>
        /// Shows the registration dialog of the action's application; a changed registration
        /// refreshes the application.
        /// </summary>
        public virtual void DoAppRegistration(CxRepositoryAction action)
        {
            using (PrileRexRegistrationDialog dialog = new PrileRexRegistrationDialog())
            {
                if (dialog.ShowDialog(action.Application))
                    DoOnAppRegistrationChanged(action.Application);
            }
        }

        public virtual CxRepositoryAction FindProjectFolderAction(CxRepositoryAction action)
        {
            CxRepositoryAction projectFolderAction = null;
            if (action != null && action.Application != null)
            {
                CxRepositoryApplication app = action.Application;
                // The application is loaded before its objects are scanned.
                WinGuiConsole.CxConsoleMainForm.Instance.LoadApplication(app);
                foreach (CxRepositoryObject obj in app.Objects)
                {
                    // The first active object that owns an action with the same Code wins, and
                    // inactive objects are skipped. The result stays null when no object matches
                    // or when the action or its application is null.
                    if (obj.IsActive && obj.Actions.Contains(action.Code))
                    {
                        projectFolderAction = obj.Actions[action.Code];
                        break;
                    }
                }
            }
            return projectFolderAction;
        }

        public virtual void DoProjectFolderAction(CxRepositoryAction action)
        {
            CxRepositoryAction projectFolderAction = FindProjectFolderAction(action);
            if (projectFolderAction != null)
            {
                // Nothing happens when no matching folder action is found; otherwise the folder's
                // node is selected before its action runs.
                WinGuiConsole.CxConsoleMainForm.Instance.SelectObjectNode(projectFolderAction.Object);
                WinGuiConsole.CxDefaultAction.DoAction(projectFolderAction);
            }
        }

        public virtual void DoOnAppRegistrationChanged(CxRepositoryApplication app)
        {
            if (app != null && app.IsLoaded && app.Repository != null)
            {
                // Requires a loaded application with a repository; otherwise the whole method does
                // nothing.
                WinGuiConsole.CxConsoleMainForm.Instance.SelectApplicationNode(app);

                // Запросить подтверждение у пользователя
                if (app.Repository.IsModified)
                {
                    System.Windows.Forms.DialogResult dlgResult;
                    // The message text joins two resource messages. Answering No only skips the
                    // save, and the refresh below runs either way.
                    dlgResult = System.Windows.Forms.MessageBox.Show(
                        System.Windows.Forms.Form.ActiveForm,
                        ExResourceMsg.CreateMessage("BASE_GUI_001").Message +
                        ExResourceMsg.CreateMessage("BASE_GUI_002").Message,
                        "Confirmation",
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question
                        );
                    if (dlgResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        app.Repository.Save();
                    }
                }

                // Обновить все видимые объекты
                foreach (CxRepositoryObject obj in app.Objects)
                    if (obj.IsVisible)
                    {
                        // Each visible object is reloaded and its tree node refreshed; the
                        // inspectors are refreshed once, after the loop.
                        obj.Refresh();
                        WinGuiConsole.CxConsoleMainForm.Instance.RefreshObject(obj);
                    }
                WinGuiConsole.CxConsoleMainForm.Instance.RefreshInspectors();
            }
        }
    }
}
