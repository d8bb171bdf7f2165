/*
 * A refresh action that deals with unsaved changes before reloading. With no target object, it
 * refreshes every visible object of the owning application, provided the application is loaded.
 * With a target that has modifications in itself or its children, it asks the project's
 * ProjectSave handler, or the console when no such handler exists, and refreshes only if that
 * check returns true.
 */
using System;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.BaseEntityClasses.Gui
{
    /// <summary>
    /// Summary description for CxRefreshAction.
    /// </summary>
    public class CxRefreshAction : WinGuiConsole.CxDefaultAction
    {
        public CxRefreshAction()
        {
        }

        public override void DoRefresh(CxRepositoryAction action)
        {
            CxRepositoryObject refreshedObj = action.Object;
            if (refreshedObj == null)
            {
                // A null owner, or one of another type, makes the call do nothing.
                if (action.Owner != null && action.Owner is CxRepositoryApplication)
                    RefreshApplication((CxRepositoryApplication)action.Owner);
                return;
            }
            // An unmodified object skips the check and is refreshed straight away.
            if (refreshedObj.IsModifiedObjectOrChildren && !this.CheckChangesBeforeRefresh(refreshedObj))
                return;
            base.DoRefresh(action);
        }

        public virtual bool CheckChangesBeforeRefresh(CxRepositoryObject obj)
        {
            CxProject project = CxProject.FindProject(obj);
            // A null handler falls back to the repository-wide check in the else branch.
            CxProjectAction projectAction = CxProjectAction.GetProjectActionHandler(project, "ProjectSave");
            if (projectAction != null)
            {
                try
                {
                    if (!projectAction.CheckProjectChanges(project, NxCheckChangesOptions.None))
                        return false;
                }
                finally
                {
                    // The handler is disposed even if the check throws.
                    projectAction.Dispose();
                }
            }
            else if (!CxConsoleMainForm.Instance.CheckRepositoryChanges())
            {
                return false;
            }
            return true;
        }

        protected virtual void RefreshApplication(CxRepositoryApplication app)
        {
            if (!app.IsLoaded)
                return;
            // The user is asked only when the repository is modified; a false answer stops the
            // refresh of all objects.
            if (app.Repository.IsModified)
                if (!WinGuiConsole.CxConsoleMainForm.Instance.CheckRepositoryChanges())
                    return;
            foreach (CxRepositoryObject obj in app.Objects)
                if (obj.IsVisible)
                {
                    obj.Refresh();
                    WinGuiConsole.CxConsoleMainForm.Instance.RefreshObject(obj);
                }
        }
    }
}
