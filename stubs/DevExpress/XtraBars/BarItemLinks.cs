// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Links in order: those of a holder, or those of one item in every holder. Holders add and
	/// remove them.
	/// </summary>
	public class BarItemLinks : CollectionBase
	{
		public BarItemLink this[int index]
		{
			get { return (BarItemLink)InnerList[index]; }
		}

		public int IndexOf(BarItemLink link)
		{
			return InnerList.IndexOf(link);
		}

		public bool Contains(BarItemLink link)
		{
			return InnerList.Contains(link);
		}
	}
}
