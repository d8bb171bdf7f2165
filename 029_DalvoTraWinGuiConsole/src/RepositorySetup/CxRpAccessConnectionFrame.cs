/*
 * Access database connection page for the repository setup wizard. It creates a new database file
 * unless the setup action is Connect. In that creation case, validation rejects a file name that
 * already exists. The file dialog opens in the application's Repository folder when no file or
 * directory has been chosen yet.
 */
namespace DalvoTra.WinGuiConsole.RepositorySetup
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DalvoTra.ScriptInstaller;
  using DalvoTra.Utils;
  using System.IO;
  using DalvoTra.Repository;
  using DalvoTra.WinUtils;

  public class CxRpAccessConnectionFrame : CxAccessConnectionFrame
  {
    private System.ComponentModel.IContainer components;
    public CxRpAccessConnectionFrame()
    : base() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    protected override bool GetIsDatabaseShouldBeCreated() {
      // Every setup action other than Connect counts as creating a database.
      return (CxSetupEvents.SetupAction != NxSetupAction.Connect);
    }
    public override void ValidatePage() {
      base.ValidatePage();
      if (CxSetupEvents.SetupAction != NxSetupAction.Connect) {
        bool fileExists = false;
        // Any exception from the existence check is swallowed and treated as the file not
        // existing.
        try {
          fileExists = File.Exists(FileName);
        }
        catch {}
        if (fileExists) {
          throw new ExException(String.Format(
            "Database file '{0}' already exists.\r\n" +
            "Please specify another database file.", FileName));
        }
      }
    }

    protected override void DoBeforeShowFileDialog(System.Windows.Forms.FileDialog dlg) {
      base.DoBeforeShowFileDialog(dlg);
      // An existing file name or directory chosen by the user takes precedence over the default
      // folder.
      if (dlg != null && 
        CxUtils.IsEmpty(dlg.FileName) && 
        CxUtils.IsEmpty(dlg.InitialDirectory)) {
        string initDir = Path.Combine(CxUtils.GetAppFolder(), "Repository");
        // The folder is used only if it exists; otherwise the dialog keeps its own default.
        if (Directory.Exists(initDir)) {
          dlg.InitialDirectory = initDir;
        }
      }
    }
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
