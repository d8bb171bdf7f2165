// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// A way of showing the data of a grid control.
	/// </summary>
	public abstract class BaseView : Component
	{
		private GridControl m_GridControl;
		private string m_Name = "";

		/// <summary>
		/// The grid control showing the view, or null.
		/// </summary>
		public GridControl GridControl
		{
			get { return m_GridControl; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// Area of the grid control the view takes.
		/// </summary>
		public Rectangle ViewRect
		{
			get { return m_GridControl != null ? m_GridControl.ClientRectangle : Rectangle.Empty; }
		}

		/// <summary>
		/// Puts the open editor's value into the data and closes the editor.
		/// </summary>
		public abstract void CloseEditor();

		internal virtual void Attach( GridControl gridControl )
		{
			m_GridControl = gridControl;
		}

		/// <summary>
		/// Shows the grid control's data source anew.
		/// </summary>
		internal abstract void Bind();
	}
}
