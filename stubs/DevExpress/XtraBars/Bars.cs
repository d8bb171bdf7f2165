// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// The bars of a manager.
	/// </summary>
	public class Bars : CollectionBase
	{
		private readonly BarManager m_Manager;

		internal Bars(BarManager manager)
		{
			m_Manager = manager;
		}

		/// <summary>
		/// The bar with the given BarName, or null.
		/// </summary>
		public Bar this[string name]
		{
			get
			{
				foreach (Bar bar in InnerList)
					if (bar.BarName == name)
						return bar;
				return null;
			}
		}

		public void AddRange(Bar[] bars)
		{
			foreach (Bar bar in bars)
			{
				bar.Manager = m_Manager;
				InnerList.Add(bar);
			}
			m_Manager.Changed();
		}
	}
}
