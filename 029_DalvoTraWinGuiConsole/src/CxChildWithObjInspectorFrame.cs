/*
 * Hosts two inspector frames in the divided layout: a top frame listing an object's children and a
 * bottom frame showing the properties of whichever child is selected in the top frame. FrameLoad
 * builds the top frame and subscribes to its focused-row event. Each row change goes through
 * DoOnCurrentObjectChanged, which stores the new object and rebuilds the bottom frame through
 * RefreshBottomFrame. PostChanges, disposal and action routing fan out to both child frames. For
 * actions, the frame holding keyboard focus is asked first and this frame's base only as a
 * fallback.
 */
namespace DalvoTra.WinGuiConsole
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Drawing;
  using DalvoTra.Utils;
  using DalvoTra.Repository;

  public class CxChildWithObjInspectorFrame : CxDividedInspectorFrame
  {
    /// <summary>
    /// Created in FrameLoad and hosted in pnTopHost; null when the frame has no Object.
    /// </summary>
    protected CxAbstractInspectorFrame m_TopFrame;
    protected CxAbstractInspectorFrame m_BottomFrame;
    /// <summary>
    /// Object whose properties the bottom frame shows; changed only through
    /// DoOnCurrentObjectChanged so that the bottom frame stays in step with it.
    /// </summary>
    protected CxRepositoryObject m_CurrentObject;
    private System.ComponentModel.IContainer components;

    public CxChildWithObjInspectorFrame() : base() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    public CxChildWithObjInspectorFrame(IxDisplayable obj) : base(obj) {
      InitializeComponent();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        // The bottom frame is torn down before the top one, and each posts its pending changes
        // before it is disposed.
        DisposeBottomFrame();
        DisposeTopFrame();
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    protected override void FrameLoad() {
      // The base load runs first, and the top frame is attached after it.
      base.FrameLoad();
      m_TopFrame = CreateTopFrame();
      if (m_TopFrame != null) {
        InitInspectorFrame(m_TopFrame);
        m_TopFrame.AddToParent(pnTopHost);
        // Only the default children frame raises row-change events, so a subclass that returns
        // another kind of top frame gets no automatic bottom-frame updates.
        if (m_TopFrame is CxDefaultChildrenInspectorFrame) {
          CxDefaultChildrenInspectorFrame chLstFrame = (CxDefaultChildrenInspectorFrame)m_TopFrame;
          chLstFrame.OnFocusedRowChanged +=
            new DxChildInspectorRowChanged(this.DoOnChildInspectorRowChanged);
          // Seeds the bottom frame with the row that is already selected, since no row-change
          // event fires for the initial selection.
          DoOnCurrentObjectChanged(chLstFrame.GetSelectedObject());
        }
      }
    }
    /// <summary>
    /// Subclasses may override this to supply a different top frame; returning null leaves the top
    /// host empty.
    /// </summary>
    protected virtual CxAbstractInspectorFrame CreateTopFrame() {
      if (Object != null) {
        return new CxDefaultChildrenInspectorFrame(Object);
      }
      return null;
    }
    protected virtual CxAbstractInspectorFrame CreateBottomFrame(IxDisplayable obj) {
      if (obj != null) {
        return new CxAdvPropInspectorFrame(obj);
      }
      return null;
    }
    /// <summary>
    /// Child frames share this frame's GridParent.
    /// </summary>
    protected virtual void InitInspectorFrame(CxAbstractInspectorFrame frame) {
      if (frame != null) {
        frame.GridParent = GridParent;
      }
    }
    protected CxAbstractInspectorFrame CreateBottomFrame() {
      // A null current object casts to null, so no bottom frame is created.
      return CreateBottomFrame((IxDisplayable)m_CurrentObject);
    }
    protected virtual void DoOnChildInspectorRowChanged(
      object sender, CxChildInspectorRowChangedEventArgs e) {
      DoOnCurrentObjectChanged(e.Object);
    }
    protected void DisposeTopFrame() {
      if (m_TopFrame != null) {
        // The handler is detached before disposal so that the disposed frame no longer calls back
        // into this one.
        if (m_TopFrame is CxDefaultChildrenInspectorFrame) {
          ((CxDefaultChildrenInspectorFrame)m_TopFrame).OnFocusedRowChanged -=
            new DxChildInspectorRowChanged(this.DoOnChildInspectorRowChanged);
        }
        // Pending edits are posted before the frame's controls are removed and the frame is
        // disposed.
        m_TopFrame.PostChanges();
        pnTopHost.Controls.Clear();
        m_TopFrame.Dispose();
        m_TopFrame = null;
      }
    }

    protected void DisposeBottomFrame() {
      if (m_BottomFrame != null) {
        m_BottomFrame.PostChanges();
        pnBottomHost.Controls.Clear();
        m_BottomFrame.Dispose();
        m_BottomFrame = null;
      }
    }
    public void RefreshBottomFrame() {
      // The whole swap runs inside a CxBlockRedraw scope on the bottom host, which ends when the
      // using block exits.
      using (new PrileRexForm.CxBlockRedraw(pnBottomHost)) {
        DisposeBottomFrame();
        m_BottomFrame = CreateBottomFrame();
        if (m_BottomFrame != null) {
          InitInspectorFrame(m_BottomFrame);
          // With a frame present the host takes the Control colour; with an empty host it takes
          // the Window colour.
          pnBottomHost.BackColor = Color.FromKnownColor(KnownColor.Control);
          m_BottomFrame.AddToParent(pnBottomHost);
        }
        else {
          pnBottomHost.BackColor = Color.FromKnownColor(KnownColor.Window);
        }
      }
    }
    protected virtual void DoOnCurrentObjectChanged(CxRepositoryObject newObj) {
      // This is a reference comparison, so selecting the same object again does not rebuild the
      // bottom frame.
      if (newObj != m_CurrentObject) {
        m_CurrentObject = newObj;
        RefreshBottomFrame();
      }
    }
    public override void PostChanges() {
      base.PostChanges();
      if (m_TopFrame != null) {
        m_TopFrame.PostChanges();
      }
      if (m_BottomFrame != null) {
        m_BottomFrame.PostChanges();
      }
    }
    protected virtual CxAbstractInspectorFrame GetFocusedFrame() {
      // Walks up the parent chain from the focused control, so focus on any control nested inside
      // a child frame still resolves to that frame; focus anywhere else yields null.
      Control ctrl = PrileRexForm.ActiveFocusedControl;
      while (ctrl != null) {
        if (ctrl == m_TopFrame) return m_TopFrame;
        if (ctrl == m_BottomFrame) return m_BottomFrame;
        ctrl = ctrl.Parent;
      }
      return null;
    }
    public override IxRepositoryActionOwner GetActiveObject(string actionCode) {
      // The focused frame is consulted only when an action code is given; an empty code goes
      // straight to the base.
      if (CxUtils.NotEmpty(actionCode)) {
        CxAbstractInspectorFrame focusedFrame = FocusedFrame;
        if (focusedFrame != null) {
          return focusedFrame.GetActiveObject(actionCode);
        }
      }
      return base.GetActiveObject(actionCode);
    }
    public override IxRepositoryActionOwner GetObjectForClipboardAction(
      IxRepositoryActionOwner activeObject, string actionCode) {
      CxAbstractInspectorFrame focusedFrame = FocusedFrame;
      if (focusedFrame != null) {
        return focusedFrame.GetObjectForClipboardAction(activeObject, actionCode);
      }
      return base.GetObjectForClipboardAction(activeObject, actionCode);
    }
    public override bool NewObjectShouldBeSelectedInTree(CxRepositoryObject obj) {
      CxAbstractInspectorFrame focusedFrame = FocusedFrame;
      if (focusedFrame != null) {
        return focusedFrame.NewObjectShouldBeSelectedInTree(obj);
      }
      return base.NewObjectShouldBeSelectedInTree(obj);
    }
    public CxAbstractInspectorFrame TopFrame {
      get { return m_TopFrame; }
    }
    public CxAbstractInspectorFrame BottomFrame {
      get { return m_BottomFrame; }
    }
    public CxAbstractInspectorFrame FocusedFrame {
      get { return GetFocusedFrame(); }
    }
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.pnTopMain.SuspendLayout();
      this.pnBottomMain.SuspendLayout();
      this.SuspendLayout();
      //
      // CxChildWithObjInspectorFrame
      //
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                  this.pnTopMain,
                                  this.spHorizontal,
                                  this.pnBottomMain});
      this.Name = "CxChildWithObjInspectorFrame";
      this.pnTopMain.ResumeLayout(false);
      this.pnBottomMain.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
