// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A context menu of its manager's items. It opens through <see cref="ShowPopup"/>, or on
	/// a control given to <see cref="BarManager.SetPopupContextMenu"/>, whose manager is asked
	/// first.
	/// </summary>
	public class PopupMenu : BarLinksHolder, ISupportInitialize
	{
		private BarManager m_Manager;
		private bool m_IsShowing;

		public PopupMenu()
		{
			Strip = new ContextMenuStrip();
			Strip.Opening += new CancelEventHandler(StripOpening);
		}

		public string Name { get; set; }

		/// <summary>
		/// The manager whose items the menu shows.
		/// </summary>
		public BarManager Manager
		{
			get { return m_Manager; }
			set
			{
				if (m_Manager != null)
					m_Manager.Popups.Remove(this);
				m_Manager = value;
				if (m_Manager != null)
				{
					m_Manager.Popups.Add(this);
					m_Manager.Changed();
				}
			}
		}

		internal override BarManager LinksManager
		{
			get { return m_Manager; }
		}

		internal ContextMenuStrip Strip { get; }

		/// <summary>
		/// The manager asked before the menu opens on a control.
		/// </summary>
		internal BarManager QueryManager { get; set; }

		public void ClearLinks()
		{
			while (ItemLinks.Count > 0)
				RemoveLink(ItemLinks[0]);
		}

		/// <summary>
		/// Opens the menu at a point of the screen.
		/// </summary>
		public void ShowPopup(Point position)
		{
			m_IsShowing = true;
			try
			{
				Strip.Show(position);
			}
			finally
			{
				m_IsShowing = false;
			}
		}

		internal void Build()
		{
			Fill(Strip, true);
		}

		private void StripOpening(object sender, CancelEventArgs e)
		{
			if (!m_IsShowing && QueryManager != null && !QueryManager.OnQueryShowPopupMenu(Control.MousePosition))
				e.Cancel = true;
			else
				e.Cancel = Strip.Items.Count == 0;
		}

		void ISupportInitialize.BeginInit()
		{
			BeginUpdate();
		}

		void ISupportInitialize.EndInit()
		{
			EndUpdate();
		}
	}
}
