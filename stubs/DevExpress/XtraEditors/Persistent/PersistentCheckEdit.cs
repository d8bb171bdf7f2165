// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a check box: the values stored for checked and unchecked.
	/// </summary>
	public class PersistentCheckEdit : PersistentBaseEdit
	{
		private CheckAlignStyles m_CheckAlign = CheckAlignStyles.Default;
		private object m_ValueChecked = true;
		private object m_ValueUnchecked = false;

		public CheckAlignStyles CheckAlign
		{
			get { return m_CheckAlign; }
			set { m_CheckAlign = value; }
		}

		public object ValueChecked
		{
			get { return m_ValueChecked; }
			set { m_ValueChecked = value; }
		}

		public object ValueUnchecked
		{
			get { return m_ValueUnchecked; }
			set { m_ValueUnchecked = value; }
		}

		/// <summary>
		/// Whether a stored value means checked.
		/// </summary>
		internal bool IsChecked( object value )
		{
			return value != null && (Equals( value, m_ValueChecked ) || value.ToString() == "" + m_ValueChecked);
		}
	}
}
