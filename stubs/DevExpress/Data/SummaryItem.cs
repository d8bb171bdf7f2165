// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.Data
{
	/// <summary>
	/// A summary computed over rows, shown with a format.
	/// </summary>
	public class SummaryItem
	{
		private string m_DisplayFormat = "";

		public string DisplayFormat
		{
			get { return m_DisplayFormat; }
			set { m_DisplayFormat = value; }
		}
	}
}
