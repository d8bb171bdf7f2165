using System;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Base of the dialogs that let the user pick a repository object of a given class. A subclass
	/// builds the browser (a tree, a list...) in pnMain and maps its selection to items; this class
	/// runs the dialog: it selects the proposed (or a default) object, enables OK only for a valid
	/// choice and returns the chosen object. A read-only dialog only shows the objects.
	/// </summary>
	public class CxAbstractObjectBrowseDialog : PrileRexForm
	{
		protected CxRepository m_Repository;
		protected CxRepositoryApplication m_Application;
		/// <summary>
		/// Class the chosen object must belong to (or inherit from); empty for any class.
		/// </summary>
		protected string m_ValidClassCd;
		protected CxRepositoryObject m_SelectedObject;
		protected bool m_IsReadOnly = false;

		protected System.Windows.Forms.Panel pnMain;
		protected System.Windows.Forms.Panel pnBottom;
		protected System.Windows.Forms.StatusBar sbBottom;
		protected System.Windows.Forms.Button btOk;
		protected System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Panel pnButtonSpace;
		private System.Windows.Forms.Panel pnButtonMargin;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxAbstractObjectBrowseDialog()
		{
			//
			// Required for Windows Form Designer support
			//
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

		#region Browse
		/// <summary>
		/// Lets the user pick an object of the proposed object's repository, application and class;
		/// returns true when one was chosen with OK (see SelectedObject).
		/// </summary>
		public virtual bool Browse(CxRepositoryObject selectedObject)
		{
			if (selectedObject != null)
			{
				m_Repository = selectedObject.Repository;
				m_Application = selectedObject.Application;
				m_ValidClassCd = selectedObject.ClassCd;
			}
			return Execute(selectedObject);
		}

		/// <summary>
		/// Lets the user pick an object of the class from the repository.
		/// </summary>
		public virtual bool Browse(CxRepository repository, string classCd, CxRepositoryObject selectedObject)
		{
			m_Repository = repository;
			m_ValidClassCd = classCd;
			if (selectedObject != null)
			{
				m_Application = selectedObject.Application;
			}
			return Execute(selectedObject);
		}

		protected virtual bool Execute(CxRepositoryObject selectedObject)
		{
			if (GetRepository() != null)
			{
				m_Repository = GetRepository();
			}
			if (CxUtils.NotEmpty(GetValidClassCd()))
			{
				m_ValidClassCd = GetValidClassCd();
			}
			m_SelectedObject = null;
			InitBrowser();
			object item = selectedObject;
			if (item == null || !IsSelectedItemValid(item))
			{
				item = GetDefaultItem();
			}
			SetSelectedItem(item);
			SelectionChanged();
			if (ShowDialog() == DialogResult.OK && !IsReadOnly)
			{
				m_SelectedObject = GetSelectedItem() as CxRepositoryObject;
				return true;
			}
			return false;
		}
		#endregion

		#region In inherited class
		/// <summary>
		/// Fills the browser; called before the dialog is shown.
		/// </summary>
		protected virtual void InitBrowser()
		{
		}

		/// <summary>
		/// Item selected when no valid object is proposed.
		/// </summary>
		protected virtual object GetDefaultItem()
		{
			return null;
		}

		protected virtual object GetSelectedItem()
		{
			return null;
		}

		protected virtual void SetSelectedItem(object selectedItem)
		{
		}

		/// <summary>
		/// Only repository objects of the valid class (or a class inheriting from it) may be chosen.
		/// </summary>
		protected virtual bool IsSelectedItemValid(object selectedItem)
		{
			CxRepositoryObject obj = selectedItem as CxRepositoryObject;
			return obj != null && !obj.IsDisposed && (CxUtils.IsEmpty(m_ValidClassCd) || obj.IsInheritedFrom(m_ValidClassCd));
		}

		/// <summary>
		/// Repository browsed; null keeps the one given to Browse.
		/// </summary>
		protected virtual CxRepository GetRepository()
		{
			return null;
		}

		/// <summary>
		/// Class the chosen object must belong to; empty keeps the one given to Browse.
		/// </summary>
		protected virtual string GetValidClassCd()
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Updates the OK button and the status bar after the browser's selection changed.
		/// </summary>
		public virtual void SelectionChanged()
		{
			object item = GetSelectedItem();
			btOk.Enabled = IsReadOnly || IsSelectedItemValid(item);
			CxRepositoryObject obj = item as CxRepositoryObject;
			sbBottom.Text = obj != null ? obj.GetDisplayPath() : "";
		}

		/// <summary>
		/// Closes the dialog with OK when the selected item may be chosen (or the dialog only shows).
		/// </summary>
		protected virtual void DoOnOkButtonClick()
		{
			if (IsReadOnly)
			{
				DialogResult = DialogResult.Cancel;
			}
			else if (IsSelectedItemValid(GetSelectedItem()))
			{
				DialogResult = DialogResult.OK;
			}
		}

		protected override void DoBeforeShow()
		{
			base.DoBeforeShow();
			btOk.Visible = !IsReadOnly;
			btCancel.Text = IsReadOnly ? "Close" : "Cancel";
		}

		/// <summary>
		/// A read-only dialog shows the objects without letting one be chosen.
		/// </summary>
		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			set { m_IsReadOnly = value; }
		}

		/// <summary>
		/// The object chosen by the last Browse, or null.
		/// </summary>
		public CxRepositoryObject SelectedObject
		{
			get { return m_SelectedObject; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnMain = new System.Windows.Forms.Panel();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.btOk = new System.Windows.Forms.Button();
			this.pnButtonSpace = new System.Windows.Forms.Panel();
			this.btCancel = new System.Windows.Forms.Button();
			this.pnButtonMargin = new System.Windows.Forms.Panel();
			this.sbBottom = new System.Windows.Forms.StatusBar();
			this.pnBottom.SuspendLayout();
			this.SuspendLayout();
			//
			// pnMain
			//
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Location = new System.Drawing.Point(0, 0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(480, 310);
			this.pnMain.TabIndex = 0;
			//
			// pnBottom
			//
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.sbBottom,
				this.btOk,
				this.pnButtonSpace,
				this.btCancel,
				this.pnButtonMargin});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.DockPadding.Top = 9;
			this.pnBottom.DockPadding.Bottom = 8;
			this.pnBottom.Location = new System.Drawing.Point(0, 310);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(480, 39);
			this.pnBottom.TabIndex = 1;
			//
			// btOk
			//
			this.btOk.Dock = System.Windows.Forms.DockStyle.Right;
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 22);
			this.btOk.TabIndex = 0;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			//
			// pnButtonSpace
			//
			this.pnButtonSpace.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnButtonSpace.Name = "pnButtonSpace";
			this.pnButtonSpace.Size = new System.Drawing.Size(6, 22);
			this.pnButtonSpace.TabIndex = 3;
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 22);
			this.btCancel.TabIndex = 1;
			this.btCancel.Text = "Cancel";
			//
			// pnButtonMargin
			//
			this.pnButtonMargin.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnButtonMargin.Name = "pnButtonMargin";
			this.pnButtonMargin.Size = new System.Drawing.Size(8, 22);
			this.pnButtonMargin.TabIndex = 4;
			//
			// sbBottom
			//
			this.sbBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sbBottom.Name = "sbBottom";
			this.sbBottom.SizingGrip = false;
			this.sbBottom.Size = new System.Drawing.Size(480, 22);
			this.sbBottom.TabIndex = 2;
			//
			// CxAbstractObjectBrowseDialog
			//
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(480, 349);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.pnMain,
				this.pnBottom});
			this.MinimizeBox = false;
			this.Name = "CxAbstractObjectBrowseDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Object";
			this.pnBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btOk_Click(object sender, System.EventArgs e)
		{
			DoOnOkButtonClick();
		}
	}
}
