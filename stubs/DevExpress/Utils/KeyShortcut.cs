// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;

namespace DevExpress.Utils
{
	/// <summary>
	/// Key combination that triggers an editor button.
	/// </summary>
	public class KeyShortcut
	{
		private Keys m_Key;

		public KeyShortcut( Keys key )
		{
			m_Key = key;
		}

		/// <summary>
		/// The key with its modifiers.
		/// </summary>
		public Keys Key
		{
			get { return m_Key; }
		}
	}
}
