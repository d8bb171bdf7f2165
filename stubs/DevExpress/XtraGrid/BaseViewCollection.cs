// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// The views of a grid control.
	/// </summary>
	public class BaseViewCollection : CollectionBase
	{
		public BaseView this[int index]
		{
			get { return (BaseView)List[index]; }
		}

		internal void Add( BaseView view )
		{
			List.Add( view );
		}
	}
}
