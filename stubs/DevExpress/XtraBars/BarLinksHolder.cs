// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// What holds links to bar items in order: a bar, a popup menu or a sub-menu item. The
	/// manager shows the links on its tool strips and rebuilds them when the links change.
	/// </summary>
	public abstract class BarLinksHolder : Component
	{
		private int m_UpdateCount;

		protected BarLinksHolder()
		{
			ItemLinks = new BarItemLinks();
			LinksPersistInfo = new LinksInfo(this);
		}

		/// <summary>
		/// The links in order.
		/// </summary>
		public BarItemLinks ItemLinks { get; }

		/// <summary>
		/// Links as the designer lists them; adding to it adds links.
		/// </summary>
		public LinksInfo LinksPersistInfo { get; }

		/// <summary>
		/// The manager that shows these links, if any.
		/// </summary>
		internal abstract BarManager LinksManager { get; }

		internal bool IsUpdating
		{
			get { return m_UpdateCount > 0; }
		}

		/// <summary>
		/// Links the item at the end.
		/// </summary>
		public BarItemLink AddItem(BarItem item)
		{
			return InsertItem(null, item);
		}

		/// <summary>
		/// Links the item before the given link, or at the end when that link is not here.
		/// </summary>
		public BarItemLink InsertItem(BarItemLink before, BarItem item)
		{
			BarItemLink link = new BarItemLink(this, item);
			int index = before != null ? ItemLinks.IndexOf(before) : -1;
			((IList)ItemLinks).Insert(index >= 0 ? index : ItemLinks.Count, link);
			((IList)item.Links).Add(link);
			LinksChanged();
			return link;
		}

		/// <summary>
		/// Removes the link from this holder and from its item.
		/// </summary>
		public void RemoveLink(BarItemLink link)
		{
			((IList)ItemLinks).Remove(link);
			((IList)link.Item.Links).Remove(link);
			LinksChanged();
		}

		/// <summary>
		/// Holds back showing changes until <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			m_UpdateCount++;
		}

		public void EndUpdate()
		{
			m_UpdateCount--;
			if (LinksManager != null)
				LinksManager.Update();
		}

		internal void LinksChanged()
		{
			if (LinksManager != null)
				LinksManager.Changed();
		}

		/// <summary>
		/// Shows the links on a tool strip in place of what it showed: menu items in a menu,
		/// buttons and labels on a toolbar or status bar. A link that begins a group gets a
		/// separator unless it comes first.
		/// </summary>
		internal void Fill(ToolStrip strip, bool inMenu)
		{
			ToolStripItem[] old = new ToolStripItem[strip.Items.Count];
			strip.Items.CopyTo(old, 0);
			strip.Items.Clear();
			foreach (ToolStripItem view in old)
				view.Dispose();
			strip.Items.AddRange(Render(inMenu));
		}

		internal ToolStripItem[] Render(bool inMenu)
		{
			ArrayList views = new ArrayList();
			foreach (BarItemLink link in ItemLinks)
			{
				if (link.BeginGroup && views.Count > 0)
					views.Add(link.Show(new ToolStripSeparator()));
				views.Add(link.Show(link.Item.CreateView(inMenu)));
			}
			return (ToolStripItem[])views.ToArray(typeof(ToolStripItem));
		}
	}
}
