// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// The items of a manager: those its bars and popup menus can show.
	/// </summary>
	public class BarItems : CollectionBase
	{
		private readonly BarManager m_Manager;

		internal BarItems(BarManager manager)
		{
			m_Manager = manager;
		}

		public BarItem this[int index]
		{
			get { return (BarItem)InnerList[index]; }
		}

		public int Add(BarItem item)
		{
			item.Manager = m_Manager;
			return InnerList.Add(item);
		}

		public void AddRange(BarItem[] items)
		{
			foreach (BarItem item in items)
				Add(item);
		}

		public void Remove(BarItem item)
		{
			InnerList.Remove(item);
		}

		public int IndexOf(BarItem item)
		{
			return InnerList.IndexOf(item);
		}
	}
}
