// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Where a look-up editor takes its list: the rows of DataSource, keyed by KeyField.
	/// </summary>
	public class LookUpData
	{
		private object m_DataSource;
		private string m_KeyField = "";
		private LookUpColumnInfoCollection m_ListFields = new LookUpColumnInfoCollection();

		public object DataSource
		{
			get { return m_DataSource; }
			set { m_DataSource = value; }
		}

		public string KeyField
		{
			get { return m_KeyField; }
			set { m_KeyField = value; }
		}

		public LookUpColumnInfoCollection ListFields
		{
			get { return m_ListFields; }
		}
	}
}
