// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// The designer's list of a holder's links: what is added to it is linked at once.
	/// </summary>
	public class LinksInfo
	{
		private readonly BarLinksHolder m_Holder;

		internal LinksInfo(BarLinksHolder holder)
		{
			m_Holder = holder;
		}

		public void AddRange(LinkPersistInfo[] infos)
		{
			foreach (LinkPersistInfo info in infos)
				m_Holder.AddItem(info.Item).BeginGroup = info.BeginGroup;
		}
	}
}
