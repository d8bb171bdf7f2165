// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// An entry of a combo box's list, holding any value and showing its text.
	/// </summary>
	public class ComboBoxItem
	{
		private object m_Value;

		public ComboBoxItem( object value )
		{
			m_Value = value;
		}

		public object Value
		{
			get { return m_Value; }
		}

		public override string ToString()
		{
			return m_Value != null ? m_Value.ToString() : "";
		}
	}
}
