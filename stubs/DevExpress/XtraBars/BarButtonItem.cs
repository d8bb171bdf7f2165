// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A button or menu command. With the Check style a click toggles <see cref="Down"/>, which
	/// shows as checked.
	/// </summary>
	public class BarButtonItem : BarItem
	{
		private bool m_Down;

		public BarButtonStyle ButtonStyle { get; set; }

		public bool Down
		{
			get { return m_Down; }
			set { m_Down = value; Changed(); }
		}

		internal override void OnClick()
		{
			if (ButtonStyle == BarButtonStyle.Check)
				Down = !Down;
			base.OnClick();
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			bool isChecked = ButtonStyle == BarButtonStyle.Check && m_Down;
			if (view is ToolStripMenuItem)
				((ToolStripMenuItem)view).Checked = isChecked;
			else if (view is ToolStripButton)
				((ToolStripButton)view).Checked = isChecked;
		}
	}
}
