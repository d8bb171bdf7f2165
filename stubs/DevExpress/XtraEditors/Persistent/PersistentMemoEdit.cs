// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a multi-line text editor.
	/// </summary>
	public class PersistentMemoEdit : PersistentTextEdit
	{
		private bool m_AcceptsReturn = true;
		private bool m_AcceptsTab;
		private ScrollBars m_ScrollBars = ScrollBars.Vertical;
		private bool m_WordWrap = true;

		public bool AcceptsReturn
		{
			get { return m_AcceptsReturn; }
			set { m_AcceptsReturn = value; if ( Owner != null ) Owner.TextBox.AcceptsReturn = value; }
		}

		public bool AcceptsTab
		{
			get { return m_AcceptsTab; }
			set { m_AcceptsTab = value; if ( Owner != null ) Owner.TextBox.AcceptsTab = value; }
		}

		public ScrollBars ScrollBars
		{
			get { return m_ScrollBars; }
			set { m_ScrollBars = value; if ( Owner != null ) Owner.TextBox.ScrollBars = value; }
		}

		public bool WordWrap
		{
			get { return m_WordWrap; }
			set { m_WordWrap = value; if ( Owner != null ) Owner.TextBox.WordWrap = value; }
		}

		internal override void Attach( BaseEdit owner )
		{
			base.Attach( owner );
			owner.TextBox.Multiline = true;
			AcceptsReturn = m_AcceptsReturn;
			AcceptsTab = m_AcceptsTab;
			ScrollBars = m_ScrollBars;
			WordWrap = m_WordWrap;
		}
	}
}
