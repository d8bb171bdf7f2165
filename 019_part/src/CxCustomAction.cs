/*
 * Runs as an installer custom action that finishes setup after the base install. It first loads
 * its parameters from the attributes of an embedded Params.xml into m_Params, and every later step
 * reads from them. When TargetDir is given, it writes a default repository connection into
 * GSConsole.ini. When an install type is given, it writes registration values under HKLM and
 * repoints the demo projects' database connections at the installed Samples folder. Each step has
 * its own try block, so a failure shows CxErrorDialog and the next step still runs.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using DalvoTra.Repository;

using DalvoTra.Utils;
using Microsoft.Win32;

namespace
  DalvoTra.DataGenerator.Setup.CustomAction
{
  //-----------------------------------------------------
  public enum NxInstallType
  {
    /// <summary>
    /// None is the default InstallType passes to ParseEnum, and it makes Install skip both
    /// registration and demo-connection setup.
    /// </summary>
    None = 0,
    Std = 1,
    Pro = 2,
    /// <summary>
    /// Scr registers with the Pro keys in WriteSerials and is the only type that GetInstallPlugins
    /// gives a plugin ("Scrambling").
    /// </summary>
    Scr = 3
  }
  //-----------------------------------------------------
  [RunInstaller(true)]
  public class CxCustomAction: Installer
  {
    //-----------------------------------------------------
    protected NameValueCollection m_Params = new NameValueCollection();
    /// <summary>
    /// Path of the Access database relative to TargetDir, set from Params in Install;
    /// AccessDbFileName combines the two.
    /// </summary>
    protected string m_AccessDbPath = "";
    //-----------------------------------------------------
    public CxCustomAction()
    {
    }
    //-----------------------------------------------------
    public override void Install(IDictionary savedState)
    {
      base.Install(savedState);
      // Must run before anything reads Params, including the AccessDbPath lookup just below.
      ReadParams();

      m_AccessDbPath = Params["AccessDbPath"];

      if (TargetDir.NotEmpty())
      {
        try
        {
          SetupIniFile();
        }
        catch(Exception e)
        {
          ShowErrorMessage("Could not configure default connection to repository.", e);
        }
      }

      // Configure demo version.
      if (InstallType != NxInstallType.None)
      {
        try
        {
          WriteSerials();
        }
        catch(Exception e)
        {
          ShowErrorMessage("Could not register demo version of the application.", e);
        }

        try
        {
          SetupDemoConnections();
        }
        catch(Exception e)
        {
          ShowErrorMessage("Could not configure database connections for demo project(s).", e);
        }
      }
    }
    //-----------------------------------------------------
    protected void ShowErrorMessage(string message, Exception e)
    {
      // The dialog shows the message and stack trace of the exception GetOriginalException
      // returns, not those of e itself.
      Exception orginalException = e.GetOriginalException();
      using(CxErrorDialog oForm = new CxErrorDialog())
        oForm.ShowDialog("" + message +
          "\r\nError message:\r\n" + orginalException.Message, orginalException.StackTrace);
    }
    //-----------------------------------------------------
    public override void Uninstall(IDictionary savedState)
    {
      base.Uninstall(savedState);
    }
    //-----------------------------------------------------
    protected void ReadParams()
    {
      // Clearing first drops keys left from an earlier call that the resource no longer has.
      m_Params.Clear();

      // Each attribute of the root element becomes one name/value pair, e.g. AccessDbPath,
      // ProductName, Version, Key0Std.
      XmlDocument doc = CxXmlUtils.LoadXmlFromResource(GetType().Assembly, "Params.xml");
      foreach(XmlAttribute a in doc.DocumentElement.Attributes)
      {
        m_Params[a.Name] = a.Value;
      }
    }
    //-----------------------------------------------------
    protected void ConfigureIniConnection(int connectionIndex, string connectionName, string iniFileName)
    {
      // Deleting the section first removes any keys left from older content, so Connection<N> ends
      // up with exactly these four entries, marked as the default.
      string connString = CxOleDbUtils.GetAccessConnectionString(AccessDbFileName, "");
      CxIniFile.DeletePrivateProfileSection("Connection" + connectionIndex, iniFileName);
      CxIniFile.WritePrivateProfileString("Connection" + connectionIndex, "ConnectionName", connectionName, iniFileName);
      CxIniFile.WritePrivateProfileString("Connection" + connectionIndex, "ConnectionString", connString, iniFileName);
      CxIniFile.WritePrivateProfileString("Connection" + connectionIndex, "Default", "Yes", iniFileName);
      CxIniFile.WritePrivateProfileString("Connection" + connectionIndex, "IsPasswordRequestRequired", "No", iniFileName);
    }
    //-----------------------------------------------------
    protected void SetupIniFile()
    {
      // The connection is named after the database file, e.g. "Data\Repo.mdb" gives "Repo".
      string connName = Path.GetFileNameWithoutExtension(AccessDbFileName);
      string iniFileName = Path.Combine(TargetDir, "GSConsole.ini");
      if (File.Exists(iniFileName))
      {
        int count = 0;
        try
        {
          // If the count can't be read, it is treated as 0, so the loop is skipped and a new
          // Connection0 is added.
          count = CxIniFile.GetPrivateProfileInt("ConnectionsCount", "ConnectionsCount", 0, iniFileName);
        }
        catch{}

        bool found = false;
        // An entry whose name matches, ignoring case, is rewritten and made default; every other
        // entry gets Default=No, so only matching entries stay default.
        for(int i = 0; i < count; i++)
        {
          string name = CxIniFile.GetPrivateProfileString("Connection" + i, "ConnectionName", "", iniFileName);
          if (name.ToUpper().Equals(connName.ToUpper()))
          {
            ConfigureIniConnection(i, connName, iniFileName);
            found = true;
          }
          else
          {
            CxIniFile.WritePrivateProfileString("Connection" + i, "Default", "No", iniFileName);
          }
        }

        if (!found)
        {
          // Appends at the next free index, e.g. with 2 existing entries it writes Connection2 and
          // stores a count of 3.
          ConfigureIniConnection(count, connName, iniFileName);
          count++;
          CxIniFile.WritePrivateProfileInt("ConnectionsCount", "ConnectionsCount", count, iniFileName);
        }
      }
      else
      {
        // A new file gets a single connection at index 0.
        CxIniFile.WritePrivateProfileInt("ConnectionsCount", "ConnectionsCount", 1, iniFileName);
        ConfigureIniConnection(0, connName, iniFileName);
      }

      // Points the DataGenerator application at the connection just written, whichever branch ran.
      CxIniFile.WritePrivateProfileString("Application Connections", "DataGenerator", connName, iniFileName);
    }
    //-----------------------------------------------------
    protected static string[] ParsePluginsList(string pluginsText)
    {
      // Empty entries are dropped but entries aren't trimmed, e.g. "A,,B" gives {"A","B"} and "A,
      // B" gives {"A"," B"}; empty text gives an empty array.
      if (pluginsText.NotEmpty())
      {
        string[] splitted = pluginsText.Split(',');
        ArrayList receiver = new ArrayList();
        foreach(string s in splitted)
          if (s.NotEmpty())
            receiver.Add(s);

        string[] result = new string[receiver.Count];
        receiver.CopyTo(result);
        return result;   
      }
      else
        return new string[0]; 
    }
    //-----------------------------------------------------
    protected RegistryKey GetSerialsRegistryKey()
    {
      // The path is HKLM\Software\DalvoTra\<ProductName>\<Version>. Missing keys are created,
      // which needs write access to HKLM.
      return Registry.LocalMachine.CreateSubKey("Software").CreateSubKey("DalvoTra").
        CreateSubKey(Params["ProductName"]).CreateSubKey(Params["Version"]);
    }
    //-----------------------------------------------------
    protected void WriteSerials()
    {
      // Std and Pro use their own keys and every other type uses Pro's, e.g. Scr reads Key0Pro and
      // Key1Pro.
      string s = InstallType.ToString();
      if ((InstallType != NxInstallType.Std) && (InstallType != NxInstallType.Pro))
        s = NxInstallType.Pro.ToString();
      string key0 = Params["Key0" + s];
      string key1 = Params["Key1" + s];

      RegistryKey regKey = GetSerialsRegistryKey();

      // SetupKeys holds a comma-separated list of older setup key values that may be replaced.
      string[] oldKeys = CxUtils.Nvl(Params["SetupKeys"]).Split(',');
      string current0 = regKey.GetValue("ApplicationData0", "").ToString();
      string current1 = regKey.GetValue("ApplicationData1", "").ToString();

      // Existing values are overwritten only if either one is missing, or the first one equals a
      // shipped Std/Pro key or one listed in SetupKeys; any other registration is left untouched,
      // plugin keys included.
      if ((current0.IsEmpty()) || (current1.IsEmpty()) || (current0 == Params["Key0Std"]) ||
        (current0 == Params["Key0Pro"]) || (Array.IndexOf(oldKeys, current0) >= 0))
      {
        regKey.SetValue("ApplicationData0", key0);
        regKey.SetValue("ApplicationData1", key1);

        // Plugin registration is rewritten only together with the main keys.
        WritePluginsSerials();
      }
    }
    //-----------------------------------------------------
    protected string[] GetInstallPlugins()
    {
      if (InstallType == NxInstallType.Scr)
        return new string[]{"Scrambling"};
      else
        return new string[0];
    }
    //-----------------------------------------------------
    protected void WritePluginsSerials()
    {
      RegistryKey regKey = GetSerialsRegistryKey();
      // The false argument lets DeleteSubKey pass over absent subkeys, so every plugin listed in
      // AvailablePlugins is cleared first.
      string[] installPlugins = ParsePluginsList(Params["AvailablePlugins"]);
      foreach(string name in installPlugins)
        regKey.DeleteSubKey(name, false);
      
      string[] plugins = GetInstallPlugins();
      foreach(string name in plugins)
      {
        // A plugin is recreated only if AvailablePlugins lists it and both of its keys are set;
        // e.g. Scr with Scrambling listed and PluginScramblingKey0/Key1 present gets a Scrambling
        // subkey with both values.
        if (Array.IndexOf(installPlugins, name) >= 0)
        {
          string key0 = Params["Plugin" + name + "Key0"];
          string key1 = Params["Plugin" + name + "Key1"];
          if (key0.NotEmpty() && key1.NotEmpty())
          {
            RegistryKey subKey = regKey.CreateSubKey(name);
            subKey.SetValue("ApplicationData0", key0);
            subKey.SetValue("ApplicationData1", key1);
          }
        }
      }
    }

    //-----------------------------------------------------
    protected void SetupDemoConnections()
    {
      string connString = CxOleDbUtils.GetAccessConnectionString(AccessDbFileName, "");
      // Opens the same Access database that SetupIniFile registered.
      CxRepository repository = new CxRepository("WinGuiConsole",
        CxAbstractRepositoryReader.Create(connString));
      try
      {
        // Both flags are set before Load so that loading uses them.
        repository.IgnoreClassNames = true;
        repository.IsNonEncryptedImportExportDataUsed = true;
        repository.Load();

        CxRepositoryApplication app = repository.Applications.Find("DataGenerator");
        // Without a DataGenerator application nothing is changed or saved.
        if (app != null)
        {
          app.Load();

          IList samples = GetSampleProjects(app);
          foreach(CxRepositoryObject sample in samples)
          {
            CxRepositoryObject connsFolder = (CxRepositoryObject)
              repository.FindObjectByClass(sample.Objects, "DGDbConnectionsFolder");
            if (connsFolder != null)
            {
              foreach(CxRepositoryObject conn in connsFolder.ActiveObjects)
              {
                CxAbstractProperty prop = conn.FindProperty("ConnectionString");
                if (prop != null)
                {
                  // parse and replace the connection string
                  string connectionString = CxUtils.Nvl(prop.Value, "").ToString();
                  // Example: "Provider=P;Data Source=C:\old\demo.mdb;X=1" gives fileName
                  // "C:\old\demo.mdb", which becomes TargetDir\Samples\demo.mdb, and ";X=1" is
                  // kept.
                  int index = connectionString.IndexOf("Data Source=");
                  if (index >= 0)
                  {
                    index += "Data Source=".Length;
                    
                    string fileName = connectionString.Substring(index);
                    int i = fileName.IndexOf(";");
                    if (i >= 0)
                    {
                      fileName = fileName.Substring(0, i);
                      // Turns i from an offset within fileName into an offset within the whole
                      // string; if there is no ';', it stays -1 and everything after "Data
                      // Source=" is replaced.
                      i += index;
                    }

                    // Only the file name survives; the old directory is dropped.
                    string fullFileName = Path.Combine(TargetDir, "Samples");
                    fullFileName = Path.Combine(fullFileName, Path.GetFileName(fileName));

                    if (i >= 0)
                      connectionString = connectionString.Remove(index, i - index);
                    else
                      connectionString = connectionString.Substring(0, index);
                    connectionString = connectionString.Insert(index, fullFileName);
                  }
                  
                  // Strings without "Data Source=" are written back unchanged; an empty string is
                  // not written.
                  if (connectionString.NotEmpty())
                    prop.Value = connectionString;
                }
              }
            }
          }
          // All sample changes are saved at once, after every project has been processed.
          repository.Save();
        }
      }
      finally
      {
        // The repository is disposed even when loading or saving throws.
        repository.Dispose();
      }
    }
    //-----------------------------------------------------
    protected IList GetSampleProjects(CxRepositoryApplication app)
    {
      ArrayList receiver = new ArrayList();
      if (app != null)
      {
        CxRepositoryObject projectsFolder = app.FindObjectByClass("DGProjectsFolder");
        if (projectsFolder != null)
        {
          foreach(CxRepositoryObject prj in projectsFolder.ActiveObjects)
          {
            CxAbstractProperty prop = (CxAbstractProperty)
              prj.FindProperty("IsDemoProject");
            // Only a CxBoolProperty set to true counts; a missing property or one of another type
            // leaves the project out.
            if ((prop is CxBoolProperty) && ((CxBoolProperty)prop).BoolValue)
              receiver.Add(prj);
          }
        }
      }
      return receiver;
    }
    //-----------------------------------------------------
    public string TargetDir
    {
      get
      {
        // Null when the installer context has no TargetDir parameter.
        return Context.Parameters["TargetDir"];
      }
    }
    //-----------------------------------------------------
    public NxInstallType InstallType
    {
      get
      {
        return (NxInstallType)CxUtils.ParseEnum(Context.Parameters["InstallType"],
          typeof(NxInstallType), NxInstallType.None);
      }
    }
    //-----------------------------------------------------
    public string AccessDbFileName
    {
      get 
      {
        return Path.Combine(TargetDir, m_AccessDbPath); 
      }
    }
    //-----------------------------------------------------
    public NameValueCollection Params
    {
      get 
      {
        return m_Params; 
      }
    }
    //-----------------------------------------------------
  }
  /// <summary>
  /// Opens compact, with the details panel hidden; the Details button shows the stack trace.
  /// </summary>
  public class CxErrorDialog : System.Windows.Forms.Form
  {
    protected const int EM_GETLINECOUNT = 0xBA;

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SendMessage")]
    public static extern int SendMessage(System.IntPtr handle, int message, System.IntPtr wparam, System.IntPtr lparam);

    private System.Windows.Forms.Panel pnButtons;
    private System.Windows.Forms.Panel pnDetail;
    private System.Windows.Forms.Panel pnMessage;
    private System.Windows.Forms.Panel pnMain;
    private System.Windows.Forms.Button btOk;
    private System.Windows.Forms.Button btDetail;
    private System.Windows.Forms.PictureBox pbError;
    private System.Windows.Forms.TextBox edMessage;
    private System.Windows.Forms.TextBox edDetails;
    private System.ComponentModel.Container components;

    public CxErrorDialog()
    {
      InitializeComponent();
    }
    //-----------------------------------------------
    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }
    //-----------------------------------------------
    public void ShowDialog(string errorMessage, string detailMessage)
    {
      errorMessage = CxUtils.NormalizeCrLf(CxUtils.Nvl(errorMessage, ""));
      detailMessage = CxUtils.NormalizeCrLf(CxUtils.Nvl(detailMessage, ""));
      
      btDetail.Enabled = detailMessage.NotEmpty();

      // The designed client height (255) includes the 165-pixel details panel, so hiding it
      // shrinks the form by that height.
      pnDetail.Visible = false;
      edMessage.Width = pnMessage.Width - 5 - edMessage.Left;
      edMessage.Height = pnMessage.Height - 10 - edMessage.Top;
      this.Height -= pnDetail.Height;
      pbError.Visible = true;

      // The text must be set before the line count is asked for.
      edMessage.Text = errorMessage;
      // Counts lines from the line holding the last character, capped at 20, e.g. a 13-pixel font
      // and 8 lines need 104 pixels; if the box is 70 pixels tall, both it and the form grow by
      // 34.
      int linesCount = edMessage.GetLineFromCharIndex(edMessage.TextLength) + 1;
      int requiredHeight = edMessage.Font.Height * Math.Min(linesCount, 20);
      int dh = requiredHeight - edMessage.Height;
      if (dh > 0)
      {
        edMessage.Height = requiredHeight;
        this.Height += dh;
      }

      edDetails.Text = detailMessage;

      // Calls Form's parameterless ShowDialog, so this method returns only after the dialog
      // closes.
      this.ShowDialog();
    }

    #region  Windows Form Designer generated code 
    //-----------------------------------------------
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxErrorDialog));
      this.pnMessage = new System.Windows.Forms.Panel();
      this.pnButtons = new System.Windows.Forms.Panel();
      this.pnDetail = new System.Windows.Forms.Panel();
      this.btOk = new System.Windows.Forms.Button();
      this.btDetail = new System.Windows.Forms.Button();
      this.pnMain = new System.Windows.Forms.Panel();
      this.pbError = new System.Windows.Forms.PictureBox();
      this.edMessage = new System.Windows.Forms.TextBox();
      this.edDetails = new System.Windows.Forms.TextBox();
      this.pnMessage.SuspendLayout();
      this.pnButtons.SuspendLayout();
      this.pnDetail.SuspendLayout();
      this.pnMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnMessage
      // 
      this.pnMessage.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.edMessage,
        this.pbError
      });
      this.pnMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMessage.Name = "pnMessage";
      this.pnMessage.Size = new System.Drawing.Size(264, 90);
      this.pnMessage.TabIndex = 1;
      // 
      // pnButtons
      // 
      this.pnButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.btDetail,
        this.btOk
      });
      this.pnButtons.Dock = System.Windows.Forms.DockStyle.Right;
      this.pnButtons.Location = new System.Drawing.Point(264, 0);
      this.pnButtons.Name = "pnButtons";
      this.pnButtons.Size = new System.Drawing.Size(90, 90);
      this.pnButtons.TabIndex = 0;
      // 
      // pnDetail
      // 
      this.pnDetail.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.edDetails
      });
      this.pnDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnDetail.Location = new System.Drawing.Point(0, 90);
      this.pnDetail.Name = "pnDetail";
      this.pnDetail.Size = new System.Drawing.Size(354, 165);
      this.pnDetail.TabIndex = 1;
      // 
      // btOk
      // 
      this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOk.Location = new System.Drawing.Point(5, 10);
      this.btOk.Name = "btOk";
      this.btOk.TabIndex = 0;
      this.btOk.Text = "OK";
      // 
      // btDetail
      // 
      this.btDetail.Location = new System.Drawing.Point(5, 40);
      this.btDetail.Name = "btDetail";
      this.btDetail.TabIndex = 1;
      this.btDetail.Text = "Details >>";
      this.btDetail.Click += new System.EventHandler(this.btDetail_Click);
      // 
      // pnMain
      // 
      this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.pnMessage,
        this.pnButtons
      });
      this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new System.Drawing.Size(354, 90);
      this.pnMain.TabIndex = 0;
      // 
      // pbError
      // 
      this.pbError.Image = ((System.Drawing.Image)(resources.GetObject("pbError.Image")));
      this.pbError.Location = new System.Drawing.Point(10, 10);
      this.pbError.Name = "pbError";
      this.pbError.Size = new System.Drawing.Size(32, 32);
      this.pbError.TabIndex = 1;
      this.pbError.TabStop = false;
      // 
      // edMessage
      // 
      this.edMessage.AutoSize = false;
      this.edMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.edMessage.Location = new System.Drawing.Point(50, 10);
      this.edMessage.Multiline = true;
      this.edMessage.Name = "edMessage";
      this.edMessage.ReadOnly = true;
      this.edMessage.Size = new System.Drawing.Size(210, 75);
      this.edMessage.TabIndex = 2;
      this.edMessage.Text = "";
      // 
      // edDetails
      // 
      this.edDetails.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.edDetails.Location = new System.Drawing.Point(10, 10);
      this.edDetails.Multiline = true;
      this.edDetails.Name = "edDetails";
      this.edDetails.ReadOnly = true;
      this.edDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.edDetails.Size = new System.Drawing.Size(335, 145);
      this.edDetails.TabIndex = 0;
      this.edDetails.Text = "";
      this.edDetails.WordWrap = false;
      // 
      // CxErrorDialog
      // 
      this.AcceptButton = this.btOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btOk;
      this.ClientSize = new System.Drawing.Size(354, 255);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.pnMain,
        this.pnDetail
      });
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CxErrorDialog";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Application Error";
      this.pnMessage.ResumeLayout(false);
      this.pnButtons.ResumeLayout(false);
      this.pnDetail.ResumeLayout(false);
      this.pnMain.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    private void btDetail_Click(object sender, System.EventArgs e)
    {
      // Restores the height removed in ShowDialog; disabling the button keeps a second click from
      // growing the form again.
      pnDetail.Visible = true;
      this.Height += pnDetail.Height;
      btDetail.Enabled = false;
    }
  }
}
