/*
 * Actions on the folder that holds projects: creating a new project, and opening or closing
 * several projects at once through CxProjectOpenCloseDialog. DoProjectOpenClose gathers the
 * folder's visible projects, marks the open ones, and lets the user edit the open set. It then
 * walks the projects in order and runs the ProjectClose or ProjectOpen handler only where a
 * project's state differs from the chosen set, stopping at the first handler that returns false or
 * throws. Afterwards it refreshes the folder node, selects a node and expands the newly opened
 * projects. Tree updates, the wait cursor and node-selection events are suspended around this work
 * and restored in finally blocks.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;

namespace DalvoTra.BaseEntityClasses.Gui
{
    /// <summary>
    /// Summary description for CxProjectsFolderAction.
    /// </summary>
    public class CxProjectsFolderAction : WinGuiConsole.CxDefaultAction
    {
        public CxProjectsFolderAction()
        {
        }

        public override CxRepositoryObject DoNewChild(CxRepositoryAction action)
        {
            // Raises the wait cursor's disable count for the whole creation; the finally lowers it
            // again even if NewChild or the dialog throws.
            WinGuiConsole.PrileRexForm.CxWaitCursor.IncDisable();
            try
            {
                CxRepositoryObject newObj = this.NewChild(action.GetObjectOrThrow(), action);
                if (newObj != null)
                {
                    // The new project is marked open before its dialog is shown.
                    newObj.IsClosed = false;
                    bool DialogOk = this.ShowObjectDialog(newObj, action);
                    if (DialogOk)
                    {
                        this.SelectNewObject(newObj);
                        // Predefined children are created only after the dialog is accepted and
                        // the project is selected; expanding the node and refreshing the
                        // inspectors then shows them.
                        newObj.CreatePredefinedChildren();
                        WinGuiConsole.CxConsoleMainForm.Instance.ExpandObjectNode(newObj);
                        WinGuiConsole.CxConsoleMainForm.Instance.RefreshInspectors();
                    }
                }
                // GetNewObject is reached even when NewChild returned null or the dialog was
                // cancelled.
                return GetNewObject(newObj);
            }
            finally
            {
                WinGuiConsole.PrileRexForm.CxWaitCursor.DecDisable();
            }
        }

        public virtual void DoProjectOpenClose(CxRepositoryAction action)
        {
            CxRepositoryObject projectFolder = action.Object;
            // An action without a target object raises ExException with a resource message.
            if (projectFolder == null)
                throw new ExException(ExResourceMsg.CreateMessage("BASE_GUI_019").Message);
            // Only visible projects are offered. Example: visible A (open), B (closed), C (open)
            // gives openedArray {A, C}.
            CxRepositoryObject[] projectArray = projectFolder.VisibleObjects;
            ArrayList openedList = new ArrayList();
            for (int i = 0; i < projectArray.Length; i++)
                if (!projectArray[i].IsClosed)
                    openedList.Add(projectArray[i]);
            CxRepositoryObject[] openedArray = new CxRepositoryObject[openedList.Count];
            openedList.CopyTo(openedArray);

            bool DialogOk = false;
            // The dialog is disposed in finally even if Run throws; after OK, openedArray holds
            // the user's chosen open set.
            CxProjectOpenCloseDialog dlg = new CxProjectOpenCloseDialog();
            try
            {
                DialogOk = dlg.Run(projectArray, ref openedArray);
            }
            finally
            {
                dlg.Dispose();
            }

            if (DialogOk)
            {
                // Paired with EndTreeUpdate and DecDisable in the outer finally below.
                CxConsoleMainForm.Instance.BeginTreeUpdate();
                PrileRexForm.CxWaitCursor.IncDisable();
                try
                {
                    // Перебираем все объекты и закрываем/открываем проекты
                    int opCount = 0;
                    // Set to false by the first failed or throwing handler, which ends the loop;
                    // opCount counts the operations that succeeded.
                    bool next = true;
                    // Ends up as the last project whose state changed successfully; it is the
                    // preferred node to select afterwards.
                    CxRepositoryObject selectedProject = null;
                    // Collects only the newly opened projects, so that they are expanded once the
                    // loop is done.
                    ArrayList expandList = new ArrayList();
                    // Node-selection events stay off while projects change state and are turned
                    // back on in the finally below.
                    CxConsoleMainForm.Instance.DisableSelectNodeEvent();
                    try
                    {
                        // Example: A (open), B (closed), C (open) with {B} chosen runs close A,
                        // open B, close C in that order. If closing A returns false, B and C are
                        // left untouched.
                        for (int i = 0; i < projectArray.Length && next != false; i++)
                        {
                            // Если проект был открыт, а нужно его закрыть
                            if (!projectArray[i].IsClosed && Array.IndexOf(openedArray, projectArray[i]) < 0)
                            {
                                // A project without this action, or whose handler is not a
                                // CxProjectAction, is skipped and the loop goes on.
                                CxRepositoryAction closeAction = projectArray[i].FindAction("ProjectClose");
                                if (closeAction != null)
                                {
                                    // A fresh handler is created for each project and disposed in
                                    // the finally below, whatever the outcome.
                                    object projectAction = CreateActionHandlerInstance(closeAction);
                                    try
                                    {
                                        if (projectAction is CxProjectAction)
                                        {
                                            try
                                            {
                                                next = ((CxProjectAction)projectAction).CloseProject(projectArray[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // The exception is reported through
                                                // Application.OnThreadException, which raises the
                                                // ThreadException event, and the loop stops.
                                                Application.OnThreadException(ex);
                                                next = false;
                                            }
                                            if (next)
                                            {
                                                selectedProject = projectArray[i];
                                                opCount++;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        CxUtils.DisposeObject(projectAction);
                                    }
                                }
                            }
                            // иначе, если проект был закрыт, а нужно его открыть
                            else if (projectArray[i].IsClosed && Array.IndexOf(openedArray, projectArray[i]) >= 0)
                            {
                                CxRepositoryAction openAction = projectArray[i].FindAction("ProjectOpen");
                                if (openAction != null)
                                {
                                    object projectAction = CreateActionHandlerInstance(openAction);
                                    try
                                    {
                                        if (projectAction is CxProjectAction)
                                        {
                                            try
                                            {
                                                next = ((CxProjectAction)projectAction).OpenProject(projectArray[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                Application.OnThreadException(ex);
                                                next = false;
                                            }
                                            if (next)
                                            {
                                                selectedProject = projectArray[i];
                                                opCount++;
                                                // Only opened projects are queued for expansion;
                                                // closed ones are not.
                                                expandList.Add(projectArray[i]);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        CxUtils.DisposeObject(projectAction);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        CxConsoleMainForm.Instance.EnableSelectNodeEvent();
                    }
                    // Обновить всё дерево
                    if (opCount > 0)
                    {
                        // GetTag may return null when the folder has no node in the tree; the
                        // refresh is then skipped.
                        CxTreeNodeTag folderTag = CxTreeNodeTag.GetTag(projectFolder);
                        if (folderTag != null) // можно было закрыть вкладку Projects
                            folderTag.RefreshChildNodesContent();

                        // When the last changed project is not visible in the tree, LoadedObjects
                        // is searched from its end for the last visible entry, and the folder
                        // itself is the final fallback.
                        if (selectedProject == null || !CxTreeNodeTag.IsObjectVisibleInTree(selectedProject))
                        {
                            // Ищем последний открытый
                            for (int i = projectFolder.LoadedObjects.Count - 1; i >= 0; i--)
                            {
                                if (CxTreeNodeTag.IsObjectVisibleInTree(projectFolder.LoadedObjects[i]))
                                {
                                    selectedProject = projectFolder.LoadedObjects[i];
                                    break;
                                }
                            }
                        }
                        if (selectedProject == null || !CxTreeNodeTag.IsObjectVisibleInTree(selectedProject))
                            selectedProject = projectFolder;

                        // некоторые объекты могут быть не видны в дереве объектов
                        bool synchronized = false;
                        if (selectedProject != null)
                            synchronized = CxConsoleMainForm.Instance.SelectObjectNode(selectedProject);

                        // Expansion happens after the selection, in the order the projects were
                        // opened.
                        for (int i = 0; i < expandList.Count; i++)
                            CxConsoleMainForm.Instance.ExpandObjectNode((CxRepositoryObject)expandList[i]);

                        // Если в конце концов ни один из объектов не оказался выделен
                        if (!synchronized)
                            CxConsoleMainForm.Instance.SynchronizeActions();
                    }
                }
                finally
                {
                    // Runs even if a step above throws, so the tree update and the wait cursor
                    // never stay suspended.
                    CxConsoleMainForm.Instance.EndTreeUpdate();
                    PrileRexForm.CxWaitCursor.DecDisable();
                }
            }
        }
    }
}
