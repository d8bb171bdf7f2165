/*
 * Default handlers for repository actions in the console GUI: new child, edit, delete, clipboard
 * cut/copy/paste, file import/export, reordering, validation, refresh, rename and copying from
 * grids. Each public Do method takes a CxRepositoryAction and works on its Object and Repository,
 * showing errors in message boxes or passing them to Application.OnThreadException. Paste and
 * import share one path: DoImport subscribes three repository import events, reads XML from a file
 * or the clipboard, and hands it to DoImportDocument, which calls PutXml and selects the first
 * imported object. Protected virtual steps such as NewChild, ShowObjectDialog, CanDelete and
 * DeleteObject let subclasses replace single stages, and static helpers dispatch an action to a
 * handler class named by its attributes.
 */
namespace DalvoTra.WinGuiConsole {
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

/// <summary>
/// Has no instance state, so one instance can serve any number of actions; every method reads what
/// it needs from the action passed in.
/// </summary>
public class CxDefaultAction {
  /// <summary>
  /// Codes compared with action.Code; DoImport reads a file only for IMPORT_ACTION_CODE and reads
  /// the clipboard for any other code, such as Paste.
  /// </summary>
  public const string NEW_CHILD_ACTION_CODE = "NewChild";
  public const string IMPORT_ACTION_CODE = "Import";
  public const string EXPORT_ACTION_CODE = "Export";
  public const string EDIT_ACTION_CODE = "Edit";
  public const string DELETE_ACTION_CODE = "Delete";
  public const string CUT_ACTION_CODE = "Cut";
  public const string COPY_ACTION_CODE = "Copy";
  public const string PASTE_ACTION_CODE = "Paste";
  public const string MOVE_UP_ACTION_CODE = "MoveUp";
  public const string MOVE_DOWN_ACTION_CODE = "MoveDown";
  public const string VALIDATE_ACTION_CODE = "Validate";
  public const string REFRESH_ACTION_CODE = "Refresh";
  public const string RENAME_ACTION_CODE = "Rename";
  public const string COPY_GRID_CELL_ACTION_CODE = "CopyGridCell";
  public const string COPY_GRID_ROW_ACTION_CODE = "CopyGridRow";
  public const string COPY_GRID_ACTION_CODE = "CopyGrid";

public CxDefaultAction() {
}

public virtual void Dispose() {
}

/// <summary>
/// The new object is selected only when the dialog is accepted; the result goes through
/// GetNewObject, so null comes back when NewChild returned null or the object is neither active nor
/// active in edit mode after the dialog.
/// </summary>
public virtual CxRepositoryObject DoNewChild(CxRepositoryAction action) {
  CxRepositoryObject o = NewChild(action.GetObjectOrThrow(), action);
  if (o != null) {
    bool accept = ShowObjectDialog(o, action);
    if (accept) {
      SelectNewObject(o);
    }
  }
  return GetNewObject(o);
}

public virtual void DoEdit(CxRepositoryAction action) {
  if (action.Object != null) {
    // Begin and End must stay paired; the finally block runs End even when the dialog throws.
    CxConsoleMainForm.Instance.BeginChildrenInspectorUpdate();
    try {
      ShowObjectDialog(action.Object, action);
    } finally {
      CxConsoleMainForm.Instance.EndChildrenInspectorUpdate();
    }
  }
}

public virtual void DoEditChildren(CxRepositoryAction action) {
  if (action.Object != null) {
    CxConsoleMainForm.Instance.BeginChildrenInspectorUpdate();
    try {
      // The dialog receives the object's ActiveObjects list rather than the object itself.
      ShowMultiObjectDialog(action.Object.ActiveObjects, action);
    } finally {
      CxConsoleMainForm.Instance.EndChildrenInspectorUpdate();
    }
  }
}

public virtual void DoDelete(CxRepositoryAction action) {
  // GetObjectOrThrow throws before any prompt when the action has no object; deletion happens only
  // after the user confirms.
  if (CanDelete(action.GetObjectOrThrow(), action)) {
    DeleteObject(action.GetObjectOrThrow(), action);
  }
}

protected string GetClipboardText() {
  // If the clipboard holds no text, GetData returns null and ToString throws; DoImport catches
  // this and reports that there is nothing to paste.
  return Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();
}

protected void SetClipboardText(string text) {
  // Null or empty text leaves the clipboard as it was.
  if (CxUtils.NotEmpty(text)) {
    Clipboard.SetDataObject(text);
  }
}

public virtual void DoCut(CxRepositoryAction action) {
  // cut
  XmlDocument doc = action.Object.GetXml(NxExportOptions.ForDependencies);
  DeleteObject(action.GetObjectOrThrow(), action);
  // copy
  SetClipboardText(action.Repository.GetExportDataText(doc));
}

public virtual void DoCopy(CxRepositoryAction action) {
  // Uses the same ForDependencies export as DoCut, so a later Paste reads either one the same way.
  XmlDocument doc = action.Object.GetXml(NxExportOptions.ForDependencies);
  SetClipboardText(action.Repository.GetExportDataText(doc));
}

public virtual void DoPaste(CxRepositoryAction action) {
  // Paste differs from Import only by its code, which makes DoImport read the clipboard instead of
  // a file.
  DoImport(action);
}

private void SetupXmlFileDialog(FileDialog d, string fileName, string title) {
  d.Title = title;
  d.FileName = fileName;
  // RestoreDirectory puts the process working directory back after the dialog closes.
  d.RestoreDirectory = true;
  d.DefaultExt = "xml";
  d.Filter = "XML Files|*.xml";
}

/// <summary>
/// Runs when an imported object's name clashes or is invalid, and loops until a name is accepted or
/// the user cancels. A cancel leaves e.NewName untouched. e.NewName is set before the object is
/// renamed, so a rejected name becomes the default in the next prompt.
/// </summary>
private void DoOnImportNameChanged(object sender, CxRepositoryObjectImportNameChangedEventArgs e)  {
  Exception ex = e.IncorrectNameException;
  string name = e.OldName;
  do {
    // With no exception the text says the name already exists; otherwise the exception's own
    // message is shown.
    string message = ex == null? "Object with name \"" + name + "\" already exists." : ex.Message;
    try {
      string newName = e.NewName;
      if (!CxWinUtils.InputBox(RENAME_ACTION_CODE, message + "\nPlease specify new name.", ref newName, true, 100, false)) {
        break;
      }
      e.NewName = newName;
      name = newName;
      e.Object.Name = newName;
      break;
    } catch (ExRepositoryObjectUnNameException unNameEx) {
      MessageBox.Show(unNameEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      // Clearing ex makes the next prompt use the "already exists" text with the name just tried.
      ex = null;
    } catch (ExRepositoryObjectIncorrectNameException incorrectNameEx) {
      MessageBox.Show(incorrectNameEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      ex = incorrectNameEx;
    }
  } while (true);
}

private void DoOnImportMapObjects(object sender, CxRepositoryObjectImportMapObjectsEventArgs e)  {
  CxImportMapObjectsForm.Execute(e.ObjectsToMap);
}

private void DoOnImportDependencyLocationNotFound(object sender, CxImportDependencyLocationNotFoundEventArgs e)  {
  // The element name serves as the dependency's type name, and its id and display path come from
  // attributes.
  string depId = CxXmlUtils.GetAttr(e.DependencyElement, "SYS_Object_Id");
  string depTypeName = e.DependencyElement.Name;
  string depPath = CxXmlUtils.GetAttr(e.DependencyElement, "SYS_Display_Path");
  IList locationList = e.Object.FindImportDependencyLocations(e.Document, depId, depTypeName);
  if (locationList.Count > 0) {
    // A leading null entry gives the combo box an empty choice, so the user can leave the location
    // unset.
    locationList.Insert(0, null);
    using (CxObjectComboBoxDialog dialog = new CxObjectComboBoxDialog()) {
      bool accept = dialog.ShowDialog(
        "Dependency Object Location",
        "Location of the dependency object \"" + depPath + "\" could not be found by import procedure." +
        " Please, specify location for this object." +
        " If location will be not specified, some references will be imported incorrectly.",
        locationList, NxObjectText.DisplayPath, false, ref e.DependencyLocation);
      // Cancelling discards whatever the dialog wrote into the ref argument.
      if (!accept) {
        e.DependencyLocation = null;
      }
    }
  } else {
    e.DependencyLocation = null;
  }
  // The warning appears whenever no location ends up set: no candidates, a cancel, or a null
  // choice.
  if (e.DependencyLocation == null) {
    MessageBox.Show(Form.ActiveForm,
      "Location of the dependency object \"" + depPath + "\" could not be found.\r\n" +
      "Some references will be imported incorrectly.", "Warning",
      MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
  }
}

/// <summary>
/// Returns false when there is no document, or when its DOCTYPE is not GS_Repository_Export, so
/// DoImport reports "No valid objects". An invalid-source error is reported here and true is
/// returned, so DoImport shows no second message. Zero imported objects also returns false.
/// </summary>
protected virtual bool DoImportDocument(CxRepositoryAction action, XmlDocument doc) {
  if (doc == null || doc.DocumentType == null || doc.DocumentType.Name != "GS_Repository_Export") {
    return false;
  }
  int importedObjectCount = 0;
  try {
    using (new PrileRexForm.CxWaitCursor()) {
      importedObjectCount = action.Object.PutXml(doc);
    }
  } catch (ExInvalidImportSourceException ex) {
    Application.OnThreadException(ex);
    return true; // document format is valid!
  }
  if (importedObjectCount > 0) {
    // Refreshes the target's tree nodes so the imported children appear before the first one is
    // selected and expanded.
    CxTreeNodeTag tag = CxTreeNodeTag.GetTag(action.Object);
    if (tag != null) {
      tag.RefreshObjectNodes();
    }
    // select imported
    if (action.Object.ImportedObjects.Count > 0) {
      CxRepositoryObject impObj = (CxRepositoryObject)action.Object.ImportedObjects[0];
      SelectNewObject(impObj);
      CxConsoleMainForm.Instance.ExpandObjectNode(impObj);
    }
    return true;
  }
  return false;
}

/// <summary>
/// The three handlers are attached only while this import runs, and the finally block detaches them
/// even on failure. Removing them with new delegate instances works because delegates compare equal
/// when they share the target and method.
/// </summary>
public virtual void DoImport(CxRepositoryAction action) {
  action.Repository.ObjectImportNameChanged += new CxRepositoryObjectImportNameChangedHandler(DoOnImportNameChanged);
  action.Repository.ObjectImportMapObjects += new CxRepositoryObjectImportMapObjectsHandler(DoOnImportMapObjects);
  action.Repository.ObjectImportDependencyLocationNotFound += new CxImportDependencyLocationNotFoundHandler(DoOnImportDependencyLocationNotFound);
  try {
    // get xml from file or clipboard
    XmlDocument doc = null;
    bool resultOk = false;
    // Set only when the file dialog is cancelled, which suppresses the failure message.
    bool userCano = false;
    Exception readException = null;
    if (action.Code == IMPORT_ACTION_CODE) {
      using (FileDialog d = new OpenFileDialog()) {
        SetupXmlFileDialog(d, "", IMPORT_ACTION_CODE);
        if (d.ShowDialog() == DialogResult.OK) {
          CxAbstractForm.UpdateTopForm(); // to show and focus opened dialog window
          try {
            doc = action.Repository.LoadExportDataFromFile(d.FileName);
            resultOk = true;
          } catch (Exception ex) {
            readException = ex;
          }
        } else {
          userCano = true;
        }
      }
    } else { // paste
      try {
        doc = action.Repository.LoadExportDataFromText(GetClipboardText());
        resultOk = true;
      } catch (Exception ex) {
        readException = ex;
      }
    }
    if (resultOk) {
      resultOk = DoImportDocument(action, doc);
    }
    // Reached after a read error or a rejected document. Read errors of the invalid-source kind
    // are reported with their message; other cases give an information message whose details hold
    // the read error and stack trace, or nothing when reading succeeded but the document was
    // rejected.
    if (!resultOk && !userCano) {
      if (readException is ExInvalidImportSourceException) {
        Application.OnThreadException(new ExException("No valid objects to " + action.Code + ".\r\n" + readException.Message, readException));
      } else {
        Application.OnThreadException(new ExInfoException("No valid objects to " + action.Code + ".", "Information", readException == null? "" : readException.Message + "\r\n" + readException.StackTrace));
      }
    }
  } finally {
    action.Repository.ObjectImportNameChanged -= new CxRepositoryObjectImportNameChangedHandler(DoOnImportNameChanged);
    action.Repository.ObjectImportMapObjects -= new CxRepositoryObjectImportMapObjectsHandler(DoOnImportMapObjects);
    action.Repository.ObjectImportDependencyLocationNotFound -= new CxImportDependencyLocationNotFoundHandler(DoOnImportDependencyLocationNotFound);
  }
}

/// <summary>
/// Invalid file-name characters are replaced by PromptExportFile, not here.
/// </summary>
protected virtual string GetDefaultExportFileName(CxRepositoryAction action) {
  return action.Object.DisplayName;
}

/// <summary>
/// Returns an empty string when the user cancels. The dialog reopens only when the chosen file is
/// read-only and the user declines to overwrite it. A failure to clear the read-only flag is
/// ignored, so the later save fails and DoExport prompts again.
/// </summary>
protected virtual string PromptExportFile(CxRepositoryAction action) {
  // prompt fileName
  string fileName = "";
  using (FileDialog d = new SaveFileDialog()) {
    bool resultNotOk;
    do {
      resultNotOk = false;
      fileName = "";
      string exportDefName = GetDefaultExportFileName(action);
      SetupXmlFileDialog(d, CxUtils.ReplaceInvalidFileNameChars(exportDefName), "Exporting " + exportDefName);
      if (d.ShowDialog() == DialogResult.OK) {
        fileName = d.FileName;
        if (CxUtils.IsFileReadOnly(fileName)) {
          if (CxWinUtils.PromptOverwriteReadonlyFile(fileName)) {
            try {
              CxUtils.ClearFileReadOnly(fileName);
            } catch {
            }
          } else {
            resultNotOk = true;
          }
        }
      }
    } while (resultNotOk);
  }
  return fileName;
}

public virtual void DoExport(CxRepositoryAction action) {
  string fileName = PromptExportFile(action);
  if (CxUtils.NotEmpty(fileName)) {
    CxAbstractForm.UpdateTopForm(); // to show and focus opened dialog window
    using (PrileRexForm.CxWaitCursor waitCursor = new PrileRexForm.CxWaitCursor()) {
      // The XML is built once, with no export options, and reused for every retry.
      XmlDocument doc = action.Object.GetXml();
      bool resultNotOk;
      do {
        resultNotOk = false;
        try {
          action.Repository.SaveExportDataToFile(doc, fileName);
        } catch (Exception ex) {
          // After a failed save the user is asked for another file; an empty answer (a cancel)
          // ends the loop.
          Application.OnThreadException(new ExIncapsulatedException(
            "The file \"" + fileName + "\" could not be saved.\r\n\r\n" + ex.Message + 
            "\r\n\r\nPlease, specify another file.", ex));
          fileName = PromptExportFile(action);
          resultNotOk = CxUtils.NotEmpty(fileName);
        }
      } while (resultNotOk);
    }
  }
}

protected virtual NxMoveObjectOptions GetMoveObjectOptions(CxRepositoryObject obj) {
  NxMoveObjectOptions res = NxMoveObjectOptions.Default;
  // The option defaults to true, so closed objects are skipped only when the option is explicitly
  // false.
  bool showClosed = CxConsoleOptions.GetInstanceBoolOption("ShowClosedObjectsInTree", true);
  if (!showClosed) {
    res |= NxMoveObjectOptions.IgnoreClosed;
  }
  return res;
}

public virtual void DoMoveUp(CxRepositoryAction action) {
  if (action.Object != null) {
    action.Object.MoveUp(GetMoveObjectOptions(action.Object));
    // Scrolling to the node happens only when the main form is the active form, not when the move
    // came from another window.
    if (CxConsoleMainForm.Instance != null && CxConsoleMainForm.Instance == Form.ActiveForm) {
      CxConsoleMainForm.Instance.EnsureSelectedNodeVisible();
    }
  }
}

public virtual void DoMoveDown(CxRepositoryAction action) {
  if (action.Object != null) {
    action.Object.MoveDown(GetMoveObjectOptions(action.Object));
    if (CxConsoleMainForm.Instance != null && CxConsoleMainForm.Instance == Form.ActiveForm) {
      CxConsoleMainForm.Instance.EnsureSelectedNodeVisible();
    }
  }
}

public virtual void DoValidate(CxRepositoryAction action) {
  CxRepositoryObject obj = action.Object;
  if (obj != null) {
    bool result = obj.Validate();
    ShowValidationResult(action, result);
  }
}

/// <summary>
/// Refreshes an object while keeping the tree selection on the same object, matched by Id, because
/// the refresh can replace the object instances in the tree.
/// </summary>
public virtual void DoRefresh(CxRepositoryAction action)
{
  CxRepositoryObject obj = action.Object;
  if (obj == null)
    return;

  CxRepositoryApplication application = obj.Application;
  CxRepositoryObject selObj = (CxRepositoryObject)CxConsoleMainForm.Instance.GetSelectedObject();

  ArrayList selPath = new ArrayList();
  // Builds the Id path root first: if C is selected, with parent B under root A, then selPath is
  // [A.Id, B.Id, C.Id]. The path stays empty when the refreshed object itself is selected or
  // nothing is selected.
  if (selObj != obj) {
    for (CxRepositoryObject selOwner = selObj; selOwner != null; selOwner = selOwner.Parent) {
      selPath.Insert(0, selOwner.Id);
    }
  }

  // Node-select events are off while the tree is rebuilt and back on in the finally block.
  CxConsoleMainForm.Instance.DisableSelectNodeEvent();
  try {
    // The locking reload is used only for an open lock node whose repository reader supports
    // object locks.
    if (obj.IsLockNode && !obj.IsClosed && obj.Repository.Reader.IsObjectLockSupported) {
      obj.ReloadRecurrentWithLock();
    }
    else {
      obj.Refresh();
    }

    CxConsoleMainForm.Instance.RefreshObject(obj);

    // The application is checked again because the refresh may have disposed or unloaded it.
    if (selPath.Count > 0 && application != null && !application.IsDisposed && application.IsLoaded) {
      CxRepositoryObject curSelObj = null;
      foreach (CxRepositoryObject curObj in application.Objects) {
        if (curObj.IsActive && curObj.Id == CxUtils.ToString(selPath[0])) {
          curSelObj = curObj;
          CxConsoleMainForm.Instance.ExpandObjectNode(curObj);
          break;
        }
      }
      bool res = curSelObj != null;
      // Walks down one level per Id and expands each match; the walk stops at the first missing
      // Id, and the deepest object found is selected.
      for (int i = 1; i < selPath.Count && res; i++) {
        res = false;
        foreach (CxRepositoryObject curObj in curSelObj.ActiveObjects) {
          if (curObj.Id == CxUtils.ToString(selPath[i])) {
            curSelObj = curObj;
            res = true;
            CxConsoleMainForm.Instance.ExpandObjectNode(curObj);
            break;
          }
        }
      }
      if (curSelObj != null) {
        CxConsoleMainForm.Instance.SelectObjectNode(curSelObj);
      }
    }
    CxConsoleMainForm.Instance.RefreshSelectedObject();

  } finally {
    CxConsoleMainForm.Instance.EnableSelectNodeEvent();
  }
}

public virtual void DoCopyGridCell(CxRepositoryAction action) {
  Control control = PrileRexForm.ActiveFocusedControl;
  // If the focused control is not a grid, nothing is copied.
  if (control is GridControl) {
    CxWinUtils.CopyFocusedGridCell((GridControl)control);
  }
}

public virtual void DoCopyGridRow(CxRepositoryAction action) {
  Control control = PrileRexForm.ActiveFocusedControl;
  if (control is GridControl) {
    CxWinUtils.CopyFocusedGridRow((GridControl)control);
  }
}

public virtual void DoCopyGrid(CxRepositoryAction action) {
  Control control = PrileRexForm.ActiveFocusedControl;
  if (control is GridControl) {
    CxWinUtils.CopyGridContents((GridControl)control);
  }
}

/// <summary>
/// Loops until the rename succeeds or the user cancels. A rejected name is reported, then offered
/// again as the default, with a message in front: "already exists" for a clash, or the exception's
/// text otherwise.
/// </summary>
public virtual void DoRename(CxRepositoryAction action) {
  if (action.Object != null) {
    Exception ex = null;
    string name = action.Object.Name;
    string newName = action.Object.Name;
    do {
      string message = "";
      if (ex is ExRepositoryObjectUnNameException) {
        message = "Object with name \"" + name + "\" already exists.\r\n";
      } else if (ex != null) {
        message = ex.Message + "\r\n";
      }
      try {
        if (CxWinUtils.InputBox("Rename '" + action.Object.Name + "'", message + "Please specify new name:", ref newName, true, 100, true)) {
          name = newName;
          action.Object.Name = newName;
        }
        break;
      } catch (ExRepositoryObjectUnNameException unNameEx) {
        Application.OnThreadException(unNameEx);
        ex = unNameEx;
      } catch (ExRepositoryObjectIncorrectNameException incorrectNameEx) {
        Application.OnThreadException(incorrectNameEx);
        ex = incorrectNameEx;
      }
    } while (true);
  }
}

/// <summary>
/// Grid copy codes return true when the focused control is not a grid. Rename returns true when
/// there is no object, or its Name property is missing, read-only or hidden. Refresh returns false
/// when the reader supports object locks. Every other case returns currentState, and the state
/// argument is not consulted.
/// </summary>
public virtual bool GetActionState(CxRepositoryAction action, NxRepositoryActionState state, bool currentState) {
  if (action.Code == COPY_GRID_CELL_ACTION_CODE || action.Code == COPY_GRID_ROW_ACTION_CODE || action.Code == COPY_GRID_ACTION_CODE) {
    return !(PrileRexForm.ActiveFocusedControl is GridControl);
  }
  if (action.Code == RENAME_ACTION_CODE) {
    if (action == null || action.Object == null) {
      return true;
    }
    CxAbstractProperty nameProp = action.Object.FindProperty("Name");
    if (nameProp == null) {
      return true;
    }
    if (nameProp.IsReadOnly || nameProp.IsHidden) {
      return true;
    }
  }
  if (action.Code == REFRESH_ACTION_CODE && action.Repository != null && action.Repository.Reader != null && action.Repository.Reader.IsObjectLockSupported) {
    return false;
  }
  return currentState;
}

protected virtual CxRepositoryObject NewChild(CxRepositoryObject obj, CxRepositoryAction action) {
  return obj.NewChild();
}

protected virtual bool ShowObjectDialog(CxRepositoryObject obj, CxRepositoryAction action) {
  bool result = false;
  // The dialog class comes from the action's folder, assembly and class attributes; it is disposed
  // in the finally block even when Edit throws.
  IxObjectActionDialog dialog = (IxObjectActionDialog)CxUtils.CreateInstance(
    action.GetAttr("ActionObjectDialogAssemblyFolder"),
    action.GetAttr("ActionObjectDialogAssemblyName"),
    action.GetAttr("ActionObjectDialogClassName")
  );
  try {
    result = dialog.Edit(obj, action);
  } finally {
    CxUtils.DisposeObject(dialog);
  }
  return result;
}

protected virtual bool ShowMultiObjectDialog(IList objectList, CxRepositoryAction action) {
  bool result = false;
  // Built from the same three attributes as the single-object dialog, but cast to the multi-object
  // interface.
  IxMultiObjectActionDialog dialog = (IxMultiObjectActionDialog)CxUtils.CreateInstance(
    action.GetAttr("ActionObjectDialogAssemblyFolder"),
    action.GetAttr("ActionObjectDialogAssemblyName"),
    action.GetAttr("ActionObjectDialogClassName")
  );
  try {
    result = dialog.Edit(objectList, action);
  } finally {
    CxUtils.DisposeObject(dialog);
  }
  return result;
}

protected virtual bool CanDelete(CxRepositoryObject obj, CxRepositoryAction action) {
  // Only OK confirms; Cancel or closing the box keeps the object.
  return MessageBox.Show(Form.ActiveForm,
    "Delete \"" + obj.DisplayName + "\"?", "Confirmation",
    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
}

protected virtual void DeleteObject(CxRepositoryObject obj, CxRepositoryAction action) {
  obj.Delete();
}

protected void SelectNewObject(CxRepositoryObject obj) {
  CxConsoleMainForm.Instance.SelectNewObject(obj);
}

public static void PostMainFormChanges() {
  // Pending edits are posted only when the main form is the active form.
  if (CxConsoleMainForm.Instance != null && Form.ActiveForm == CxConsoleMainForm.Instance) {
    CxConsoleMainForm.Instance.PostChanges();
  }
}

public static void DoAction(CxRepositoryAction action) {
  if (action != null) {
    // The wait cursor with the action name stays on while pending edits are posted and the handler
    // runs. The attributes are passed in class, assembly, folder order.
    using (new CxConsoleMainForm.CxWaitCursorWithMessage(action.Name + "...")) {
      PostMainFormChanges();
      action.InvokeActionHandler(
        action.GetAttr("ActionClassName"),
        action.GetAttr("ActionAssemblyName"),
        action.GetAttr("ActionAssemblyFolder")
      );
    }
  }
}

/// <summary>
/// Returns null for a null action; unlike DoAction, it passes the attributes in folder, assembly,
/// class order.
/// </summary>
public static object CreateActionHandlerInstance(CxRepositoryAction action) {
  if (action != null) {
    return CxUtils.CreateInstance(
        action.GetAttr("ActionAssemblyFolder"),
        action.GetAttr("ActionAssemblyName"),
        action.GetAttr("ActionClassName")
      );
  }
  return null;
}

public static CxRepositoryObject GetNewObject(CxRepositoryObject obj) {
  if (obj == null || (!obj.IsActive && !obj.IsActiveInEditMode)) {
    // object might be deleted and disposed
    return null;
  } else {
    return obj;
  }
}

/// <summary>
/// Empty hook, called before the validation dialog is shown.
/// </summary>
protected virtual void InitValidationResultDialog(CxValidationResultDialog dialog, CxRepositoryAction action)  {
}

protected void ShowValidationResult(CxRepositoryAction action, bool result) {
  using (CxValidationResultDialog d = new CxValidationResultDialog()) {
    InitValidationResultDialog(d, action);
    // The short valid message is shown only when validation passed, the object has no warning and
    // no results were recorded; otherwise the full dialog lists them.
    if (result && !action.Object.IsWarning && action.Object.ValidateResult.Count == 0) {
      d.ShowValidMessage(action.Object, NxValidateMode.UserAction);
    } else {
      d.Show(action.Object, NxValidateMode.UserAction);
    }
  }
}

/// <summary>
/// Finds the nearest ancestor of the given type and that ancestor's action with the same code;
/// returns null when there is no object, no such ancestor or no such action.
/// </summary>
public static CxRepositoryAction FindParentAction(CxRepositoryAction childAction, Type parentType) {
  if (childAction != null && childAction.Object != null) {
    CxRepositoryObject parent = childAction.Object.FindParentByType(parentType);
    if (parent != null) {
      return parent.FindAction(childAction.Code);
    }
  }
  return null;
}

/// <summary>
/// Does nothing when no matching parent action exists.
/// </summary>
public static void DoParentAction(CxRepositoryAction childAction, Type parentType) {
  CxRepositoryAction parentAction = FindParentAction(childAction, parentType);
  if (parentAction != null) {
    DoAction(parentAction);
  }
}

} // CxDefaultAction 

} // namespace
