// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraBars
{
	/// <summary>
	/// A link as the designer writes it: the item and whether it begins a group.
	/// </summary>
	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			Item = item;
			BeginGroup = beginGroup;
		}

		/// <summary>
		/// The designer's longer form; the further values (a name, two numbers, two flags) are
		/// not used.
		/// </summary>
		public LinkPersistInfo(BarItem item, bool beginGroup, string name, int value1, int value2, bool flag1, bool flag2)
			: this(item, beginGroup)
		{
		}

		internal BarItem Item { get; }

		internal bool BeginGroup { get; }
	}
}
