// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// A button at the right of a button editor; the editor makes one Button control of it.
	/// </summary>
	public class EditorButton
	{
		private ButtonPredefines m_Kind = ButtonPredefines.Ellipsis;
		private string m_Caption = "";
		private bool m_Enabled = true;
		private int m_Width = -1;
		private Image m_Image;
		private KeyShortcut m_Shortcut;
		internal EditorButtonCollection m_Collection;

		public EditorButton()
		{
		}

		public EditorButton( ButtonPredefines kind )
		{
			m_Kind = kind;
		}

		/// <summary>
		/// A button showing a caption.
		/// </summary>
		public EditorButton( string caption )
		{
			m_Kind = ButtonPredefines.Glyph;
			m_Caption = caption;
		}

		public ButtonPredefines Kind
		{
			get { return m_Kind; }
		}

		public string Caption
		{
			get { return m_Caption; }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; Changed(); }
		}

		/// <summary>
		/// Width in pixels; -1 sizes the button itself, 0 hides it.
		/// </summary>
		public int Width
		{
			get { return m_Width; }
			set { m_Width = value; Changed(); }
		}

		public Image Image
		{
			get { return m_Image; }
			set { m_Image = value; Changed(); }
		}

		/// <summary>
		/// Key that clicks the button while its editor has focus.
		/// </summary>
		public KeyShortcut Shortcut
		{
			get { return m_Shortcut; }
			set { m_Shortcut = value; }
		}

		/// <summary>
		/// Position of the button among its editor's buttons, or -1.
		/// </summary>
		public int Index
		{
			get { return m_Collection != null ? m_Collection.IndexOf( this ) : -1; }
		}

		/// <summary>
		/// Compares the button's position with an index.
		/// </summary>
		public static bool operator ==( EditorButton button, int index )
		{
			return (object)button != null && button.Index == index;
		}

		public static bool operator !=( EditorButton button, int index )
		{
			return ! (button == index);
		}

		private void Changed()
		{
			if ( m_Collection != null )
				m_Collection.OnChanged();
		}
	}
}
