// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// A value shown by an image of the image list, with a caption.
	/// </summary>
	public class PickImageItem
	{
		private string m_Caption;
		private object m_Value;
		private int m_ImageIndex;

		public PickImageItem( string caption, object value ) : this( caption, value, -1 )
		{
		}

		public PickImageItem( string caption, object value, int imageIndex )
		{
			m_Caption = caption;
			m_Value = value;
			m_ImageIndex = imageIndex;
		}

		public string Caption { get { return m_Caption; } }
		public object Value { get { return m_Value; } }
		public int ImageIndex { get { return m_ImageIndex; } }
	}
}
