/*
 * Runs the project commands invoked from the console: new, open, close, save, save-as and
 * validate, plus the "save changes?" prompts. Open and close switch IsClosed, take or release an
 * exclusive lock when the repository reader supports locks, and refresh the main form's tree and
 * action states. Save gathers the project with any dependencies outside its folder, asks the user
 * to confirm them, validates, and saves the whole list. Save-as exports the project as XML and
 * re-imports it through the Paste action, with a temporary event handler that renames the import,
 * then saves the copy.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using DalvoTra.WinUtils;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.WinGuiConsole;

namespace DalvoTra.BaseEntityClasses.Gui {
  public class CxProjectAction : CxDefaultAction {

    //Вызываемые из GUI операции

    public const string PROJECT_NEW_ACTION_CODE = "ProjectNew";
    public const string OPEN_ACTION_CODE = "ProjectOpen";
    public const string CLOSE_ACTION_CODE = "ProjectClose";
    public const string SAVE_ACTION_CODE = "ProjectSave";
    public const string SAVE_AS_ACTION_CODE = "ProjectSaveAs";
    public const string OPEN_CLOSE_ACTION_CODE = "ProjectOpenClose";

    /// <summary>
    /// Holds the save-as name only while the import runs; the rename handler uses it once and
    /// clears it.
    /// </summary>
    protected string m_SaveAsName = "";

    public CxProjectAction() {
    }

    public virtual bool DoProjectOpen(CxRepositoryAction action) {
      CxRepositoryObject obj = action.Object;
      // Paired with DecDisable in the finally block, so an exception from OpenProject cannot leave
      // it unbalanced.
      PrileRexForm.CxWaitCursor.IncDisable();
      try {
        bool result = OpenProject(obj);
        if (result) {
          CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
          if (tag != null) {
            tag.RefreshObjectNodes();
          }
          CxConsoleMainForm.Instance.HardExpandObjectNode(obj);
          CxConsoleMainForm.Instance.SynchronizeActions();
        }
        return result;
      }
      finally {
        PrileRexForm.CxWaitCursor.DecDisable();
      }
    }

    public virtual bool DoProjectClose(CxRepositoryAction action) {
      CxRepositoryObject obj = action.Object;
      // Node-select events stay off while nodes are refreshed and collapsed; they are turned back
      // on in finally, and SynchronizeActions runs only afterwards.
      CxConsoleMainForm.Instance.DisableSelectNodeEvent();
      bool result;
      try {
        result = CloseProject(obj);
        if (result) {
          if (obj.Parent != null) {
            // The parent's child nodes are refreshed because CloseProject may have deleted a new
            // project or unloaded its children.
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj.Parent);
            if (tag != null) {
              tag.RefreshChildNodesContent();
            }
          }
          CxConsoleMainForm.Instance.CollapseObjectNode(obj);
        }
      }
      finally {
        CxConsoleMainForm.Instance.EnableSelectNodeEvent();
      }

      if (result) {
        CxConsoleMainForm.Instance.SynchronizeActions();
      }
      return result;
    }

    public virtual bool DoProjectSave(CxRepositoryAction action) {
      CxRepositoryObject obj = action.Object;

      CheckProject(obj);
      // An unmodified project counts as saved: no permission check, dialog or validation.
      if (!obj.IsModifiedObjectOrChildren) {
        return true;
      }
      obj.Application.CheckSavePermission();
      ArrayList list = new ArrayList();
      list.Add(obj);
      CxAbstractForm.UpdateTopForm();

      IList children;
      using (new PrileRexForm.CxWaitCursor()) {
        children = ((CxProject)obj).FindNonProjectFolderDependencies(true);
      }

      // For example, dependencies A and B produce the list " - A\r\n - B\r\n" in the warning;
      // Cancel aborts the save, OK adds them to the saved list.
      if (children.Count > 0) {
        string s = "";
        foreach (CxRepositoryObject item in children) {
          s += " - " + item.DisplayName + "\r\n";
        }
        if (MessageBox.Show(Form.ActiveForm, ExResourceMsg.CreateMessage("BASE_GUI_007", "OBJECT_NAME", obj.Name, "FOLDERS", s).Message, "Warning",
          MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) {
          return false;
        }
        list.AddRange(children);
        CxAbstractForm.UpdateTopForm();
      }

      using (PrileRexForm.CxWaitCursor waitCursor = new PrileRexForm.CxWaitCursor()) {
        // Validation covers the dependencies too; a failure shows the result dialog and nothing is
        // saved.
        if (!((CxProject)obj).ValidateBeforeSaveWithDependencies()) {
          CxValidationResultDialog.ShowDialog(obj, NxValidateMode.SaveObjects);
          return false;
        }

        // Taken before SaveObjectsTree so the check sees the object's state from before the save.
        bool isFirstSave = obj.IsLockNode && obj.UpdateState == NxRepositoryObjectUpdateState.New;
        obj.Repository.SaveObjectsTree(list);
        if (isFirstSave) {
          // The save has already happened, so a lock failure is reported through the
          // thread-exception handler and the method still returns true after refreshing nodes and
          // actions.
          try {
            obj.LockNewObjectExclusive();
          }
          catch (Exception excep) {
            System.Windows.Forms.Application.OnThreadException(excep);
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
            if (tag != null) {
              tag.RefreshObjectNodes();
            }
            CxConsoleMainForm.Instance.SynchronizeActions();
          }
        }
        CxConsoleMainForm.Instance.RefreshActiveObjectDataTables();
      }
      return true;
    }

    private void DoOnSaveAsImportNameChanged(object sender, CxRepositoryObjectImportNameChangedEventArgs e) {
      // Only the first imported CxProject is renamed, because the field is cleared as soon as it
      // is used.
      if (e.Object is CxProject && (CxUtils.NotEmpty(m_SaveAsName))
     ) {
        e.NewName = m_SaveAsName;
        m_SaveAsName = "";
      }
    }

    public virtual void DoProjectSaveAs(CxRepositoryAction action) {
      CheckProject(action.Object);
      CxProject obj = (CxProject)action.Object;

      Hashtable nameHash = CxRepositoryObject.GetUsedObjectNames(obj.Parent, null);
      
      string errMsg = "";
      string newProjName = obj.Parent.GetNewChildName();
      bool ok = false;
      // Repeats until a valid name is entered or the box is cancelled. An empty or already used
      // name is reported through OnThreadException, and the box reopens with the entered text kept
      // through ref. Cancel returns without any change.
      while (!ok) {
        ok = CxWinUtils.InputBox(
          ExResourceMsg.CreateMessage("BASE_GUI_008", "PROJECT_NAME", obj.Name).Message,
          ExResourceMsg.CreateMessage("BASE_GUI_009").Message, ref newProjName, true, 100, true);
        if (!ok) {
          return;
        }
        if (CxUtils.IsEmpty(newProjName)) {
          errMsg = ExResourceMsg.CreateMessage("BASE_GUI_011").Message;
          ok = false;
        }
        else if (nameHash.ContainsKey(newProjName.ToUpper())) {
          errMsg = ExResourceMsg.CreateMessage("BASE_GUI_010", "OBJECT_NAME", newProjName).Message;
          ok = false;
        }
        if (!ok) {
          System.Windows.Forms.Application.OnThreadException(new ExException(errMsg));
        }
      }
      CxAbstractForm.UpdateTopForm();

      XmlDocument doc = null;
      using (new PrileRexForm.CxWaitCursor()) {
        doc = obj.GetXml();
      }
      CxProject newProj = null;
      CxRepositoryAction pasteAction = obj.FindAction("Paste");

      m_SaveAsName = newProjName;
      // Subscribed just for this import; the finally block unsubscribes and clears m_SaveAsName
      // even if the import throws or never raised the event.
      obj.Repository.ObjectImportNameChanged += new CxRepositoryObjectImportNameChangedHandler(DoOnSaveAsImportNameChanged);
      try {
        // The copy is taken from the first entry of the original's ImportedObjects, and only when
        // it is a CxProject.
        if (DoImportDocument(pasteAction, doc) && obj.ImportedObjects.Count > 0 && obj.ImportedObjects[0] is CxProject) {
          newProj = (CxProject)obj.ImportedObjects[0];
        }
      }
      finally {
        obj.Repository.ObjectImportNameChanged -= DoOnSaveAsImportNameChanged;
        m_SaveAsName = "";
      }
      if (newProj != null) {
        // The copy is saved through its own Save action, so the whole save path, dependency prompt
        // included, runs for it.
        CxRepositoryAction saveAction = newProj.FindAction(CxProjectAction.SAVE_ACTION_CODE);
        DoAction(saveAction);
      }
    }

    public override void DoValidate(CxRepositoryAction action) {
      CxRepositoryObject obj = action.Object;

      CheckProject(obj);

      bool ok = ((CxProject)obj).ValidateWithDependencies();
      ShowValidationResult(action, ok);
    }

    public virtual void DoProjectNew(CxRepositoryAction action) {
      // Delegates to the parent's NewChild action and does nothing when there is no parent or no
      // such action.
      if (action.Object != null && action.Object.Parent != null) {
        CxRepositoryAction newAction = action.Object.Parent.FindAction("NewChild");
        if (newAction != null) {
          DoAction(newAction);
        }
      }
      
    }

    public override bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState) {

      if (action.Code == OPEN_ACTION_CODE) {
        // The result is the hidden or disabled flag: Open is off once the project is open, and
        // without an object.
        return (action.Object == null || !action.Object.IsClosed);
      }
      else if (action.Code == CLOSE_ACTION_CODE) {
        // Close is off while the project is closed, and without an object.
        return (action.Object == null || action.Object.IsClosed);
      }

      return base.GetActionState(action, state, currentState);
    }

    public virtual bool CheckProjectChanges(CxRepositoryObject obj, NxCheckChangesOptions options) {

      CheckProject(obj);
      CxRepositoryAction saveAction = obj.FindAction(SAVE_ACTION_CODE);
      // A project without a Save action cannot be checked, so this throws instead of returning.
      if (saveAction == null) {
        throw new ExException(ExResourceMsg.CreateMessage("BASE_GUI_012", "SAVE_ACTION_CODE", SAVE_ACTION_CODE).Message);
      }
      if (obj.IsModifiedObjectOrChildren) {
        obj.Application.CheckSavePermission();
        // Yes returns the save's result, No goes on without saving, and Cancel or any other answer
        // returns false to stop the caller.
        DialogResult askResult = AskSaveProjectChanges(obj, options);
        if (askResult == DialogResult.Yes) {
          return DoProjectSave(saveAction);
        } else if (askResult == DialogResult.No) {
          return true;
        }
        else {
          return false;
        }
      }
      return true;
    }

    public virtual bool CheckProjectChanges(CxRepositoryObject obj) {
      return CheckProjectChanges(obj, NxCheckChangesOptions.ConfirmProjectDelete);
    }

    public virtual DialogResult ShowMessageBox(CxRepositoryObject obj, NxCheckChangesOptions options, IWin32Window owner, string messageText, string caption,
        MessageBoxButtons buttons, MessageBoxIcon icon) {
      return MessageBox.Show(owner, messageText, caption, buttons, icon);
    }

    public virtual DialogResult AskSaveProjectChanges(CxRepositoryObject obj, NxCheckChangesOptions options) {

      DialogResult existsResult;
      // When saving is required there is no discard choice: a No answer is turned into Cancel.
      if ((options & NxCheckChangesOptions.SaveIsRequired) != 0) {
        existsResult = ShowMessageBox(obj, options, Form.ActiveForm, ExResourceMsg.CreateMessage("BASE_GUI_013", "OBJECT_NAME", obj.Name).Message, "Confirmation",
              MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        existsResult = existsResult == DialogResult.No ? DialogResult.Cancel : existsResult;
      }
      else {
        existsResult = ShowMessageBox(obj, options, Form.ActiveForm, ExResourceMsg.CreateMessage("BASE_GUI_013", "OBJECT_NAME", obj.Name).Message, "Confirmation",
             MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
      }

      // For a never-saved project, No would lose it, so a second prompt asks first. For example,
      // No and then Yes returns No, CheckProjectChanges returns true and CloseProject deletes the
      // project; No and then No returns Cancel.
      if ((options & NxCheckChangesOptions.ConfirmProjectDelete) != 0) {
        if (existsResult == DialogResult.No && obj.UpdateState == NxRepositoryObjectUpdateState.New) {
          existsResult = MessageBox.Show(Form.ActiveForm, ExResourceMsg.CreateMessage("BASE_GUI_014", "OBJECT_NAME", obj.Name).Message, "Warning",
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
          existsResult = existsResult == DialogResult.Yes ? DialogResult.No : DialogResult.Cancel;
        }
      }

      return existsResult;
    }

    public virtual DialogResult AskSaveProjectChanges(CxRepositoryObject obj) {
      return AskSaveProjectChanges(obj, NxCheckChangesOptions.ConfirmProjectDelete);
    }

    protected virtual void CheckProject(CxRepositoryObject obj) {
      // Every command calls this first, so a null or non-project object raises an error rather
      // than being ignored.
      if (obj == null || !(obj is CxProject)) {
        throw new ExException(ExResourceMsg.CreateMessage("BASE_GUI_015").Message);
      }
    }

    public virtual bool OpenProject(CxRepositoryObject obj) {
      CheckProject(obj);
      if (!obj.IsClosed) {
        throw new ExException(ExResourceMsg.CreateMessage("BASE_GUI_016").Message);
      }

      // A failed exclusive lock is swallowed, and the project still opens.
      if (CxConsoleMainForm.Instance.Repository.Reader.IsObjectLockSupported) {
        try {
          obj.LockExclusive();
        }
        catch (ExExclusiveLockException) {
        }
      }

      obj.IsClosed = false;

      return true;
    }

    public virtual bool CloseProject(CxRepositoryObject obj) {
      CheckProject(obj);
      if (obj.IsClosed) {
        throw new ExException(ExResourceMsg.CreateMessage("BASE_GUI_017").Message);
      }
      // Unsaved changes are settled first; cancelling the prompt keeps the project open.
      if (!CheckProjectChanges(obj)) {
        return false;
      }
      // Entries that are children of this project are ignored; any outside it block the close with
      // an exception that lists them.
      ArrayList alist = obj.GetExternalDeletedReferencesStoredInDatabaseRecurrent();
      if (alist.Count > 0) {
        ArrayList a1 = new ArrayList();
        foreach (CxRepositoryObject bindingObj in alist) {
          if (!bindingObj.IsChildOf(obj)) {
            a1.Add(bindingObj);
          }
        }
        if (a1.Count > 0) {
          CxRepositoryObject[] objs = new CxRepositoryObject[a1.Count];
          a1.CopyTo(objs);
          throw new ExBaseRepositoryObjectException(obj, objs, ExResourceMsg.CreateMessage("BASE_GUI_018", "OBJECT_NAME", obj.DisplayName).Message);
        }
      }

      obj.IsClosed = true;
      // A project that was never saved is deleted on close rather than unloaded.
      if (obj.UpdateState == NxRepositoryObjectUpdateState.New) {
        obj.Delete();
      }
      else {
        obj.UnloadChildren();
      }

      if (CxConsoleMainForm.Instance.Repository.Reader.IsObjectLockSupported) {
        obj.ReleaseExclusiveLock();
      }

      return true;
    }

    public static CxProjectAction GetProjectActionHandler(CxProject project, string actionCode) {
      if (project != null) {
        CxRepositoryAction action = project.FindAction(actionCode);
        if (action != null) {
          // A handler that is not a CxProjectAction is disposed here; the caller must dispose a
          // returned handler, as CheckProjectChangesForChild does.
          object handlerInstance = CxDefaultAction.CreateActionHandlerInstance(action);
          if (handlerInstance != null) {
            if (handlerInstance is CxProjectAction) {
              return (CxProjectAction)handlerInstance;
            } else {
              CxUtils.DisposeObject(handlerInstance);
            }
          }
        }
      }
      return null;
    }

    public static bool CheckProjectChangesForChild(CxRepositoryObject obj, NxCheckChangesOptions options) {
      CxProject ownerProject = CxProject.FindProject(obj);
      CxProjectAction projectActionHandler = GetProjectActionHandler(ownerProject, CxProjectAction.SAVE_ACTION_CODE);
      if (projectActionHandler != null) {
        try {
          return projectActionHandler.CheckProjectChanges(ownerProject, options);
        }
        finally {
          projectActionHandler.Dispose();
        }
      }
      // With no owning project or handler there is nothing to check, so closing may go ahead.
      return true;

    }
  }
}
