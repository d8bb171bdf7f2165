// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of a spin editor: the range of its value.
	/// </summary>
	public class PersistentSpinEdit : PersistentTextEdit
	{
		private decimal m_MinValue = 0;
		private decimal m_MaxValue = 100;

		public decimal MinValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; }
		}

		public decimal MaxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; }
		}
	}
}
