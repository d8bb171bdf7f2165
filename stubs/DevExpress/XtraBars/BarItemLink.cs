// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// One place where an item shows: in a bar, a popup menu or a sub-menu. It may begin a group
	/// and carry a caption of its own.
	/// </summary>
	public class BarItemLink : IDisposable
	{
		private bool m_BeginGroup;
		private string m_Caption;

		internal BarItemLink(BarLinksHolder holder, BarItem item)
		{
			Holder = holder;
			Item = item;
		}

		/// <summary>
		/// The bar, popup menu or sub-menu item holding the link.
		/// </summary>
		public BarLinksHolder Holder { get; }

		public BarItem Item { get; }

		/// <summary>
		/// Whether a separator comes before the link.
		/// </summary>
		public bool BeginGroup
		{
			get { return m_BeginGroup; }
			set
			{
				m_BeginGroup = value;
				Holder.LinksChanged();
			}
		}

		/// <summary>
		/// The link's caption: its own when set, else the item's.
		/// </summary>
		public string Caption
		{
			get { return m_Caption ?? Item.Caption; }
			set
			{
				m_Caption = value;
				Item.Changed();
			}
		}

		/// <summary>
		/// Removes the link from its holder.
		/// </summary>
		public void Dispose()
		{
			if (Holder.ItemLinks.Contains(this))
				Holder.RemoveLink(this);
		}

		/// <summary>
		/// Makes the tool strip item show this link and click its item.
		/// </summary>
		internal ToolStripItem Show(ToolStripItem view)
		{
			view.Tag = this;
			if (!(view is ToolStripSeparator) && !(Item is BarSubItem))
				view.Click += delegate { Item.OnClick(); };
			Item.UpdateView(view);
			return view;
		}
	}
}
