// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Holds the bar items of a form and shows its bars and popup menus with them: each bar as a
	/// tool strip docked on <see cref="Form"/>, each popup menu as a context menu strip. Between
	/// BeginInit and EndInit, and while a bar or popup menu is updating, changes wait and are
	/// shown together at the end.
	/// </summary>
	public class BarManager : Component, ISupportInitialize
	{
		private Control m_Form;
		private ImageList m_Images;
		private int m_InitCount;
		private bool m_NeedsBuild;
		private bool m_NeedsRefresh;

		public BarManager()
		{
			Bars = new Bars(this);
			Items = new BarItems(this);
		}

		public event QueryShowPopupMenuEventHandler QueryShowPopupMenu;

		public Bars Bars { get; }

		public BarItems Items { get; }

		/// <summary>
		/// Category names; items name theirs by index.
		/// </summary>
		public ArrayList Categories { get; } = new ArrayList();

		/// <summary>
		/// The designer's dock controls; the bars dock on the form itself.
		/// </summary>
		public ArrayList DockControls { get; } = new ArrayList();

		public BarDockWindows DockWindows { get; } = new BarDockWindows();

		internal ArrayList Popups { get; } = new ArrayList();

		public DevExpress.XtraEditors.Repository.PersistentRepository EditorsRepository { get; set; }

		public bool AllowCustomization { get; set; }

		public bool AllowShowToolbarsPopup { get; set; }

		public bool CloseButtonAffectAllTabs { get; set; }

		public bool DockingEnabled { get; set; }

		public int MaxItemId { get; set; }

		/// <summary>
		/// The form (or frame) the bars are docked on.
		/// </summary>
		public Control Form
		{
			get { return m_Form; }
			set { m_Form = value; Changed(); }
		}

		/// <summary>
		/// The images items show by ImageIndex.
		/// </summary>
		public ImageList Images
		{
			get { return m_Images; }
			set { m_Images = value; Refresh(null); }
		}

		public void BeginInit()
		{
			m_InitCount++;
		}

		public void EndInit()
		{
			m_InitCount--;
			Changed();
		}

		/// <summary>
		/// Opens the popup menu on a right click in the control, after asking
		/// <see cref="QueryShowPopupMenu"/>.
		/// </summary>
		public void SetPopupContextMenu(Control control, PopupMenu menu)
		{
			menu.QueryManager = this;
			control.ContextMenuStrip = menu.Strip;
		}

		/// <summary>
		/// Raises <see cref="QueryShowPopupMenu"/>; false when a handler cancelled the menu.
		/// </summary>
		internal bool OnQueryShowPopupMenu(Point position)
		{
			QueryShowPopupMenuEventArgs e = new QueryShowPopupMenuEventArgs(position);
			if (QueryShowPopupMenu != null)
				QueryShowPopupMenu(this, e);
			return !e.Cancel;
		}

		private bool IsUpdating
		{
			get
			{
				if (m_InitCount > 0)
					return true;
				foreach (Bar bar in Bars)
					if (bar.IsUpdating)
						return true;
				foreach (PopupMenu menu in Popups)
					if (menu.IsUpdating)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Links, bars or the form changed: the tool strips are built anew.
		/// </summary>
		internal void Changed()
		{
			m_NeedsBuild = true;
			Update();
		}

		/// <summary>
		/// An item changed (all items when null): its tool strip items are brought up to date.
		/// </summary>
		internal void Refresh(BarItem item)
		{
			if (IsUpdating)
				m_NeedsRefresh = true;
			else
				foreach (ToolStrip strip in GetStrips())
					Refresh(strip.Items, item);
		}

		/// <summary>
		/// Shows the changes that waited, unless still updating.
		/// </summary>
		internal void Update()
		{
			if (IsUpdating)
				return;
			if (m_NeedsBuild)
			{
				foreach (Bar bar in Bars)
					bar.Build();
				foreach (PopupMenu menu in Popups)
					menu.Build();
				Arrange();
			}
			else if (m_NeedsRefresh)
				Refresh(null);
			m_NeedsBuild = m_NeedsRefresh = false;
		}

		/// <summary>
		/// Docks the bars' tool strips on the form, outermost first: the form docks its last
		/// controls first, so the bars go to the end of its controls, row 0 last.
		/// </summary>
		internal void Arrange()
		{
			if (m_Form == null)
				return;
			ArrayList bars = new ArrayList();
			foreach (Bar bar in Bars)
				if (bar.Strip != null)
					bars.Add(bar);
			Bar[] order = (Bar[])bars.ToArray(typeof(Bar));
			Array.Sort(order, delegate(Bar a, Bar b) { return a.DockRow != b.DockRow ? b.DockRow - a.DockRow : b.DockCol - a.DockCol; });
			foreach (Bar bar in order)
			{
				if (bar.Strip.Parent != m_Form)
					m_Form.Controls.Add(bar.Strip);
				m_Form.Controls.SetChildIndex(bar.Strip, m_Form.Controls.Count - 1);
				if (bar.IsMainMenu && m_Form is Form)
					((Form)m_Form).MainMenuStrip = (MenuStrip)bar.Strip;
			}
		}

		private ArrayList GetStrips()
		{
			ArrayList strips = new ArrayList();
			foreach (Bar bar in Bars)
				if (bar.Strip != null)
					strips.Add(bar.Strip);
			foreach (PopupMenu menu in Popups)
				strips.Add(menu.Strip);
			return strips;
		}

		private static void Refresh(ToolStripItemCollection views, BarItem item)
		{
			foreach (ToolStripItem view in views)
			{
				BarItemLink link = view.Tag as BarItemLink;
				if (link != null && (item == null || link.Item == item))
					link.Item.UpdateView(view);
				ToolStripDropDownItem dropDown = view as ToolStripDropDownItem;
				if (dropDown != null && dropDown.HasDropDownItems)
					Refresh(dropDown.DropDownItems, item);
			}
		}
	}
}
