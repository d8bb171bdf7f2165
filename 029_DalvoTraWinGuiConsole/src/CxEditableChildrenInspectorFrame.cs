using System;
using System.Collections;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Children inspector whose cells are edited in place: each property cell gets the editor the grid
	/// editor maps to the child's property, and the Delete key deletes the selected children. A
	/// read-only inspector edits and deletes nothing.
	/// </summary>
	public class CxEditableChildrenInspectorFrame : CxDefaultChildrenInspectorFrame
	{
		/// <summary>
		/// Maps each property of the children to its grid cell editor.
		/// </summary>
		protected CxGridEditor m_GridEditor;
		private System.ComponentModel.IContainer components = null;

		public CxEditableChildrenInspectorFrame()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public CxEditableChildrenInspectorFrame(IxDisplayable obj) : base(obj)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			if (!CxWinUtils.IsDesignerMode)
			{
				m_GridEditor = new CxGridEditor(this, rpGridMain, rpedGridMainDefault);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (m_GridEditor != null)
				{
					m_GridEditor.Dispose();
					m_GridEditor = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Property cells of a child are editable unless the inspector or the property is read-only.
		/// </summary>
		protected override bool GetIsCellEditable(int rowHandle, GridColumn column)
		{
			CxRepositoryObject obj = GetObjectByRow(rowHandle);
			if (ReadOnly || obj == null || column == null || column == m_StateImageColumn || m_GridEditor == null)
			{
				return false;
			}
			return !m_GridEditor.IsReadOnly(obj, column.FieldName);
		}

		/// <summary>
		/// Deletes the selected children through their Delete action (which asks for confirmation),
		/// or directly when they have none; returns whether anything was deleted.
		/// </summary>
		public virtual bool Delete()
		{
			IList objects = GetSelectedObjects();
			if (ReadOnly || objects.Count == 0)
			{
				return false;
			}
			CxActionController controller = GetActionController();
			foreach (CxRepositoryObject obj in objects)
			{
				if (obj.IsDisposed)
				{
					continue;
				}
				if (controller != null && obj.FindAction("Delete") != null)
				{
					controller.DoAction(obj, "Delete");
				}
				else
				{
					obj.Delete();
				}
			}
			CorrectFocusedRow();
			return true;
		}

		protected override void GridControlKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None && gvMain.ActiveEditor == null)
			{
				e.Handled = Delete();
				return;
			}
			base.GridControlKeyDown(sender, e);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			this.SuspendLayout();
			//
			// gvMain
			//
			this.gvMain.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedRow;
			this.gvMain.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gvMain_CustomRowCellEdit);
			this.gvMain.InvalidValueException += new DevExpress.XtraGrid.Views.Base.InvalidValueExceptionEventHandler(this.gvMain_InvalidValueException);
			//
			// CxEditableChildrenInspectorFrame
			//
			this.Name = "CxEditableChildrenInspectorFrame";
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void gvMain_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
		{
			CxRepositoryObject obj = GetObjectByRow(e.RowHandle);
			if (obj != null && e.Column != m_StateImageColumn && m_GridEditor != null)
			{
				// Each property cell gets the editor of the child's property.
				e.RepositoryItem = m_GridEditor.GetEditor(obj, e.Column.FieldName);
			}
		}

		private void gvMain_InvalidValueException(object sender, DevExpress.XtraGrid.Views.Base.InvalidValueExceptionEventArgs e)
		{
			// The value is dropped and the error goes to the application's thread exception handler,
			// as in the object inspector.
			e.DisplayError = false;
			e.ThrowException = false;
			e.IgnoreValue = true;
			Application.OnThreadException(e.Exception);
		}
	}
}
