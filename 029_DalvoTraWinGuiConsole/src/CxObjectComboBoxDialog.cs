/*
 * Modal dialog that asks the user to pick one repository object from a list shown in a drop-down
 * combo box. ShowDialog wraps each object in a combo item, preselects the object passed in, and
 * writes the chosen object back through the ref parameter when OK is pressed. When the cancel
 * button is hidden, the user cannot dismiss the dialog without choosing OK.
 */
namespace DalvoTra.WinGuiConsole
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DalvoTra.Utils;
  using DalvoTra.Repository;
  using System.Collections;

  public class CxObjectComboBoxDialog : PrileRexForm
  {
    protected System.Windows.Forms.ComboBox cbObject;
    protected System.Windows.Forms.Button btOk;
    protected System.Windows.Forms.Button btCancel;
    protected System.Windows.Forms.Label lbPrompt;
    private System.ComponentModel.IContainer components;

    public CxObjectComboBoxDialog() {
      InitializeComponent();
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    protected override void FixVsNetBugs() {
      base.FixVsNetBugs();
      // Right-aligns the buttons with a 10-pixel margin and 5-pixel gaps. Example: with Width 360
      // and 75-wide buttons, left becomes 350 and then 270, so Cancel sits at 270 and OK at 190.
      // Without Cancel, OK sits at 275.
      int left = this.Width - 10;
      if (btCancel.Visible) {
        left -= (btCancel.Width + 5);
        btCancel.Left = left;
      }
      btOk.Left = left - btOk.Width - 5;
    }

    public bool ShowDialog(
      string title, 
      string prompt, 
      IList objectList, 
      NxObjectText objectText, 
      bool displayCancelButton,
      ref CxRepositoryObject obj) {
      this.Text = title;
      lbPrompt.Text = prompt;
      cbObject.Items.Clear();
      int n = 0;
      // Each element is cast to CxRepositoryObject, so the list must hold only repository objects,
      // and a null list throws.
      foreach (CxRepositoryObject item in objectList) { 
        int index  = cbObject.Items.Add(new CxRepositoryObjectComboItem(item, objectText));
        // If obj is not in the list, the first item stays selected.
        if (item == obj) n = index;
      }
      if (cbObject.Items.Count > 0) {
        cbObject.SelectedIndex = n;
      }
      btCancel.Visible = displayCancelButton;
      if (!btCancel.Visible) {
        // Clearing CancelButton and ControlBox stops Escape and the title-bar close box from
        // dismissing the dialog.
        this.CancelButton = null;
        this.ControlBox = false;
      }
      if (ShowDialog() == DialogResult.OK) {
        // An empty list still returns true on OK but leaves obj unchanged.
        if (cbObject.SelectedItem != null) {
          obj = ((CxRepositoryObjectComboItem)cbObject.SelectedItem).Object;
        }
        return true;
      }
      return false;
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbObject = new System.Windows.Forms.ComboBox();
      this.btOk = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.lbPrompt = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // cbObject
      // 
      this.cbObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbObject.Location = new System.Drawing.Point(10, 75);
      this.cbObject.Name = "cbObject";
      this.cbObject.Size = new System.Drawing.Size(335, 21);
      this.cbObject.TabIndex = 0;
      // 
      // btOk
      // 
      this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOk.Location = new System.Drawing.Point(190, 105);
      this.btOk.Name = "btOk";
      this.btOk.TabIndex = 1;
      this.btOk.Text = "OK";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(270, 105);
      this.btCancel.Name = "btCancel";
      this.btCancel.TabIndex = 2;
      this.btCancel.Text = "Cancel";
      // 
      // lbPrompt
      // 
      this.lbPrompt.Location = new System.Drawing.Point(10, 10);
      this.lbPrompt.Name = "lbPrompt";
      this.lbPrompt.Size = new System.Drawing.Size(335, 60);
      this.lbPrompt.TabIndex = 3;
      this.lbPrompt.Text = "Select Object";
      this.lbPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // CxObjectComboBoxDialog
      // 
      this.AcceptButton = this.btOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(354, 135);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                  this.lbPrompt,
                                  this.btCancel,
                                  this.btOk,
                                  this.cbObject});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CxObjectComboBoxDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Object";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
