// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// The fields a look-up editor lists.
	/// </summary>
	public class LookUpColumnInfoCollection : CollectionBase
	{
		public LookUpColumnInfo this[int index]
		{
			get { return (LookUpColumnInfo)List[index]; }
		}

		public int Add( LookUpColumnInfo column )
		{
			return List.Add( column );
		}
	}
}
