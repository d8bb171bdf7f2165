/*
 * Shows a repository object for editing in a dialog, storing it as the dialog's definition.
 * SetDefinition accepts only CxRepositoryObject values, so the Object property can cast Definition
 * back safely through the virtual GetObject and SetObject pair. Edit(obj, action) records the
 * action and builds a CxObjectDialogController for the object and action before handing the object
 * to the base Edit. The object also drives the form layout name suffix and the help context.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	public class CxAbstractObjectDialog : CxAbstractDialog, IxObjectActionDialog
	{
		protected CxRepositoryAction m_Action;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public CxAbstractObjectDialog()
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

		protected virtual CxRepositoryObject GetObject()
		{
			// A null Definition casts to null, so callers of Object must allow for that.
			return (CxRepositoryObject)Definition;
		}

		protected virtual void SetObject(CxRepositoryObject obj)
		{
			Definition = obj;
		}

		protected override void SetDefinition(IxDefinition value)
		{
			// The "is" test is false for null, so a null definition is rejected along with any
			// non-repository definition.
			if(!(value is CxRepositoryObject))
			{
				throw new ExException("CxAbstractObjectDialog: Invalid Definition property value.");
			}
			base.SetDefinition(value);
		}

		protected virtual void SetAction(CxRepositoryAction action)
		{
			m_Action = action;
		}

		public virtual bool Edit(CxRepositoryObject obj, CxRepositoryAction action)
		{
			// Action goes through SetAction, so subclasses that override it see the action before
			// the controller and the base Edit run.
			Action = action;
			m_Controller = new CxObjectDialogController(this, obj, action);
			return Edit((IxDefinition)obj);
		}

		protected override string GetFormLayoutNameSuffix()
		{
			// With no object the suffix is empty; otherwise it is the object's ClassCd, so each
			// object class can have its own saved layout.
			if(Object == null)
			{
				return "";
			}
			return Object.ClassCd;
		}

		protected override object GetFormHelpContextObject()
		{
			return Object;
		}

		public CxRepositoryObject Object
		{
			get
			{
				return GetObject();
			}
			set
			{
				SetObject(value);
			}
		}

		public CxRepositoryAction Action
		{
			get
			{
				return m_Action;
			}
			set
			{
				SetAction(value);
			}
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Location = new System.Drawing.Point(0, 226);
			this.pnBottom.Size = new System.Drawing.Size(356, 39);
			this.pnBottom.Visible = true;
			// 
			// pnMain
			// 
			this.pnMain.Size = new System.Drawing.Size(356, 226);
			this.pnMain.Visible = true;
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(199, 9);
			this.btOk.Visible = true;
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(278, 9);
			this.btCancel.Visible = true;
			// 
			// CxAbstractObjectDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(356, 265);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pnMain,
																																	this.pnBottom});
			this.Name = "CxAbstractObjectDialog";
			this.Text = "CxAbstractObjectDialog";
			this.pnBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
