// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// An item showing a value in an editor named by <see cref="Edit"/>: with a progress bar
	/// repository item a progress bar, else a label with the value.
	/// </summary>
	public class BarEditItem : BarItem
	{
		private object m_EditValue;

		public RepositoryItem Edit { get; set; }

		public object EditValue
		{
			get { return m_EditValue; }
			set { m_EditValue = value; Changed(); }
		}

		public BarItemBorderStyle BorderStyle { get; set; }

		public bool CanOpenEdit { get; set; }

		public int EditHeight { get; set; }

		/// <summary>
		/// Width of the editor in pixels.
		/// </summary>
		public int Width { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			return Edit is RepositoryItemProgressBar ? new ToolStripProgressBar() : (ToolStripItem)new ToolStripLabel();
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			if (Width > 0)
			{
				view.AutoSize = false;
				view.Width = Width;
			}
			ToolStripProgressBar bar = view as ToolStripProgressBar;
			RepositoryItemProgressBar edit = Edit as RepositoryItemProgressBar;
			if (bar == null || edit == null)
			{
				view.Text = Convert.ToString(m_EditValue);
				return;
			}
			bar.Style = ProgressBarStyle.Continuous;
			bar.Minimum = edit.Properties.Minimum;
			bar.Maximum = edit.Properties.Maximum;
			bar.Step = edit.Properties.Step;
			int value = m_EditValue != null ? Convert.ToInt32(m_EditValue) : bar.Minimum;
			bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
		}
	}
}
