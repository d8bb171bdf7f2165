/*
 * A plug-in registration dialog: it shows the plug-in's name and status, fills the serial number
 * row from a hardware-dependent key, and lets the user copy that serial and paste or type an
 * activation code. Plug-in data comes from the parent registration dialog in m_RegDlg, looked up
 * by m_PluginIndex. Key handling comes from three virtual hooks that subclasses override. The
 * Register button runs Register, which validates through ValidateNewKey, stores through
 * RegisterNewKey and closes the form. Callers read Success afterwards to learn whether a key was
 * accepted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxAbstractRegistrationPluginDialog : PrileRexForm
	{		
		// Init
        protected CxAbstractRegistrationDialog m_RegDlg;
		/// <summary>
		/// Stays -1 when the parameterless constructor is used; AlterContents and GetPluginCode
		/// pass it to m_RegDlg as the plug-in index.
		/// </summary>
		protected int  m_PluginIndex = -1;

		// Status
		protected bool m_Success = false;

		protected System.Windows.Forms.Label lbStatus;
		protected System.Windows.Forms.Label lbPrompt;
        protected System.Windows.Forms.Button btPaste;
		protected System.Windows.Forms.Button btCopy;
		protected System.Windows.Forms.Label lbRegCodeSecond;
		protected System.Windows.Forms.Label lbRegCode;
		protected System.Windows.Forms.Label lbStep2;
		protected System.Windows.Forms.TextBox edSN_2_4;
		protected System.Windows.Forms.TextBox edSN_1_2;
		protected System.Windows.Forms.TextBox edSN_1_1;
		protected System.Windows.Forms.TextBox edSN_1_3;
		protected System.Windows.Forms.TextBox edSN_2_2;
		protected System.Windows.Forms.TextBox edSN_2_3;
		protected System.Windows.Forms.TextBox edSN_2_1;
		protected System.Windows.Forms.Label lbStep1;
		protected System.Windows.Forms.ImageList ilButtons;
		protected System.Windows.Forms.Button btRegister;
		protected System.Windows.Forms.Button btCancel;

        private System.ComponentModel.IContainer components;


        public CxAbstractRegistrationPluginDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// AlterContents and GetPluginCode depend on the parent dialog and index stored here.
        /// </summary>
        public CxAbstractRegistrationPluginDialog(CxAbstractRegistrationDialog regDlg, int pluginIndex) : base()
        {
            InitializeComponent();
            m_RegDlg = regDlg;
            m_PluginIndex = pluginIndex;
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


		#region properties
		protected string KeyPart1
		{
			get
			{
				// Concatenates the three 4-character serial fields without separators.
				return edSN_1_1.Text + edSN_1_2.Text + edSN_1_3.Text;
			}
			set
			{
				string sVal = CxUtils.Nvl(value);
				// A field is filled only when the value is long enough to cover all of it. A
				// 10-character value fills the first two fields and clears the third, and
				// characters past the twelfth are dropped.
				edSN_1_1.Text = sVal.Length >=  4  ? sVal.Substring(0, 4)  : "";
				edSN_1_2.Text = sVal.Length >=  8  ? sVal.Substring(4, 4)  : "";
				edSN_1_3.Text = sVal.Length >= 12  ? sVal.Substring(8, 4)  : "";
			}
		}
		protected string KeyPart2
		{
			get
			{
				return edSN_2_1.Text + edSN_2_2.Text + edSN_2_3.Text + edSN_2_4.Text;
			}
			set
			{
				string sVal = CxUtils.Nvl(value);
				edSN_2_1.Text = sVal.Length >=  4  ? sVal.Substring(0, 4)  : "";
				edSN_2_2.Text = sVal.Length >=  8  ? sVal.Substring(4, 4)  : "";
				edSN_2_3.Text = sVal.Length >= 12  ? sVal.Substring(8, 4)  : "";
				// The activation code is 14 characters long: three 4-character groups and a final
				// 2-character group, which matches edSN_2_4's MaxLength of 2.
				edSN_2_4.Text = sVal.Length >= 14  ? sVal.Substring(12, 2) : "";
			}
		}

		#endregion

		#region unique customized functions

		/// <summary>
		/// Subclass hooks. With these defaults ValidateNewKey returns Invalid, so Register always
		/// throws.
		/// </summary>
		protected virtual NxRegistrationStatus ValidateNewKey()
		{
			return NxRegistrationStatus.Invalid;
		}
		protected virtual void RegisterNewKey()
		{
		}
		protected virtual string GetHardwareDependentKey()
		{
			return "";
		}

		#endregion

		#region common functions
		protected void Register()
		{
			NxRegistrationStatus Status = ValidateNewKey();
			// Only GoodPaid is accepted. RegisterNewKey runs before m_Success is set and the form
			// closes, so an exception from it leaves Success false.
			if (Status == NxRegistrationStatus.GoodPaid)
			{
				RegisterNewKey();
				m_Success = true;
				this.Close();
			}
			else
			{
				// The message tells Expired apart from every other status. The second argument
				// names the first activation field when the serial row is read-only, and otherwise
				// the first serial field.
				throw new ExValidationException
					( Status == NxRegistrationStatus.Expired
					? "Registration code is expired"
					: "Registration code is invalid"
					, edSN_1_1.ReadOnly ? edSN_2_1 : edSN_1_1);
			}
		}

        protected string GetPluginCode()
        {
            return m_RegDlg.GetPluginCode(m_PluginIndex);
        }

		/// <summary>
		/// Needs m_RegDlg and m_PluginIndex from the two-argument constructor. It sets the title
		/// and status text, puts the hardware-dependent key into the serial row and clears the
		/// activation row.
		/// </summary>
		protected override void AlterContents()
		{
			base.AlterContents();

            string pluginName = m_RegDlg.GetPluginName(m_PluginIndex);
			this.Text = pluginName + " Plug-In Registration";
			lbStatus.Text = pluginName + " Plug-In is " + m_RegDlg.GetStatusName(m_RegDlg.GetPluginStatus(m_PluginIndex));

			KeyPart1 = GetHardwareDependentKey();
			KeyPart2 = "";

			Image img = m_RegDlg.GetDialogIcon();
			if (img != null)
			{
				SetIconFromImage(img);
			}
		}

		protected virtual void CopyKey1()
		{
            string sKey = CxUtils.Nvl(edSN_1_1.Text);
		    // Each group is appended with a dash only when both it and the text built so far are
		    // non-empty. For example, ABCD, EFGH, IJKL gives ABCD-EFGH-IJKL, and ABCD, empty, IJKL
		    // gives ABCD-IJKL.
		    if (CxUtils.NotEmpty(sKey) && CxUtils.NotEmpty(edSN_1_2.Text))
		        sKey += ("-" + edSN_1_2.Text);
            if (CxUtils.NotEmpty(sKey) && CxUtils.NotEmpty(edSN_1_3.Text))
                sKey += ("-" + edSN_1_3.Text);
		    Clipboard.SetDataObject(sKey);
		}
		
		protected virtual void PasteKey2()
		{
            // Splits the trimmed clipboard text into 4, 4, 4 and 2 characters and skips one dash
            // before each later group. ABCD-EFGH-IJKL-MN and ABCDEFGHIJKLMN therefore fill the
            // four fields the same way. Short text such as AB fills the first field and empties
            // the rest, and anything after the final two characters is ignored.
            string data = CxWinUtils.GetClipboardText().Trim();
			if (CxUtils.NotEmpty(data))
			{
				if (data.Length >= 4)
				{
					edSN_2_1.Text = data.Substring(0, 4);
					data = data.Remove(0, 4);
				}
				else
				{
					edSN_2_1.Text = data;
					data = "";
				}

				if (data.Length >= 1 && data.Substring(0, 1) == "-")
				{
					data = data.Remove(0, 1);
				}

				if (data.Length >= 4)
				{
					edSN_2_2.Text = data.Substring(0, 4);
					data = data.Remove(0, 4);
				}
				else
				{
					edSN_2_2.Text = data;
					data = "";
				}

				if (data.Length >= 1 && data.Substring(0, 1) == "-")
				{
					data = data.Remove(0, 1);
				}

				if (data.Length >= 4)
				{
					edSN_2_3.Text = data.Substring(0, 4);
					data = data.Remove(0, 4);
				}
				else
				{
					edSN_2_3.Text = data;
					data = "";
				}

				if (data.Length >= 1 && data.Substring(0, 1) == "-")
				{
					data = data.Remove(0, 1);
				}

				if (data.Length >= 2)
				{
					edSN_2_4.Text = data.Substring(0, 2);
				}
				else
				{
					edSN_2_4.Text = data;
					data = "";
				}
			}
		}
		#endregion

		/// <summary>
		/// True only after Register has accepted and stored a key.
		/// </summary>
		public bool Success
		{
			get{return m_Success;}
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxAbstractRegistrationPluginDialog));
			this.lbStatus = new System.Windows.Forms.Label();
			this.lbPrompt = new System.Windows.Forms.Label();
			this.btPaste = new System.Windows.Forms.Button();
			this.ilButtons = new System.Windows.Forms.ImageList(this.components);
			this.btCopy = new System.Windows.Forms.Button();
			this.lbRegCodeSecond = new System.Windows.Forms.Label();
			this.lbRegCode = new System.Windows.Forms.Label();
			this.lbStep2 = new System.Windows.Forms.Label();
			this.edSN_2_4 = new System.Windows.Forms.TextBox();
			this.edSN_1_2 = new System.Windows.Forms.TextBox();
			this.edSN_1_1 = new System.Windows.Forms.TextBox();
			this.edSN_1_3 = new System.Windows.Forms.TextBox();
			this.edSN_2_2 = new System.Windows.Forms.TextBox();
			this.edSN_2_3 = new System.Windows.Forms.TextBox();
			this.edSN_2_1 = new System.Windows.Forms.TextBox();
			this.lbStep1 = new System.Windows.Forms.Label();
			this.btRegister = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbStatus
			// 
			this.lbStatus.Location = new System.Drawing.Point(25, 10);
			this.lbStatus.Name = "lbStatus";
			this.lbStatus.Size = new System.Drawing.Size(295, 15);
			this.lbStatus.TabIndex = 0;
			this.lbStatus.Text = "Plug-In is Unregistered";
			// 
			// lbPrompt
			// 
			this.lbPrompt.Location = new System.Drawing.Point(25, 30);
			this.lbPrompt.Name = "lbPrompt";
			this.lbPrompt.Size = new System.Drawing.Size(295, 15);
			this.lbPrompt.TabIndex = 3;
			this.lbPrompt.Text = "To Register Plug-In:";
			// 
			// btPaste
			// 
			this.btPaste.Image = ((System.Drawing.Image)(resources.GetObject("btPaste.Image")));
			this.btPaste.ImageIndex = 1;
			this.btPaste.ImageList = this.ilButtons;
			this.btPaste.Location = new System.Drawing.Point(295, 115);
			this.btPaste.Name = "btPaste";
			this.btPaste.Size = new System.Drawing.Size(25, 23);
			this.btPaste.TabIndex = 29;
			this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
			// 
			// ilButtons
			// 
			this.ilButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilButtons.ImageSize = new System.Drawing.Size(16, 16);
			this.ilButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtons.ImageStream")));
			this.ilButtons.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// btCopy
			// 
			this.btCopy.Image = ((System.Drawing.Image)(resources.GetObject("btCopy.Image")));
			this.btCopy.ImageIndex = 0;
			this.btCopy.ImageList = this.ilButtons;
			this.btCopy.Location = new System.Drawing.Point(250, 70);
			this.btCopy.Name = "btCopy";
			this.btCopy.Size = new System.Drawing.Size(25, 23);
			this.btCopy.TabIndex = 22;
			this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
			// 
			// lbRegCodeSecond
			// 
			this.lbRegCodeSecond.Location = new System.Drawing.Point(25, 100);
			this.lbRegCodeSecond.Name = "lbRegCodeSecond";
			this.lbRegCodeSecond.Size = new System.Drawing.Size(265, 15);
			this.lbRegCodeSecond.TabIndex = 24;
			this.lbRegCodeSecond.Text = "Enter Activation Code:";
			// 
			// lbRegCode
			// 
			this.lbRegCode.Location = new System.Drawing.Point(25, 55);
			this.lbRegCode.Name = "lbRegCode";
			this.lbRegCode.Size = new System.Drawing.Size(265, 15);
			this.lbRegCode.TabIndex = 18;
			this.lbRegCode.Text = "Enter Serial Number:";
			// 
			// lbStep2
			// 
			this.lbStep2.AutoSize = true;
			this.lbStep2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep2.Location = new System.Drawing.Point(10, 100);
			this.lbStep2.Name = "lbStep2";
			this.lbStep2.Size = new System.Drawing.Size(14, 13);
			this.lbStep2.TabIndex = 23;
			this.lbStep2.Text = "2.";
			// 
			// edSN_2_4
			// 
			this.edSN_2_4.Location = new System.Drawing.Point(250, 115);
			this.edSN_2_4.MaxLength = 2;
			this.edSN_2_4.Name = "edSN_2_4";
			this.edSN_2_4.Size = new System.Drawing.Size(40, 20);
			this.edSN_2_4.TabIndex = 28;
			this.edSN_2_4.Text = "";
			// 
			// edSN_1_2
			// 
			this.edSN_1_2.Location = new System.Drawing.Point(100, 70);
			this.edSN_1_2.MaxLength = 4;
			this.edSN_1_2.Name = "edSN_1_2";
			this.edSN_1_2.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_2.TabIndex = 20;
			this.edSN_1_2.Text = "";
			// 
			// edSN_1_1
			// 
			this.edSN_1_1.Location = new System.Drawing.Point(25, 70);
			this.edSN_1_1.MaxLength = 4;
			this.edSN_1_1.Name = "edSN_1_1";
			this.edSN_1_1.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_1.TabIndex = 19;
			this.edSN_1_1.Text = "";
			// 
			// edSN_1_3
			// 
			this.edSN_1_3.Location = new System.Drawing.Point(175, 70);
			this.edSN_1_3.MaxLength = 4;
			this.edSN_1_3.Name = "edSN_1_3";
			this.edSN_1_3.Size = new System.Drawing.Size(70, 20);
			this.edSN_1_3.TabIndex = 21;
			this.edSN_1_3.Text = "";
			// 
			// edSN_2_2
			// 
			this.edSN_2_2.Location = new System.Drawing.Point(100, 115);
			this.edSN_2_2.MaxLength = 4;
			this.edSN_2_2.Name = "edSN_2_2";
			this.edSN_2_2.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_2.TabIndex = 26;
			this.edSN_2_2.Text = "";
			// 
			// edSN_2_3
			// 
			this.edSN_2_3.Location = new System.Drawing.Point(175, 115);
			this.edSN_2_3.MaxLength = 4;
			this.edSN_2_3.Name = "edSN_2_3";
			this.edSN_2_3.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_3.TabIndex = 27;
			this.edSN_2_3.Text = "";
			// 
			// edSN_2_1
			// 
			this.edSN_2_1.Location = new System.Drawing.Point(25, 115);
			this.edSN_2_1.MaxLength = 4;
			this.edSN_2_1.Name = "edSN_2_1";
			this.edSN_2_1.Size = new System.Drawing.Size(70, 20);
			this.edSN_2_1.TabIndex = 25;
			this.edSN_2_1.Text = "";
			// 
			// lbStep1
			// 
			this.lbStep1.AutoSize = true;
			this.lbStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbStep1.Location = new System.Drawing.Point(10, 55);
			this.lbStep1.Name = "lbStep1";
			this.lbStep1.Size = new System.Drawing.Size(14, 13);
			this.lbStep1.TabIndex = 30;
			this.lbStep1.Text = "1.";
			// 
			// btRegister
			// 
			this.btRegister.Location = new System.Drawing.Point(165, 150);
			this.btRegister.Name = "btRegister";
			this.btRegister.TabIndex = 31;
			this.btRegister.Text = "Register";
			this.btRegister.Click += new System.EventHandler(this.btRegister_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(245, 150);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 32;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// CxAbstractRegistrationPluginDialog
			// 
			this.AcceptButton = this.btRegister;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(329, 180);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btCancel,
																		  this.btRegister,
																		  this.lbStep1,
																		  this.btPaste,
																		  this.btCopy,
																		  this.lbRegCodeSecond,
																		  this.lbRegCode,
																		  this.lbStep2,
																		  this.edSN_2_4,
																		  this.edSN_1_2,
																		  this.edSN_1_1,
																		  this.edSN_1_3,
																		  this.edSN_2_2,
																		  this.edSN_2_3,
																		  this.edSN_2_1,
																		  this.lbPrompt,
																		  this.lbStatus});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CxAbstractRegistrationPluginDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Plug-In Registration";
      this.ResumeLayout(false);

		}
		#endregion
		
		#region Button handlers
		private void btRegister_Click(object sender, System.EventArgs e)
		{
			Register();
		}
		/// <summary>
		/// btCancel is also the form's CancelButton and carries DialogResult.Cancel, so pressing
		/// Escape reaches this handler too.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		private void btCopy_Click(object sender, System.EventArgs e)
		{
			CopyKey1();
		}
		private void btPaste_Click(object sender, System.EventArgs e)
		{
			PasteKey2();
		}
		#endregion
	}
}
