// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A bar of its manager's form, shown as a tool strip docked to an edge: a menu strip when
	/// it is the main menu, a status strip when it is the status bar, a toolbar otherwise. Bars
	/// on one edge lie in rows by <see cref="DockRow"/>, then <see cref="DockCol"/>.
	/// </summary>
	public class Bar : BarLinksHolder
	{
		private BarDockStyle m_DockStyle = BarDockStyle.Top;
		private bool m_Visible = true;

		/// <summary>
		/// The manager whose Bars hold this bar.
		/// </summary>
		internal BarManager Manager { get; set; }

		internal override BarManager LinksManager
		{
			get { return Manager; }
		}

		/// <summary>
		/// The tool strip showing the bar, once its manager has built it.
		/// </summary>
		internal ToolStrip Strip { get; private set; }

		public string BarName { get; set; }

		public string Text { get; set; }

		public BarCanDockStyle CanDockStyle { get; set; }

		public int DockRow { get; set; }

		public int DockCol { get; set; }

		public int Offset { get; set; }

		public Point FloatLocation { get; set; }

		public Size FloatSize { get; set; }

		public BarOptionFlags Options { get; set; }

		public bool MultiLine
		{
			get { return (Options & BarOptionFlags.MultiLine) != 0; }
		}

		public BarDockStyle DockStyle
		{
			get { return m_DockStyle; }
			set
			{
				m_DockStyle = value;
				if (Strip != null)
					Strip.Dock = (DockStyle)value;
			}
		}

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				m_Visible = value;
				if (Strip != null)
					Strip.Visible = value;
			}
		}

		/// <summary>
		/// The form's main menu: a bar held to the top edge and docked there.
		/// </summary>
		public bool IsMainMenu
		{
			get { return CanDockStyle == BarCanDockStyle.Top && m_DockStyle == BarDockStyle.Top; }
		}

		/// <summary>
		/// The form's status bar: a bar held to the bottom edge and docked there.
		/// </summary>
		public bool IsStatusBar
		{
			get { return CanDockStyle == BarCanDockStyle.Bottom && m_DockStyle == BarDockStyle.Bottom; }
		}

		public void SetOption(BarOptionFlags option, bool value)
		{
			Options = value ? Options | option : Options & ~option;
		}

		/// <summary>
		/// Orders the manager's bars on their edges by row and column again.
		/// </summary>
		public void ApplyDockRowCol()
		{
			if (Manager != null)
				Manager.Arrange();
		}

		/// <summary>
		/// Shows the links on a tool strip of the bar's kind, made anew when the kind changed.
		/// </summary>
		internal void Build()
		{
			System.Type kind = IsMainMenu ? typeof(MenuStrip) : IsStatusBar ? typeof(StatusStrip) : typeof(ToolStrip);
			if (Strip == null || Strip.GetType() != kind)
			{
				if (Strip != null)
					Strip.Dispose();
				Strip = (ToolStrip)System.Activator.CreateInstance(kind);
			}
			Strip.Text = Text;
			Strip.Dock = (DockStyle)m_DockStyle;
			Strip.Visible = m_Visible;
			Fill(Strip, IsMainMenu);
		}
	}
}
