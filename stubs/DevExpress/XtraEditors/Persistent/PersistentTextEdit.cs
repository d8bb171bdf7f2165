// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a text editor.
	/// </summary>
	public class PersistentTextEdit : PersistentBaseEdit
	{
		private bool m_HideSelection = true;
		private int m_MaxLength;
		private TextEditStyles m_TextEditStyle = TextEditStyles.Standard;

		public bool HideSelection
		{
			get { return m_HideSelection; }
			set { m_HideSelection = value; if ( Owner != null ) Owner.TextBox.HideSelection = value; }
		}

		/// <summary>
		/// Longest text that can be typed; 0 for no limit.
		/// </summary>
		public int MaxLength
		{
			get { return m_MaxLength; }
			set { m_MaxLength = value; if ( Owner != null ) Owner.TextBox.MaxLength = value > 0 ? value : short.MaxValue; }
		}

		/// <summary>
		/// DisableTextEditor keeps the text from being typed; the buttons still work.
		/// </summary>
		public TextEditStyles TextEditStyle
		{
			get { return m_TextEditStyle; }
			set { m_TextEditStyle = value; if ( Owner != null ) ApplyReadOnly( Owner ); }
		}

		internal override void Attach( BaseEdit owner )
		{
			base.Attach( owner );
			HideSelection = m_HideSelection;
			MaxLength = m_MaxLength;
		}

		internal override void ApplyReadOnly( BaseEdit owner )
		{
			owner.ReadOnly = ReadOnly || m_TextEditStyle == TextEditStyles.DisableTextEditor;
		}
	}
}
