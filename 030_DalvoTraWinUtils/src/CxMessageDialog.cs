/*
 * Builds and shows a modal message box made of an icon, a message label, an optional check box and
 * a row of buttons. The static MessageBox overloads create the dialog, run ShowDialog, read the
 * check box state and dispose the form, returning the DialogResult of the button that closed it.
 * InitControls fills in the controls and calls AddButton once per button. AddButton places buttons
 * left to right inside the right-docked pnButtons, using the shared m_xPosition cursor, and widens
 * the panel and form as it goes. InitControls then grows the label and form height so the message
 * text fits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalvoTra.WinUtils
{
    public class CxMessageDialog: CxAbstractForm
    {
        private const string DEFAULT_BUTTON_CAPTION = "OK";
        private const DialogResult DEFAULT_BUTTON_RESULT = DialogResult.OK;
        private const int CONTROL_INDENT = 5;

        /// <summary>
        /// Left edge of the next button inside pnButtons. It starts at 0 and moves right by each
        /// button's width plus CONTROL_INDENT, so buttons must be added in display order.
        /// </summary>
        private int m_xPosition;
        private const int m_yPosition = 8;

        private System.Windows.Forms.ImageList ilDialogIcons;
        private System.Windows.Forms.Label lbDialogIcon;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.CheckBox cxAsk;
        private System.Windows.Forms.Panel pnBottom;
        private System.Windows.Forms.Panel pnButtons;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Both constructors are protected, so callers outside subclasses get a dialog only through
        /// the static MessageBox methods.
        /// </summary>
        protected CxMessageDialog()
        {
            InitializeComponent();
        }

        protected CxMessageDialog(string message, string caption, CxDialogButton[] buttons, MessageBoxIcon icon, string promptText)
        {
            InitializeComponent();

            pnButtons.Left = this.Right - 5;
            // Shrinks the button panel to 5 pixels so that AddButton grows it to just the combined
            // width of the buttons it adds.
            pnButtons.Width = 5;

            InitControls(message, caption, buttons, icon, promptText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxMessageDialog));
            this.ilDialogIcons = new System.Windows.Forms.ImageList(this.components);
            this.lbDialogIcon = new System.Windows.Forms.Label();
            this.lbMessage = new System.Windows.Forms.Label();
            this.pnBottom = new System.Windows.Forms.Panel();
            this.pnButtons = new System.Windows.Forms.Panel();
            this.cxAsk = new System.Windows.Forms.CheckBox();
            this.pnBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilDialogIcons
            // 
            this.ilDialogIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilDialogIcons.ImageSize = new System.Drawing.Size(32, 32);
            this.ilDialogIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilDialogIcons.ImageStream")));
            this.ilDialogIcons.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // lbDialogIcon
            // 
            this.lbDialogIcon.BackColor = System.Drawing.SystemColors.Control;
            this.lbDialogIcon.Image = ((System.Drawing.Bitmap)(resources.GetObject("lbDialogIcon.Image")));
            this.lbDialogIcon.ImageIndex = 0;
            this.lbDialogIcon.ImageList = this.ilDialogIcons;
            this.lbDialogIcon.Location = new System.Drawing.Point(12, 8);
            this.lbDialogIcon.Name = "lbDialogIcon";
            this.lbDialogIcon.Size = new System.Drawing.Size(35, 35);
            this.lbDialogIcon.TabIndex = 0;
            // 
            // lbMessage
            // 
            this.lbMessage.Location = new System.Drawing.Point(64, 8);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(296, 40);
            this.lbMessage.TabIndex = 1;
            // 
            // pnBottom
            // 
            this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnButtons,
            this.cxAsk});
            this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnBottom.Location = new System.Drawing.Point(0, 63);
            this.pnBottom.Name = "pnBottom";
            this.pnBottom.Size = new System.Drawing.Size(378, 40);
            this.pnBottom.TabIndex = 6;
            // 
            // pnButtons
            // 
            this.pnButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnButtons.Location = new System.Drawing.Point(290, 0);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.Size = new System.Drawing.Size(88, 40);
            this.pnButtons.TabIndex = 7;
            // 
            // cxAsk
            // 
            this.cxAsk.Location = new System.Drawing.Point(8, 8);
            this.cxAsk.Name = "cxAsk";
            this.cxAsk.Size = new System.Drawing.Size(80, 24);
            this.cxAsk.TabIndex = 6;
            this.cxAsk.Text = "Ask Again";
            // 
            // CxMessageDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(378, 103);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnBottom,
            this.lbMessage,
            this.lbDialogIcon});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CxMessageDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.pnBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private void InitControls(string message, string caption, CxDialogButton[] buttons, MessageBoxIcon icon, string promptText)
        {
            this.Text = caption;
            // The mapped enum's numeric value is used directly as the index into ilDialogIcons.
            this.lbDialogIcon.ImageIndex = (int)MapSystemIcon(icon);
            this.lbMessage.Text = message;

            if (!DalvoTra.Utils.CxUtils.IsEmpty(promptText))
            {
                this.cxAsk.Text = promptText;
                // Adds 30 pixels to the measured text width to leave room for the box beside the
                // text.
                this.cxAsk.Width = CxWinUtils.GetTextWidth(this.cxAsk, promptText) + 30;
            }
            else
            {
                this.cxAsk.Visible = false;
            }
           
            // A null or empty array falls back to a single OK button, so the dialog always has a
            // way to close.
            if (buttons != null && buttons.Length > 0)
            {
                foreach (CxDialogButton button in buttons)
                {
                    AddButton(button);
                }
            }
            else
            {
                AddButton(new CxDialogButton(DEFAULT_BUTTON_CAPTION, DEFAULT_BUTTON_RESULT));
            }

            // The label only ever grows, never shrinks: a text height of 70 against the default 40
            // adds 30, giving 70.
            int textHeight = CxWinUtils.GetTextHeight(lbMessage, message);
            if (textHeight > lbMessage.Height)
            {
                lbMessage.Height += (textHeight - lbMessage.Height);
            }

            // If the label's bottom reaches into the 5-pixel gap above the bottom panel, the form
            // grows by the overlap plus that gap. For example, a label bottom of 78 against a
            // panel top of 63 gives 78 - 63 + 5 = 20 extra pixels. The bottom-docked panel then
            // moves down with the form's edge.
            if (pnBottom.Top - CONTROL_INDENT < lbMessage.Bottom)
            {
                this.Height += (lbMessage.Bottom - pnBottom.Top + CONTROL_INDENT);
                // The height is capped at three quarters of the working area, and the cap wins
                // over fitting the whole message.
                int maxHeight = (int)(SystemInformation.WorkingArea.Height * 0.75);
                if (this.Height > maxHeight)
                {
                    this.Height = maxHeight;
                }
            }
        }

        private void AddButton(CxDialogButton button)
        {
            Button id = new Button();
            id.Text = button.Caption;
            id.DialogResult = button.ButtonResult;
            // A GUID-based name keeps every generated button's Name distinct, even when captions
            // repeat.
            id.Name = "bt_" + Guid.NewGuid().ToString().Replace("-", "_");
            id.Location = new Point(m_xPosition, m_yPosition);
            // The button is widened only when its caption plus 10 pixels exceeds the default
            // width, so short captions keep the standard size.
            int buttonTextWidth = CxWinUtils.GetTextWidth(id, button.Caption) + 10;
            if (buttonTextWidth > id.Width)
            {
                id.Width = buttonTextWidth;
            }
            this.pnButtons.Controls.Add(id);

            m_xPosition += (id.Width + CONTROL_INDENT);
            // Once the cursor passes the panel's width, the panel is widened to match. With the
            // initial width of 5 and a first button 75 wide, the cursor becomes 80 and the panel
            // becomes 80. Because the panel is docked right, widening it pushes its left edge
            // toward the check box.
            if (m_xPosition >= pnButtons.Width)
            {
                pnButtons.Width += (m_xPosition - pnButtons.Width);
            }

            // When the check box plus its indent would overlap the button panel, the form and the
            // message label both widen by that overlap, keeping the two apart.
            if (cxAsk.Right + CONTROL_INDENT > pnButtons.Left)
            {
                this.Width += cxAsk.Right + CONTROL_INDENT - pnButtons.Left;

                lbMessage.Width += cxAsk.Right + CONTROL_INDENT - pnButtons.Left;
            }

            // Only the first ACCEPT button becomes the Enter key target, and only the first CANCEL
            // button becomes the Escape target; later ones are ignored.
            if (this.AcceptButton == null && button.Option == NxButtonOptions.ACCEPT)
            {
                this.AcceptButton = id;
            }

            if (this.CancelButton == null && button.Option == NxButtonOptions.CANCEL)
            {
                this.CancelButton = id;
            }
        }

        #region Static methods

        #region Polymorphism

        public static DialogResult MessageBox(string message, string caption, CxDialogButton[] buttons, MessageBoxIcon icon, string promptText, out bool promptValue)
        {
            DialogResult dialogResult = DialogResult.None;
            promptValue = false;
                       
            using (CxMessageDialog dialog = new CxMessageDialog(message, caption, buttons, icon, promptText))
            {
                // ShowDialog blocks until a button with a DialogResult, or the close box, ends the
                // dialog.
                dialogResult = dialog.ShowDialog();

                // The check box is read inside the using block, before the form is disposed.
                promptValue = dialog.cxAsk.Checked;
            }

            return dialogResult;
        }

        public static DialogResult MessageBox(string message, string caption, CxDialogButton[] buttons, MessageBoxIcon icon)
        {
            bool promptValue;

            // Passes a null prompt and discards the returned check box state.
            return MessageBox(message, caption, buttons, icon, null, out promptValue);
        }

        public static DialogResult MessageBox(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string promptText, out bool promptValue)
        {
            DialogResult dialogResult = DialogResult.None;
            promptValue = false;

            // A MessageBoxButtons value not handled by the switch yields null, which InitControls
            // replaces with a single OK button.
            CxDialogButton[] dbs = ConvertMessageBoxButtons(buttons);

            using (CxMessageDialog dialog = new CxMessageDialog(message, caption, dbs, icon, promptText))
            {
                dialogResult = dialog.ShowDialog();

                promptValue = dialog.cxAsk.Checked;
            }

            return dialogResult;
        }

        public static DialogResult MessageBox(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            bool promptValue;

            return MessageBox(message, caption, buttons, icon, null, out promptValue);
        }

        #endregion

        /// <summary>
        /// In every mapping with more than one button, the first button is ACCEPT and the last is
        /// CANCEL. For AbortRetryIgnore this means Escape returns Ignore.
        /// </summary>
        private static CxDialogButton[] ConvertMessageBoxButtons(MessageBoxButtons buttons)
        {
            CxDialogButton[] dialogButtons = null;

            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    dialogButtons = new CxDialogButton[] { 
                        new CxDialogButton("Abort", DialogResult.Abort, NxButtonOptions.ACCEPT),
                        new CxDialogButton("Retry", DialogResult.Retry, NxButtonOptions.NONE),
                        new CxDialogButton("Ignore", DialogResult.Ignore, NxButtonOptions.CANCEL)
                    };
                    break;
                case MessageBoxButtons.RetryCancel:
                    dialogButtons = new CxDialogButton[] {
                        new CxDialogButton("Retry", DialogResult.Retry, NxButtonOptions.ACCEPT),
                        new CxDialogButton("Cancel", DialogResult.Cancel, NxButtonOptions.CANCEL)
                    };
                    break;
                case MessageBoxButtons.OK:
                    dialogButtons = new CxDialogButton[] { 
                        new CxDialogButton(DEFAULT_BUTTON_CAPTION, DialogResult.OK, NxButtonOptions.ACCEPT)
                    };
                    break;
                case MessageBoxButtons.OKCancel:
                    dialogButtons = new CxDialogButton[]{
                        new CxDialogButton(DEFAULT_BUTTON_CAPTION, DialogResult.OK, NxButtonOptions.ACCEPT),
                        new CxDialogButton("Cancel", DialogResult.Cancel, NxButtonOptions.CANCEL)
                    };
                    break;
                case MessageBoxButtons.YesNo:
                    dialogButtons = new CxDialogButton[] { 
                        new CxDialogButton("Yes", DialogResult.Yes, NxButtonOptions.ACCEPT),
                        new CxDialogButton("No", DialogResult.No, NxButtonOptions.CANCEL)
                    };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    dialogButtons = new CxDialogButton[] { 
                        new CxDialogButton("Yes", DialogResult.Yes, NxButtonOptions.ACCEPT),
                        new CxDialogButton("No", DialogResult.No, NxButtonOptions.NONE),
                        new CxDialogButton("Cancel", DialogResult.Cancel, NxButtonOptions.CANCEL)
                    };
                    break;
            }

            return dialogButtons;
        }

        /// <summary>
        /// Error and Stop share Hand's enum value, Warning shares Exclamation's, and Information
        /// shares Asterisk's, so each system icon is covered. None and any other value fall back to
        /// INFORMATION.
        /// </summary>
        protected static NxDialogIcons MapSystemIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return NxDialogIcons.ERROR;
                case MessageBoxIcon.Exclamation:
                    return NxDialogIcons.WARNING;
                case MessageBoxIcon.Asterisk:
                    return NxDialogIcons.INFORMATION;
                case MessageBoxIcon.Question:
                    return NxDialogIcons.QUESTION;
            }
            return NxDialogIcons.INFORMATION;
        }

        #endregion
    }
}
