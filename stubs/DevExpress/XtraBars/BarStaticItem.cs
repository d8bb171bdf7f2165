// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A label, as on a status bar: its caption, aligned and indented, either as wide as the
	/// text (or <see cref="Width"/>) or springing to fill the bar.
	/// </summary>
	public class BarStaticItem : BarItem
	{
		public BarStaticItemSize AutoSize { get; set; }

		public int LeftIndent { get; set; }

		public int RightIndent { get; set; }

		public StringAlignment TextAlignment { get; set; }

		/// <summary>
		/// Width in pixels; 0 sizes the label to its caption.
		/// </summary>
		public int Width { get; set; }

		internal override ToolStripItem CreateView(bool inMenu)
		{
			return new ToolStripStatusLabel();
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			ToolStripStatusLabel label = (ToolStripStatusLabel)view;
			label.Spring = AutoSize == BarStaticItemSize.Spring;
			label.AutoSize = label.Spring || Width <= 0;
			if (!label.AutoSize)
				label.Width = Width;
			label.Padding = new Padding(LeftIndent, 0, RightIndent, 0);
			label.TextAlign = TextAlignment == StringAlignment.Near ? ContentAlignment.MiddleLeft
				: TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
		}
	}
}
