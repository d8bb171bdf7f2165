/*
 * Error or information dialog that fills its text from a CxErrorDefinition, grows the message box
 * up to 20 lines to fit the text, and starts with its details panel collapsed. The single extra
 * button chooses, in this order, between running the exception's fixing deed, listing the
 * repository objects carried by the exception, and expanding the details panel. FixingDeed,
 * GetException and the two GetDetailButton helpers all read the Definition's exception, so they
 * give matching answers for the same definition. Edit lays the form out before calling base.Edit,
 * and ReadDataFromDefinition resizes it again once the message text is known.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole {
	public class CxErrorDialog:CxAbstractDialog {
		/// <summary>
		/// Win32 edit-control message that returns how many lines a multiline edit control holds,
		/// counting wrapped lines.
		/// </summary>
		private const int EM_GETLINECOUNT = 0xBA;

		private System.Windows.Forms.Panel pnDetails;
		private System.Windows.Forms.TextBox edMessage;
		private System.Windows.Forms.Button btDetails;
		private System.Windows.Forms.PictureBox pbError;
		private System.Windows.Forms.PictureBox pbInfo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.RichTextBox rtDetails;

		public CxErrorDialog () {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof (CxErrorDialog));
			this.pnDetails = new System.Windows.Forms.Panel ();
			this.rtDetails = new System.Windows.Forms.RichTextBox ();
			this.pbError = new System.Windows.Forms.PictureBox ();
			this.edMessage = new System.Windows.Forms.TextBox ();
			this.btDetails = new System.Windows.Forms.Button ();
			this.pbInfo = new System.Windows.Forms.PictureBox ();
			this.pnBottom.SuspendLayout ();
			this.pnMain.SuspendLayout ();
			this.pnDetails.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.AddRange (new System.Windows.Forms.Control[] {
																					this.btDetails});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnBottom.Location = new System.Drawing.Point (263, 0);
			this.pnBottom.Size = new System.Drawing.Size (89, 88);
			this.pnBottom.Visible = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange (new System.Windows.Forms.Control[] {
																				  this.edMessage,
																				  this.pbError,
																				  this.pbInfo});
			this.pnMain.Size = new System.Drawing.Size (263, 88);
			this.pnMain.Visible = true;
			// 
			// btOk
			// 
			this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
			this.btOk.Location = new System.Drawing.Point (5, 12);
			this.btOk.Visible = true;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
			this.btCancel.Location = new System.Drawing.Point (5, 72);
			this.btCancel.TabIndex = 2;
			this.btCancel.TabStop = false;
			this.btCancel.Visible = true;
			// 
			// pnDetails
			// 
			this.pnDetails.Controls.AddRange (new System.Windows.Forms.Control[] {
																					  this.rtDetails});
			// Docked at the bottom with a height of 166, the same amount Edit removes from the
			// form height and btDetails_Click adds back.
			this.pnDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnDetails.Location = new System.Drawing.Point (0, 88);
			this.pnDetails.Name = "pnDetails";
			this.pnDetails.Size = new System.Drawing.Size (352, 166);
			this.pnDetails.TabIndex = 2;
			// 
			// rtDetails
			// 
			this.rtDetails.BackColor = System.Drawing.SystemColors.Control;
			this.rtDetails.Location = new System.Drawing.Point (8, 8);
			this.rtDetails.Name = "rtDetails";
			this.rtDetails.ReadOnly = true;
			this.rtDetails.Size = new System.Drawing.Size (336, 150);
			this.rtDetails.TabIndex = 1;
			this.rtDetails.Text = "";
			// 
			// pbError
			// 
			this.pbError.Image = ((System.Drawing.Bitmap) (resources.GetObject ("pbError.Image")));
			this.pbError.Location = new System.Drawing.Point (10, 10);
			this.pbError.Name = "pbError";
			this.pbError.Size = new System.Drawing.Size (32, 32);
			this.pbError.TabIndex = 0;
			this.pbError.TabStop = false;
			// 
			// edMessage
			// 
			this.edMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.edMessage.Location = new System.Drawing.Point (50, 15);
			this.edMessage.Multiline = true;
			this.edMessage.Name = "edMessage";
			this.edMessage.ReadOnly = true;
			this.edMessage.Size = new System.Drawing.Size (202, 67);
			this.edMessage.TabIndex = 1;
			this.edMessage.TabStop = false;
			this.edMessage.Text = "1\r\n2\r\n3\r\n4\r\n5\r\n6\r\n7";
			// 
			// btDetails
			// 
			this.btDetails.Location = new System.Drawing.Point (6, 40);
			this.btDetails.Name = "btDetails";
			this.btDetails.TabIndex = 1;
			this.btDetails.Text = "Details >>";
			this.btDetails.Click += new System.EventHandler (this.btDetails_Click);
			// 
			// pbInfo
			// 
			this.pbInfo.Image = ((System.Drawing.Bitmap) (resources.GetObject ("pbInfo.Image")));
			this.pbInfo.Location = new System.Drawing.Point (10, 10);
			this.pbInfo.Name = "pbInfo";
			this.pbInfo.Size = new System.Drawing.Size (32, 32);
			this.pbInfo.TabIndex = 2;
			this.pbInfo.TabStop = false;
			// 
			// CxErrorDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size (352, 254);
			this.Controls.AddRange (new System.Windows.Forms.Control[] {
																		   this.pnMain,
																		   this.pnBottom,
																		   this.pnDetails});
			this.Name = "CxErrorDialog";
			this.Text = "CxErrorDialog";
			this.pnBottom.ResumeLayout (false);
			this.pnMain.ResumeLayout (false);
			this.pnDetails.ResumeLayout (false);
			this.ResumeLayout (false);

		}
		#endregion

		protected override void ChangeFormTitle () {
			this.Text = Definition.GetViewTitle ();
		}

		public override bool Edit () {
			// Moves Cancel outside the visible area, so the dialog shows only OK and the details
			// button.
			btCancel.Location = new Point (-100, -100);
			btDetails.Enabled = GetDetailButtonEnabled ();
			btDetails.Text = GetDetailButtonText ();
			pnDetails.Visible = false;
			// Stretches the message box to fill pnMain, leaving 5 pixels on the right and 10
			// pixels at the bottom.
			edMessage.Width = pnMain.Width - 5 - edMessage.Left;
			edMessage.Height = pnMain.Height - 10 - edMessage.Top;
			// Removes the collapsed details panel's height from the form, for example 254 minus
			// 166 leaves a client height of 88.
			Height -= pnDetails.Height;
			// Only the Error type shows the error icon; any other type leaves pbInfo uncovered.
			pbError.Visible = ((CxErrorDefinition) Definition).ErrorType == NxErrorType.Error;
			return base.Edit ();
		}

		/// <summary>
		/// The checks run in priority order, so a fixing deed wins over a repository object list,
		/// and the details panel opens only when neither applies.
		/// </summary>
		private void btDetails_Click (object sender, System.EventArgs e) {
			Exception ex = GetException ();
			if (FixingDeed != null) {
				FixingDeed ();
			} else if (ex is ExBaseRepositoryObjectException && ((ExBaseRepositoryObjectException) ex).ObjectArray != null) {
				CxObjectListDialog.Show (((ExBaseRepositoryObjectException) ex).ObjectArray, "References");
			} else {
				pnDetails.Visible = true;
				Height += pnDetails.Height;
				// Disabling the button stops a second click from adding the panel height to the
				// form again.
				btDetails.Enabled = false;
			}
		}

		protected override void ReadDataFromDefinition (IxDefinition definition) {
			base.ReadDataFromDefinition (definition);

			//Adapt the Message and Details properties
			this["Message"] = CxUtils.NormalizeCrLf (this["Message"].ToString ());
			this["Details"] = CxUtils.NormalizeCrLf (this["Details"].ToString ());

			// Measures the edit box's current lines; at most 20 lines are sized for, and any text
			// beyond that stays inside the box. With a font height of 13 and 8 lines the desired
			// height is 104, so a 67-pixel box grows by 37 and the form grows by the same 37.
			int count = (int) CxImports.SendMessage (edMessage.Handle, EM_GETLINECOUNT,	IntPtr.Zero, IntPtr.Zero);
			int desiredHeight = edMessage.Font.Height * Math.Min (count, 20);
			int offset = desiredHeight - edMessage.Height;

			// The box only grows here; shorter text keeps the height Edit gave it.
			if (offset > 0) {
				edMessage.Height = desiredHeight;
				Height += offset;
			}

			// Here the button is enabled from the Details text alone.
			btDetails.Enabled = CxUtils.NotEmpty (this["Details"]);
		}

		/// <summary>
		/// Only an ExPlannedException supplies a fixing deed; any other exception, or none, gives
		/// null.
		/// </summary>
		public CxFixingDeedDelegate FixingDeed {
			get {
				Exception ex = ((CxErrorDefinition) Definition).Exception;
				return (ex != null && ex is ExPlannedException ? ((ExPlannedException) ex).FixingDeed : null);
			}
		}

		/// <summary>
		/// The label follows the same priority as the click handler: the planned exception's own
		/// button text, then "Show..." for a repository object list, otherwise "Details &gt;&gt;".
		/// </summary>
		protected string GetDetailButtonText () {
			Exception ex = GetException ();
			if (FixingDeed != null && ex is ExPlannedException)
				return ((ExPlannedException) ex).ButtonText;
			else if (ex is ExBaseRepositoryObjectException && ((ExBaseRepositoryObjectException) ex).ObjectArray != null)
				return "Show...";
			else
				return "Details >>";
		}

		/// <summary>
		/// True when there are details to show, a deed to run, or repository objects to list, which
		/// are the three cases the click handler can act on.
		/// </summary>
		protected bool GetDetailButtonEnabled () {
			return
				CxUtils.NotEmpty (((CxErrorDefinition) Definition).Details) ||
				FixingDeed != null ||
				GetException () is ExBaseRepositoryObjectException && ((ExBaseRepositoryObjectException) GetException ()).ObjectArray != null;
		}

		protected Exception GetException () {
			return ((CxErrorDefinition) Definition).Exception;
		}
	}
}
