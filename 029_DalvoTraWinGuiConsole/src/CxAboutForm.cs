using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Standard About box form.
	/// </summary>
	public class CxAboutForm : PrileRexForm
	{
		private System.Windows.Forms.PictureBox pbPicture;
		private System.Windows.Forms.RichTextBox rtAbout;
		private System.Windows.Forms.GroupBox gbTopSplit;
		private System.Windows.Forms.Label lbWarning;
		private System.Windows.Forms.GroupBox gbBottomSplit;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Panel pnBottom;
		private System.Windows.Forms.Panel pnTop;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Frame containing details of program and version and copyright information.
		/// </summary>
		private PrileRexFrame m_aboutFrame = null;
		
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public CxAboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Alternative constructor enabling the about frame object to be passed - this allows subclassing
		/// the setting of the copywright information.
		/// </summary>
		/// <param name="aboutFrame">The about form object.</param>
		public CxAboutForm(PrileRexFrame aboutFrame)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A null frame keeps the default picture, text and warning.
			if (aboutFrame != null)
			{
				// save the about frame
				m_aboutFrame = aboutFrame;

				// remove the existing contents of the frame area
				pnTop.Controls.Clear();

				// adjust the size of this form to match the requirements of the passed about frame object plus the Ok button
				int hdiff = pnTop.Height - m_aboutFrame.Height;
				// The panel fills the form, so the form shrinks or grows by the gap between panel
				// and frame. With a 347x166 panel and a 300x120 frame, hdiff is 46 and wdiff is
				// 47. A larger frame gives negative values and the form grows.
				this.Height -= hdiff;
				int wdiff = pnTop.Width - m_aboutFrame.Width;
				this.Width -= wdiff;
				// The OK button is not anchored, so it is shifted by the same width change to keep
				// its place at the right edge.
				btOk.Left -= wdiff;

				// completely place the passed about frame in the frame area
				m_aboutFrame.Dock = DockStyle.Fill;
				// Docking fills the resized panel, so the frame ends up at its own size.
				pnTop.Controls.Add(m_aboutFrame);
			}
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxAboutForm));
			this.pbPicture = new System.Windows.Forms.PictureBox();
			this.rtAbout = new System.Windows.Forms.RichTextBox();
			this.gbTopSplit = new System.Windows.Forms.GroupBox();
			this.lbWarning = new System.Windows.Forms.Label();
			this.gbBottomSplit = new System.Windows.Forms.GroupBox();
			this.btOk = new System.Windows.Forms.Button();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.pnTop = new System.Windows.Forms.Panel();
			this.pnBottom.SuspendLayout();
			this.pnTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbPicture
			// 
			this.pbPicture.Image = ((System.Drawing.Bitmap)(resources.GetObject("pbPicture.Image")));
			this.pbPicture.Location = new System.Drawing.Point(15, 20);
			this.pbPicture.Name = "pbPicture";
			this.pbPicture.Size = new System.Drawing.Size(32, 32);
			this.pbPicture.TabIndex = 0;
			this.pbPicture.TabStop = false;
			// 
			// rtAbout
			// 
			this.rtAbout.BackColor = System.Drawing.SystemColors.Control;
			this.rtAbout.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtAbout.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.rtAbout.Location = new System.Drawing.Point(64, 8);
			this.rtAbout.Name = "rtAbout";
			this.rtAbout.ReadOnly = true;
			this.rtAbout.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.rtAbout.Size = new System.Drawing.Size(281, 72);
			this.rtAbout.TabIndex = 1;
			this.rtAbout.TabStop = false;
			this.rtAbout.Text = "";
			this.rtAbout.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtAbout_LinkClicked);
			// 
			// gbTopSplit
			// 
			this.gbTopSplit.Location = new System.Drawing.Point(4, 85);
			this.gbTopSplit.Name = "gbTopSplit";
			this.gbTopSplit.Size = new System.Drawing.Size(340, 2);
			this.gbTopSplit.TabIndex = 2;
			this.gbTopSplit.TabStop = false;
			// 
			// lbWarning
			// 
			this.lbWarning.Location = new System.Drawing.Point(10, 95);
			this.lbWarning.Name = "lbWarning";
			this.lbWarning.Size = new System.Drawing.Size(335, 70);
			this.lbWarning.TabIndex = 3;
			this.lbWarning.Text = "Warning: this computer program is protected by copyright law and international tr" +
				"eaties. Unauthorized reproduction or distribution of this program, or any portio" +
				"n of it, may result in severe civil and criminal penalties, and will be prosecut" +
				"ed to the maximum extent possible under the law.";
			// 
			// gbBottomSplit
			// 
			this.gbBottomSplit.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbBottomSplit.Location = new System.Drawing.Point(0, 166);
			this.gbBottomSplit.Name = "gbBottomSplit";
			this.gbBottomSplit.Size = new System.Drawing.Size(347, 2);
			this.gbBottomSplit.TabIndex = 4;
			this.gbBottomSplit.TabStop = false;
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(259, 8);
			this.btOk.Name = "btOk";
			this.btOk.TabIndex = 5;
			this.btOk.Text = "OK";
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.btOk});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 168);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(347, 40);
			this.pnBottom.TabIndex = 6;
			// 
			// pnTop
			// 
			this.pnTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.gbTopSplit,
																				this.rtAbout,
																				this.lbWarning,
																				this.pbPicture});
			this.pnTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnTop.Name = "pnTop";
			this.pnTop.Size = new System.Drawing.Size(347, 166);
			this.pnTop.TabIndex = 7;
			// 
			// CxAboutForm
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btOk;
			this.ClientSize = new System.Drawing.Size(347, 208);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnTop,
																		  this.gbBottomSplit,
																		  this.pnBottom});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CxAboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About GS Console";
			this.Load += new System.EventHandler(this.CxAboutForm_Load);
			this.pnBottom.ResumeLayout(false);
			this.pnTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Handle the form loading event - format the about information.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event parameters.</param>
		private void CxAboutForm_Load(object sender, System.EventArgs e)
		{
			// cannot do rich text edit of control at design time, so refine settings here

			rtAbout.Rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1033{\fonttbl{\f0\fswiss\fprq2\fcharset204 Microsoft Sans Serif;}}\viewkind4\uc1\pard\b\f0\fs20 GS Console \b0\'99\par\fs16 Version 1.0.0\fs24\par\fs16 Copyright © Example Vendor Ltd 2005\fs16\par\par Visit us on the web: www.vendor.example}";
		}

		private void rtAbout_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// The link text goes straight to the shell, which opens it with the default handler.
			System.Diagnostics.Process.Start(e.LinkText);
		}

		
		protected override void AlterRichTextBoxContents(RichTextBox richTextBox)
		{
		}
	}
}
