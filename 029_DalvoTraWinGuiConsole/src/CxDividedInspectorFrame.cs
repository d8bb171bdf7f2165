/*
 * Splits an inspector frame into a top area and a collapsible bottom area divided by a splitter.
 * Both the show and hide buttons toggle the bottom panel's visibility. The panel's VisibleChanged
 * handler then keeps the splitter, the hide strip and the show strip consistent with it, so the
 * show button appears only while the bottom panel is collapsed. Subclasses place their content in
 * pnTopHost and pnBottomHost. They can turn off the bottom area entirely by overriding
 * GetIsBottomPanelVisible.
 */
namespace DalvoTra.WinGuiConsole
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DalvoTra.Utils;
  using System.Collections.Specialized;
  using DalvoTra.WinUtils;
  using System.Drawing;
  using DevExpress.XtraEditors;
  using System.Resources;
  using DalvoTra.Repository;
  public class CxDividedInspectorFrame : CxAbstractInspectorFrame
  {
    protected const int MIN_TOP_HEIGHT = 40;
    protected System.Windows.Forms.Panel pnTopMain;
    protected System.Windows.Forms.Panel pnBottomMain;
    protected System.Windows.Forms.Splitter spHorizontal;
    protected System.Windows.Forms.Panel pnTopHost;
    protected System.Windows.Forms.Panel pnBottomHost;
    protected DevExpress.XtraEditors.Controls.XtraButton btHideBottom;
    protected DevExpress.XtraEditors.Controls.XtraButton btShowBottom;
    protected System.Windows.Forms.Panel pnShowBtn;
    protected System.Windows.Forms.Panel pnHideBtn;
    private System.ComponentModel.IContainer components;

    public CxDividedInspectorFrame() : base() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    public CxDividedInspectorFrame(IxDisplayable obj) : base(obj) {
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
    protected override void SaveLayout(NameValueCollection layout) {
      base.SaveLayout(layout);
      // Bottom-panel geometry and visibility are stored only while the bottom area is enabled.
      if (IsBottomPanelVisible) {
        CxWinUtils.SaveControlGeometry(pnBottomMain, layout);
        CxWinUtils.SaveControlVisibility(pnBottomMain, layout);
      }
    }
    protected override void RestoreLayout(NameValueCollection layout) {
      base.RestoreLayout(layout);
      if (IsBottomPanelVisible) {
        CxWinUtils.RestoreControlGeometry(pnBottomMain, layout);
        CxWinUtils.RestoreControlVisibility(pnBottomMain, layout);
      }
      else {
        // With the bottom area disabled, every part of it is hidden, including the show button, so
        // the user cannot bring it back.
        pnBottomMain.Visible = false;
        spHorizontal.Visible = false;
        pnHideBtn.Visible = false;
        pnShowBtn.Visible = false;
      }
    }
    protected virtual int GetMinTopHeight() {
      return MIN_TOP_HEIGHT;
    }
    protected virtual void CorrectSize() {
      // Ensures the top area keeps at least GetMinTopHeight pixels, or half the height on a small
      // frame. Example: Height 305, bottom 280 leaves 25 < 40, so the bottom becomes 305 -
      // min(40,152) = 265. Example: Height 60, bottom 50 gives a bottom of 60 - min(40,30) = 30.
      if (this.Height - pnBottomMain.Height < GetMinTopHeight()) {
        pnBottomMain.Height = this.Height - Math.Min(GetMinTopHeight(), this.Height/2);
      }
    }
    protected virtual void ShowHideBottomPanel() {
      // Only the panel's visibility is changed here; the other controls follow through
      // pnBottomMain_VisibleChanged.
      pnBottomMain.Visible = !pnBottomMain.Visible;
    }
    protected virtual void DoOnBottomPanelVisibleChanged() {
      spHorizontal.Visible = pnBottomMain.Visible;
      pnHideBtn.Visible = pnBottomMain.Visible;
      pnShowBtn.Visible = !pnBottomMain.Visible;
    }
    protected virtual bool GetIsBottomPanelVisible() {
      // The base class always enables the bottom area; a subclass returning false disables it for
      // layout saving and restoring.
      return true;
    }
    public bool IsBottomPanelVisible {
      get { return GetIsBottomPanelVisible(); }
    }
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxDividedInspectorFrame));
      this.pnTopMain = new System.Windows.Forms.Panel();
      this.pnTopHost = new System.Windows.Forms.Panel();
      this.pnBottomMain = new System.Windows.Forms.Panel();
      this.pnBottomHost = new System.Windows.Forms.Panel();
      this.btHideBottom = new DevExpress.XtraEditors.Controls.XtraButton();
      this.spHorizontal = new System.Windows.Forms.Splitter();
      this.btShowBottom = new DevExpress.XtraEditors.Controls.XtraButton();
      this.pnShowBtn = new System.Windows.Forms.Panel();
      this.pnHideBtn = new System.Windows.Forms.Panel();
      this.pnTopMain.SuspendLayout();
      this.pnBottomMain.SuspendLayout();
      this.pnShowBtn.SuspendLayout();
      this.pnHideBtn.SuspendLayout();
      this.SuspendLayout();
      //
      // pnTopMain
      //
      this.pnTopMain.BackColor = System.Drawing.SystemColors.Control;
      this.pnTopMain.Controls.AddRange(new System.Windows.Forms.Control[] {
                                             this.pnTopHost,
                                             this.pnShowBtn});
      this.pnTopMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnTopMain.Name = "pnTopMain";
      this.pnTopMain.Size = new System.Drawing.Size(390, 200);
      this.pnTopMain.TabIndex = 0;
      //
      // pnTopHost
      //
      this.pnTopHost.BackColor = System.Drawing.SystemColors.Control;
      this.pnTopHost.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnTopHost.Name = "pnTopHost";
      this.pnTopHost.Size = new System.Drawing.Size(390, 180);
      this.pnTopHost.TabIndex = 0;
      //
      // pnBottomMain
      //
      this.pnBottomMain.BackColor = System.Drawing.SystemColors.Control;
      this.pnBottomMain.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                this.pnBottomHost,
                                                this.pnHideBtn});
      this.pnBottomMain.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnBottomMain.Location = new System.Drawing.Point(0, 205);
      this.pnBottomMain.Name = "pnBottomMain";
      this.pnBottomMain.Size = new System.Drawing.Size(390, 100);
      this.pnBottomMain.TabIndex = 1;
      this.pnBottomMain.VisibleChanged += new System.EventHandler(this.pnBottomMain_VisibleChanged);
      //
      // pnBottomHost
      //
      this.pnBottomHost.BackColor = System.Drawing.SystemColors.Control;
      this.pnBottomHost.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnBottomHost.Location = new System.Drawing.Point(0, 20);
      this.pnBottomHost.Name = "pnBottomHost";
      this.pnBottomHost.Size = new System.Drawing.Size(390, 80);
      this.pnBottomHost.TabIndex = 0;
      //
      // btHideBottom
      //
      this.btHideBottom.AutoSize = false;
      this.btHideBottom.Border = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
      this.btHideBottom.Dock = System.Windows.Forms.DockStyle.Fill;
      this.btHideBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.btHideBottom.Image = ((System.Drawing.Image)(resources.GetObject("btHideBottom.Image")));
      this.btHideBottom.Name = "btHideBottom";
      this.btHideBottom.Size = new System.Drawing.Size(390, 20);
      this.btHideBottom.TabIndex = 1;
      this.btHideBottom.Text = "         Properties";
      this.btHideBottom.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.btHideBottom.Click += new System.EventHandler(this.btHideBottom_Click);
      //
      // spHorizontal
      //
      this.spHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.spHorizontal.Location = new System.Drawing.Point(0, 200);
      this.spHorizontal.Name = "spHorizontal";
      this.spHorizontal.Size = new System.Drawing.Size(390, 5);
      this.spHorizontal.TabIndex = 2;
      this.spHorizontal.TabStop = false;
      //
      // btShowBottom
      //
      this.btShowBottom.AutoSize = false;
      this.btShowBottom.Border = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
      this.btShowBottom.Dock = System.Windows.Forms.DockStyle.Fill;
      this.btShowBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.btShowBottom.Image = ((System.Drawing.Image)(resources.GetObject("btShowBottom.Image")));
      this.btShowBottom.Name = "btShowBottom";
      this.btShowBottom.Size = new System.Drawing.Size(390, 20);
      this.btShowBottom.TabIndex = 2;
      this.btShowBottom.Text = "         Properties";
      this.btShowBottom.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.btShowBottom.Click += new System.EventHandler(this.btShowBottom_Click);
      //
      // pnShowBtn
      //
      this.pnShowBtn.Controls.AddRange(new System.Windows.Forms.Control[] {
                                             this.btShowBottom});
      this.pnShowBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnShowBtn.Location = new System.Drawing.Point(0, 180);
      this.pnShowBtn.Name = "pnShowBtn";
      this.pnShowBtn.Size = new System.Drawing.Size(390, 20);
      this.pnShowBtn.TabIndex = 3;
      this.pnShowBtn.Visible = false;
      //
      // pnHideBtn
      //
      this.pnHideBtn.Controls.AddRange(new System.Windows.Forms.Control[] {
                                             this.btHideBottom});
      this.pnHideBtn.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnHideBtn.Name = "pnHideBtn";
      this.pnHideBtn.Size = new System.Drawing.Size(390, 20);
      this.pnHideBtn.TabIndex = 2;
      //
      // CxDividedInspectorFrame
      //
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                  this.pnTopMain,
                                  this.spHorizontal,
                                  this.pnBottomMain});
      this.Name = "CxDividedInspectorFrame";
      this.Size = new System.Drawing.Size(390, 305);
      this.pnTopMain.ResumeLayout(false);
      this.pnBottomMain.ResumeLayout(false);
      this.pnShowBtn.ResumeLayout(false);
      this.pnHideBtn.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void pnBottomMain_VisibleChanged(object sender, System.EventArgs e) {
      DoOnBottomPanelVisibleChanged();
    }
    private void btShowBottom_Click(object sender, System.EventArgs e) {
      ShowHideBottomPanel();
    }
    private void btHideBottom_Click(object sender, System.EventArgs e) {
      ShowHideBottomPanel();
    }
  }
}
