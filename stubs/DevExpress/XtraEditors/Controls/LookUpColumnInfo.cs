// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// A field of the look-up source shown in the look-up list.
	/// </summary>
	public class LookUpColumnInfo
	{
		private string m_FieldName;
		private int m_Width = 20;

		public LookUpColumnInfo( string fieldName )
		{
			m_FieldName = fieldName;
		}

		public string FieldName
		{
			get { return m_FieldName; }
		}

		public int Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}
	}
}
