// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A command of a bar manager, shown by each of its links: caption, image, hint, shortcut,
	/// enabled and visible state follow on screen, and a click on any link raises
	/// <see cref="ItemClick"/>.
	/// </summary>
	public class BarItem : BarLinksHolder
	{
		private string m_Caption;
		private bool m_Enabled = true;
		private string m_Hint;
		private int m_ImageIndex = -1;
		private Keys m_Shortcut;
		private BarItemPaintStyle m_PaintStyle;
		private BarItemVisibility m_Visibility;

		public event ItemClickEventHandler ItemClick;

		public BarItem()
		{
			Links = new BarItemLinks();
		}

		/// <summary>
		/// The manager whose Items hold this item.
		/// </summary>
		internal BarManager Manager { get; set; }

		internal override BarManager LinksManager
		{
			get { return Manager; }
		}

		public string Name { get; set; }

		public object Tag { get; set; }

		public int Id { get; set; }

		public int CategoryIndex { get; set; }

		/// <summary>
		/// This item's links in every holder.
		/// </summary>
		public BarItemLinks Links { get; }

		public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value; Changed(); }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; Changed(); }
		}

		/// <summary>
		/// Tool tip text.
		/// </summary>
		public string Hint
		{
			get { return m_Hint; }
			set { m_Hint = value; Changed(); }
		}

		/// <summary>
		/// Index of the image in the manager's Images; -1 for none.
		/// </summary>
		public int ImageIndex
		{
			get { return m_ImageIndex; }
			set { m_ImageIndex = value; Changed(); }
		}

		public BarItemPaintStyle PaintStyle
		{
			get { return m_PaintStyle; }
			set { m_PaintStyle = value; Changed(); }
		}

		public BarItemVisibility Visibility
		{
			get { return m_Visibility; }
			set { m_Visibility = value; Changed(); }
		}

		/// <summary>
		/// The key combination that clicks the item; null for none. Shares its value with
		/// <see cref="ShortCut"/>.
		/// </summary>
		public BarShortcut ItemShortcut
		{
			get { return m_Shortcut == Keys.None ? null : new BarShortcut(m_Shortcut); }
			set { ShortCut = value != null ? (Shortcut)value.Key : Shortcut.None; }
		}

		public Shortcut ShortCut
		{
			get { return (Shortcut)m_Shortcut; }
			set { m_Shortcut = (Keys)value; Changed(); }
		}

		/// <summary>
		/// Shows a change of the item on its links.
		/// </summary>
		internal void Changed()
		{
			if (Manager != null)
				Manager.Refresh(this);
		}

		internal virtual void OnClick()
		{
			if (ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this));
		}

		/// <summary>
		/// A new tool strip item for one link: a menu item in a menu, a button elsewhere.
		/// </summary>
		internal virtual ToolStripItem CreateView(bool inMenu)
		{
			return inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
		}

		/// <summary>
		/// Brings a tool strip item made by <see cref="BarLinksHolder.Render"/> up to date.
		/// </summary>
		internal virtual void UpdateView(ToolStripItem view)
		{
			view.Available = m_Visibility != BarItemVisibility.Never;
			if (view is ToolStripSeparator)
				return;
			view.Text = ((BarItemLink)view.Tag).Caption;
			view.Enabled = m_Enabled;
			view.ToolTipText = m_Hint;
			view.Image = GetImage();
			ToolStripMenuItem menuItem = view as ToolStripMenuItem;
			if (menuItem != null)
				menuItem.ShortcutKeys = view.Available && ToolStripManager.IsValidShortcut(m_Shortcut) ? m_Shortcut : Keys.None;
			else if (view is ToolStripButton || view is ToolStripDropDownButton)
				view.DisplayStyle = view.Image == null ? ToolStripItemDisplayStyle.Text
					: m_PaintStyle == BarItemPaintStyle.CaptionGlyph ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
		}

		private Image GetImage()
		{
			ImageList images = Manager != null ? Manager.Images : null;
			return images != null && m_ImageIndex >= 0 && m_ImageIndex < images.Images.Count ? images.Images[m_ImageIndex] : null;
		}

		/// <summary>
		/// Removes the item's links; the manager's Items keep it until removed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			while (disposing && Links.Count > 0)
				Links[0].Dispose();
			base.Dispose(disposing);
		}
	}
}
