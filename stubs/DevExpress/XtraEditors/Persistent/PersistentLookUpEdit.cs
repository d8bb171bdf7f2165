// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a look-up editor.
	/// </summary>
	public class PersistentLookUpEdit : PersistentButtonEdit
	{
		private LookUpData m_LookUpData = new LookUpData();
		private int m_AutoSearchColumnIndex;
		private int m_PopupWidth;

		public PersistentLookUpEdit()
		{
			TextEditStyle = TextEditStyles.DisableTextEditor;
		}

		public LookUpData LookUpData
		{
			get { return m_LookUpData; }
		}

		public int AutoSearchColumnIndex
		{
			get { return m_AutoSearchColumnIndex; }
			set { m_AutoSearchColumnIndex = value; }
		}

		public int PopupWidth
		{
			get { return m_PopupWidth; }
			set { m_PopupWidth = value; }
		}
	}
}
