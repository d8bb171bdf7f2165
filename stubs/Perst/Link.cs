// Stand-in for the Perst object database, in memory.
using System.Collections;

namespace Perst
{
	/// <summary>
	/// A list of objects in the order they were added.
	/// </summary>
	public class Link: IEnumerable
	{
		ArrayList m_Items = new ArrayList();

		internal Link()
		{
		}

		public int Length
		{
			get
			{
				return m_Items.Count;
			}
		}

		public IPersistent get(int i)
		{
			return (IPersistent) m_Items[i];
		}

		public void add(IPersistent obj)
		{
			m_Items.Add(obj);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
	}
}
