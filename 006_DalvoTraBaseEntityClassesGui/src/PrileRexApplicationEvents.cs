/*
 * Default application event hooks. Closing is always allowed, the registration and save-permission
 * checks do nothing, and the display status and about object are null. A change of options
 * rebuilds the child nodes of the folder found by the class name "GSProjectsFolder". Every member
 * is virtual, so a derived class can replace any of these defaults.
 */
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;

namespace DalvoTra.BaseEntityClasses.Gui
{
    public class PrileRexApplicationEvents
    {
        public PrileRexApplicationEvents()
        {
        }

        public virtual bool CanClose(CxRepositoryApplication app)
        {
            return true;
        }

        public virtual void CheckRegistration(CxRepositoryApplication app)
        {
        }

        public virtual void OptionsChanged(CxRepositoryApplication app)
        {
            if (app != null)
            {
                // Only app is checked for null; when no object of this class is found, nothing is
                // rebuilt.
                CxRepositoryObject folder = app.Repository.FindObjectByClass(app.Objects, "GSProjectsFolder");
                if (folder != null)
                {
                    // Node-selection events stay off during the rebuild and are restored in
                    // finally even if it throws; a null tag means the folder has no tree node.
                    CxConsoleMainForm.Instance.DisableSelectNodeEvent();
                    try
                    {
                        CxTreeNodeTag folderTag = CxTreeNodeTag.GetTag(folder);
                        if (folderTag != null)
                            folderTag.RefreshChildNodes();
                    }
                    finally
                    {
                        CxConsoleMainForm.Instance.EnableSelectNodeEvent();
                    }
                }
            }
        }

        public virtual System.Collections.IList GetDisplayStatus(CxRepositoryApplication app)
        {
            return null;
        }

        public virtual object GetAboutObject(CxRepositoryApplication app)
        {
            return null;
        }

        public virtual void CheckSavePermission(CxRepositoryApplication app)
        {
        }
    }
}
