/*
 * A wizard dialog that steps through the setup pages held by CxSetup and shows one frame at a time
 * in the middle panel. Next validates and applies the current frame and runs the page's post
 * action. It then loads the next visible page and pushes the current page onto a stack. Back pops
 * that stack, so it retraces the path actually taken rather than stepping back by index. Each load
 * disposes the old frame, runs the new page's pre action, creates the new frame by class name and
 * refreshes the buttons. While a CxWaitPageLoad scope is open, clicks are ignored.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DalvoTra.Utils;

namespace DalvoTra.ScriptInstaller
{
public class PrileRexSetupDialog : PrileRexForm
{
  //*** Fields declaration
  protected  Stack m_PageStack = new Stack();

  protected CxPage m_CurrentPage = null;
  protected PrileRexSetupFrame m_CurrentFrame = null;
  /// <summary>
  /// Set only by CxWaitPageLoad; the three click handlers do nothing while it is true.
  /// </summary>
  protected bool m_ButtonsDisabled = false;

  /// <summary>
  /// Private message numbers above WM_USER (1024), handled in OnNotifyMessage.
  /// </summary>
  public const int WM_PREV_PAGE = 1024 + 50;
  public const int WM_NEXT_PAGE = 1024 + 51;

  protected System.Windows.Forms.Panel pnTop;
  protected System.Windows.Forms.Panel pnImage;
  protected System.Windows.Forms.PictureBox pbImage;
  protected System.Windows.Forms.Panel pnMain;
  protected System.Windows.Forms.Panel pnBottom;
  protected System.Windows.Forms.Label lbTitle;
  protected System.Windows.Forms.Label lbDescription;
  protected System.Windows.Forms.Button btCancel;
  protected System.Windows.Forms.Button btPrev;
  protected System.Windows.Forms.Button btNext;
  protected System.Windows.Forms.GroupBox gbBottom;

  private System.ComponentModel.IContainer components = null;

  //*** Constructor
  public PrileRexSetupDialog()
  {
    InitializeComponent();
    // Without this style OnNotifyMessage is never called, and the posted page messages would be
    // ignored.
    SetStyle(ControlStyles.EnableNotifyMessage, true);
    // The log file name is set before any page loads; Dispose deletes that file.
    InitLogFileName();
  }

  //*** Destructor
  protected override void Dispose( bool disposing )
  {
    if( disposing )
    {
      DeleteLogFile();
      if( components != null )
        components.Dispose();
    }
    base.Dispose( disposing );
  }
  #region Windows Form Designer generated code
  private void InitializeComponent()
  {
    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrileRexSetupDialog));
    this.pnTop = new System.Windows.Forms.Panel();
    this.lbDescription = new System.Windows.Forms.Label();
    this.lbTitle = new System.Windows.Forms.Label();
    this.pnImage = new System.Windows.Forms.Panel();
    this.pbImage = new System.Windows.Forms.PictureBox();
    this.pnMain = new System.Windows.Forms.Panel();
    this.pnBottom = new System.Windows.Forms.Panel();
    this.btNext = new System.Windows.Forms.Button();
    this.btPrev = new System.Windows.Forms.Button();
    this.btCancel = new System.Windows.Forms.Button();
    this.gbBottom = new System.Windows.Forms.GroupBox();
    this.pnTop.SuspendLayout();
    this.pnImage.SuspendLayout();
    this.pnBottom.SuspendLayout();
    this.SuspendLayout();
    // 
    // pnTop
    // 
    this.pnTop.BackColor = System.Drawing.Color.White;
    this.pnTop.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.lbDescription,
      this.lbTitle,
      this.pnImage});
    this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
    this.pnTop.Name = "pnTop";
    this.pnTop.Size = new System.Drawing.Size(504, 75);
    this.pnTop.TabIndex = 0;
    // 
    // lbDescription
    // 
    this.lbDescription.Location = new System.Drawing.Point(30, 35);
    this.lbDescription.Name = "lbDescription";
    this.lbDescription.Size = new System.Drawing.Size(390, 35);
    this.lbDescription.TabIndex = 2;
    this.lbDescription.Text = "The setup will guide you to install Northwind Application";
    // 
    // lbTitle
    // 
    this.lbTitle.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
    this.lbTitle.Location = new System.Drawing.Point(10, 10);
    this.lbTitle.Name = "lbTitle";
    this.lbTitle.Size = new System.Drawing.Size(410, 20);
    this.lbTitle.TabIndex = 1;
    this.lbTitle.Text = "Welcome to the Northwind Script Installer";
    // 
    // pnImage
    // 
    this.pnImage.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.pbImage});
    this.pnImage.Dock = System.Windows.Forms.DockStyle.Right;
    this.pnImage.Location = new System.Drawing.Point(429, 0);
    this.pnImage.Name = "pnImage";
    this.pnImage.Size = new System.Drawing.Size(75, 75);
    this.pnImage.TabIndex = 0;
    // 
    // pbImage
    // 
    this.pbImage.Dock = System.Windows.Forms.DockStyle.Fill;
    this.pbImage.Image = ((System.Drawing.Bitmap)(resources.GetObject("pbImage.Image")));
    this.pbImage.Name = "pbImage";
    this.pbImage.Size = new System.Drawing.Size(75, 75);
    this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
    this.pbImage.TabIndex = 0;
    this.pbImage.TabStop = false;
    // 
    // pnMain
    // 
    this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
    this.pnMain.Location = new System.Drawing.Point(0, 75);
    this.pnMain.Name = "pnMain";
    this.pnMain.Size = new System.Drawing.Size(504, 270);
    this.pnMain.TabIndex = 1;
    // 
    // pnBottom
    // 
    this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.btNext,
      this.btPrev,
      this.btCancel});
    this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
    this.pnBottom.Location = new System.Drawing.Point(0, 345);
    this.pnBottom.Name = "pnBottom";
    this.pnBottom.Size = new System.Drawing.Size(504, 40);
    this.pnBottom.TabIndex = 2;
    // 
    // btNext
    // 
    this.btNext.Location = new System.Drawing.Point(410, 10);
    this.btNext.Name = "btNext";
    this.btNext.Size = new System.Drawing.Size(85, 23);
    this.btNext.TabIndex = 2;
    this.btNext.Text = "&Next >";
    this.btNext.Click += new System.EventHandler(this.btNext_Click);
    // 
    // btPrev
    // 
    this.btPrev.Location = new System.Drawing.Point(320, 10);
    this.btPrev.Name = "btPrev";
    this.btPrev.Size = new System.Drawing.Size(85, 23);
    this.btPrev.TabIndex = 1;
    this.btPrev.Text = "< &Back";
    this.btPrev.Click += new System.EventHandler(this.btPrev_Click);
    // 
    // btCancel
    // 
    this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.btCancel.Location = new System.Drawing.Point(230, 10);
    this.btCancel.Name = "btCancel";
    this.btCancel.Size = new System.Drawing.Size(85, 23);
    this.btCancel.TabIndex = 0;
    this.btCancel.Text = "Cancel";
    this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
    // 
    // gbBottom
    // 
    this.gbBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
    this.gbBottom.Location = new System.Drawing.Point(0, 343);
    this.gbBottom.Name = "gbBottom";
    this.gbBottom.Size = new System.Drawing.Size(504, 2);
    this.gbBottom.TabIndex = 3;
    this.gbBottom.TabStop = false;
    // 
    // PrileRexSetupDialog
    // 
    this.AcceptButton = this.btNext;
    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
    this.CancelButton = this.btCancel;
    this.ClientSize = new System.Drawing.Size(504, 385);
    this.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.gbBottom,
      this.pnMain,
      this.pnBottom,
      this.pnTop});
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
    this.MaximizeBox = false;
    this.Name = "PrileRexSetupDialog";
    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
    this.pnTop.ResumeLayout(false);
    this.pnImage.ResumeLayout(false);
    this.pnBottom.ResumeLayout(false);
    this.ResumeLayout(false);
  }
  #endregion

  //*** Pages management
  protected void SetFormTitle()
  {
    Text = GetFormTitle();
  }

  protected virtual string GetFormTitle()
  {
    return(CxSetup.ApplicationName + " Setup");
  }

  protected void LoadPage(CxPage page)
  {
    // The old frame is removed even when page is null; the panel is then left empty, and with no
    // frame every button reports enabled.
    UnloadPage();
    if(page != null)
    { 
      // Set before DoPagePreAction because that method acts on m_CurrentPage.
      m_CurrentPage = page;
      DoPagePreAction();
      this.lbTitle.Text = CxSetup.ReplaceParamsWithValues(page.Title);
      this.lbDescription.Text = CxSetup.ReplaceParamsWithValues(page.Description);
      // The frame class is loaded by name from the page's assembly and cast; a class that is not a
      // PrileRexSetupFrame throws InvalidCastException here.
      m_CurrentFrame = (PrileRexSetupFrame)CxUtils.CreateInstance("", CxUtils.GetAssemblyAbsoluteName(page.FrameAssembly), page.FrameClass);
      m_CurrentFrame.Page = page;
      m_CurrentFrame.SetupDialog = this;
      m_CurrentFrame.Dock = DockStyle.Fill;
      this.pnMain.Controls.Add(m_CurrentFrame);
      m_CurrentFrame.Focus();
      m_CurrentFrame.DoAfterShow();
    }
    UpdateButtonState();
  }

  protected void UnloadPage()
  {
    pnMain.Controls.Clear();
    if(m_CurrentFrame != null)
    {
      m_CurrentFrame.Dispose();
      m_CurrentFrame = null;
    }
    m_CurrentPage = null;
  }

  protected virtual bool GetIsPageVisible(CxPage page)
  {
    return(page != null && page.IsVisible);
  }

  protected CxPage GetFirstVisiblePage(int index)
  {
    // Scans forward from index and returns the first visible page, or null if there is none.
    // Example: with four pages and page 2 hidden, index 2 yields page 3.
    for(int i = index; i >= 0 && i < CxSetup.PageCount; i++)
    {
      CxPage page = CxSetup.GetPage(i);
      if(GetIsPageVisible(page))
        return(page);
    }
    return(null);
  }
  
  protected virtual CxPage GetNextPage()
  {
    // With no current page the scan starts at 0; otherwise it starts just after the current page's
    // index.
    int index = 0;
    if(m_CurrentPage != null)
      index = CxSetup.IndexOfPage(m_CurrentPage)+1;
    if(index >= 0 && index < CxSetup.PageCount)

      return(GetFirstVisiblePage(index));
    return(null);
  }

  protected virtual void LoadNextPage()
  {
    CxPage nextPage = GetNextPage();
    if(nextPage != null)
    {
      // On the first load m_CurrentPage is null, so nothing is pushed and the stack stays empty.
      if(m_CurrentPage != null)
        m_PageStack.Push(m_CurrentPage);
      LoadPage(nextPage);
    }
  }

  protected virtual CxPage GetPrevPage()
  {
    // Popping removes the entry, so this must be called only when actually moving back.
    if(m_PageStack.Count > 0)
      return((CxPage)m_PageStack.Pop());
    return(null);
  }

  protected virtual void LoadPrevPage()
  {
    CxPage prevPage = GetPrevPage();
    if(prevPage != null)
      LoadPage(prevPage);
  }

  protected bool GetIsFirstPage()
  {
    return(m_PageStack.Count == 0);
  }

  protected bool GetIsLastPage()
  {
    // Recomputed on every call by scanning forward, so a change in page visibility can change the
    // answer.
    return(GetNextPage() == null);
  }
  
  public virtual void UpdateButtonState()
  {
    btCancel.Enabled = GetIsCancelButtonEnabled();
    // Back also needs a non-empty stack, whatever the frame allows.
    btPrev.Enabled = !IsFirstPage && GetIsPrevButtonEnabled();
    btNext.Enabled = GetIsNextButtonEnabled();
  }

  public virtual void DisableButtons()
  {
    btCancel.Enabled = false;
    btPrev.Enabled = false;
    btNext.Enabled = false;
  }

  //*** The inherited
  protected virtual void InitLogFileName()
  {
    CxSetup.LogFileName = GenerateLogFileName();
  }

  protected virtual string GenerateLogFileName()
  {
    return(CxUtils.CreateTempFile());
  }

  protected virtual void DeleteLogFile()
  {
    CxUtils.SilentDeleteFile(CxSetup.LogFileName);
  }

  //*** Events management
  protected override void FormLoad()
  {
    base.FormLoad();
    SetFormTitle();
    LoadNextPage();
  }

  protected virtual void ValidatePage()
  {
    if (m_CurrentFrame != null)
      m_CurrentFrame.ValidatePage();
  }

  protected virtual void DoOnCancelClick()
  {
    Close();
  }

  protected virtual void DoOnPrevClick()
  {
    using(CxWaitPageLoad waitPageLoad = new CxWaitPageLoad(this))
    {
      // If the load throws, the error is reported and the page that was showing is rebuilt with a
      // new frame; the popped stack entry is not restored.
      CxPage prevPage = m_CurrentPage;
      try
      {
        LoadPrevPage();
      }
      catch (Exception e)
      {
        Application.OnThreadException(e);
        LoadPage(prevPage);
      }   
    }
  }

  protected virtual void ApplyPageChanges()
  {
    if (m_CurrentFrame != null)
      m_CurrentFrame.ApplyChanges();
  }

  protected virtual void DoPagePreAction()
  {
    if (m_CurrentPage != null)
      m_CurrentPage.DoPreAction();
  }

  protected virtual void DoPagePostAction()
  {
    if (m_CurrentPage != null)
      m_CurrentPage.DoPostAction();
  }

  protected virtual void DoOnNextClick()
  {
    using(CxWaitPageLoad waitPageLoad = new CxWaitPageLoad(this))
    {
      // These three steps run outside the try, so a failure here leaves the current page in place
      // and is not caught in this method. The using block still re-enables the buttons.
      ValidatePage();
      ApplyPageChanges();
      DoPagePostAction();
      // Checked after the post action, which is when the decision to close or advance is made.
      if(IsLastPage)
        Close();
      else
      {
        CxPage prevPage = m_CurrentPage;
        try
        {
          LoadNextPage();
        }
        catch (Exception e)
        {
          Application.OnThreadException(e);
          LoadPage(prevPage);
        }   
      }
    }
  }

  //*** The inherited
  public virtual bool GetIsCancelButtonEnabled()
  {
    // With no frame loaded, each of these checks defaults to enabled.
    return((m_CurrentFrame == null) ||  m_CurrentFrame.GetIsCancelButtonEnabled());
  }

  public virtual bool GetIsPrevButtonEnabled()
  {
    return((m_CurrentFrame == null) ||  m_CurrentFrame.GetIsPrevButtonEnabled());
  }

  public virtual bool GetIsNextButtonEnabled()
  {
    return((m_CurrentFrame == null) ||  m_CurrentFrame.GetIsNextButtonEnabled());
  }

  protected override bool FormCanClose()
  {
    bool result = base.FormCanClose();
    if(result && m_CurrentFrame != null)
      result = m_CurrentFrame.FrameCanClose();
    // Asks for confirmation only when GetIsExitConfirmed is true, which by default means a next
    // page still remains; answering anything but Yes cancels the close.
    if(result && GetIsExitConfirmed() && MessageBox.Show(Form.ActiveForm, "The installation is not yet complete. Are you sure want to exit?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
      result = false;
    return(result);
  }

  protected virtual bool GetIsExitConfirmed()
  {
    return(!IsLastPage);
  }

  protected override void FormIsClosed()
  {
    base.FormIsClosed();
    // Variables are saved on every close, including a cancel.
    CxSetup.SaveStorableVariables();
  }

  private void btCancel_Click(object sender, System.EventArgs e)
  {
    if(!m_ButtonsDisabled)
      DoOnCancelClick();
  }

  private void btPrev_Click(object sender, System.EventArgs e)
  {
    if(!m_ButtonsDisabled)
      DoOnPrevClick();
  }

  private void btNext_Click(object sender, System.EventArgs e)
  {
    if(!m_ButtonsDisabled)
      DoOnNextClick();
  }

  public void SetupNextButtonForClose(string caption)
  {
    // Makes Escape act as the Next button, which now carries the close caption.
    CancelButton = btNext;
    btNext.Text = caption;
  }

  public void SetupNextButtonForClose()
  {
    SetupNextButtonForClose("&Close");
  }

  public void SetupNextButtonForFinish()
  {
    CancelButton = btCancel;
    btNext.Text = "&Finish";
    // Escape goes back to Cancel, and the Next click closes the form through DoOnNextClick rather
    // than through a DialogResult.
    btNext.DialogResult = DialogResult.None;
  }

  protected override void OnNotifyMessage(Message m)
  {
    base.OnNotifyMessage(m);
    switch (m.Msg)
    {
      // These calls skip the validation, wait scope and error recovery that the button path uses.
      case WM_PREV_PAGE: LoadPrevPage(); break;
      case WM_NEXT_PAGE: LoadNextPage(); break;
    }
  }

  public bool IsFirstPage
  {
    get{ return(GetIsFirstPage()); }
  }

  public bool IsLastPage
  {
    get{ return(GetIsLastPage()); }
  }

  public string Title
  {
    get{ return(lbTitle.Text); }
    set{ lbTitle.Text = value; }
  }

  public string Description
  {
    get{ return(lbDescription.Text); }
    set{ lbDescription.Text = value; }
  }

  public string NextButtonCaption
  {
    get{ return(btNext.Text); }
    set{ btNext.Text = value; }
  }

 public void PostPrevPageMessage()
  {
    // The message is queued, so the page changes only after the caller returns to the message
    // loop.
    CxImports.PostMessage(this.Handle, WM_PREV_PAGE, 0, 0);
  }

  public void PostNextPageMessage()
  {
    CxImports.PostMessage(this.Handle, WM_NEXT_PAGE, 0, 0);
  }

  /// <summary>
  /// Wraps a page change: while alive it blocks the click handlers and shows a wait cursor.
  /// </summary>
  public class CxWaitPageLoad : IDisposable
  {
    protected PrileRexSetupDialog m_Owner;
    protected PrileRexForm.CxWaitCursor m_WaitCursor;

    public CxWaitPageLoad(PrileRexSetupDialog owner)
    {
      m_Owner = owner;
      if(m_Owner != null)
        m_Owner.m_ButtonsDisabled = true;
      m_WaitCursor = new PrileRexForm.CxWaitCursor();
    }

    public void Dispose()
    {
      // A single flag, not a count, so the first scope disposed re-enables the clicks even if
      // another scope is still open.
      if(m_Owner != null)
        m_Owner.m_ButtonsDisabled = false;
      if(m_WaitCursor != null)
      {
        m_WaitCursor.Dispose();
        m_WaitCursor = null;
      }
    }
  }
}

}
