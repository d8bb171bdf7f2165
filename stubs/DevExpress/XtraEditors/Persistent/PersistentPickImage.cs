// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of an image combo: the values with their images.
	/// </summary>
	public class PersistentPickImage : PersistentButtonEdit
	{
		private PickImageItems m_Items = new PickImageItems();
		private ImageList m_SmallImages;
		private bool m_UseCtrlScroll;

		public PickImageItems Items
		{
			get { return m_Items; }
		}

		public ImageList SmallImages
		{
			get { return m_SmallImages; }
			set { m_SmallImages = value; }
		}

		public bool UseCtrlScroll
		{
			get { return m_UseCtrlScroll; }
			set { m_UseCtrlScroll = value; }
		}
	}
}
