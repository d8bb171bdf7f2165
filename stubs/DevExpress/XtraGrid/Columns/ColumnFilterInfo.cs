// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// The filter of a column: none, or only the rows whose field holds Value.
	/// </summary>
	public class ColumnFilterInfo
	{
		private ColumnFilterType m_Type;
		private object m_Value;
		private string m_FilterString;

		public ColumnFilterInfo( ColumnFilterType type, object value, string filterString )
		{
			m_Type = type;
			m_Value = value;
			m_FilterString = filterString;
		}

		public ColumnFilterType Type { get { return m_Type; } }
		public object Value { get { return m_Value; } }

		/// <summary>
		/// Text of the filter; empty when there is none.
		/// </summary>
		public string FilterString
		{
			get { return m_FilterString ?? (m_Type == ColumnFilterType.None ? "" : "= " + m_Value); }
		}
	}
}
